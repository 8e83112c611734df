/*
 * Field definition for a single headline that adds a persisted height of 2 by default. It also
 * adds an alignment and a heading level, which start as left and 2 and are edited through its own
 * property grid provider. LoadValues and StoreValues run the base first and then read or write the
 * height attribute. Formatting turns the field value into a readable object name through
 * WebHelper, and the base FormatStringForGrid then flattens that text for grids.
 */
using System.Globalization;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    public class WebStyleFieldDefinitionSingleHeadline : WebStyleFieldDefinitionBase
    {
        /// <summary>
        /// The height is reported as InitialHeight and therefore as Height; it stays 2.0 until it
        /// is set or loaded.
        /// </summary>
        private double _height = 2.0;

        public WebStyleFieldDefinitionSingleHeadline(WebStyleBase style)
            : base(StyleFieldType.SingleHeadline, style)
        {
            DefaultAlign = "left";
            DefaultLevel = 2; /* H2 is default */
        }

        public override bool IsCapableOfBeingResizedInY
        {
            get { return false; }
        }

        public override bool IsHtmlFieldType
        {
            get { return false; }
        }

        public override double InitialHeight
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }

        public string DefaultAlign { get; set; }
        public int DefaultLevel { get; set; }

        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
        {
            get
            {
                return new StyleFieldDefinitionSingleHeadlinePropertyGridProvider(this);
            }
        }

        #region IWebStyleFieldDefinitionBase Members

        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);
            if (root.Attributes != null)
            {
                // The invariant culture matches StoreValues, so 2.5 is written and read as '2.5'
                // under every locale.
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _height, root.Attributes["height"]);
            }
        }

        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);
            root.SetAttribute("height", _height.ToString(CultureInfo.InvariantCulture));
        }

        public override string
            FormatString(object fieldValue, StoreInformation storeInformation)
        {
            // The project's NonWidgetsWebProject, not the definition's own project, is passed for
            // the name lookup.
            return
                WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), WebProject.NonWidgetsWebProject);
        }

        #endregion
    }
}
