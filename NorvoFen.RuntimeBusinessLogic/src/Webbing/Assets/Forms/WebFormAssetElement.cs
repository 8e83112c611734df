/*
 * Holds the settings of one field on a form (kind, name, size, default, fixed value list,
 * free-form attribute text and order position) and tracks the WebFormAsset that owns it.
 * LoadValues reads these settings from an XML node, and StoreValues writes them back as XML
 * attributes and child elements. The first Store call on an element with no ID adds it to its form
 * and gives it a random ID, and Delete removes it from the form again. In a read-only project,
 * Store and Delete return without doing anything. Sorting and equality both go through CompareTo,
 * and Clone/CopyFrom copy every field, including the ID.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using ZetaAsync;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Import;
using Ralvenor.EnterpriseLibrary.Common;
using XmlHelper = Ralvenor.VoyagerLibrary.Common.XmlHelper;
using ConvertHelper = Ralvenor.VoyagerLibrary.Common.ConvertHelper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms
{
	/// <summary>
	/// Sorting through IComparable and equality through IEquatable both end up in
	/// CompareTo(WebFormAssetElement), so the two stay consistent with each other.
	/// </summary>
	public class WebFormAssetElement : WebEntityBase, IOrderPosition, ICloneableExtended, IComparable, IComparable<WebFormAssetElement>, IEquatable<WebFormAssetElement>
	{
		#region Fields

		private string _attributes = null;
		private FormAssetElementType _elementType;
		private WebFormAsset _form = null;
		private int _height;
		/// <summary>
		/// A value of zero or less means the element has not been stored yet (see IsEmpty); Store
		/// or StoreValues replaces such a value with a random positive-or-any int from
		/// RandomHelper.
		/// </summary>
		private int _id;
		private bool _isMultiLine = false;
		private bool _isRequired = false;
		private string _name = null;
		private int _orderPosition = 0;
		private string _value = null;
		private int _width;
		/// <summary>
		/// Unlike the other string fields, which start as null, the default value starts as an
		/// empty string.
		/// </summary>
		private string _defaultValue = string.Empty;
		/// <summary>
		/// Holds the list entries read from the values/value children; CopyFrom gives each copy its
		/// own list.
		/// </summary>
		private List<string> _values = new List<string>();

		#endregion

		#region Constructors

		/// <summary>
		/// The form must not be null, because form.WebProject is read for the base constructor
		/// before anything else runs.
		/// </summary>
		public WebFormAssetElement(WebFormAsset form)
			: base(form.WebProject)
		{
			_form = form;
		}

		#endregion

		#region Properties

		public override bool IsEmpty
		{
			// Store uses this to decide whether the element still has to be added to its form.
			get { return _id <= 0; }
		}

		public WebFormAsset Form
		{
			// Outside code can assign the owning form but cannot read it back; only this class
			// reads it.
			private get { return _form; }
			set { _form = value; }
		}

		public int ID
		{
			get { return _id; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public FormAssetElementType ElementType
		{
			get { return _elementType; }
			set { _elementType = value; }
		}

		public string DefaultValue
		{
			get { return _defaultValue; }
			set { _defaultValue = value; }
		}

		public int Width
		{
			get { return _width; }
			set { _width = value; }
		}

		public int Height
		{
			get { return _height; }
			set { _height = value; }
		}

		public List<string> Values
		{
			get { return _values; }
			// Assigning this replaces the list reference itself, so the caller and the element
			// then share the same list.
			set { _values = value; }
		}

		public string Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public string Attributes
		{
			get { return _attributes; }
			set { _attributes = value; }
		}

		public bool IsMultiLine
		{
			get { return _isMultiLine; }
			set { _isMultiLine = value; }
		}

		public bool IsRequired
		{
			get { return _isRequired; }
			set { _isRequired = value; }
		}

		#endregion

		#region Public Methods

		public int CompareTo(object obj)
		{
			return CompareTo(obj as WebFormAssetElement);
		}

		public int CompareTo(WebFormAssetElement other)
		{
			// A null argument sorts after this element, and Equals(null) is false because -1 is
			// not 0.
			if (other == null)
				return -1;

			// Equal IDs mean the same element whatever the position; otherwise elements are
			// ordered by OrderPosition, then by ID.
			int result = _id.CompareTo(other._id);
			if (result == 0)
				return 0;

			// Example: element ID 5 at position 2 against ID 3 at position 2 gives equal
			// positions, so the IDs decide and the result is positive.
			result = OrderPosition.CompareTo(other.OrderPosition);

			return result != 0 ? result : _id.CompareTo(other._id);
		}

		/// <summary>
		/// Equality goes through CompareTo, so only elements with the same ID count as equal.
		/// </summary>
		public bool Equals(WebFormAssetElement other)
		{
			return (CompareTo(other) == 0);
		}

		#endregion

		#region IOrderPosition Members

		public int OrderPosition
		{
			get { return _orderPosition; }
			set { _orderPosition = value; }
		}

		/// <summary>
		/// The store goes through OrderPositionHelper.SafeStoreOrderPosition, which receives the
		/// full Store of this element as a delegate.
		/// </summary>
		public void StoreOrderPosition(ZetaAsync.OrderPositionStoreInformation information)
		{
			// The store runs through OrderPositionHelper, and the store information is passed on to
			// Store only when it is a StoreInformation, otherwise null.
			RuntimeBase.Model.OrderPositionHelper.SafeStoreOrderPosition(information,
				delegate()
				{
					this.Store(information.StoreInformation as StoreInformation);
				});
		}

		#endregion

		#region Methods

		public override void Store(StoreInformation storeInformation)
		{
			// In a read-only project nothing is stored and no error is raised.
			if (WebProject.IsReadOnly)
				return;

			// Store needs the owning form so that a new element can be registered with it.
			if (Form == null)
				throw new Exception(WebProjectImportResources.WebFormAssetElement_Store_Form_is_null);

			base.Store(storeInformation);

			// Form.AddElement is called while the element still has no ID. Only after that is the
			// random ID assigned, so IsEmpty becomes false and later Store calls skip this block.
			if (this.IsEmpty)
			{
				Form.AddElement(this);

				_id = RandomHelper.GetNextRandomNumberInt();
			}
		}

		public override void Delete(StoreInformation storeInformation)
		{
			if (WebProject.IsReadOnly)
				return;

			// The base delete runs first, and only then is the element removed from its form's
			// element list.
			base.Delete(storeInformation);
			Form.DeleteElement(this);
		}

		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			int enumValue;

			// The scalar settings are read only when the node has attributes. The type is read as
			// an int and cast to the enum, which matches the (int) value StoreValues writes.
			if (root.Attributes != null)
			{
				XmlHelper.ReadAttribute(out _id, root.Attributes["id"]);
				XmlHelper.ReadAttribute(out _name, root.Attributes["name"]);
				XmlHelper.ReadAttribute(out enumValue, root.Attributes["type"]);
				_elementType = (FormAssetElementType)enumValue;
				XmlHelper.ReadAttribute(out _orderPosition, root.Attributes["position"]);
				XmlHelper.ReadAttribute(out _width, root.Attributes["width"]);
				XmlHelper.ReadAttribute(out _height, root.Attributes["height"]);
				XmlHelper.ReadAttribute(out _isMultiLine, root.Attributes["multiline"]);
				XmlHelper.ReadAttribute(out _isRequired, root.Attributes["required"]);
			}

			// A missing defaultvalue, value or attributes child gives an empty string, not null.
			XmlNode eDefaultValue = root.SelectSingleNode("defaultvalue");
			_defaultValue = (eDefaultValue == null ? string.Empty : eDefaultValue.InnerText);

			XmlNode eValue = root.SelectSingleNode("value");
			_value = (eValue == null ? string.Empty : eValue.InnerText);

			XmlNode eAttributes = root.SelectSingleNode("attributes");
			_attributes = (eAttributes == null ? string.Empty : eAttributes.InnerText);

			// This matches only value elements nested inside values, whereas
			// SelectSingleNode("value") above matches only a direct child. Each entry's text is
			// added to _values in document order.
			XmlNodeList eListValues = root.SelectNodes("values/value");
			if (eListValues != null)
			{
				foreach (XmlNode eValue1 in eListValues)
				{
					_values.Add(eValue1.InnerText);
				}
			}

		}

		/// <summary>
		/// Output layout: attributes id, name, type, position, width, height, multiline and
		/// required; then child elements defaultvalue, attributes and value; then a values element
		/// with one value child per list entry. Booleans are written as "True" or "False".
		/// </summary>
		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);

			// Serialising an element that was never stored still gives it a random ID here, and
			// the element keeps that ID.
			if (_id <= 0)
				_id = RandomHelper.GetNextRandomNumberInt();

			root.SetAttribute("id", Convert.ToString(_id));
			root.SetAttribute("name", _name);
			root.SetAttribute("type", Convert.ToString((int) _elementType));
			root.SetAttribute("position", Convert.ToString(_orderPosition));
			root.SetAttribute("width", Convert.ToString(_width));
			root.SetAttribute("height", Convert.ToString(_height));
			root.SetAttribute("multiline", Convert.ToString(_isMultiLine));
			root.SetAttribute("required", Convert.ToString(_isRequired));

			// Child elements are written only when the node belongs to a document, because
			// CreateElement needs the owner document.
			if (root.OwnerDocument != null)
			{
				XmlElement eDefaultValue = root.OwnerDocument.CreateElement("defaultvalue");
				eDefaultValue.InnerText = _defaultValue;
				root.AppendChild(eDefaultValue);
			}

			if (root.OwnerDocument != null)
			{
				XmlElement eAttributes = root.OwnerDocument.CreateElement("attributes");
				eAttributes.InnerText = _attributes;
				root.AppendChild(eAttributes);
			}

			if (root.OwnerDocument != null)
			{
				XmlElement eValue = root.OwnerDocument.CreateElement("value");
				eValue.InnerText = _value;
				root.AppendChild(eValue);
			}

			if (root.OwnerDocument != null)
			{
				XmlElement eListValues = root.OwnerDocument.CreateElement("values");
				root.AppendChild(eListValues);

				foreach (string s in _values)
				{
					if (root.OwnerDocument == null)
						continue;

					XmlElement eValue = root.OwnerDocument.CreateElement("value");
					eListValues.AppendChild(eValue);

					eValue.InnerText = s;
				}
			}
		}

		public override string ToString()
		{
			// Returns null when no name has been set.
			return Name;
		}

		#endregion

		#region ICloneable Members

		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom(source, storeInformation);

			// base.CopyFrom runs even when the source is the same object; only the field copy
			// below is skipped.
			if (ReferenceEquals(this, source))
				return;

			WebFormAssetElement eSource = source as WebFormAssetElement;
			// A source of another WebObjectBase type copies only the base part.
			if (eSource == null)
				return;

			// The form and the ID are copied too, so a copy of a stored element compares equal to
			// its source and is not added to the form again by Store.
			this._form = eSource._form;
			this._id = eSource._id;
			this._name = eSource._name;
			this._elementType = eSource._elementType;
			this._defaultValue = eSource._defaultValue;
			this._width = eSource._width;
			this._height = eSource._height;
			// A new list is made so that changing Values on the copy leaves the source's list
			// unchanged.
			this._values = new List<string>(eSource._values);
			this._value = eSource._value;
			this._attributes = eSource._attributes;
			this._orderPosition = eSource._orderPosition;
			this._isMultiLine = eSource._isMultiLine;
			this._isRequired = eSource._isRequired;
		}


		public object Clone(StoreInformation storeInformation)
		{
			// The clone is created for the same form but not added to it; because CopyFrom copies
			// the ID, the clone is only empty if the source was empty.
			WebFormAssetElement eClone = new WebFormAssetElement(_form);
			eClone.CopyFrom(this, storeInformation);

			return eClone;
		}

		#endregion
	}
}
