/*
 * Represents one field of a form asset; it is not stored in a row of its own but as a field XML
 * element inside the owning form's FormFieldValues string. Its identity is the integer ID: zero or
 * less means no ID has been assigned yet, and a random one is given in Store or on the first
 * StoreValues. Comparison and equality look at the ID first and then at the order position, and
 * both the form's sorting and DeleteElement rely on this. Apart from the base calls, Store and
 * Delete add the element to, or remove it from, the owning form's list, and that form writes the
 * element out when it is stored.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Import;
using Ralvenor.VoyagerLibrary.Common;
using ZetaAsync;
using NorvoFen.LegacyRuntimeBase.App;
using ICloneableExtended = Ralvenor.EnterpriseLibrary.Common.ICloneableExtended;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms
{
    public class WebFormAssetElement : WebEntityBase, IComparable, IComparable<WebFormAssetElement>, IEquatable<WebFormAssetElement>, ICloneableExtended, IOrderPosition
    {
        private string _attributes;
        private string _defaultValue = string.Empty;
        private FormAssetElementType _elementType;
        /// <summary>
        /// Back-reference to the owning form; CopyFrom copies the source's reference, and the
        /// form's CopyFrom then points clones at the new form.
        /// </summary>
        private WebFormAsset _form;
        private int _height;
        private int _id;
        private bool _isMultiLine;
        private bool _isRequired;
        private string _name;
        private int _orderPosition;
        /// <summary>
        /// LoadValues appends to this list without clearing it first, so loading into an instance
        /// that already has values adds to them.
        /// </summary>
        private List<string> _values = new List<string>();
        private string _value;
        private int _width;

        public WebFormAssetElement(WebFormAsset form)
            : base(form.WebProject)
        {
            _form = form;
        }

        public override bool IsEmpty
        {
            // An ID of zero or less marks an element that has no ID yet; Store uses this to decide
            // whether to register it with the form.
            get { return _id <= 0; }
        }

        public WebFormAsset Form
        {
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

        #region IComparable<WebFormAssetElement> Members

        /// <summary>
        /// Any argument that is not an element becomes null, so this instance sorts before it.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo(obj as WebFormAssetElement);
        }

        /// <summary>
        /// Null sorts after every element. Equal IDs count as equal whatever the position, so
        /// Equals means same ID; different IDs are ordered by OrderPosition, then by ID.
        /// </summary>
        public int CompareTo(WebFormAssetElement other)
        {
            if (other == null)
            {
                return -1;
            }

            int result = _id.CompareTo(other._id);
            if (result == 0)
            {
                return 0;
            }

            // Example: A(ID 7, position 0) comes before B(ID 3, position 2); if both are at
            // position 1, the ID fallback puts B first.
            result = OrderPosition.CompareTo(other.OrderPosition);

            return result != 0 ? result : _id.CompareTo(other._id);
        }

        #endregion

        #region IEquatable<WebFormAssetElement> Members

        public bool Equals(WebFormAssetElement other)
        {
            // Two elements without IDs (both 0) count as equal here, whatever their other fields.
            return CompareTo(other) == 0;
        }

        #endregion

        #region IOrderPosition Members

        public int OrderPosition
        {
            get { return _orderPosition; }
            set { _orderPosition = value; }
        }

        public void StoreOrderPosition(OrderPositionStoreInformation information) => StoreOrderPosition(information.PostExecuteCallback, information.AsynchronousMode, information.UserValue);

        public void StoreOrderPosition(object postExecuteCallback,
                                       AsynchronousMode asynchronousMode,
                                       object outputInformation)
        {
            // outputInformation that is not a StoreInformation reaches Store as null; the delegate
            // goes to OrderPositionHelper together with the callback and mode, and that helper
            // decides how it runs.
            OrderPositionHelper.StoreFunctionDelegate storeFunction =
                () =>
                    Store(outputInformation as StoreInformation);

            OrderPositionHelper.SafeStoreOrderPosition(postExecuteCallback, asynchronousMode, outputInformation,
                                                       storeFunction
                );
        }

        #endregion

        public override void Store(StoreInformation storeInformation)
        {
            if (!WebProject.IsReadOnly)
            {
                // The missing-form check comes before base.Store, so nothing is stored for an
                // orphan element.
                if (Form == null)
                {
                    throw new Exception(WebProjectImportResources.WebFormAssetElement_Store_Form_is_null);
                }

                base.Store(storeInformation);
                // The element is added to the form before its ID is assigned, so the form's sort
                // runs while the ID is still 0, and the list is not sorted again after the random
                // ID is set.
                if (IsEmpty)
                {
                    Form.AddElement(this);
                    _id = RandomHelper.GetNextRandomNumber();
                }
            }
        }

        public override void Delete(StoreInformation storeInformation)
        {
            if (!WebProject.IsReadOnly)
            {
                base.Delete(storeInformation);
                // Removal from the form is by ID and happens after the base delete.
                Form.DeleteElement(this);
            }
        }

        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);
            int elementType;
            if (root.Attributes != null)
            {
                XmlHelper.ReadAttribute(out _id, root.Attributes["id"]);
                XmlHelper.ReadAttribute(out _name, root.Attributes["name"]);
                XmlHelper.ReadAttribute(out elementType, root.Attributes["type"]);
                // The integer is cast without a range check, so any number read becomes an enum
                // value.
                _elementType = (FormAssetElementType)elementType;
                XmlHelper.ReadAttribute(out _orderPosition, root.Attributes["position"]);
                XmlHelper.ReadAttribute(out _width, root.Attributes["width"]);
                XmlHelper.ReadAttribute(out _height, root.Attributes["height"]);
                XmlHelper.ReadAttribute(out _isMultiLine, root.Attributes["multiline"]);
                XmlHelper.ReadAttribute(out _isRequired, root.Attributes["required"]);
            }

            XmlNode defaultNode = root.SelectSingleNode("defaultvalue");
            // A missing child element gives an empty string rather than null.
            _defaultValue = defaultNode == null ? string.Empty : defaultNode.InnerText;
            // The relative path selects only a direct value child, not the value entries nested
            // under values.
            XmlNode valueNode = root.SelectSingleNode("value");
            _value = valueNode == null ? string.Empty : valueNode.InnerText;

            XmlNode attributesNode = root.SelectSingleNode("attributes");
            _attributes = attributesNode == null ? string.Empty : attributesNode.InnerText;

            // Each values/value entry is appended in document order.
            XmlNodeList valueNodes = root.SelectNodes("values/value");
            if (valueNodes != null)
            {
                foreach (XmlNode node in valueNodes)
                {
                    _values.Add(node.InnerText);
                }
            }
        }

        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);
            // An element without an ID gets one here, so serializing it changes the object.
            if (_id <= 0)
            {
                _id = RandomHelper.GetNextRandomNumber();
            }

            root.SetAttribute("id", Convert.ToString(_id));
            root.SetAttribute("name", _name);
            root.SetAttribute("type", Convert.ToString((int)_elementType));
            root.SetAttribute("position", Convert.ToString(_orderPosition));
            root.SetAttribute("width", Convert.ToString(_width));
            root.SetAttribute("height", Convert.ToString(_height));
            // Boolean fields are written with Convert.ToString, giving "True" or "False".
            root.SetAttribute("multiline", Convert.ToString(_isMultiLine));
            root.SetAttribute("required", Convert.ToString(_isRequired));
            // Child nodes are written only when the root has an owner document; otherwise only the
            // attributes are set.
            if (root.OwnerDocument != null)
            {
                XmlElement defaultNode = root.OwnerDocument.CreateElement("defaultvalue");
                defaultNode.InnerText = _defaultValue;
                root.AppendChild(defaultNode);
            }

            if (root.OwnerDocument != null)
            {
                XmlElement attributesNode = root.OwnerDocument.CreateElement("attributes");
                attributesNode.InnerText = _attributes;
                root.AppendChild(attributesNode);
            }

            if (root.OwnerDocument != null)
            {
                XmlElement valueNode = root.OwnerDocument.CreateElement("value");
                valueNode.InnerText = _value;
                root.AppendChild(valueNode);
            }

            if (root.OwnerDocument != null)
            {
                // The values wrapper is written even when the list is empty, and LoadValues reads
                // its entries back in the same order.
                XmlElement valuesNode = root.OwnerDocument.CreateElement("values");
                root.AppendChild(valuesNode);
                foreach (string value in _values)
                {
                    if (root.OwnerDocument != null)
                    {
                        XmlElement valueNode = root.OwnerDocument.CreateElement("value");
                        valuesNode.AppendChild(valueNode);
                        valueNode.InnerText = value;
                    }
                }
            }
        }

        public override string ToString()
        {
            return Name;
        }

        public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
        {
            base.CopyFrom(source, storeInformation);
            if (!ReferenceEquals(this, source))
            {
                WebFormAssetElement element = source as WebFormAssetElement;
                if (element != null)
                {
                    // The ID and form reference are copied, so a copy equals its source, and
                    // DeleteElement called with the copy removes the source's entry.
                    _form = element._form;
                    _id = element._id;
                    _name = element._name;
                    _elementType = element._elementType;
                    _defaultValue = element._defaultValue;
                    _width = element._width;
                    _height = element._height;
                    // The values list is copied into a new list, so later changes to one element
                    // do not show in the other.
                    _values = new List<string>(element._values);
                    _value = element._value;
                    _attributes = element._attributes;
                    _orderPosition = element._orderPosition;
                    _isMultiLine = element._isMultiLine;
                    _isRequired = element._isRequired;
                }
            }
        }

        #region ICloneableExtended Members

        public object Clone(StoreInformation storeInformation)
        {
            // The clone starts with the same form and ends up with the same ID through CopyFrom;
            // WebFormAsset.CopyFrom then points it at the new form.
            WebFormAssetElement wfae = new WebFormAssetElement(_form);
            wfae.CopyFrom(this, storeInformation);
            return wfae;
        }

        #endregion
    }
}
