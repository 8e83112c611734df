using System;
using System.Globalization;
using System.Xml;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles
{
    /// <summary>
    /// Sorts by order position, then by UI name ignoring case. Equality means both compare equal,
    /// not the same internal name.
    /// </summary>
    public class WebStyleChildCategory : IComparable, IComparable<WebStyleChildCategory>, IEquatable<WebStyleChildCategory>
    {
        string _internalName;
        bool _isDefaultChildCategory;
        int _orderPosition;
        string _uiName;

        public string UIName
        {
            get { return _uiName; }
            set { _uiName = value; }
        }

        public string InternalName
        {
            get { return _internalName; }
            set { _internalName = value; }
        }

        public int OrderPosition
        {
            get { return _orderPosition; }
            set { _orderPosition = value; }
        }

        public static string DefaultName
        {
            get { return RuntimeBusinessLogic.Properties.Resources.WebStyleChildCategory_DefaultName; }
        }

        public bool IsDefaultChildCategory
        {
            get { return _isDefaultChildCategory; }
            set { _isDefaultChildCategory = value; }
        }

        /// <summary>
        /// Throws InvalidCastException when obj is not a WebStyleChildCategory.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            return ((IComparable<WebStyleChildCategory>)this).CompareTo((WebStyleChildCategory)obj);
        }

        /// <summary> Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object. </summary>
        /// <param name="other"> An object to compare with this instance. </param>
        /// <returns> A signed number indicating the relative values of this instance and the parameter. </returns>
        int IComparable<WebStyleChildCategory>.CompareTo(WebStyleChildCategory other)
        {
            if (other == null)
            {
                // A null other sorts after this one.
                return -1;
            }

            var result = _orderPosition.CompareTo(other._orderPosition);
            if (result != 0)
            {
                return result;
            }

            return string.Compare(_uiName, other._uiName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Implemented only through the interface, with no matching GetHashCode, so hashed
        /// collections do not use it.
        /// </summary>
        bool IEquatable<WebStyleChildCategory>.Equals(WebStyleChildCategory other)
        {
            return ((IComparable<WebStyleChildCategory>)this).CompareTo(other) == 0;
        }

        /// <summary> Returns a <see cref="T:System.String" /> that represents this instance. </summary>
        /// <returns> A <see cref="T:System.String" /> that represents this instance. </returns>
        public override string ToString()
        {
            if (!_isDefaultChildCategory)
            {
                return _uiName;
            }

            // The " +" suffix marks the default category in lists.
            return _uiName + " +";
        }

        public void LoadFromXml(XmlNode childNode)
        {
            _uiName = readAttribute(childNode, "uiName");
            _internalName = readAttribute(childNode, "internalName");
            // A missing attribute gives null, which is converted to the helper's default.
            _orderPosition = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToInt32(readAttribute(childNode, "orderPosition"));
            _isDefaultChildCategory = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToBoolean(readAttribute(childNode, "isDefaultChildCategory"));
        }

        public void StoreToXml(XmlElement childNode)
        {
            addAttribute(childNode, "uiName", _uiName);
            addAttribute(childNode, "internalName", _internalName);
            addAttribute(childNode, "orderPosition", _orderPosition.ToString(CultureInfo.InvariantCulture));
            addAttribute(childNode, "isDefaultChildCategory", _isDefaultChildCategory.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary> Sets an attribute. </summary>
        /// <param name="node"> The node to set an attribute at. </param>
        /// <param name="name"> The name. </param>
        /// <param name="value"> The value. </param>
        static void addAttribute(XmlNode node, string name, string value)
        {
            // The node must belong to a document, because the attribute is created by that
            // document.
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException("node");
            }

            var attr = node.OwnerDocument.CreateAttribute(name);
            attr.Value = value;

            // An attribute with the same name is replaced, so storing twice keeps one value.
            if (node.Attributes != null)
            {
                node.Attributes.Append(attr);
            }
        }

        /// <summary> Reads an attribute. </summary>
        /// <param name="node"> The node to read an attribute from. </param>
        /// <param name="name"> The name. </param>
        static string readAttribute(XmlNode node, string name)
        {
            // Demands an owner document, like addAttribute, even though reading needs none.
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException("node");
            }

            if (node.Attributes == null)
            {
                return null;
            }

            var attribute = node.Attributes.GetNamedItem(name);
            if (attribute != null)
            {
                return attribute.Value;
            }

            return null;
        }
    }
}
