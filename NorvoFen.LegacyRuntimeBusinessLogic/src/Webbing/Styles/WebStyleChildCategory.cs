/*
 * Models a named child category of a style and a list of such categories. Categories sort by
 * OrderPosition, then by UI name ignoring case. IEquatable equality uses that same comparison, so
 * equal position and name compare equal whatever the internal names are. The list loads each
 * childCategory element into a new category and sorts after loading; storing writes one element
 * per item.
 */
using System;
using System.Globalization;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using System.Collections.Generic;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles
{
	public class WebStyleChildCategory : IComparable, IComparable<WebStyleChildCategory>, IEquatable<WebStyleChildCategory>
	{
		#region Fields

		private string _internalName;
		private bool _isDefaultChildCategory;
		private int _orderPosition;
		private string _uiName;

		#endregion

		#region Properties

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
			get { return Resources.WebStyleChildCategory_DefaultName; }
		}

		public bool IsDefaultChildCategory
		{
			get { return _isDefaultChildCategory; }
			set { _isDefaultChildCategory = value; }
		}

		#endregion

		#region IComparable Members

		int IComparable.CompareTo(object obj)
		{
			// A non-null argument of another type throws InvalidCastException from the cast.
			return ((IComparable<WebStyleChildCategory>)this).CompareTo((WebStyleChildCategory)obj);
		}

		#endregion

		#region IComparable<WebStyleChildCategory> Members

		int IComparable<WebStyleChildCategory>.CompareTo(WebStyleChildCategory other)
		{
			// A null other sorts after this instance.
			if (other == null)
			{
				return -1;
			}

			int compare = _orderPosition.CompareTo(other._orderPosition);
			// For example, two categories at position 2 named 'beta' and 'Alpha' give a positive
			// result here, so Alpha comes first.
			return compare != 0 ? compare : String.Compare(_uiName, other._uiName, StringComparison.OrdinalIgnoreCase);
		}

		#endregion

		#region IEquatable<WebStyleChildCategory> Members

		bool IEquatable<WebStyleChildCategory>.Equals(WebStyleChildCategory other)
		{
			// Equals(object) and GetHashCode are not overridden, so hash-based collections still
			// use reference identity.
			return ((IComparable<WebStyleChildCategory>)this).CompareTo(other) == 0;
		}

		#endregion

		#region Public Methods

		public override string ToString()
		{
			// The default category is shown with ' +' appended, e.g. 'Main +'.
			return !_isDefaultChildCategory ? _uiName : string.Format("{0} +", _uiName);
		}

		#endregion

		#region Loading and Storing to XML

		public void LoadFromXml(XmlNode childNode)
		{
			_uiName = readAttribute(childNode, "uiName");
			_internalName = readAttribute(childNode, "internalName");
			_orderPosition = ConvertHelper.ToInt32(readAttribute(childNode, "orderPosition"));
			_isDefaultChildCategory = ConvertHelper.ToBoolean(readAttribute(childNode, "isDefaultChildCategory"));
		}

		public void StoreToXml(XmlElement childNode)
		{
			addAttribute(childNode, "uiName", _uiName);
			addAttribute(childNode, "internalName", _internalName);
			addAttribute(childNode, "orderPosition", _orderPosition.ToString(CultureInfo.InvariantCulture));
			addAttribute(childNode, "isDefaultChildCategory", _isDefaultChildCategory.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Throws ArgumentOutOfRangeException when the node belongs to no document, because the
		/// attribute must be created by that document. A node without an attribute collection
		/// silently gets nothing.
		/// </summary>
		private static void addAttribute(XmlNode node, string name, string value)
		{
			if (node.OwnerDocument == null)
			{
				throw new ArgumentOutOfRangeException("node");
			}
			var attr = node.OwnerDocument.CreateAttribute(name);
			attr.Value = value;
			if (node.Attributes != null)
			{
				node.Attributes.Append(attr);
			}
		}

		/// <summary>
		/// Returns null for a missing attribute or for a node with no attribute collection; a node
		/// with no owner document throws as in addAttribute.
		/// </summary>
		private static string readAttribute(XmlNode node, string name)
		{
			if (node.OwnerDocument == null)
			{
				throw new ArgumentOutOfRangeException("node");
			}
			if (node.Attributes == null)
			{
				return null;
			}
			var childNode = node.Attributes.GetNamedItem(name);
			return childNode != null ? childNode.Value : null;
		}

		#endregion
	}


	public class WebStyleChildCategoryCollection : List<WebStyleChildCategory>
	{
		#region Public Methods

		public void LoadFromXml(XmlNode childCategoriesNode)
		{
			if (childCategoriesNode != null)
			{
				// Only direct children named childCategory are read; a null node leaves the list
				// unchanged.
				var childNodeList = childCategoriesNode.SelectNodes("childCategory");
				if (childNodeList != null)
				{
					foreach (XmlNode childNode in childNodeList)
					{
						var childCategory = new WebStyleChildCategory();
						childCategory.LoadFromXml(childNode);
						Add(childCategory);
					}
					// New items are appended to any existing ones, and all of them are sorted
					// together.
					Sort();
				}
			}
		}

		public void StoreToXml(XmlElement childCategoriesNode)
		{
			if (Count > 0)
			{
				foreach (var childCategory in this)
				{
					if (childCategoriesNode.OwnerDocument != null)
					{
						var childNode = childCategoriesNode.OwnerDocument.CreateElement("childCategory");
						childCategoriesNode.AppendChild(childNode);
						childCategory.StoreToXml(childNode);
					}
				}
			}
		}

		#endregion

		#region Get By

		/// <summary>
		/// Linear search by internal name, ignoring case. The first match wins, and null or empty
		/// input returns null.
		/// </summary>
		public WebStyleChildCategory GetByInternalName(string internalName)
		{
			if (string.IsNullOrEmpty(internalName))
			{
				return null;
			}
			foreach (var item in this)
			{
				if (string.Compare(item.InternalName, internalName, StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					return item;
				}
			}
			return null;
		}

		#endregion
	}
}
