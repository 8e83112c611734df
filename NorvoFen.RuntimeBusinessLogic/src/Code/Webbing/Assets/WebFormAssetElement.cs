/*
 * Represents one element of a WebFormAsset and is persisted as XML: scalar settings become
 * attributes and the text values become child elements. Its identity is an int id. A non-positive
 * id means the element is empty (not yet stored), and both Store and StoreValues give it a random
 * id in that case. Store also registers the element with its form the first time it is saved, and
 * Delete removes it again. Sorting uses OrderPosition and then the id, equality uses the id alone,
 * and Clone goes through CopyFrom.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Data.Common;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Runtime;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Collections;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Items;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.SyntaxModel;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Templates;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.HTML;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.RuntimeConfig;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Resources;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.MediaObjects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Syniverse;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.BusinessLogics;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Files;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Collections.Mount;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Aspects;
using NorvoFen.RuntimeBusinessLogic.Helpers;

using Zeta.EnterpriseLibrary.Common;

using Zeta.EnterpriseLibrary.Windows.Sorting;

using NorvoFen.RuntimeBase.Code;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.ThreadPooling;

using NorvoFen.RuntimeBusinessLogic.Code.Gui.Designers.Items;
using Zeta.EnterpriseLibrary.Common.IO;

using Zeta.EnterpriseLibrary.Data.Common.Schema;

using Zeta.EnterpriseLibrary.Data.Base;

using Zeta.EnterpriseLibrary.Data;



namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
	public class WebFormAssetElement : WebEntityBase, IOrderPosition, ICloneable, IComparable, IComparable<WebFormAssetElement>, IEquatable<WebFormAssetElement>
	{
		//
		// methods
		//

		public WebFormAssetElement(WebFormAsset form)
			: base(form.WebProject)
		{
			// base(form.WebProject) runs first, so a null form fails before this assignment.
			this._form = form;
		}

		/// <summary>
		/// Because the id is assigned only after AddElement, each element is added to its form
		/// once: later calls find IsEmpty false. If StoreValues has already assigned an id, Store
		/// skips AddElement.
		/// </summary>
		public override void Store()
		{
			base.Store();

			if (this.IsEmpty)
			{
				Form.AddElement(this);

				this._id = DBObjectBase.GetNextRandomNumber();			// the random id may be a problem if there are many objects
			}
		}

		/// <summary>
		/// The base delete runs before the element is removed from its form.
		/// </summary>
		public override void Delete()
		{
			base.Delete();

			Form.DeleteElement(this);
		}

		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			XmlHelper.ReadAttribute(out _id, root.Attributes["id"]);
			XmlHelper.ReadAttribute(out _name, root.Attributes["name"]);
			int type;
			XmlHelper.ReadAttribute(out type, root.Attributes["type"]);
			// The integer is cast without validation, so a number outside FormAssetElementType is
			// kept as is.
			_elementType = (FormAssetElementType)type;
			XmlHelper.ReadAttribute(out _orderPosition, root.Attributes["position"]);
			XmlHelper.ReadAttribute(out _width, root.Attributes["width"]);
			XmlHelper.ReadAttribute(out _height, root.Attributes["height"]);
			XmlHelper.ReadAttribute(out _isMultiLine, root.Attributes["multiline"]);
			XmlHelper.ReadAttribute(out _isRequired, root.Attributes["required"]);

			{
				XmlNode xmlNode = root.SelectSingleNode("defaultvalue");
				// A missing child element yields an empty string.
				_defaultValue = xmlNode == null ? string.Empty : xmlNode.InnerText;

				if (_defaultValue == null)
					_defaultValue = string.Empty;
			}
			{
				XmlNode xmlNode = root.SelectSingleNode("value");
				_value = xmlNode == null ? string.Empty : xmlNode.InnerText;

				if (_value == null)
					_value = string.Empty;
			}
			{
				XmlNode xmlNode = root.SelectSingleNode("attributes");
				_attributes = xmlNode == null ? string.Empty : xmlNode.InnerText;

				if (_attributes == null)
					_attributes = string.Empty;
			}
			{
				// Entries are appended to whatever _values already holds; the list is not cleared
				// first.
				XmlNodeList xmlNodeList = root.SelectNodes("values/value");
				foreach (XmlNode xmlNode in xmlNodeList)
				{
					_values.Add(xmlNode.InnerText);
				}
			}
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);

			// Serializing a new element gives it an id here, which makes IsEmpty false from then
			// on.
			if (this._id <= 0)
			{
				this._id = DBObjectBase.GetNextRandomNumber();			// the random id may be a problem if there are many objects
			}
			root.SetAttribute("id", Convert.ToString(_id));
			root.SetAttribute("name", _name);
			root.SetAttribute("type", Convert.ToString((int)_elementType));
			root.SetAttribute("position", Convert.ToString(_orderPosition));
			root.SetAttribute("width", Convert.ToString(_width));
			root.SetAttribute("height", Convert.ToString(_height));
			// Convert.ToString on a bool writes "True" or "False".
			root.SetAttribute("multiline", Convert.ToString(_isMultiLine));
			root.SetAttribute("required", Convert.ToString(_isRequired));

			{
				XmlElement root2 = root.OwnerDocument.CreateElement("defaultvalue");
				root2.InnerText = _defaultValue;
				root.AppendChild(root2);
			}
			{
				XmlElement root2 = root.OwnerDocument.CreateElement("attributes");
				root2.InnerText = _attributes;
				root.AppendChild(root2);
			}
			{
				XmlElement root2 = root.OwnerDocument.CreateElement("value");
				root2.InnerText = _value;
				root.AppendChild(root2);
			}

			{
				// Each list entry becomes a "value" child under "values", the same path LoadValues
				// reads with "values/value".
				XmlElement root2 = root.OwnerDocument.CreateElement("values");
				root.AppendChild(root2);

				foreach (string sValue in _values)
				{
					XmlElement root3 = root.OwnerDocument.CreateElement("value");
					root2.AppendChild(root3);
					root3.InnerText = sValue;
				}
			}
		}

		public override bool IsEmpty
		{
			get
			{
				// Zero and negative ids both count as empty.
				return _id <= 0;
			}
		}

		//
		// properties
		//

		private WebFormAsset _form;
		public WebFormAsset Form
		{
			get
			{
				return _form;
			}
			set
			{
				_form = value;
			}
		}

		private int _id;
		/// <summary>
		/// The id is set only by Store, StoreValues, LoadValues and CopyFrom.
		/// </summary>
		public int ID
		{
			get
			{
				return _id;
			}
			// no set here, use Random class for creation
		}

		private string _name;
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		private FormAssetElementType _elementType;
		public FormAssetElementType ElementType
		{
			get
			{
				return _elementType;
			}
			set
			{
				_elementType = value;
			}
		}

		private string _defaultValue = String.Empty;
		public string DefaultValue
		{
			get
			{
				return _defaultValue;
			}
			set
			{
				_defaultValue = value;
			}
		}

		private int _width;
		public int Width
		{
			get
			{
				return _width;
			}
			set
			{
				_width = value;
			}
		}

		private int _height;
		public int Height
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

		/// <summary>
		/// The setter replaces the list reference, so callers may share the list they pass in.
		/// </summary>
		private List<string> _values = new List<string>();
		public List<string> Values
		{
			get
			{
				return _values;
			}
			set
			{
				_values = value;
			}
		}

		private string _value;
		public string Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}

		private string _attributes;
		public string Attributes
		{
			get
			{
				return _attributes;
			}
			set
			{
				_attributes = value;
			}
		}

		private bool _isMultiLine;
		public bool IsMultiLine
		{
			get
			{
				return _isMultiLine;
			}
			set
			{
				_isMultiLine = value;
			}
		}
		private bool _isRequired;
		public bool IsRequired
		{
			get
			{
				return _isRequired;
			}
			set
			{
				_isRequired = value;
			}
		}

		/// <summary>
		/// The form reference and the id are copied too, so the copy compares equal to its source.
		/// _values is copied into a new list so the two objects never share it. Copying an object
		/// onto itself is skipped.
		/// </summary>
		public override void CopyFrom(DBObjectBase source)
		{
			base.CopyFrom(source);

			if (this != source)
			{
				WebFormAssetElement obj = source as WebFormAssetElement;
				if (obj != null)
				{
					this._form = obj._form;
					this._id = obj._id;
					this._name = obj._name;
					this._elementType = obj._elementType;
					this._defaultValue = obj._defaultValue;
					this._width = obj._width;
					this._height = obj._height;
					this._values = new List<string>(obj._values);
					this._value = obj._value;
					this._attributes = obj._attributes;
					this._orderPosition = obj._orderPosition;
					this._isMultiLine = obj._isMultiLine;
					this._isRequired = obj._isRequired;
				}
			}
		}

		#region IOrderPosition Member

		private int _orderPosition;
		/// <summary>
		/// Gets or sets the OrderPosition property value (Order Position).
		/// </summary>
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
		/// Only asynchronousMode is used; threadPoolManager, postExecuteCallback and userValue are
		/// ignored. The queued work runs the full Store, not just the position.
		/// </summary>
		public void StoreOrderPosition(object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue)
		{
			Host.Current.ThreadPoolManager.QueueWorkItem(asynchronousMode, delegate(ThreadQueueWorkItemCallbackParameters context)
			{
				this.Store();
			});
		}
		#endregion

		#region ICloneable Member

		/// <summary>
		/// The clone keeps the same form and id, so Equals(clone) is true.
		/// </summary>
		public object Clone()
		{
			WebFormAssetElement retValue = new WebFormAssetElement(_form);
			retValue.CopyFrom(this);
			return retValue;
		}

		#endregion

		#region IComparable Members

		/// <summary>
		/// An argument that is not a WebFormAssetElement becomes null, which returns -1.
		/// </summary>
		public int CompareTo(object obj)
		{
			return CompareTo(obj as WebFormAssetElement);
		}

		/// <summary>
		/// Equal ids mean equal; otherwise the order is by OrderPosition and then by id, so two
		/// different ids never compare as 0.
		/// </summary>
		public int CompareTo(WebFormAssetElement other)
		{
			if (other == null)
				return -1;
			int cmpValue;

			cmpValue = this._id.CompareTo(other._id);
			if (cmpValue == 0)
				return 0;

			// For example, A (id 7, position 1) and B (id 3, position 2) have different ids, and
			// position 1 < 2 gives -1, so A sorts first despite its larger id.
			cmpValue = this.OrderPosition.CompareTo(other.OrderPosition);
			if (cmpValue != 0)
				return cmpValue;

			return this._id.CompareTo(other._id);
		}

		#endregion

		#region IEquatable<T> Member

		public bool Equals(WebFormAssetElement other)
		{
			// Equality means equal ids, and a null argument gives false because CompareTo returns
			// -1.
			return this.CompareTo(other) == 0;
		}

		#endregion
	}
}
