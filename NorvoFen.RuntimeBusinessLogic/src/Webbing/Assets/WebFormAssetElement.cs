/*
 * Models one field of a web form asset and saves it as XML, with scalar settings as attributes and
 * texts as child elements. LoadValues and StoreValues are the read and write halves of that same
 * format, and they store the element type as its integer value. Store and Delete do anything only
 * on writable projects, and they add the element to or remove it from its owning form. An ID of
 * zero or less marks an element that has not yet been stored. Elements sort by order position and
 * then by ID, and they count as equal only when their IDs match.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Ralvenor.EnterpriseLibrary.Common;
using ZetaAsync;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Import;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
	public class WebFormAssetElement : WebEntityBase, IOrderPosition, ICloneableExtended, IComparable, IComparable<WebFormAssetElement>, IEquatable<WebFormAssetElement>
	{
		private WebFormAsset _form;

		private int _id;

		private string _name;

		private FormAssetElementType _elementType;

		private string _defaultValue = string.Empty;

		private int _width;

		private int _height;

		private List<string> _values = new List<string>();

		private string _value;

		private string _attributes;

		private int _orderPosition;

		private bool _isMultiLine;

		private bool _isRequired;

		/// <summary>
		/// The form must not be null, because its WebProject is read for the base constructor
		/// before the field is set.
		/// </summary>
		public WebFormAssetElement(WebFormAsset form) : base(form.WebProject)
		{
			this._form = form;
		}

		public override void Store(OutputInformation outputInformation)
		{
			if (!base.WebProject.IsReadOnly)
			{
				if (this.Form == null)
				{
					throw new Exception(WebProjectImportResources.WebFormAssetElement_Store_Form_is_null);
				}
				base.Store(outputInformation);
				// IsEmpty means the ID is still zero or less, so this branch runs only on the
				// first store. The element is added to the form before it receives its ID.
				if (base.IsEmpty)
				{
					this.Form.AddElement(this);
					this._id = RandomHelper.GetNextRandomNumberInt();
				}
			}
		}

		public override void Delete(OutputInformation outputInformation)
		{
			if (!base.WebProject.IsReadOnly)
			{
				// The base deletion runs before the element is taken out of its form.
				base.Delete(outputInformation);
				this.Form.DeleteElement(this);
			}
		}

		public override void LoadValues(XmlNode root)
		{
			// This reads the format written by StoreValues. A missing child element becomes an
			// empty string.
			base.LoadValues(root);
			if (root.Attributes != null)
			{
				XmlHelper.ReadAttribute(out this._id, root.Attributes["id"]);
				XmlHelper.ReadAttribute(out this._name, root.Attributes["name"]);
				int num;
				XmlHelper.ReadAttribute(out num, root.Attributes["type"]);
				// The integer is cast without a range check, so an unknown number becomes an
				// undefined FormAssetElementType value.
				this._elementType = (FormAssetElementType)num;
				XmlHelper.ReadAttribute(out this._orderPosition, root.Attributes["position"]);
				XmlHelper.ReadAttribute(out this._width, root.Attributes["width"]);
				XmlHelper.ReadAttribute(out this._height, root.Attributes["height"]);
				XmlHelper.ReadAttribute(out this._isMultiLine, root.Attributes["multiline"]);
				XmlHelper.ReadAttribute(out this._isRequired, root.Attributes["required"]);
			}
			XmlNode xmlNode = root.SelectSingleNode("defaultvalue");
			this._defaultValue = ((xmlNode == null) ? string.Empty : xmlNode.InnerText);
			XmlNode xmlNode2 = root.SelectSingleNode("value");
			this._value = ((xmlNode2 == null) ? string.Empty : xmlNode2.InnerText);
			XmlNode xmlNode3 = root.SelectSingleNode("attributes");
			this._attributes = ((xmlNode3 == null) ? string.Empty : xmlNode3.InnerText);
			// Entries are appended to whatever Values already holds, because the list is not
			// cleared first.
			XmlNodeList xmlNodeList = root.SelectNodes("values/value");
			if (xmlNodeList != null)
			{
				foreach (XmlNode xmlNode4 in xmlNodeList)
				{
					this._values.Add(xmlNode4.InnerText);
				}
			}
		}

		/// <summary>
		/// Booleans are written through Convert.ToString, which gives "True" or "False". For
		/// example, ID 7 at position 3 becomes id="7" position="3".
		/// </summary>
		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);
			// An element without a valid ID gets one here, so saving also makes IsEmpty false.
			if (this._id <= 0)
			{
				this._id = RandomHelper.GetNextRandomNumberInt();
			}
			root.SetAttribute("id", Convert.ToString(this._id));
			root.SetAttribute("name", this._name);
			root.SetAttribute("type", Convert.ToString((int)this._elementType));
			root.SetAttribute("position", Convert.ToString(this._orderPosition));
			root.SetAttribute("width", Convert.ToString(this._width));
			root.SetAttribute("height", Convert.ToString(this._height));
			root.SetAttribute("multiline", Convert.ToString(this._isMultiLine));
			root.SetAttribute("required", Convert.ToString(this._isRequired));
			if (root.OwnerDocument != null)
			{
				XmlElement xmlElement = root.OwnerDocument.CreateElement("defaultvalue");
				xmlElement.InnerText = this._defaultValue;
				root.AppendChild(xmlElement);
			}
			if (root.OwnerDocument != null)
			{
				XmlElement xmlElement2 = root.OwnerDocument.CreateElement("attributes");
				xmlElement2.InnerText = this._attributes;
				root.AppendChild(xmlElement2);
			}
			if (root.OwnerDocument != null)
			{
				XmlElement xmlElement3 = root.OwnerDocument.CreateElement("value");
				xmlElement3.InnerText = this._value;
				root.AppendChild(xmlElement3);
			}
			// Each list entry becomes a value child under values, which is the path LoadValues
			// reads back. The direct value child that holds Value stays separate, because
			// SelectSingleNode("value") looks only at direct children.
			if (root.OwnerDocument != null)
			{
				XmlElement xmlElement4 = root.OwnerDocument.CreateElement("values");
				root.AppendChild(xmlElement4);
				foreach (string current in this._values)
				{
					if (root.OwnerDocument != null)
					{
						XmlElement xmlElement5 = root.OwnerDocument.CreateElement("value");
						xmlElement4.AppendChild(xmlElement5);
						xmlElement5.InnerText = current;
					}
				}
			}
		}

		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// Zero or a negative ID counts as not yet stored.
		/// </summary>
		public override bool IsEmpty
		{
			get
			{
				return this._id <= 0;
			}
		}

		/// <summary>
		/// The getter is private, so outside code can replace the owning form but cannot read it.
		/// </summary>
		public WebFormAsset Form
		{
			private get
			{
				return this._form;
			}
			set
			{
				this._form = value;
			}
		}

		public int ID
		{
			get
			{
				return this._id;
			}
		}

		public string Name
		{
			get
			{
				return this._name;
			}
			set
			{
				this._name = value;
			}
		}

		public FormAssetElementType ElementType
		{
			get
			{
				return this._elementType;
			}
			set
			{
				this._elementType = value;
			}
		}

		public string DefaultValue
		{
			get
			{
				return this._defaultValue;
			}
			set
			{
				this._defaultValue = value;
			}
		}

		public int Width
		{
			get
			{
				return this._width;
			}
			set
			{
				this._width = value;
			}
		}

		public int Height
		{
			get
			{
				return this._height;
			}
			set
			{
				this._height = value;
			}
		}

		/// <summary>
		/// The setter keeps the caller's list itself, not a copy, so later changes the caller makes
		/// show up here.
		/// </summary>
		public List<string> Values
		{
			get
			{
				return this._values;
			}
			set
			{
				this._values = value;
			}
		}

		public string Value
		{
			get
			{
				return this._value;
			}
			set
			{
				this._value = value;
			}
		}

		public string Attributes
		{
			get
			{
				return this._attributes;
			}
			set
			{
				this._attributes = value;
			}
		}

		public bool IsMultiLine
		{
			get
			{
				return this._isMultiLine;
			}
			set
			{
				this._isMultiLine = value;
			}
		}

		public bool IsRequired
		{
			get
			{
				return this._isRequired;
			}
			set
			{
				this._isRequired = value;
			}
		}

		public int OrderPosition
		{
			get
			{
				return this._orderPosition;
			}
			set
			{
				this._orderPosition = value;
			}
		}

		/// <summary>
		/// Every field is copied, including ID and form, so the copy compares equal to its source.
		/// Values is copied into a new list, so the two elements do not share it. Copying from
		/// itself or from another type runs only the base copy.
		/// </summary>
		public override void CopyFrom(WebObjectBase source, OutputInformation outputInformation)
		{
			base.CopyFrom(source, outputInformation);
			if (this != source)
			{
				WebFormAssetElement webFormAssetElement = source as WebFormAssetElement;
				if (webFormAssetElement != null)
				{
					this._form = webFormAssetElement._form;
					this._id = webFormAssetElement._id;
					this._name = webFormAssetElement._name;
					this._elementType = webFormAssetElement._elementType;
					this._defaultValue = webFormAssetElement._defaultValue;
					this._width = webFormAssetElement._width;
					this._height = webFormAssetElement._height;
					this._values = new List<string>(webFormAssetElement._values);
					this._value = webFormAssetElement._value;
					this._attributes = webFormAssetElement._attributes;
					this._orderPosition = webFormAssetElement._orderPosition;
					this._isMultiLine = webFormAssetElement._isMultiLine;
					this._isRequired = webFormAssetElement._isRequired;
				}
			}
		}

		/// <summary>
		/// Queues a call to Store on the thread pool. Store saves the whole element, not just its
		/// position. threadPoolManager must be a ThreadPoolManager or the cast throws, while an
		/// outputInformation of the wrong type becomes null.
		/// </summary>
		public void StoreOrderPosition(object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object outputInformation)
		{
			((ThreadPoolManager)threadPoolManager).QueueWorkItem(asynchronousMode, delegate(ThreadQueueWorkItemCallbackParameters callbackParameters)
			{
				this.Store(outputInformation as OutputInformation);
			}, ThreadPoolManager.MakePostExecuteCallback(postExecuteCallback));
		}

		public object Clone(OutputInformation outputInformation)
		{
			// The clone shares the form and takes the same ID, so Equals reports it equal to the
			// original.
			WebFormAssetElement webFormAssetElement = new WebFormAssetElement(this._form);
			webFormAssetElement.CopyFrom(this, outputInformation);
			return webFormAssetElement;
		}

		public int CompareTo(object obj)
		{
			// An argument that is not an element becomes null, and this element then sorts before
			// it.
			return this.CompareTo(obj as WebFormAssetElement);
		}

		public int CompareTo(WebFormAssetElement other)
		{
			if (other == null)
			{
				return -1;
			}
			// Elements with the same ID compare equal whatever their position; otherwise they are
			// ordered by OrderPosition and then by ID, so different elements never compare 0.
			int num = this._id.CompareTo(other._id);
			if (num == 0)
			{
				return 0;
			}
			// Example: ID 5 at position 2 against ID 9 at position 1 returns 1, so ID 9 sorts
			// first. At equal positions the smaller ID comes first.
			num = this.OrderPosition.CompareTo(other.OrderPosition);
			if (num == 0)
			{
				num = this._id.CompareTo(other._id);
			}
			return num;
		}

		/// <summary>
		/// Equality follows CompareTo, so only elements with the same ID count as equal.
		/// </summary>
		public bool Equals(WebFormAssetElement other)
		{
			return this.CompareTo(other) == 0;
		}
	}
}
