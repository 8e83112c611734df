/*
 * Describes a style field that groups other fields under a header, which can be collapsed or
 * opened as a popup, and stores its settings as attributes of an XML element. It fixes several
 * base behaviors: no vertical resizing, not an HTML field, label always hidden, and treated as
 * single-line. One height value backs Height, ExpandedHeight and the setter of InitialHeight,
 * while InitialHeight reads as 1 when the group starts collapsed. LoadValues and StoreValues use
 * matching attribute names and the invariant culture, so a stored element reads back unchanged.
 */
using System.Globalization;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions {
    public class WebStyleFieldDefinitionStyleGroup : WebStyleFieldDefinitionBase {
        /// <summary>
        /// Shared backing value for Height, ExpandedHeight and the InitialHeight setter; 4 is also
        /// the default LoadValues applies when the height attribute is absent.
        /// </summary>
        private double _height = 4;
        private bool _initiallyExpanded;
        private string _rawCollapsedDisplayName;
        private bool _showAsPopup;
        private int _popupButtonWidthInPixel;
        /// <summary>
        /// Both popup sizes default to 400, the same default LoadValues uses.
        /// </summary>
        private int _popupWidthInPixel = 400;
        private int _popupHeightInPixel = 400;

        public WebStyleFieldDefinitionStyleGroup(WebStyleBase style)
            : base(StyleFieldType.StyleGroup, style) {
        }

        #region overridden base clases

        public override bool IsCapableOfBeingResizedInY {
            get { return false; }
        }

        public override bool IsHtmlFieldType {
            get { return false; }
        }

        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider {
            // A new provider is built on every read.
            get { return new StyleFieldDefinitionStyleGroupPropertyGridProvider(this); }
        }

        public override bool HideLabel {
            get { return true;}
            // The setter ignores its value and always stores true, so the label stays hidden
            // whatever callers assign.
            set { base.HideLabel = true; }
        }

        public override bool TreatAsSingleLine {
            get { return true; }
            // Same pattern: single-line is forced to true whatever value is assigned.
            set { base.TreatAsSingleLine = true; }
        }

        #endregion

        public bool InitiallyExpanded {
            get { return _initiallyExpanded; }
            set { _initiallyExpanded = value; }
        }

        public bool ShowAsPopup
        {
            get { return _showAsPopup; }
            set { _showAsPopup = value; }
        }

        public string RawCollapsedDisplayName {
            get { return _rawCollapsedDisplayName; }
            set { _rawCollapsedDisplayName = value; }
        }

        public string CollapsedNameIntelligent {
            get {
                // Falls back to NameIntelligent when no collapsed name is set, an empty string
                // included.
                if (!string.IsNullOrEmpty(_rawCollapsedDisplayName)) {
                    return _rawCollapsedDisplayName;
                }
                return NameIntelligent;
            }
        }

        public override double InitialHeight {
            get {
                // Example: with _height at 6, a collapsed group starts at height 1 and an expanded
                // one at 6.
                if (!_initiallyExpanded) {
                    return 1;
                }
                return ExpandedHeight;
            }
            // Setting this writes the shared height, so it also changes Height and ExpandedHeight.
            set { _height = value; }
        }

        public override double Height {
            get { return _height; }
        }

        public double ExpandedHeight {
            get { return _height; }
            set { _height = value; }
        }

        public int PopupButtonWidthInPixel {
            get { return _popupButtonWidthInPixel; }
            set { _popupButtonWidthInPixel = value; }
        }

        public int PopupWidthInPixel {
            get { return _popupWidthInPixel; }
            set { _popupWidthInPixel = value; }
        }

        public int PopupHeightInPixel {
            get { return _popupHeightInPixel; }
            set { _popupHeightInPixel = value; }
        }

        public override string FormatString(object fieldValue, StoreInformation storeInformation) {
            // The field value is ignored; a group always renders as its label.
            return Label;
        }

        public override void LoadValues(XmlNode root) {
            base.LoadValues(root);
            // Without an attributes collection, the fields keep their current values.
            if (root.Attributes != null) {
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _initiallyExpanded, root.Attributes["initiallyExpanded"]);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _showAsPopup, root.Attributes["showAsPopup"]);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _height, root.Attributes["height"], 4.0);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _popupButtonWidthInPixel, root.Attributes["popupButtonWidthInPixel"], 0);
                // The attribute names popupWidth and popupHeight differ from the property names
                // and must stay in step with StoreValues.
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _popupWidthInPixel, root.Attributes["popupWidth"], 400);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _popupHeightInPixel, root.Attributes["popupHeight"], 400);
                XmlHelper.ReadAttribute(out _rawCollapsedDisplayName, root.Attributes["rawCollapsedDisplayName"]);
            }
        }

        public override void StoreValues(XmlElement root) {
            base.StoreValues(root);
            // bool.ToString writes True or False, and numbers use the invariant culture, which
            // matches how LoadValues parses them.
            root.SetAttribute("initiallyExpanded", _initiallyExpanded.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("showAsPopup", _showAsPopup.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("height", _height.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("popupButtonWidthInPixel", _popupButtonWidthInPixel.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("popupWidth", _popupWidthInPixel.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("popupHeight", _popupHeightInPixel.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("rawCollapsedDisplayName", _rawCollapsedDisplayName);
        }
    }
}
