using System;
using System.Globalization;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    /// <summary> A web style field definition image select extended. </summary>
    public class WebStyleFieldDefinitionImageSelectExtended : WebStyleFieldDefinitionBase
    {
        /// <summary>
        /// Height defaults to 1. Loading raises anything smaller back to 1.
        /// </summary>
        double _height = 1;
        string _heightLookupUniqueID = "header-image-height";
        string _widthLookupUniqueID = "header-image-width";

        public WebStyleFieldDefinitionImageSelectExtended(WebStyleBase style)
            : base(StyleFieldType.ImageSelectExtended, style) { }

        /// <summary>
        /// Height is fixed. LoadValues only keeps it at 1 or more.
        /// </summary>
        public override bool IsCapableOfBeingResizedInY { get { return false; } }

        /// <summary> Gets or sets width lookup unique identifier. </summary>
        /// <value> The width lookup unique identifier. </value>
        public string WidthLookupUniqueID
        {
            get { return _widthLookupUniqueID; }
            set { _widthLookupUniqueID = value; }
        }

        /// <summary> Gets or sets height lookup unique identifier. </summary>
        /// <value> The height lookup unique identifier. </value>
        public string HeightLookupUniqueID
        {
            get { return _heightLookupUniqueID; }
            set { _heightLookupUniqueID = value; }
        }

        public override bool IsHtmlFieldType { get { return false; } }

        /// <summary> Gets the property grid provider. </summary>
        /// <value> The property grid provider. </value>
        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
        {
            // A new provider is created on each get, so it holds no state of its own. All values
            // live on this definition.
            get { return new StyleFieldDefinitionImageSelectExtendedPropertyGridProvider(this); }
        }

        public override double InitialHeight
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary> Loads values. </summary>
        /// <param name="root"> The root. </param>
        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);

            // The lookup IDs and height are written back from attributes, with the height parsed
            // in invariant culture to match StoreValues.
            if (root.Attributes != null)
            {
                XmlHelper.ReadAttribute(out _widthLookupUniqueID, root.Attributes["widthLookupUniqueID"]);
                XmlHelper.ReadAttribute(out _heightLookupUniqueID, root.Attributes["heightLookupUniqueID"]);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _height, root.Attributes["height"]);
            }

            // Keeps the height at 1 or more after loading, whatever the stored attribute held.
            InitialHeight = Math.Max(1, InitialHeight);
        }

        /// <summary> Stores the values. </summary>
        /// <param name="root"> The root. </param>
        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);

            root.SetAttribute("widthLookupUniqueID", _widthLookupUniqueID);
            root.SetAttribute("heightLookupUniqueID", _heightLookupUniqueID);
            root.SetAttribute("height", _height.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary> Format string. </summary>
        /// <param name="fieldValue"> The field value. </param>
        /// <param name="storeInformation"> Information describing the store. </param>
        public override string FormatString(object fieldValue, StoreInformation storeInformation)
        {
            // Shows a readable object name for the stored value, resolved against the non-widget
            // project.
            return
                WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue),
                                                                     WebProject.NonWidgetsWebProject);
        }
    }
}
