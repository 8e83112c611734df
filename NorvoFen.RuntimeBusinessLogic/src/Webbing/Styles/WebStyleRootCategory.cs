/*
 * Represents one top-level style category of a web project: display and internal names, ordering,
 * flags, an optional image and a collection of child categories. Instances sort by OrderPosition
 * and then by UI name ignoring case, and the same comparison defines equality through IEquatable.
 * LoadFromXml and StoreToXml map the scalar values to attributes, the image to an image child
 * element holding base64 PNG data, and the children to a childCategories element. The private XML
 * helpers require the node to belong to a document and throw ArgumentOutOfRangeException
 * otherwise.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles {
    public class WebStyleRootCategory : IComparable, IComparable<WebStyleRootCategory>, IEquatable<WebStyleRootCategory> {
        private readonly WebProject _webProject;
        private readonly WebStyleChildCategoryCollection _childCategories = new WebStyleChildCategoryCollection();
        /// <summary>
        /// PNG bytes as base64 text, or null when no image is set; written by SetCoreImage and
        /// LoadFromXml.
        /// </summary>
        private string _base64Image;
        private string _internalName;
        private bool _isDefaultCategory;
        private bool _isMruCategory;
        private bool _isSelectable;
        private int _orderPosition;
        private string _uiName;

        public WebStyleRootCategory(WebProject webProject) {
            _webProject = webProject;
        }

        public WebStyleChildCategoryCollection ChildCategories {
            get { return _childCategories; }
        }

        public string UIName {
            get { return _uiName; }
            set { _uiName = value; }
        }

        public string InternalName {
            get { return _internalName; }
            set { _internalName = value; }
        }

        public int OrderPosition {
            get { return _orderPosition; }
            set { _orderPosition = value; }
        }

        public bool IsMruCategory {
            get { return _isMruCategory; }
            set { _isMruCategory = value; }
        }

        public bool IsSelectable {
            get { return _isSelectable; }
            set { _isSelectable = value; }
        }

        public bool IsDefaultCategory {
            get { return _isDefaultCategory; }
            set { _isDefaultCategory = value; }
        }

        public static string DefaultName {
            get { return Resources.WebStyleRootCategory_DefaultName; }
        }

        public WebProject WebProject {
            get { return _webProject; }
        }

        #region IComparable<WebStyleRootCategory> Members

        int IComparable.CompareTo(object obj) {
            // Casts to this type, so comparing with an object of another type throws
            // InvalidCastException.
            return ((IComparable<WebStyleRootCategory>) this).CompareTo((WebStyleRootCategory) obj);
        }

        int IComparable<WebStyleRootCategory>.CompareTo(WebStyleRootCategory other) {
            if (other == null) {
                // A non-null category orders before null.
                return -1;
            }
            int idx = _orderPosition.CompareTo(other._orderPosition);
            if (idx == 0) {
                // Equal positions fall back to the UI name, ignoring case; for example, two
                // categories at position 2 named Fonts and colors put colors first.
                return string.Compare(_uiName, other._uiName, StringComparison.OrdinalIgnoreCase);
            }
            return idx;
        }

        #endregion

        #region IEquatable<WebStyleRootCategory> Members

        bool IEquatable<WebStyleRootCategory>.Equals(WebStyleRootCategory other) {
            // Equal means the same order position and the same UI name ignoring case; InternalName
            // and the flags play no part.
            return ((IComparable<WebStyleRootCategory>) this).CompareTo(other) == 0;
        }

        #endregion

        public override string ToString() {
            // Example: an MRU default category named Fonts is shown as Fonts * +.
            string str = _isMruCategory ? string.Format("{0} *", _uiName) : _uiName;
            if (_isDefaultCategory) {
                str += " +";
            }
            return str;
        }

        public void LoadFromXml(XmlNode rootNode) {
            _uiName = readAttribute(rootNode, "uiName");
            _internalName = readAttribute(rootNode, "internalName");
            // When the attribute is missing, readAttribute returns null and the conversion of that
            // null is left to ConvertHelper.
            _orderPosition = ConvertHelper.ToInt32(readAttribute(rootNode, "orderPosition"));
            _isMruCategory = ConvertHelper.ToBoolean(readAttribute(rootNode, "isMruCategory"));
            _isSelectable = ConvertHelper.ToBoolean(readAttribute(rootNode, "isSelectable"));
            _isDefaultCategory = ConvertHelper.ToBoolean(readAttribute(rootNode, "isDefaultCategory"));

            _base64Image = readChildNode(rootNode, "image");

            // Children are cleared first, so loading into an instance already in use replaces them
            // instead of adding to them.
            _childCategories.Clear();
            _childCategories.LoadFromXml(rootNode.SelectSingleNode("childCategories"));
        }

        public void StoreToXml(XmlElement rootNode) {
            // Values are written in the same names and order that LoadFromXml reads them.
            addAttribute(rootNode, "uiName", _uiName);
            addAttribute(rootNode, "internalName", _internalName);
            addAttribute(rootNode, "orderPosition", _orderPosition.ToString(CultureInfo.InvariantCulture));
            addAttribute(rootNode, "isMruCategory", _isMruCategory.ToString(CultureInfo.InvariantCulture));
            addAttribute(rootNode, "isSelectable", _isSelectable.ToString(CultureInfo.InvariantCulture));
            addAttribute(rootNode, "isDefaultCategory", _isDefaultCategory.ToString(CultureInfo.InvariantCulture));

            addChildNode(rootNode, "image", _base64Image);

            if (rootNode.OwnerDocument != null) {
                XmlElement childCategories = rootNode.OwnerDocument.CreateElement("childCategories");
                rootNode.AppendChild(childCategories);
                _childCategories.StoreToXml(childCategories);
            }
        }

        public MemoryStreamImageHolder GetCoreImage() {
            // Null or empty base64 text means no image, so null is returned.
            if (string.IsNullOrEmpty(_base64Image)) {
                return null;
            }
            return new MemoryStreamImageHolder(Convert.FromBase64String(_base64Image));
        }

        public void SetCoreImage(Image image) {
            if (image == null) {
                _base64Image = null;
                return;
            }
            // The image is saved as PNG into memory, rewound, and copied into a byte array sized
            // to the stream length before encoding.
            using (var stream = new MemoryStream()) {
                image.Save(stream, ImageFormat.Png);
                stream.Seek(0, SeekOrigin.Begin);
                byte[] bb = new byte[stream.Length];
                stream.Read(bb, 0, bb.Length);
                // Line breaks are inserted into the base64 text; Convert.FromBase64String ignores
                // such whitespace, so GetCoreImage decodes it unchanged.
                string base64Image = Convert.ToBase64String(bb, Base64FormattingOptions.InsertLineBreaks);
                _base64Image = base64Image;
            }
        }

        private static void addAttribute(XmlNode node, string name, string value) {
            // Nodes without an owner document, such as an XmlDocument itself, are rejected because
            // the document is needed to create the attribute.
            if (node.OwnerDocument == null) {
                throw new ArgumentOutOfRangeException("node");
            }
            XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
            attribute.Value = value;
            if (node.Attributes != null) {
                node.Attributes.Append(attribute);
            }
        }

        private static void addChildNode(XmlNode node, string name, string value) {
            if (node.OwnerDocument == null) {
                throw new ArgumentOutOfRangeException("node");
            }
            XmlElement childNode = node.OwnerDocument.CreateElement(name);
            childNode.InnerText = value;
            node.AppendChild(childNode);
        }

        private static string readAttribute(XmlNode node, string name) {
            if (node.OwnerDocument == null) {
                throw new ArgumentOutOfRangeException("node");
            }
            if (node.Attributes == null) {
                return null;
            }
            XmlNode attrNode = node.Attributes.GetNamedItem(name);
            // A missing attribute gives null.
            return attrNode == null ? null : attrNode.Value;
        }

        private static string readChildNode(XmlNode node, string name) {
            if (node.OwnerDocument == null) {
                throw new ArgumentOutOfRangeException("node");
            }
            // Only direct children are searched. The first one whose name matches exactly, case
            // included, supplies its text; otherwise the result is null.
            foreach (XmlNode childNode in node.ChildNodes) {
                if (childNode.Name == name) {
                    return childNode.InnerText;
                }
            }
            return null;
        }
    }
}
