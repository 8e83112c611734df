/*
 * Defines the abstract field definition that a web style is built from. Each definition holds its
 * ID, names, label, validation texts, layout flags and width, and it may own nested child
 * definitions that form a tree. LoadValues and StoreValues map this state to and from an XML
 * element, recursing into children under a styles/style path. Store, Delete and StoreOrderPosition
 * add or remove the definition in its parent's child list or, for top-level ones, in the owning
 * style. An ID of zero or less marks a definition that has not been registered yet, and
 * registration or saving assigns a random ID. Siblings are ordered by OrderPosition, and
 * subclasses supply type-specific heights, formatting and property grid providers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using ZetaAsync;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Hierarchy;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    /// <summary>
    /// This class is the base class for by far all field definitions used in the editor.
    /// </summary>
    public abstract class WebStyleFieldDefinitionBase : WebEntityBase, IComparable, IComparable<WebStyleFieldDefinitionBase>, IEquatable<WebStyleFieldDefinitionBase>, IOrderPosition, IHierarchy, IWebStyleFieldDefinitionBase
    {
        /// <summary>
        /// These are the nested definitions owned by this one, and each of them has Parent pointing
        /// here. AddFieldDefinition re-sorts the list after every add, while LoadValues keeps
        /// document order.
        /// </summary>
        private readonly List<WebStyleFieldDefinitionBase> _children = new List<WebStyleFieldDefinitionBase>();
        /// <summary>
        /// The type is fixed at construction and is the key for StyleFieldTypeInformationAttribute,
        /// which supplies the type title, the .NET type and the XML type string.
        /// </summary>
        private readonly StyleFieldType _fieldType;
        private readonly WebStyleBase _style;

        private string _defaultValue;
        private string _displayName;
        private string _emptyValueText;
        private string _helpText;
        private bool _hideLabel;
        /// <summary>
        /// A value of zero or less means not yet registered (see IsEmpty); it is replaced by a
        /// random number on load, on save or when the definition is added to a parent.
        /// </summary>
        private int _id;
        private bool _ignoreForSimilarComparison;
        private bool _includeInSearchIndex;
        private bool _includeInSpellCheck;
        private bool _isInvisible;
        private bool _isRequired;
        private bool _isRequiredOnlyWhenHeadlineIsEmpty;
        /// <summary>
        /// This is the persisted label text and falls back to _name on load; the Label property
        /// does not read it but computes from _displayName and _name.
        /// </summary>
        private string _label;
        private string _name;
        private bool _occupyLabelSpace;
        /// <summary>
        /// This is the sort key among siblings; ties are broken by ID in CompareTo but by name in
        /// SortFieldDefinitions.
        /// </summary>
        private int _orderPosition;
        private string _subTypeString;
        private bool _treatAsSingleLine;
        private bool _treatHeightAsPixel;
        private string _userInfoText;
        private string _validation;
        private string _validationFlags;
        private double _width;

        /// <summary>
        /// style must not be null, because its WebProject is read before the body runs, so a null
        /// style throws NullReferenceException.
        /// </summary>
        protected WebStyleFieldDefinitionBase(StyleFieldType fieldType, WebStyleBase style)
            : base(style.WebProject)
        {
            _fieldType = fieldType;
            _style = style;
        }

        /// <summary>
        /// This is null for top-level definitions, which live directly in Style; it is set by
        /// AddFieldDefinition and by LoadValues for loaded children.
        /// </summary>
        private WebStyleFieldDefinitionBase Parent { get; set; }

        public override bool IsEmpty
        {
            // An ID of zero or below, as right after construction, marks the definition as not yet
            // added to a style or parent.
            get { return _id <= 0; }
        }

        public abstract bool IsCapableOfBeingResizedInY { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is extern edit field.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is extern edit field; otherwise, <c>false</c>.
        /// </value>
        public virtual bool IsExternEditField
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The base has no list values and ignores writes; subclasses with choice lists override
        /// both accessors.
        /// </summary>
        public virtual string ListValues
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public string TypeAsString
        {
            get
            {
                // The title comes from the attribute attached to the field type's enum member.
                var info= StyleFieldTypeInformationAttribute.Get(_fieldType);
                return info.TypeTitle;
            }
        }

        public virtual bool IsDeletableByUser
        {
            get { return true; }
        }

        #region IWebStyleFieldDefinitionBase Members
        public WebStyleBase Style
        {
            get { return _style; }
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

        public bool IgnoreForSimilarComparison
        {
            get { return _ignoreForSimilarComparison; }
            internal set
            {
                _ignoreForSimilarComparison = value;
            }
        }

        /// <summary>
        /// Gets the type of the field.
        /// </summary>
        /// <value>The type of the field.</value>
        public Type FieldNetType
        {
            get
            {
                var info = StyleFieldTypeInformationAttribute.Get(_fieldType);
                return info.NetType;
            }
        }

        public bool IsRequired
        {
            get { return _isRequired; }
            set { _isRequired = value; }
        }

        public bool IsRequiredOnlyWhenHeadlineIsEmpty
        {
            get
            {
                return _isRequiredOnlyWhenHeadlineIsEmpty;
            }
            set
            {
                _isRequiredOnlyWhenHeadlineIsEmpty = value;
            }
        }

        /// <summary>
        /// The setter is open to subclasses only; the value is persisted through LoadValues and
        /// StoreValues.
        /// </summary>
        protected bool IncludeInSpellCheck
        {
            set { _includeInSpellCheck = value; }
        }

        public bool IncludeInSearchIndex
        {
            get { return _includeInSearchIndex; }
            set { _includeInSearchIndex = value; }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        public virtual string DefaultValue
        {
            get { return _defaultValue; }
            set { _defaultValue = value; }
        }

        public string EmptyValueText
        {
            get { return _emptyValueText; }
            set { _emptyValueText = value; }
        }

        public string ValidationExpression
        {
            get { return _validation; }
            set { _validation = value; }
        }

        public string ValidationFlags
        {
            get { return _validationFlags; }
            set { _validationFlags = value; }
        }

        public string ValidationHelpText
        {
            get { return _helpText; }
            set { _helpText = value; }
        }

        public string IntelligentValidationHelpText
        {
            get
            {
                // Trimmed help text wins if it has any non-blank character. For example, '  Use
                // digits ' gives 'Use digits', while '   ' falls through to the default message.
                if (!string.IsNullOrEmpty(_helpText))
                {
                    if (_helpText.Trim().Length > 0)
                    {
                        return _helpText.Trim();
                    }
                }
                return DefaultValidationHelpText;
            }
        }

        private string DefaultValidationHelpText
        {
            get
            {
                // Without a validation expression the message only asks for a value, and with one
                // it asks for a valid value. Both insert Label, so a field named 'Zip' with no
                // display name gets a message built around 'Zip'.
                if (string.IsNullOrEmpty(ValidationExpression))
                {
                    return
                        string.Format(Resources.Str_WebStyleFieldDefinitionBase_PleaseEnterAValueInTheField, Label);
                }

                return
                    string.Format(Resources.Str_WebStyleFieldDefinitionBase_PleaseEnterAValidValueInTheField, Label);
            }
        }

        public string UserInfoText
        {
            get { return _userInfoText; }
            set { _userInfoText = value; }
        }

        /// <summary>
        /// Gets the property grid provider.
        /// </summary>
        /// <value>The property grid provider.</value>
        public virtual StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
        {
            get
            {
                // A new provider object is created on every read, and subclasses return
                // type-specific providers.
                return new StyleFieldDefinitionPropertyGridProviderBase(this);
            }
        }

        public virtual bool WantShowLabel
        {
            get
            {
                // The label shows only when Label is non-empty, HideLabel is off and the field is
                // visual; all three must hold.
                return !string.IsNullOrEmpty(Label) && !HideLabel && !IsNonVisual;
            }
        }

        public virtual bool WantShowInfoText
        {
            get
            {
                // The info text needs a non-empty UserInfoText and a visual field.
                return !string.IsNullOrEmpty(UserInfoText) && !IsNonVisual;
            }
        }

        #region IComparable Members
        /// <summary>
        ///     Compares the field definition with another field definition in relationship to their position
        /// </summary>
        /// <param name="obj">The object to compare against.</param>
        /// <see cref="IComparable.CompareTo" />
        /// <returns>The result of calling CompareTo on the field definitions position.</returns>
        public int CompareTo(object obj)
        {
            // An object that is not a field definition becomes null through the as cast and
            // therefore compares as -1, so this instance sorts first.
            return CompareTo(obj as WebStyleFieldDefinitionBase);
        }

        #region IComparable<WebStyleFieldDefinitionBase> Members

        /// <summary>
        /// Compares the field definition with another field definition in relationship to their position.
        /// </summary>
        /// <see cref="IComparable.CompareTo" />
        /// <param name="other">FieldDefinition to compare against.</param>
        /// <returns>
        /// Zero if the IDs match, the ID comparison if the positions match, otherwise the position comparison.
        /// </returns>
        public int CompareTo(WebStyleFieldDefinitionBase other)
        {
            // A null other gives -1, which places this definition before null.
            if (other == null)
            {
                return -1;
            }

            // The same ID means the same definition regardless of position, which makes Equals an
            // ID comparison.
            if (_id == other._id)
            {
                return 0;
            }

            // Equal positions fall back to ID. For example, positions 3 and 3 with IDs 10 and 4
            // give 10.CompareTo(4) = 1, so this definition sorts after.
            if (_orderPosition == other._orderPosition)
            {
                return _id.CompareTo(other._id);
            }

            // Otherwise position alone decides, so position 1 against position 2 gives -1.
            return _orderPosition.CompareTo(other._orderPosition);
        }

        public bool Equals(WebStyleFieldDefinitionBase other)
        {
            // The result is true when the IDs match, whatever the other fields hold; null is never
            // equal.
            return CompareTo(other) == 0;
        }

        #endregion
        #endregion

        #endregion

        #region IHierarchy Members

        int IHierarchy.HierarchyItemID
        {
            get { return ID; }
        }

        string IHierarchy.HierarchyItemTypeName
        {
            // This is the fixed type tag for field definitions in the hierarchy.
            get { return "FD"; }
        }

        IHierarchy IHierarchy.ParentHierarchyItem
        {
            get { return Parent; }
        }

        IHierarchy[] IHierarchy.ChildHierarchyItems
        {
            get
            {
                // The children are copied, so callers cannot change _children through the returned
                // array.
                var list = new List<IHierarchy>();
                list.AddRange(_children.ToArray());
                return list.ToArray();
            }
        }

        string IHierarchy.ParentHierarchyIDs
        {
            get
            {
                // HierarchyHelper computes the value on each read, so nothing is cached on the
                // instance.
                return HierarchyHelper.RecalculateParentHierarchyIDs(this);
            }
        }

        int IHierarchy.ParentHierarchyItemID
        {
            get
            {
                if (Parent != null)
                {
                    return Parent.ID;
                }
                // Top-level definitions report 0 as their parent ID.
                return 0;
            }
        }

        /// <summary>
        /// There is nothing to refresh, because ParentHierarchyIDs is computed on demand.
        /// </summary>
        void IHierarchy.RecalculateParentHierarchyIDs()
        {
        }

        void IHierarchy.SetAndStoreNewParent(IHierarchy parent)
        {
            // The definition is detached from its current owner first, so it is not listed in two
            // places.
            if (Parent == null)
            {
                Style.DeleteFieldDefinition(this);
            }
            else
            {
                Parent.DeleteFieldDefinition(this);
            }

            // A null new parent makes the definition top-level again, and Parent is cleared before
            // the style takes it. Otherwise AddFieldDefinition on the new parent sets Parent,
            // moves the definition to the last position and re-sorts.
            if (parent == null)
            {
                Parent = null;
                Style.AddFieldDefinition(this);
            }
            else
            {
                ((WebStyleFieldDefinitionBase)parent).AddFieldDefinition(this);
            }
        }

        #endregion

        #region IOrderPosition Members

        /// <summary>
        /// This forwards to the full overload with no thread pool manager, and the callback, mode
        /// and store information are passed on as given.
        /// </summary>
        public void StoreOrderPosition(OrderPositionStoreInformation information) => StoreOrderPosition(null, information.PostExecuteCallback, information.AsynchronousMode, information.StoreInformation);

        public void StoreOrderPosition(object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object outputInformation)
        {
            // Only synchronous execution is supported; any other mode throws before anything
            // changes.
            if (asynchronousMode != AsynchronousMode.NoThreading)
            {
                throw new ArgumentOutOfRangeException("asynchronousMode");
            }
            // A missing style throws before any registration is attempted.
            if (Style == null)
            {
                throw new NullReferenceException(Resources.WebStyleFieldDefinitionBase_StoreOrderPosition_Style_cannot_be_null_);
            }

            // A definition that was never registered is added to its owner first; when the owner
            // is a parent, this also assigns an ID and the last position.
            if (IsEmpty)
            {
                if (Parent == null)
                {
                    Style.AddFieldDefinition(this);
                }
                else
                {
                    Parent.AddFieldDefinition(this);
                }
            }

            // The owner's list is re-sorted so that the current OrderPosition takes effect among
            // siblings.
            if (Parent == null)
            {
                Style.SortFieldDefinitions();
            }
            else
            {
                Parent.SortFieldDefinitions();
            }
        }

        public int OrderPosition
        {
            get { return _orderPosition; }
            set { _orderPosition = value; }
        }

        #endregion

        /// <summary>
        /// The base height is 1 and writes are ignored; subclasses that keep a height override both
        /// accessors.
        /// </summary>
        public virtual double InitialHeight
        {
            get
            {
                return 1;
            }
            set
            {
            }
        }

        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <value>The height.</value>
        public virtual double Height
        {
            // Height defaults to InitialHeight, so overriding InitialHeight also changes Height.
            get
            {
                return InitialHeight;
            }
        }

        public virtual bool HasLabel
        {
            get
            {
                return true;
            }
        }

        public virtual bool IsForGuiOnly
        {
            get
            {
                return false;
            }
        }

        public StyleFieldType FieldType
        {
            get { return _fieldType; }
        }

        public virtual bool HideLabel
        {
            get { return _hideLabel; }
            set { _hideLabel = value; }
        }

        public virtual bool OccupyLabelSpace
        {
            get { return _occupyLabelSpace; }
            set { _occupyLabelSpace = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether we should treat an MULITline texfield as a singleline textfield on web pages.
        /// </summary>
        public virtual bool TreatAsSingleLine
        {
            get { return _treatAsSingleLine; }
            set { _treatAsSingleLine = value; }
        }

        public bool TreatHeightAsPixel
        {
            get { return _treatHeightAsPixel; }
            set { _treatHeightAsPixel = value; }
        }

        public bool IsInvisible
        {
            get { return _isInvisible; }
            set { _isInvisible = value; }
        }

        public string Label
        {
            // Label is the trimmed display name if it has non-blank text, and otherwise the raw
            // name, which may be null. For example, displayName ' Title ' gives 'Title', and
            // displayName '  ' gives the name.
            get
            {
                var l = _displayName;
                if (!string.IsNullOrEmpty(l))
                {
                    if (l.Trim().Length > 0)
                    {
                        return l.Trim();
                    }
                }
                return _name;
            }
        }

        public string NameIntelligent
        {
            get
            {
                // Unlike Label, the display name is returned untrimmed, and a whitespace-only
                // display name still wins over Name.
                if (!string.IsNullOrEmpty(DisplayName))
                {
                    return DisplayName;
                }
                return Name;
            }
        }

        public double Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public virtual bool IsNonVisual
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// This cache maps XML type strings to field types; ConvertXmlAttributeStringToFieldType
        /// fills it lazily, and all instances share it.
        /// </summary>
        private static readonly Dictionary<string, StyleFieldType> RecentStringToFieldType = new Dictionary<string, StyleFieldType>();


        public abstract bool IsHtmlFieldType
        {
            get;
        }

        #region Private Methods
        private static string FieldTypeToXmlAttributeString(StyleFieldType type)
        {
            // This is the inverse of ConvertXmlAttributeStringToFieldType; it writes the type
            // string that a parent's LoadValues later reads back.
            return StyleFieldTypeInformationAttribute.Get(type).XmlAttributeString;
        }

        public static StyleFieldType ConvertXmlAttributeStringToFieldType(string type)
        {
            StyleFieldType styleFieldType;

            // A cache hit avoids scanning the enum; a null type makes Dictionary.TryGetValue throw
            // ArgumentNullException.
            if (RecentStringToFieldType.TryGetValue(type, out styleFieldType))
            {
                return styleFieldType;
            }

            // On a miss, each enum value is checked in declaration order. The first one whose XML
            // string matches exactly, case included, is cached and returned.
            foreach (StyleFieldType sft in Enum.GetValues(typeof(StyleFieldType)))
            {
                var a = StyleFieldTypeInformationAttribute.Get(sft);
                if (a.XmlAttributeString == type)
                {
                    styleFieldType = sft;
                    RecentStringToFieldType[type] = styleFieldType;
                    return styleFieldType;
                }
            }

            // Unknown strings are not cached, so each lookup of them scans the enum again and
            // throws.
            throw new Exception(string.Format("Unknown style field definition type '{0}'.", type));
        }
        #endregion

        #region Actions
        public override void LoadValues(XmlNode root)
        {
            // Base values load first, and then the ID is read from the id attribute.
            base.LoadValues(root);
            if (root.Attributes != null)
            {
                XmlHelper.ReadAttribute(out _id, root.Attributes["id"]);
            }

            // A missing or non-positive id is replaced by a fresh random ID from RandomHelper, so
            // siblings stored without IDs can still be told apart by CompareTo and
            // DeleteFieldDefinition.
            if (_id <= 0)
            {
                _id = RandomHelper.GetNextRandomNumberInt();
            }

            if (root.Attributes != null)
            {
                XmlHelper.ReadAttribute(out _name, root.Attributes["name"]);
                XmlHelper.ReadAttribute(out _displayName, root.Attributes["displayName"]);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _orderPosition, root.Attributes["position"]);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _isRequired, root.Attributes["required"]);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _isRequiredOnlyWhenHeadlineIsEmpty, root.Attributes["isRequiredOnlyWhenHeadlineIsEmpty"]);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _hideLabel, root.Attributes["hideLabel"], false);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _occupyLabelSpace, root.Attributes["occupyLabelSpace"], false);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _treatAsSingleLine, root.Attributes["treatAsSingleLine"], false);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _treatHeightAsPixel, root.Attributes["treatHeightAsPixel"], false);

                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _isInvisible, root.Attributes["isInvisible"], false);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _ignoreForSimilarComparison, root.Attributes["ignoreForSimilarComparison"], false);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _includeInSpellCheck, root.Attributes["includeInSpellCheck"]);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _includeInSearchIndex, root.Attributes["includeInSearchIndex"], true);
                // Numbers and booleans are read with the invariant culture, matching StoreValues,
                // so a width written as 1.5 reads back as 1.5 under any machine locale.
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _width, root.Attributes["width"]);
                XmlHelper.ReadAttribute(out _subTypeString, root.Attributes["subtype"]);
            }

            // Text values are child elements, not attributes, and their names must match the ones
            // StoreValues writes.
            XmlHelper.ReadNode(out _label, root.SelectSingleNode("label"));
            XmlHelper.ReadNode(out _defaultValue, root.SelectSingleNode("defaultvalue"));
            XmlHelper.ReadNode(out _emptyValueText, root.SelectSingleNode("emptyValueText"));
            XmlHelper.ReadNode(out _validation, root.SelectSingleNode("validation"));
            XmlHelper.ReadNode(out _validationFlags, root.SelectSingleNode("validationflags"));
            XmlHelper.ReadNode(out _helpText, root.SelectSingleNode("helptext"));
            XmlHelper.ReadNode(out _userInfoText, root.SelectSingleNode("userInfoText"));

            // An empty stored label falls back to the field name.
            if (string.IsNullOrEmpty(_label))
            {
                _label = _name;
            }
            // Children are rebuilt from scratch on each load, so loading twice does not duplicate
            // them.
            _children.Clear();
            XmlNodeList styles = root.SelectNodes("styles/style");

            if (styles != null)
            {
                foreach (XmlNode styleNode in styles)
                {
                    if (styleNode != null)
                    {
                        if (styleNode.Attributes != null)
                        {
                            string type;
                            // The child's own type attribute, as written by StoreValues, picks the
                            // concrete subclass; an unknown type throws and aborts the load.
                            XmlHelper.ReadAttribute(out type, styleNode.Attributes["type"]);
                            var sft = ConvertXmlAttributeStringToFieldType(type);
                            var info = StyleFieldTypeInformationAttribute.Get(sft);

                            // The child shares this definition's style. Parent is set before the
                            // child's LoadValues runs, and that call recurses into the child's own
                            // styles/style nodes.
                            WebStyleFieldDefinitionBase sfd = info.CreateWebStyleFieldDefinitionInstance(Style);
                            sfd.Parent = this;
                            sfd.LoadValues(styleNode);
                            _children.Add(sfd);
                        }
                    }
                }
            }

        }

        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);

            // An unregistered definition gets a random ID before writing, so the XML always
            // carries an id attribute that LoadValues can reuse.
            if (_id <= 0)
            {
                _id = RandomHelper.GetNextRandomNumberInt();
            }

            // The attributes mirror those read in LoadValues, plus type, which a parent's
            // LoadValues needs to rebuild this definition as the right subclass.
            root.SetAttribute("id", _id.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("name", _name);
            root.SetAttribute("displayName", _displayName);
            root.SetAttribute("type", FieldTypeToXmlAttributeString(_fieldType));
            root.SetAttribute("subtype", _subTypeString);
            root.SetAttribute("position", _orderPosition.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("required", _isRequired.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("isRequiredOnlyWhenHeadlineIsEmpty", _isRequiredOnlyWhenHeadlineIsEmpty.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("hideLabel", _hideLabel.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("occupyLabelSpace", _occupyLabelSpace.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("treatAsSingleLine", _treatAsSingleLine.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("treatHeightAsPixel", _treatHeightAsPixel.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("isInvisible", _isInvisible.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("ignoreForSimilarComparison", _ignoreForSimilarComparison.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("includeInSpellCheck", _includeInSpellCheck.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("includeInSearchIndex", _includeInSearchIndex.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("width", _width.ToString(CultureInfo.InvariantCulture));

            // Elements are appended, so root should be a fresh element; storing twice into the
            // same root repeats label and the other elements.
            XmlDocument doc = root.OwnerDocument;
            if (doc != null)
            {
                XmlElement child = doc.CreateElement("label");
                child.InnerText = _label;
                root.AppendChild(child);

                child = doc.CreateElement("defaultvalue");
                child.InnerText = _defaultValue;
                root.AppendChild(child);

                child = doc.CreateElement("emptyValueText");
                child.InnerText = _emptyValueText;
                root.AppendChild(child);

                child = doc.CreateElement("validation");
                child.InnerText = _validation;
                root.AppendChild(child);

                child = doc.CreateElement("validationflags");
                child.InnerText = _validationFlags;
                root.AppendChild(child);

                child = doc.CreateElement("userInfoText");
                child.InnerText = _userInfoText;
                root.AppendChild(child);

                child = doc.CreateElement("helptext");
                // Help text is trimmed on save, and null is written as an empty string.
                var helpText = _helpText == null ? string.Empty : _helpText.Trim();
                child.InnerText = helpText;
                root.AppendChild(child);

            }

            // Children go under one styles element, each in its own style element, which is the
            // path LoadValues reads with styles/style.
            if ((doc != null) && (_children.Count > 0))
            {
                XmlElement styles = doc.CreateElement("styles");

                root.AppendChild(styles);
                foreach (WebStyleFieldDefinitionBase sfd in _children)
                {
                    XmlElement style = doc.CreateElement("style");
                    sfd.StoreValues(style);
                    styles.AppendChild(style);
                }
            }
        }

        public IList<WebStyleFieldDefinitionBase> GetChildren()
        {
            // The result is an array copy, so changes to the children must go through
            // AddFieldDefinition or DeleteFieldDefinition. Adding to the result throws
            // NotSupportedException because arrays have a fixed size.
            return _children.ToArray();
        }

        /// <summary>
        /// Saves the private data of the object. The object must decide if it wants to
        /// delete or save its content. The parent calls this function when saving a parent.
        /// </summary>
        /// <param name="storeInformation">Information about the database storage.</param>
        public override
            void
            Store(StoreInformation storeInformation)
        {
            // Read-only projects skip storing entirely, including the base store.
            if (WebProject.IsReadOnly)
            {
                return;
            }
            base.Store(storeInformation);
            // The style check comes after base.Store, so the base store has already run when a
            // null Style throws.
            if (Style == null)
            {
                throw new NullReferenceException(Resources.WebStyleFieldDefinitionBase_StoreOrderPosition_Style_cannot_be_null_);
            }

            // Storing an unregistered definition adds it to its parent or, at top level, to the
            // style.
            if (IsEmpty)
            {
                if (Parent == null)
                {
                    Style.AddFieldDefinition(this);
                }
                else
                {
                    Parent.AddFieldDefinition(this);
                }
            }
        }

        /// <summary>
        /// Deletes this object.
        /// </summary>
        /// <param name="storeInformation">Information about the database storage.</param>
        public override void Delete(StoreInformation storeInformation)
        {
            // Read-only projects leave the definition in place and skip the base delete.
            if (WebProject.IsReadOnly)
            {
                return;
            }
            base.Delete(storeInformation);

            // Removal goes through the owner; a parent owner matches the definition by ID.
            if (Parent == null)
            {
                Style.DeleteFieldDefinition(this);
            }
            else
            {
                Parent.DeleteFieldDefinition(this);
            }
        }
        #endregion

        public virtual string FormatString(object fieldValue, StoreInformation storeInformation)
        {
            // Base formatting is plain string conversion. Subclasses override it for type-specific
            // text, and FormatStringForGrid builds on the result.
            return ConvertHelper.ToString(fieldValue);
        }


        /// <summary>
        /// Formats a userreadable string that is suited for grids.
        /// </summary>
        /// <param name="fieldValue">The field value.</param>
        /// <param name="storeInformation">The store information.</param>
        /// <returns>A userreadable string.</returns>
        public string FormatStringForGrid(object fieldValue, StoreInformation storeInformation)
        {
            // A null value and an empty formatted string both give an empty string.
            if (fieldValue == null)
            {
                return string.Empty;
            }

            string r = FormatString(fieldValue, storeInformation);

            if (string.IsNullOrEmpty(r))
            {
                return string.Empty;
            }

            // Line breaks of every style become spaces, and then two passes halve runs of double
            // spaces. For example, 'a\r\n\r\nb' becomes 'a  b' and then 'a b'; a run of up to four
            // spaces ends as one.
            r = r.Replace("\r\n", " ");
            r = r.Replace("\r", " ");
            r = r.Replace("\n", " ");
            r = r.Replace("  ", " ");
            r = r.Replace("  ", " ");
            // HTML tags and entities are removed only after the whitespace has been collapsed.
            r = ProducerStringHelper.StripHtmlTags(r);
            r = ProducerStringHelper.StripHtmlEntities(r);

            return r;
        }

        public override bool Validate(bool throwOnInvalid = true)
        {
            base.Validate(throwOnInvalid);

            // A missing or empty name throws ValidationException even when throwOnInvalid is
            // false; otherwise the result is true.
            if (string.IsNullOrEmpty(_name))
            {
                throw new ValidationException(Resources.Str_WebStyleFieldDefinitionBase_ANameMustBeProvidedForTheField);
            }
            return true;
        }

        public void GenerateID()
        {
            // This overwrites any existing ID, so calling it on a registered definition changes
            // its identity for CompareTo, Equals and DeleteFieldDefinition.
            _id = RandomHelper.GetNextRandomNumberInt();
        }

        public void AddFieldDefinition(WebStyleFieldDefinitionBase fieldDefinition)
        {
            // A null argument is ignored.
            if (fieldDefinition != null)
            {
                if (fieldDefinition.IsEmpty)
                {
                    // Unregistered children get an ID so that DeleteFieldDefinition can later find
                    // them.
                    fieldDefinition.GenerateID();
                }
                fieldDefinition.Parent = this;
                // The new child is placed last by count, replacing any position it had; with three
                // children it gets 4. If the siblings hold positions 5 and 6, it gets 3 and sorts
                // first.
                fieldDefinition.OrderPosition = _children.Count + 1;
                // Duplicates are not checked, so adding the same definition twice lists it twice.
                _children.Add(fieldDefinition);
                SortFieldDefinitions();
            }
        }

        public void DeleteFieldDefinition(WebStyleFieldDefinitionBase fieldDefinition)
        {
            // The match is by ID, not by reference, and only the first match is removed.
            WebStyleFieldDefinitionBase fd = _children.FirstOrDefault(fieldDefinition2 => fieldDefinition2.ID == fieldDefinition.ID);
            if (fd != null)
            {
                _children.Remove(fd);
            }
        }

        private void SortFieldDefinitions()
        {
            // Children are ordered by OrderPosition and, on a tie, by ordinal name comparison. For
            // example, two fields at position 2 named 'b' and 'a' end as 'a', 'b', and 'B' sorts
            // before 'a'. This differs from CompareTo, which breaks ties by ID.
            _children.Sort((a, b) =>
            {
                int order = a.OrderPosition;
                if (order.CompareTo(b.OrderPosition) == 0)
                {
                    return string.CompareOrdinal(a.Name, b.Name);
                }
                return a.OrderPosition.CompareTo(b.OrderPosition);
            });
        }

		public bool CheckValidity(string value)
		{
			// This only checks that a value is present, so whitespace counts as present.
			return !string.IsNullOrEmpty(value);
		}

        public virtual bool CheckValidityValues(CommonInterfaces.StringObjectDictionary elementValues)
        {
            // The base accepts any set of values, and subclasses override this to check values
            // across fields.
            return true;
        }
    }
}
