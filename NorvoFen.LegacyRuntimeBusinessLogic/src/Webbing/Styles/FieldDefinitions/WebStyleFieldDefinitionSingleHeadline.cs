/*
 * Defines a headline field definition with a default alignment and level, and its own height,
 * which LoadValues and StoreValues save as a "height" attribute next to the base attributes. Its
 * grid provider exposes the alignment and level, and FormatString turns a stored value into a
 * user-readable object name.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using System.Xml;
using System.Globalization;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    public class WebStyleFieldDefinitionSingleHeadline : WebStyleFieldDefinitionBase
    {
        /// <summary>
        /// Starts at 2 and is returned by InitialHeight, and so by Height, in place of the base
        /// value of 1.
        /// </summary>
        private double _height = 2;

        public WebStyleFieldDefinitionSingleHeadline(WebStyleBase style)
            : base(StyleFieldType.SingleHeadline, style)
        {
            DefaultAlign = "left";
            DefaultLevel = 2;
        }

        public override bool IsCapableOfBeingResizedInY => false;

        public override bool IsHtmlFieldType => false;

        public override double InitialHeight
        {
            get { return _height; }
            set { _height = value; }
        }

        public string DefaultAlign
        {
            get;
            set;
        }

        public int DefaultLevel
        {
            get;
            set;
        }

        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
            => new StyleFieldDefinitionSingleHeadlinePropertyGridProvider(this);

        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);

            if (root.Attributes != null)
            {
                // Read after the base attributes, from the same element.
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _height, root.Attributes["height"]);
            }
        }

        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);
            // Written after the base data, so the height attribute joins the other attributes on
            // the same element.
            root.SetAttribute("height", _height.ToString(CultureInfo.InvariantCulture));
        }

        public override string FormatString(object fieldValue, StoreInformation storeInformation)
        {
            // The value is converted to a string and resolved against the non-widgets project of
            // this definition's web project.
            return WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), WebProject.NonWidgetsWebProject);
        }
    }
}
