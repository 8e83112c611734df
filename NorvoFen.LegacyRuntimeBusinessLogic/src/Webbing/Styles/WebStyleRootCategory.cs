using System;
using System.Drawing;
using System.Xml;
using System.Globalization;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles
{
    // http://msdn.microsoft.com/en-g.us/library/system.icomparable(VS.80).aspx
    // http://msdn.microsoft.com/en-g.us/library/dd822765.aspx
    // http://msdn.microsoft.com/en-g.us/library/ms131190(VS.80).aspx
    public class WebStyleRootCategory : 
        IComparable, 
        IComparable<WebStyleRootCategory>, 
        IEquatable<WebStyleRootCategory>
    {
        /// <summary>
        /// Root categories for grouping content styles, ordered by OrderPosition and then UI name;
        /// they hold child categories and an optional PNG icon kept as base64 text.
        /// </summary>
        private readonly WebStyleChildCategoryCollection _childCategories = new WebStyleChildCategoryCollection();
        private readonly WebProject _webProject;
        private string _base64Image;
        private string _internalName;
        private bool _isDefaultCategory;
        private bool _isMruCategory;
        private bool _isSelectable;

        private int _orderPosition;
        private string _uiName;

        public WebStyleRootCategory(WebProject webProject)
        {
            _webProject = webProject;
        }

        public WebStyleChildCategoryCollection ChildCategories
        {
            get
            {
                return _childCategories;
            }
        }

        public string UIName
        {
            get
            {
                return _uiName;
            }
            set
            {
                _uiName = value;
            }
        }

        public string InternalName
        {
            get
            {
                return _internalName;
            }
            set
            {
                _internalName = value;
            }
        }

        public int OrderPosition
        {
            get
            {
                return _orderPosition;
            }
            set
            {
                _orderPosition = value;
            }
        }

        /// <summary>
        /// Indicates whether this instance is one of the special most recently used categories (MRUs).
        /// </summary>
        /// <value><c>true</c> if this instance is an MRU; otherwise, <c>false</c>.</value>
        public bool IsMruCategory
        {
            get
            {
                return _isMruCategory;
            }
            set
            {
                _isMruCategory = value;
            }
        }

        /// <summary>
        /// Indicates whether this instance can be selected. This is always true for root categories and
        /// true or false for child categories.
        /// </summary>
        /// <value><c>true</c> if this instance is selectable; <c>false</c> if not, thus a placeholder category.</value>
        public bool IsSelectable
        {
            get
            {
                return _isSelectable;
            }
            set
            {
                _isSelectable = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the category is the default category.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this category is the default category; otherwise, <c>false</c>.
        /// </value>
        public bool IsDefaultCategory
        {
            get
            {
                return _isDefaultCategory;
            }
            set
            {
                _isDefaultCategory = value;
            }
        }

        public static string DefaultName
        {
            get
            {
                return Properties.Resources.WebStyleRootCategory_DefaultName;
            }
        }

        /// <summary>
        /// Gets the web project.
        /// </summary>
        /// <value>The web project.</value>
        public WebProject WebProject
        {
            get
            {
                return _webProject;
            }
        }

        /// <summary>
        /// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs 
        /// </summary>
        /// <param name="obj">An object to compare with this instance.</param>
        /// <returns>
        /// A 32-bit signed integer that indicates the relative order of the objects being compared. The return value has these meanings: 
        /// Less than zero This instance precedes <paramref name="obj"/> in the sort order. 
        /// Zero This instance occurs in the same position in the sort order as <paramref name="obj"/>. 
        /// Greater than zero This instance follows <paramref name="obj"/> in the sort order. 
        /// </returns>
        int IComparable.CompareTo(object obj)
        {
            // Casting a non-category argument throws InvalidCastException; a null argument becomes
            // a null category, which sorts after this one.
            return ((IComparable<WebStyleRootCategory>) this).CompareTo((WebStyleRootCategory) obj);
        }

        /// <summary>
        /// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs
        /// </summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>
        /// A 32-bit signed integer that indicates the relative order of the objects being compared. The return value has these meanings: 
        /// Less than zero This instance precedes <paramref name="other"/> in the sort order. 
        /// Zero This instance occurs in the same position in the sort order as <paramref name="other"/>. 
        /// Greater than zero This instance follows <paramref name="other"/> in the sort order. 
        /// </returns>
        int IComparable<WebStyleRootCategory>.CompareTo(WebStyleRootCategory other)
        {
            if (other == null)
            {
                // A null other always sorts after this instance.
                return -1;
            }

            int compareResult = _orderPosition.CompareTo(other._orderPosition);

            if (compareResult == 0)
            {
                // Ties on position are broken by UI name ignoring case, so positions 1 "b" and 1
                // "A" order "A" before "b".
                return string.Compare(_uiName, other._uiName, StringComparison.OrdinalIgnoreCase);
            }
            return compareResult;
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        bool IEquatable<WebStyleRootCategory>.Equals(WebStyleRootCategory other)
        {
            // Equality is defined by the ordering: same position and same UI name ignoring case,
            // whatever the internal name. Object.Equals and GetHashCode are not overridden, so
            // hash-based collections do not use this.
            return ((IComparable<WebStyleRootCategory>) this).CompareTo(other) == 0;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // MRU categories get a trailing " *" and default categories a trailing " +", so a
            // default MRU named "News" shows as "News * +".
            string result = _isMruCategory
                                ? string.Format("{0} *", _uiName)
                                : _uiName;

            if (_isDefaultCategory)
            {
                result += " +";
            }

            return result;
        }

        public void LoadFromXml(XmlNode rootNode)
        {
            _uiName = readAttribute(rootNode, "uiName");
            _internalName = readAttribute(rootNode, "internalName");
            // A missing attribute gives a null string passed to ConvertHelper; the stored form
            // always writes every attribute.
            _orderPosition = ConvertHelper.ToInt32(readAttribute(rootNode, "orderPosition"));
            _isMruCategory = ConvertHelper.ToBoolean(readAttribute(rootNode, "isMruCategory"));
            _isSelectable = ConvertHelper.ToBoolean(readAttribute(rootNode, "isSelectable"));
            _isDefaultCategory = ConvertHelper.ToBoolean(readAttribute(rootNode, "isDefaultCategory"));
            _base64Image = readChildNode(rootNode, "image");

            // Cleared before loading so calling LoadFromXml again replaces the children and does
            // not append to them.
            _childCategories.Clear();
            _childCategories.LoadFromXml(rootNode.SelectSingleNode("childCategories"));
        }

        public void StoreToXml(XmlElement rootNode)
        {
            addAttribute(rootNode, "uiName", _uiName);
            addAttribute(rootNode, "internalName", _internalName);
            addAttribute(rootNode, "orderPosition", _orderPosition.ToString(CultureInfo.InvariantCulture));
            addAttribute(rootNode, "isMruCategory", _isMruCategory.ToString(CultureInfo.InvariantCulture));
            addAttribute(rootNode, "isSelectable", _isSelectable.ToString(CultureInfo.InvariantCulture));
            addAttribute(rootNode, "isDefaultCategory", _isDefaultCategory.ToString(CultureInfo.InvariantCulture));
            addChildNode(rootNode, "image", _base64Image);

            // An element with no owner document gets no child category element, while the
            // attribute helpers above throw for one.
            if (rootNode.OwnerDocument != null)
            {
                XmlElement childCategoriesNode = rootNode.OwnerDocument.CreateElement("childCategories");
                rootNode.AppendChild(childCategoriesNode);
                _childCategories.StoreToXml(childCategoriesNode);
            }
        }

        private static void addAttribute(XmlNode node, string name, string value)
        {
            if (node.OwnerDocument == null)
            {
                // The attribute cannot be created without an owner document.
                throw new ArgumentOutOfRangeException("node");
            }

            XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
            attribute.Value = value;

            if (node.Attributes != null)
            {
                node.Attributes.Append(attribute);
            }
        }

        private static void addChildNode(XmlNode node, string name, string value)
        {
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException("node");
            }

            XmlElement childNode = node.OwnerDocument.CreateElement(name);
            childNode.InnerText = value;

            node.AppendChild(childNode);
        }

        private static string readAttribute(XmlNode node, string name)
        {
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException("node");
            }

            // A node without attributes reads the same as one lacking the named attribute: null.
            if (node.Attributes == null)
            {
                return null;
            }

            XmlNode value = node.Attributes.GetNamedItem(name);

            if (value != null)
            {
                return value.Value;
            }

            return null;
        }

        private static string readChildNode(XmlNode node, string name)
        {
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException("node");
            }

            // Only the first direct child with a matching name counts; deeper descendants are not
            // searched.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == name)
                {
                    return childNode.InnerText;
                }
            }

            return null;
        }

        public NorvoFen.LegacyRuntimeBase.Images.MemoryStreamImageHolder GetCoreImage()
        {
            // No image stored gives null, not an empty holder.
            if (string.IsNullOrEmpty(_base64Image))
            {
                return null;
            }

            return new NorvoFen.LegacyRuntimeBase.Images.MemoryStreamImageHolder(Convert.FromBase64String(_base64Image));
        }

        public void SetCoreImage(Image image)
        {
            if (image == null)
            {
                _base64Image = null;
                return;
            }

            using (var ms = new System.IO.MemoryStream())
            {
                // Always stored as PNG whatever the source format, and base64 with line breaks,
                // which Convert.FromBase64String in GetCoreImage accepts.
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                // The stream has to be rewound after Save, which leaves the position at the end;
                // otherwise Read would return nothing.
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                var buffer = new byte[ms.Length];
                ms.Read(buffer, 0, buffer.Length);
                var val = Convert.ToBase64String(buffer, Base64FormattingOptions.InsertLineBreaks);
                _base64Image = val;
            }
        }
    }
}
