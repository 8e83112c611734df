/*
 * Holds the shared state of a field definition that belongs to a web style: its settings, its XML
 * round trip and its place in a tree of nested definitions. LoadValues reads attributes and child
 * elements, then builds each nested definition from "styles/style" nodes; StoreValues writes the
 * same shape back. A definition whose ID is not positive counts as empty, and Store and
 * StoreOrderPosition then hand it to its parent definition, or to the style when it has no parent,
 * to be added. Sibling order follows OrderPosition and is restored by re-sorting the owning
 * collection after each change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Xml;
using HtmlAgilityPack;
using ZetaAsync;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBase.App;
using NorvoFen.LegacyRuntimeBusinessLogic.Hierarchy;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBase.Localization;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    public abstract class WebStyleFieldDefinitionBase : WebEntityBase, IComparable, IComparable<WebStyleFieldDefinitionBase>,
        IEquatable<WebStyleFieldDefinitionBase>, IOrderPosition, IHierarchy, IWebStyleFieldDefinitionBase
    {
        /// <summary>
        /// Cache from XML type strings to field types, shared by all instances, so that only the
        /// first lookup of each string scans the enum.
        /// </summary>
        private static readonly Dictionary<string, StyleFieldType> RecentStringToFieldType = new Dictionary<string, StyleFieldType>();

        private readonly StyleFieldType _fieldType;
        /// <summary>
        /// Nested definitions owned by this one. They are kept sorted by OrderPosition and then by
        /// Name through SortFieldDefinitions.
        /// </summary>
        private readonly List<WebStyleFieldDefinitionBase> _children = new List<WebStyleFieldDefinitionBase>();
        private readonly WebStyleBase _style;

        private string _defaultValue;
        private string _displayName;
        private string _emptyValueText;
        private string _helpText;
        private bool _hideLabel;
        private int _id;
        private bool _ignoreForSimilarComparison;
        private bool _includeInSearchIndex;
        private bool _includeInSpellCheck;
        private bool _isInvisible;
        private bool _isRequired;
        private bool _isRequiredOnlyWhenHeadlineIsEmpty;
        private string _label;
        private string _name;
        private bool _occupyLabelSpace;
        private int _orderPosition;
        private string _subTypeString;
        private bool _treatAsSingleLine;
        private bool _treatHeightAsPixel;
        private string _userInfoText;
        private string _validation;
        private string _validationFlags;
        private double _width;

        public abstract bool IsCapableOfBeingResizedInY { get; }
        public abstract bool IsHtmlFieldType { get; }

        /// <summary>
        /// style.WebProject is read before any field is set, so a null style throws
        /// NullReferenceException here.
        /// </summary>
        protected WebStyleFieldDefinitionBase(StyleFieldType fieldType, WebStyleBase style)
            : base(style.WebProject)
        {
            _fieldType = fieldType;
            _style = style;
        }

        /// <summary>
        /// Null for a top-level definition. Such a definition is added to and removed from the
        /// Style directly rather than a parent definition.
        /// </summary>
        private WebStyleFieldDefinitionBase Parent { get; set; }

        /// <summary>
        /// IDs are assigned at random on load, store or add whenever the current one is zero or
        /// negative, so a positive ID marks a definition that has been identified.
        /// </summary>
        public override bool IsEmpty => _id <= 0;

        public virtual bool IsExternEditField => false;

        /// <summary>
        /// The base type has no list values: reads return null and writes are ignored.
        /// </summary>
        public virtual string ListValues
        {
            get { return null; }
            set { }
        }

        public string TypeAsString => StyleFieldTypeInformationAttribute.Get(_fieldType).TypeTitle;

        public virtual bool IsDeletableByUser => true;

        public WebStyleBase Style => _style;

        public int ID => _id;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public bool IgnoreForSimilarComparison
        {
            get { return _ignoreForSimilarComparison; }
            internal set { _ignoreForSimilarComparison = value; }
        }

        public Type FieldNetType => StyleFieldTypeInformationAttribute.Get(_fieldType).NetType;

        public bool IsRequired
        {
            get { return _isRequired; }
            set { _isRequired = value; }
        }

        public bool IsRequiredOnlyWhenHeadlineIsEmpty
        {
            get { return _isRequiredOnlyWhenHeadlineIsEmpty; }
            set { _isRequiredOnlyWhenHeadlineIsEmpty = value; }
        }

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

        /// <summary>
        /// Returns the trimmed help text if it has any non-blank characters. Otherwise it falls
        /// back to a generated message, so a help text of "   " counts as missing.
        /// </summary>
        public string IntelligentValidationHelpText
        {
            get
            {
                if (!string.IsNullOrEmpty(_helpText) && _helpText.Trim().Length > 0)
                {
                    return _helpText.Trim();
                }

                return DefaultValidationHelpText;
            }
        }

        /// <summary>
        /// Picks the "enter a valid value" message when a validation expression exists and the
        /// plain "enter a value" message when it does not. Both are formatted with Label.
        /// </summary>
        private string DefaultValidationHelpText
        {
            get
            {
                if (string.IsNullOrEmpty(ValidationExpression))
                {
                    return string.Format(Resources.Str_WebStyleFieldDefinitionBase_PleaseEnterAValueInTheField, Label);
                }

                return string.Format(Resources.Str_WebStyleFieldDefinitionBase_PleaseEnterAValidValueInTheField, Label);
            }
        }

        public string UserInfoText
        {
            get { return _userInfoText; }
            set { _userInfoText = value; }
        }

        public virtual StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
            => new StyleFieldDefinitionPropertyGridProviderBase(this);

        /// <summary>
        /// The label is shown only when it is non-empty, not hidden, and the field is visual.
        /// </summary>
        public virtual bool WantShowLabel => !string.IsNullOrEmpty(Label) && !HideLabel && !IsNonVisual;

        public virtual bool WantShowInfoText => !string.IsNullOrEmpty(UserInfoText) && !IsNonVisual;

        public int CompareTo(object obj)
        {
            return CompareTo(obj as WebStyleFieldDefinitionBase);
        }

        /// <summary>
        /// Ordering: null sorts after this instance, and equal IDs count as the same item whatever
        /// their positions. Otherwise the order position decides, with the ID breaking ties.
        /// Example: A(id 5, position 1) against B(id 3, position 1) gives 5.CompareTo(3) &gt; 0, so
        /// A sorts after B.
        /// </summary>
        public int CompareTo(WebStyleFieldDefinitionBase other)
        {
            if (other == null)
            {
                return -1;
            }

            if (_id == other._id)
            {
                return 0;
            }

            if (_orderPosition == other._orderPosition)
            {
                return _id.CompareTo(other._id);
            }

            return _orderPosition.CompareTo(other._orderPosition);
        }

        /// <summary>
        /// Because CompareTo returns 0 only when the IDs match, equality here means a non-null
        /// other with the same ID.
        /// </summary>
        public bool Equals(WebStyleFieldDefinitionBase other)
        {
            return CompareTo(other) == 0;
        }

        #region HierarchyItem Member

        int IHierarchy.HierarchyItemID => ID;

        string IHierarchy.HierarchyItemTypeName => "FD";

        IHierarchy IHierarchy.ParentHierarchyItem => Parent;

        /// <summary>
        /// Builds a snapshot array, so later changes to the children do not affect the returned
        /// value.
        /// </summary>
        IHierarchy[] IHierarchy.ChildHierarchyItems
        {
            get
            {
                var hierarchies = new List<IHierarchy>();
                hierarchies.AddRange(_children.ToArray());
                return hierarchies.ToArray();
            }
        }

        string IHierarchy.ParentHierarchyIDs => HierarchyHelper.RecalculateParentHierarchyIDs(this);

        /// <summary>
        /// Top-level definitions report 0 as their parent ID.
        /// </summary>
        int IHierarchy.ParentHierarchyItemID
        {
            get
            {
                if (Parent != null)
                {
                    return Parent.ID;
                }

                return 0;
            }
        }

        void IHierarchy.RecalculateParentHierarchyIDs()
        {
        }

        /// <summary>
        /// Detaches this definition from its current owner, then attaches it to the new one. A null
        /// parent means the style itself becomes the owner.
        /// </summary>
        void IHierarchy.SetAndStoreNewParent(IHierarchy parent)
        {
            if (Parent == null)
            {
                Style.DeleteFieldDefinition(this);
            }
            else
            {
                Parent.DeleteFieldDefinition(this);
            }

            // For a non-null parent, AddFieldDefinition sets Parent and a new OrderPosition at the
            // end of that parent's children. The cast throws if the parent is not a field
            // definition.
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

        #region IOrderPosition Member

        public void StoreOrderPosition(OrderPositionStoreInformation information) => StoreOrderPosition(information.PostExecuteCallback, information.AsynchronousMode, information.UserValue);

        /// <summary>
        /// Only synchronous mode is accepted; any other value throws ArgumentOutOfRangeException
        /// before anything changes.
        /// </summary>
        public void StoreOrderPosition(
            [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object")] object
                postExecuteCallback, AsynchronousMode asynchronousMode, object outputInformation)
        {
            if (asynchronousMode != AsynchronousMode.Synchron)
            {
                throw new ArgumentOutOfRangeException("asynchronousMode");
            }

            if (Style == null)
            {
                throw new NullReferenceException(Resources.WebStyleFieldDefinitionBase_StoreOrderPosition_Style_cannot_be_null_);
            }

            // A definition that has never been identified is added to its owner first, so the sort
            // below includes it.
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

            // Re-sorting the owning collection applies the OrderPosition that was set before this
            // call.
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

        #region IWebStyleFieldDefinition Member

        /// <summary>
        /// The base height is fixed at 1 and assignments are ignored. Height returns this value
        /// unless a subclass overrides it.
        /// </summary>
        public virtual double InitialHeight
        {
            get { return 1; }
            set { }
        }

        public virtual double Height => InitialHeight;

        public virtual bool HasLabel => true;

        public virtual bool IsForGuiOnly => false;

        public StyleFieldType FieldType => _fieldType;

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

        /// <summary>
        /// Uses the trimmed display name, falling back to the raw name when the display name is
        /// null, empty or only whitespace. Example: "  Title " gives "Title", while "   " gives
        /// Name.
        /// </summary>
        public string Label
        {
            get
            {
                var label = _displayName;
                if (string.IsNullOrEmpty(label) || label.Trim().Length <= 0)
                {
                    return _name;
                }

                return label.Trim();
            }
        }

        /// <summary>
        /// Unlike Label, this does not trim: a display name of "   " is returned as it is.
        /// </summary>
        public string NameIntelligent
        {
            get
            {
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

        public virtual bool IsNonVisual => false;

        #endregion

        private static string FieldTypeToXmlAttributeString(StyleFieldType type)
        {
            return StyleFieldTypeInformationAttribute.Get(type).XmlAttributeString;
        }

        /// <summary>
        /// Maps an XML type string back to its field type, using the cache first. A null string
        /// makes the dictionary lookup throw ArgumentNullException.
        /// </summary>
        public static StyleFieldType ConvertXmlAttributeStringToFieldType(string type)
        {
            StyleFieldType fieldType;
            if (RecentStringToFieldType.TryGetValue(type, out fieldType))
            {
                return fieldType;
            }

            // On a cache miss, the enum values are scanned in declaration order and the first
            // whose XmlAttributeString matches is cached and returned.
            foreach (StyleFieldType fieldTypeCandidate in Enum.GetValues(typeof(StyleFieldType)))
            {
                if (StyleFieldTypeInformationAttribute.Get(fieldTypeCandidate).XmlAttributeString == type)
                {
                    fieldType = fieldTypeCandidate;
                    RecentStringToFieldType[type] = fieldType;
                    return fieldType;
                }
            }

            // Strings that match no field type stop loading with a generic exception.
            throw new Exception($"Unknown style field definition type '{type}'.");
        }

        /// <summary>
        /// Fills this definition from an XML element, then rebuilds its whole subtree of nested
        /// definitions from "styles/style" child nodes.
        /// </summary>
        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);

            if (root.Attributes != null)
            {
                XmlHelper.ReadAttribute(out _id, root.Attributes["id"]);
            }

            // A missing or non-positive id is replaced with a random one, so every loaded
            // definition ends up non-empty.
            if (_id <= 0)
            {
                _id = RandomHelper.GetNextRandomNumber();
            }

            if (root.Attributes != null)
            {
                XmlHelper.ReadAttribute(out _name, root.Attributes["name"]);
                XmlHelper.ReadAttribute(out _displayName, root.Attributes["displayName"]);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _orderPosition, root.Attributes["position"]);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _isRequired, root.Attributes["required"]);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _isRequiredOnlyWhenHeadlineIsEmpty,
                    root.Attributes["isRequiredOnlyWhenHeadlineIsEmpty"]);
                // These flags default to false when the attribute is absent, while
                // includeInSearchIndex below defaults to true.
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _hideLabel, root.Attributes["hideLabel"], false);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _occupyLabelSpace, root.Attributes["occupyLabelSpace"], false);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _treatAsSingleLine, root.Attributes["treatAsSingleLine"], false);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _treatHeightAsPixel, root.Attributes["treatHeightAsPixel"], false);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _isInvisible, root.Attributes["isInvisible"], false);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _ignoreForSimilarComparison,
                    root.Attributes["ignoreForSimilarComparison"], false);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _includeInSpellCheck,
                    root.Attributes["includeInSpellCheck"]);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _includeInSearchIndex,
                    root.Attributes["includeInSearchIndex"], true);
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _width, root.Attributes["width"]);
                XmlHelper.ReadAttribute(out _subTypeString, root.Attributes["subtype"]);
            }

            // Text values come from child elements rather than attributes, matching the elements
            // that StoreValues appends.
            XmlHelper.ReadNode(out _label, root.SelectSingleNode("label"));
            XmlHelper.ReadNode(out _defaultValue, root.SelectSingleNode("defaultvalue"));
            XmlHelper.ReadNode(out _emptyValueText, root.SelectSingleNode("emptyValueText"));
            XmlHelper.ReadNode(out _validation, root.SelectSingleNode("validation"));
            XmlHelper.ReadNode(out _validationFlags, root.SelectSingleNode("validationflags"));
            XmlHelper.ReadNode(out _helpText, root.SelectSingleNode("helptext"));
            XmlHelper.ReadNode(out _userInfoText, root.SelectSingleNode("userInfoText"));

            // A missing label element falls back to the field name.
            if (string.IsNullOrEmpty(_label))
            {
                _label = _name;
            }

            // Clearing first means that loading again replaces the children instead of appending
            // duplicates.
            _children.Clear();

            // Each child's type attribute selects the concrete class through its field type
            // information, so an unknown type aborts the load with the exception from
            // ConvertXmlAttributeStringToFieldType.
            var children = root.SelectNodes("styles/style");
            if (children != null)
            {
                foreach (XmlNode child in children)
                {
                    if (child != null && child.Attributes != null)
                    {
                        string childTypeAsString;
                        XmlHelper.ReadAttribute(out childTypeAsString, child.Attributes["type"]);
                        var childType = ConvertXmlAttributeStringToFieldType(childTypeAsString);

                        var childStyleFieldListDefinition = StyleFieldTypeInformationAttribute.Get(childType).CreateWebStyleFieldDefinitionInstance(Style);

                        // The parent link is set before the child loads; the child then loads its
                        // own subtree the same way. Children are appended in document order
                        // without sorting.
                        childStyleFieldListDefinition.Parent = this;
                        childStyleFieldListDefinition.LoadValues(child);
                        _children.Add(childStyleFieldListDefinition);
                    }
                }
            }
        }

        /// <summary>
        /// Writes this definition as attributes plus text elements, then writes nested definitions
        /// recursively under a "styles" element.
        /// </summary>
        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);

            // An ID is assigned before writing, so the stored id attribute is always positive.
            if (_id <= 0)
            {
                _id = RandomHelper.GetNextRandomNumber();
            }

            root.SetAttribute("id", _id.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("name", _name);
            root.SetAttribute("displayName", _displayName);
            root.SetAttribute("type", FieldTypeToXmlAttributeString(_fieldType));
            root.SetAttribute("subtype", _subTypeString);
            root.SetAttribute("position", _orderPosition.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("required", _isRequired.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("isRequiredOnlyWhenHeadlineIsEmpty",
                _isRequiredOnlyWhenHeadlineIsEmpty.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("hideLabel", _hideLabel.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("occupyLabelSpace", _occupyLabelSpace.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("treatAsSingleLine", _treatAsSingleLine.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("treatHeightAsPixel", _treatHeightAsPixel.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("isInvisible", _isInvisible.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("ignoreForSimilarComparison", _ignoreForSimilarComparison.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("includeInSpellCheck", _includeInSpellCheck.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("includeInSearchIndex", _includeInSearchIndex.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("width", _width.ToString(CultureInfo.InvariantCulture));

            var doc = root.OwnerDocument;

            if (doc != null)
            {
                var eLabel = doc.CreateElement("label");
                eLabel.InnerText = _label;
                root.AppendChild(eLabel);

                eLabel = doc.CreateElement("defaultvalue");
                eLabel.InnerText = _defaultValue;
                root.AppendChild(eLabel);

                eLabel = doc.CreateElement("emptyValueText");
                eLabel.InnerText = _emptyValueText;
                root.AppendChild(eLabel);

                eLabel = doc.CreateElement("validation");
                eLabel.InnerText = _validation;
                root.AppendChild(eLabel);

                eLabel = doc.CreateElement("validationflags");
                eLabel.InnerText = _validationFlags;
                root.AppendChild(eLabel);

                eLabel = doc.CreateElement("userInfoText");
                eLabel.InnerText = _userInfoText;
                root.AppendChild(eLabel);

                eLabel = doc.CreateElement("helptext");
                // Help text is written trimmed, and null becomes an empty element.
                var txtToWrite = _helpText == null ? string.Empty : _helpText.Trim();
                eLabel.InnerText = txtToWrite;
                root.AppendChild(eLabel);
            }

            // The "styles" element is written only when children exist, and only when the element
            // belongs to a document.
            if (doc != null && _children.Count > 0)
            {
                var styles = doc.CreateElement("styles");
                root.AppendChild(styles);

                foreach (WebStyleFieldDefinitionBase child in _children)
                {
                    var eStyle = doc.CreateElement("style");
                    child.StoreValues(eStyle);
                    styles.AppendChild(eStyle);
                }
            }
        }

        /// <summary>
        /// Returns an array copy, so callers cannot add to or remove from the internal list through
        /// it.
        /// </summary>
        public IList<WebStyleFieldDefinitionBase> GetChildren()
        {
            return _children.ToArray();
        }

        /// <summary>
        /// Saves through the base entity and then makes sure an unidentified definition is added to
        /// its owner.
        /// </summary>
        public override void Store(StoreInformation storeInformation)
        {
            // Read-only projects return silently and skip even the base store.
            if (WebProject.IsReadOnly)
            {
                return;
            }

            base.Store(storeInformation);

            if (Style == null)
            {
                throw new NullReferenceException(Resources.WebStyleFieldDefinitionBase_StoreOrderPosition_Style_cannot_be_null_);
            }

            // Adding through a parent definition also gives the item an ID and an end-of-list
            // position.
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
        /// Deletes through the base entity, then removes this definition from its parent's children
        /// or from the style.
        /// </summary>
        public override void Delete(StoreInformation storeInformation)
        {
            if (WebProject.IsReadOnly)
            {
                return;
            }

            base.Delete(storeInformation);

            if (Parent == null)
            {
                Style.DeleteFieldDefinition(this);
            }
            else
            {
                Parent.DeleteFieldDefinition(this);
            }
        }

        public virtual string FormatString(object fieldValue, StoreInformation storeInformation)
        {
            return ConvertHelper.ToString(fieldValue);
        }

        /// <summary>
        /// Flattens a formatted value into one line of plain text for a grid cell. Null values and
        /// empty formatted text both give an empty string.
        /// </summary>
        public string FormatStringForGrid(object fieldValue, StoreInformation storeInformation)
        {
            if (fieldValue == null)
            {
                return string.Empty;
            }

            var txt = FormatString(fieldValue, storeInformation);
            if (string.IsNullOrEmpty(txt))
            {
                return string.Empty;
            }

            // Newlines are replaced pair-first so that "\r\n" becomes one space, not two.
            txt = txt.Replace("\r\n", " ");
            txt = txt.Replace("\r", " ");
            txt = txt.Replace("\n", " ");

            // Two passes of halving collapse runs of up to four spaces into one: four spaces
            // become two, then one. Eight spaces still leave two.
            txt = txt.Replace("  ", " ");
            txt = txt.Replace("  ", " ");
            // Tags are stripped before entities, so text such as "&lt;b&gt;" is not treated as a
            // tag.
            txt = ProducerStringHelper.StripHtmlTags(txt);
            txt = ProducerStringHelper.StripHtmlEntities(txt);

            return txt;
        }

        /// <summary>
        /// On top of the base checks, a non-empty name is required.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            if (string.IsNullOrEmpty(_name))
            {
                throw new ValidationException(Resources.Str_WebStyleFieldDefinitionBase_ANameMustBeProvidedForTheField);
            }
        }

        #region Manipulate Subitems

        /// <summary>
        /// Replaces the ID unconditionally, even one that is already positive.
        /// DeleteFieldDefinition finds children by ID.
        /// </summary>
        public void GenerateID()
        {
            _id = RandomHelper.GetNextRandomNumber();
        }

        /// <summary>
        /// A null argument is ignored. An unidentified item gets an ID, becomes a child of this
        /// definition and gets the next position: with 3 children it gets position 4. The list is
        /// then re-sorted.
        /// </summary>
        public void AddFieldDefinition(WebStyleFieldDefinitionBase fieldDefinition)
        {
            if (fieldDefinition != null)
            {
                if (fieldDefinition.IsEmpty)
                {
                    fieldDefinition.GenerateID();
                }

                fieldDefinition.Parent = this;
                fieldDefinition.OrderPosition = _children.Count + 1;
                _children.Add(fieldDefinition);

                SortFieldDefinitions();
            }
        }

        /// <summary>
        /// Finds the child by ID rather than by reference and removes only the first match. Nothing
        /// happens when no child has that ID.
        /// </summary>
        public void DeleteFieldDefinition(WebStyleFieldDefinitionBase fieldDefinition)
        {
            var item = _children.FirstOrDefault(fd => fd.ID == fieldDefinition.ID);

            if (item != null)
            {
                _children.Remove(item);
            }
        }

        /// <summary>
        /// Sorts by OrderPosition and then by ordinal Name. CompareTo breaks ties by ID instead, so
        /// the two orders can differ for equal positions.
        /// </summary>
        private void SortFieldDefinitions()
        {
            _children.Sort(
                (a, b) =>
                {
                    var c = a.OrderPosition;
                    if (c.CompareTo(b.OrderPosition) == 0)
                    {
                        return string.CompareOrdinal(a.Name, b.Name);
                    }

                    return a.OrderPosition.CompareTo(b.OrderPosition);
                });
        }

        #endregion Manipulate Subitems

        #region ValidateValue

        /// <summary>
        /// Only checks that the value is non-null and non-empty; the validation expression is not
        /// applied here.
        /// </summary>
        public bool CheckValidity(string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// The base type accepts any set of element values.
        /// </summary>
        public virtual bool CheckValidityValues(StringObjectDictionary elementValues)
        {
            return true;
        }

        #endregion ValidateValue
    }
}
