/*
 * Represents one field of an article style, keeping nearly every setting as a string in one shared
 * settings dictionary; the typed properties parse or format that text on each access, so the
 * dictionary is the only stored state for them. LoadFromJson fills the dictionary from a JSON
 * object. It flattens "values" and "defaultValue" into strings and builds child definitions
 * recursively from "fields". StoreToJson turns the same data back into JSON and leaves out keys
 * the defaults helper reports as default. Clone builds a fresh instance of the same field type,
 * then copies the settings, ID and children. The child list, the Parent links and the order
 * positions are kept in step by the add, delete, sort and IHierarchy methods, which move fields
 * between the style's top level and a parent field.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using ZetaAsync;
using ZetaShortPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Hierarchy;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Helpers;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Text;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base
{
    /// <summary>
    /// This class represents a style field.
    /// The appearance in the content type / content node can be customized in the JSON definition file.
    /// IMPORTANT: When adding a new definition, set the default values according to the documented values. For this reason, there are repetitions that should not be optimized away.
    /// </summary>
    [DebuggerDisplay("{Name} ({TypeAsString})")]
    public abstract class WebStyleFieldDefinitionBase :
        IComparable, IComparable<WebStyleFieldDefinitionBase>, IEquatable<WebStyleFieldDefinitionBase>,
        IOrderPosition, IHierarchy,
        IWebStyleFieldDefinitionBase,
        IStyleDefaultHolder
    {
        /// <summary>
        ///     Can the field be scaled in the designer. E.g. not possible for "TEXT_BLOCK_WYSIWYG" because the text field would
        ///     not beresized in the WYSIWYG editor and therfore the height doesn not make sense.
        /// </summary>
        public abstract bool IsCapableOfBeingResizedInY { get; } // do not make protected/virtual because this property is used outside this class hierarchy

        public abstract bool IsHtmlFieldType { get; }

        /// <summary>
        /// Get the prp grid info for this field based on the kind of field
        /// </summary>
        [JsonIgnore]
        public abstract StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider { get; }

        /// <summary>Clones the field definition for the given style.</summary>
        /// <returns>A new <see cref="WebStyleFieldDefinitionBase" />.</returns>
        public WebStyleFieldDefinitionBase Clone(IArticleStyleLike style)
        {
            // The type attribute is the factory for concrete subclasses, so a field type without
            // an attribute cannot be cloned and throws here instead of returning null.
            StyleFieldTypeInformationAttribute? ti = StyleFieldTypeInformationAttribute.Get(FieldType);
            if (ti == null)
            {
                throw new InvalidOperationException($"Cannot clone field definition of unknown type: {FieldType}.");
            }

            // The new instance is tied to the style passed in, not to this field's style, so a
            // clone can be placed into another style.
            WebStyleFieldDefinitionBase? newInstance = ti.CreateWebStyleFieldDefinitionInstance(style);
            if (newInstance == null)
            {
                throw new InvalidOperationException($"Cannot create field definition of type: {FieldType}.");
            }

            // Copying happens after construction, so the source's settings dictionary replaces the
            // one the constructor filled, including the "type" entry.
            return newInstance.CopyFrom(this, style);
        }

        private WebStyleFieldDefinitionBase CopyFrom(WebStyleFieldDefinitionBase source, IArticleStyleLike style)
        {
            // The guard makes copying into itself a no-op; without it the children would be cloned
            // from the list that is about to be replaced.
            if (!ReferenceEquals(source, this))
            {
                // A new dictionary built from the source's, so later edits to the clone's settings
                // do not reach the source. RawContent is not copied, so on a clone the JSON-path
                // branch of GetStyleFieldValue yields null.
                DynamicSettings = new StringStringDictionary(source.DynamicSettings);

                _children = cloneChildren(source, style);
                // The clone keeps the source's ID, so CompareTo and Equals treat it as equal to
                // the source, and DeleteFieldDefinition, which matches by ID, removes either one.
                ID = source.ID;
            }
            return this;
        }

        private List<WebStyleFieldDefinitionBase> cloneChildren(WebStyleFieldDefinitionBase other, IArticleStyleLike style)
        {
            List<WebStyleFieldDefinitionBase> clonedSections = [];

            if (other._children != null)
            {
                foreach (WebStyleFieldDefinitionBase? childSection in other._children)
                {
                    // Each child is cloned recursively through Clone, so grandchildren get copied
                    // the same way and are bound to the same target style.
                    WebStyleFieldDefinitionBase cloned = childSection.Clone(style);
                    // Parent points at the new instance (this), not at the source, so the cloned
                    // tree is independent of the original tree.
                    cloned.Parent = this;
                    clonedSections.Add(cloned);
                }
            }

            return clonedSections;
        }

        /// <summary>
        /// Default for plain fields; subclasses that hold other fields return true.
        /// </summary>
        public virtual bool IsContainer
        {
            get { return false; }
        }

        /// <summary>Gets the style the field definition belongs to.</summary>
        [JsonIgnore]
        public IArticleStyleLike StyleLike { get; }

        /// <summary>Initializes a new instance of the <see cref="WebStyleFieldDefinitionBase" /> class.</summary>
        protected WebStyleFieldDefinitionBase(StyleFieldType fieldType, IArticleStyleLike style)
        {
            // The style is required because FolderPath and the hierarchy methods read it; a null
            // style throws before any state is set.
            ArgumentNullException.ThrowIfNull(style);

            // Setting FieldType writes the converted type name into the settings dictionary, which
            // is already created by its initializer at this point.
            FieldType = fieldType;
            StyleLike = style;
            // Starts from the folder the style was loaded from; LoadFromJson later replaces it
            // with the folder it is given.
            FolderPath = style.LoadedFromJsonFolderPath;
            // ID is still 0 here, so the constructor always draws a random ID; every new instance
            // therefore has an ID before it is added anywhere.
            checkGenerateID();
        }

        /// <summary>
        /// Holds every setting as text under its JSON property name. Typed properties below read
        /// and write single keys, and StoreToJson writes the keys back out as JSON properties.
        /// </summary>
        protected StringStringDictionary DynamicSettings { get; private set; } = new StringStringDictionary();

        public string GetStyleFieldValue(string name)
        {
            // A name with '@', '$' or '.' is treated as a JSON path and read from the JSON this
            // field was loaded from, e.g. "$.rows"; any other name is a plain dictionary key.
            if (name.Contains('@') || name.Contains('$') || name.Contains('.'))
            {
                return RawContent?.SelectToken(name)?.Value<string>();
            }

            return ConvertHelper.ToString(DynamicSettings[name]);
        }

        /// <summary>Gets or sets the parent field definition.</summary>
        [JsonIgnore]
        public WebStyleFieldDefinitionBase? Parent { private get; set; }

        /// <summary>
        /// Base fields have no list values: the getter returns an empty string and the setter
        /// discards its value.
        /// </summary>
        public virtual string ListValues
        {
            get { return string.Empty; }
            set {}
        }

        /// <summary>
        /// Both type strings come from the type attribute and are empty for a field type that has
        /// none.
        /// </summary>
        public string TypeAsString => StyleFieldTypeInformationAttribute.Get(FieldType)?.TypeTitle ?? string.Empty;
        public string TypeJsonNameAsString => StyleFieldTypeInformationAttribute.Get(FieldType)?.JsonName ?? string.Empty;
        public bool IsDeletableByUser => true;

        /// <summary>
        /// Required Styleref
        /// </summary>
        [JsonIgnore]
        protected IArticleStyleLike Style => StyleLike;

        public int ID { get; private set; }
        public string Name { get => DynamicSettings["name"]; set => DynamicSettings["name"] = value; }
        public string PlaceholderText { get => DynamicSettings["PlaceholderText"]; set => DynamicSettings["PlaceholderText"] = value; }

        private string? PaddingRaw { get => DynamicSettings["padding"]; set => DynamicSettings["padding"] = value; }
        private string? MarginRaw { get => DynamicSettings["margin"]; set => DynamicSettings["margin"] = value; }
        /// <summary>
        /// Padding and margin are kept as raw text and converted by PaddingHelper on each access,
        /// so an unparseable stored string is handled entirely by that helper.
        /// </summary>
        public Padding? Padding { get => PaddingHelper.FromString(PaddingRaw); set => PaddingRaw = PaddingHelper.ToString(value); }
        public Padding? Margin { get => PaddingHelper.FromString(MarginRaw); set => MarginRaw = PaddingHelper.ToString(value); }

        /// <summary>
        /// Boolean flags are stored as bool.ToString() text, "True" or "False", and converted back
        /// on read.
        /// </summary>
        public bool IsRequired { get => ConvertHelper.ToBoolean(DynamicSettings["isRequired"]); internal set => DynamicSettings["isRequired"] = value.ToString(); }

        public bool SeparatorAfter { get => ConvertHelper.ToBoolean(DynamicSettings["sepafter"]); set => DynamicSettings["sepafter"] = value.ToString(); }

        public bool AllowReset { get => ConvertHelper.ToBoolean(DynamicSettings["allowReset"]); set => DynamicSettings["allowReset"] = value.ToString(); }

        public bool? AutoSize
        {
            get
            {
                string v = DynamicSettings["autoSize"];
                // Returns null unless the stored text is non-blank and reads as a boolean, so
                // "unset" and "not a boolean" are both null rather than false.
                return !string.IsNullOrWhiteSpace(v) && ConvertHelper.IsBoolean(v) ? ConvertHelper.ToBoolean(v) : null;
            }
            // For a null value Nullable<bool>.ToString() gives an empty string, which the getter
            // reads back as null, so null round-trips.
            set => DynamicSettings["autoSize"] = value.ToString();
        }

        public virtual bool IsRequiredOnlyWhenHeadlineIsEmpty { get => ConvertHelper.ToBoolean(DynamicSettings["requiredIfHeadlineEmpty"]); set => DynamicSettings["requiredIfHeadlineEmpty"] = value.ToString(); }

        /// <summary>
        /// The second argument of true makes a field searchable when the key is missing.
        /// </summary>
        public bool IncludeInSearchIndex { get => ConvertHelper.ToBoolean(DynamicSettings["includeInSearchIndex"], true); set => DynamicSettings["includeInSearchIndex"] = value.ToString(); }

        public string DisplayName { get => DynamicSettings["displayName"]; set => DynamicSettings["displayName"] = value; }
        public string ValidationExpression { get => DynamicSettings["validationExpression"]; set => DynamicSettings["validationExpression"] = value; }
        public string ValidationFlags { get => DynamicSettings["validationFlags"]; set => DynamicSettings["validationFlags"] = value; }
        public string ValidationHelpText { get => DynamicSettings["validationHelpText"]; set => DynamicSettings["validationHelpText"] = value; }

        public int ColumnIndex { get => ConvertHelper.ToInt32(DynamicSettings["columnIndex"]); set => DynamicSettings["columnIndex"] = value.ToString(); }
        public int RowIndex { get => ConvertHelper.ToInt32(DynamicSettings["rowIndex"]); set => DynamicSettings["rowIndex"] = value.ToString(); }
        /// <summary>
        /// Spans pass 1 as the fallback, so a field without span settings occupies one cell;
        /// indexes pass none.
        /// </summary>
        public int ColumnSpan { get => ConvertHelper.ToInt32(DynamicSettings["columnSpan"], 1); set => DynamicSettings["columnSpan"] = value.ToString(); }
        public int RowSpan { get => ConvertHelper.ToInt32(DynamicSettings["rowSpan"], 1); set => DynamicSettings["rowSpan"] = value.ToString(); }

        public FieldLayoutMode LayoutMode => ConvertHelper.ToEnum(DynamicSettings["layoutMode"], FieldLayoutMode.Classic);

        [System.ComponentModel.DefaultValue(FieldLayoutAnchorStyles.Top | FieldLayoutAnchorStyles.Left)]
        public FieldLayoutAnchorStyles? Anchor
        {
            get
            {
                string v = DynamicSettings["anchor"];
                // Blank text means "no anchor" and returns null; any other text is parsed with
                // Top|Left passed as the fallback value.
                return string.IsNullOrWhiteSpace(v) ? null : ConvertHelper.ToEnum(v, FieldLayoutAnchorStyles.Top | FieldLayoutAnchorStyles.Left);
            }
            // Null is stored as an empty string so the getter returns null again; the Dock
            // property below uses the same scheme.
            set => DynamicSettings["anchor"] = value?.ToString() ?? string.Empty;
        }

        public DockStyle? Dock
        {
            get
            {
                string v = DynamicSettings["dock"];
                return string.IsNullOrWhiteSpace(v) ? null : ConvertHelper.ToEnum(v, DockStyle.None);
            }
            set => DynamicSettings["dock"] = value?.ToString() ?? string.Empty;
        }

        public AutoSizeMode AutoSizeMode { get => ConvertHelper.ToEnum(DynamicSettings["autoSizeMode"], AutoSizeMode.GrowOnly); set => DynamicSettings["autoSizeMode"] = value.ToString(); }

        /// <summary>
        ///     Gets the relative x.
        /// </summary>
        public double X => FieldLayoutMagicValues.ToDouble(DynamicSettings["x"], 0, null);

        /// <summary>
        ///     Gets the relative y.
        /// </summary>
        public double Y => FieldLayoutMagicValues.ToDouble(DynamicSettings["y"], 0, null);

        /// <summary>
        /// X and Y above pass no evaluator; GetX and GetY pass the caller's evaluator to
        /// FieldLayoutMagicValues for the same stored text.
        /// </summary>
        public double GetX(IFieldLayoutSimpleExpressionEvaluator? expressionEvaluator)
        {
            return FieldLayoutMagicValues.ToDouble(DynamicSettings["x"], 0, expressionEvaluator);
        }

        public double GetY(IFieldLayoutSimpleExpressionEvaluator? expressionEvaluator)
        {
            return FieldLayoutMagicValues.ToDouble(DynamicSettings["y"], 0, expressionEvaluator);
        }

        /// <summary>
        ///     Gets the relative width.
        /// </summary>
        public double? GetWidth(IFieldLayoutSimpleExpressionEvaluator? expressionEvaluator)
        {
            string v = DynamicSettings["width"];
            // An empty value returns null, so callers can tell "not set" apart from a stored 0,
            // unlike the Width property, which falls back to 0. The min and max getters below
            // follow the same rule.
            return string.IsNullOrEmpty(v) ? null : FieldLayoutMagicValues.ToDouble(v, 0, expressionEvaluator);
        }

        /// <summary>
        ///     Gets the relative height.
        /// </summary>
        public double? GetHeight(IFieldLayoutSimpleExpressionEvaluator? expressionEvaluator)
        {
            string v = DynamicSettings["height"];
            return string.IsNullOrEmpty(v) ? null : FieldLayoutMagicValues.ToDouble(v, 0, expressionEvaluator);
        }

        /// <summary>
        ///     Gets the relative minimum width.
        /// </summary>
        public double? GetMinWidth(IFieldLayoutSimpleExpressionEvaluator? expressionEvaluator)
        {
            string v = DynamicSettings["minWidth"];
            return string.IsNullOrEmpty(v) ? null : FieldLayoutMagicValues.ToDouble(v, 0, expressionEvaluator);
        }

        /// <summary>
        ///     Gets the relative minimum height.
        /// </summary>
        public double? GetMinHeight(IFieldLayoutSimpleExpressionEvaluator? expressionEvaluator)
        {
            string v = DynamicSettings["minHeight"];
            return string.IsNullOrEmpty(v) ? null : FieldLayoutMagicValues.ToDouble(v, 0, expressionEvaluator);
        }

        /// <summary>
        ///     Gets the relative maximum width.
        /// </summary>
        public double? GetMaxWidth(IFieldLayoutSimpleExpressionEvaluator? expressionEvaluator)
        {
            string v = DynamicSettings["maxWidth"];
            return string.IsNullOrEmpty(v) ? null : FieldLayoutMagicValues.ToDouble(v, 0, expressionEvaluator);
        }

        /// <summary>
        ///     Gets the relative maximum height.
        /// </summary>
        public double? GetMaxHeight(IFieldLayoutSimpleExpressionEvaluator? expressionEvaluator)
        {
            string v = DynamicSettings["maxHeight"];
            return string.IsNullOrEmpty(v) ? null : FieldLayoutMagicValues.ToDouble(v, 0, expressionEvaluator);
        }

        public string IntelligentValidationHelpText
        {
            get
            {
                // A user-supplied help text wins and is trimmed; blank or whitespace-only text
                // falls through to the generated message.
                if (!string.IsNullOrWhiteSpace(ValidationHelpText))
                {
                    return ValidationHelpText.Trim();
                }

                return DefaultValidationHelpText;
            }
        }

        private string DefaultValidationHelpText
        {
            // Picks the "valid value" message when a validation expression exists, otherwise the
            // "enter a value" message, and fills in Label, which is the display name or else the
            // name.
            get => string.Format(string.IsNullOrEmpty(ValidationExpression) ? Resources.Str_WebStyleFieldDefinitionBase_PleaseEnterAValueInTheField : Resources.Str_WebStyleFieldDefinitionBase_PleaseEnterAValidValueInTheField, Label);
        }

        public string UserInfoText { get => DynamicSettings["userInfoText"]; set => DynamicSettings["userInfoText"] = value; }

        public virtual bool WantShowLabel
        {
            // All four conditions must hold: a label exists, showing it is enabled, the field is
            // visual, and the layout is not Pixel mode, which never shows the label.
            get { return !string.IsNullOrEmpty(Label) && ShowLabel && !IsNonVisual && LayoutMode != FieldLayoutMode.Pixel; }
        }

        public bool WantShowInfoText
        {
            get { return !string.IsNullOrEmpty(UserInfoText) && !IsNonVisual; }
        }

        [JsonIgnore]
        public object Tag { get; set; } = null!;

        #region IComparable interface

        public int CompareTo(object? obj)
        {
            // A non-field object becomes null through the as cast and therefore compares as -1.
            return CompareTo(obj as WebStyleFieldDefinitionBase);
        }

        #endregion

        #region IComparable<WebStyleFieldDefinitionBase> interface

        public int CompareTo(WebStyleFieldDefinitionBase? other)
        {
            // A null other returns -1, so this field sorts before null.
            if (other == null)
            {
                return -1;
            }

            // Equal IDs give 0 before positions are looked at, so two definitions with the same ID
            // are equal even at different positions.
            if (ID == other.ID)
            {
                return 0;
            }

            // Sort by position or, if not set, by ID

            if (OrderPosition != other.OrderPosition)
            {
                // Different positions decide first; equal positions fall back to ID. Example: IDs
                // 5 and 3 both at position 2 compare as 5 vs 3, so the ID 5 field sorts after.
                return OrderPosition.CompareTo(other.OrderPosition);
            }

            return ID.CompareTo(other.ID);
        }

        #endregion

        #region IEquatable<WebStyleFieldDefinitionBase> interface

        public bool Equals(WebStyleFieldDefinitionBase? other)
        {
            // Because CompareTo reaches 0 only for equal IDs, equality here means the same ID, and
            // null is never equal.
            return CompareTo(other) == 0;
        }

        #endregion

        #region IHierarchy interface

        int IHierarchy.HierarchyItemID => ID;
        string IHierarchy.HierarchyItemTypeName => "FD";

        [JsonIgnore]
        IHierarchy? IHierarchy.ParentHierarchyItem => Parent;

        IHierarchy[] IHierarchy.ChildHierarchyItems
        {
            get
            {
                List<IHierarchy> ch = [];
                if (_children != null)
                {
                    // Copies the children into a new array, so callers cannot change the child
                    // list through it.
                    ch.AddRange(_children.ToArray());
                }
                return ch.ToArray();
            }
        }

        /// <summary>
        /// Computed on each read, which is why the recalculation method below does nothing.
        /// </summary>
        string IHierarchy.ParentHierarchyIDs => HierarchyHelper.RecalculateParentHierarchyIDs(this);
        /// <summary>
        /// Top-level fields report 0 as their parent ID.
        /// </summary>
        int IHierarchy.ParentHierarchyItemID => Parent?.ID ?? 0;

        void IHierarchy.RecalculateParentHierarchyIDs() {}

        void IHierarchy.SetAndStoreNewParent(IHierarchy? parent)
        {
            // The field is first removed from its current owner: the style when it is top-level,
            // else its parent field. Both remove by ID.
            if (Parent == null)
            {
                getAsArticleStyle()?.DeleteFieldDefinition(this);
            }
            else
            {
                Parent.DeleteFieldDefinition(this);
            }

            // With no new parent the field becomes top-level: Parent is cleared before it is added
            // to the style.
            if (parent == null)
            {
                Parent = null;
                getAsArticleStyle()?.AddFieldDefinition(this);
            }
            else
            {
                // Any other IHierarchy type makes this cast throw InvalidCastException;
                // AddFieldDefinition then sets Parent, assigns the next position and sorts.
                WebStyleFieldDefinitionBase parentAsWsfd = (WebStyleFieldDefinitionBase)parent;
                parentAsWsfd.AddFieldDefinition(this);
            }
        }

        private WebArticleStyle? getAsArticleStyle()
        {
            // A direct cast, so top-level moves, additions and sorts require StyleLike to be a
            // WebArticleStyle; another IArticleStyleLike implementation makes the cast throw
            // InvalidCastException.
            return (WebArticleStyle)StyleLike;
        }

        #endregion

        #region IOrderPosition interface

        public void StoreOrderPosition(OrderPositionStoreInformation information)
        {
            // Only synchronous storing is supported; any other mode throws at once, before any
            // state changes.
            if (information.AsynchronousMode != AsynchronousMode.Synchronous)
            {
                throw new ArgumentOutOfRangeException(nameof(information.AsynchronousMode));
            }

            if (Style == null)
            {
                throw new NullReferenceException(Resources.WebStyleFieldDefinitionBase_StoreOrderPosition_Style_cannot_be_null_);
            }

            // A field without a positive ID is treated as not yet added and is appended to its
            // owner, which also assigns an ID and the next position.
            if (ID <= 0)
            {
                if (Parent == null)
                {
                    getAsArticleStyle()?.AddFieldDefinition(this);
                }
                else
                {
                    Parent.AddFieldDefinition(this);
                }
            }

            // The owner is re-sorted so the position set on this field takes effect in the owner's
            // child order.
            if (Parent == null)
            {
                getAsArticleStyle()?.SortFieldDefinitions();

            }
            else
            {
                Parent.SortFieldDefinitions();
            }
        }

        #endregion

        public int OrderPosition
        {
            // Stored under "Position" with invariant culture; StoreToJson leaves this key out, so
            // order is not persisted this way.
            get => ConvertHelper.ToInt32(DynamicSettings["Position"]);
            set => DynamicSettings["Position"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public virtual double InitialHeight
        {
            // Reads the same "height" key as GetHeight but falls back to 1 instead of null; Height
            // below only forwards here.
            get => FieldLayoutMagicValues.ToDouble(DynamicSettings["height"], 1, null);
            set => DynamicSettings["height"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public virtual double Height
        {
            get => InitialHeight;
            set => InitialHeight = value;
        }

        public virtual bool HasLabel => true;

        public double MinWidth
        {
            get => FieldLayoutMagicValues.ToDouble(DynamicSettings["minWidth"], 0, null);
            // The setters in this block use invariant culture, so 1.5 is stored as "1.5" whatever
            // the current culture, and the invariant-culture parsers read it back.
            set => DynamicSettings["minWidth"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public double MinHeight
        {
            get => FieldLayoutMagicValues.ToDouble(DynamicSettings["minHeight"], 0, null);
            set => DynamicSettings["minHeight"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public double MaxWidth
        {
            get => FieldLayoutMagicValues.ToDouble(DynamicSettings["maxWidth"], 0, null);
            set => DynamicSettings["maxWidth"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public double MaxHeight
        {
            get => FieldLayoutMagicValues.ToDouble(DynamicSettings["maxHeight"], 0, null);
            set => DynamicSettings["maxHeight"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public virtual bool IsForGuiOnly => false;

        public StyleFieldType FieldType
        {
            get => StyleFieldTypeHelper.Convert(DynamicSettings["type"]);
            // The init accessor is private, so only the constructor can set the type; LoadFromJson
            // skips the "type" property for that reason.
            private init => DynamicSettings["type"] = StyleFieldTypeHelper.Convert(value);
        }

        public virtual bool ShowLabel
        {
            // Labels are shown by default: the fallback of true applies when the key is missing.
            get => ConvertHelper.ToBoolean(DynamicSettings["showLabel"], true);
            set => DynamicSettings["showLabel"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public virtual bool OccupyLabelSpace
        {
            get => ConvertHelper.ToBoolean(DynamicSettings["occupyLabelSpace"]);
            set => DynamicSettings["occupyLabelSpace"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public virtual bool TreatAsSingleLine
        {
            get => ConvertHelper.ToBoolean(DynamicSettings["treatAsSingleLine"]);
            set => DynamicSettings["treatAsSingleLine"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }


        public virtual bool TreatHeightAsPixel
        {
            get => ConvertHelper.ToBoolean(DynamicSettings["treatHeightAsPixel"]);
            set => DynamicSettings["treatHeightAsPixel"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public virtual bool TreatExpandedHeightAsPixel
        {
            get => ConvertHelper.ToBoolean(DynamicSettings["treatExpandedHeightAsPixel"]);
            set => DynamicSettings["treatExpandedHeightAsPixel"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public string Label
        {
            get
            {
                // A non-blank display name is trimmed and used; otherwise the raw name is returned
                // untrimmed.
                string s = DisplayName;
                if (!string.IsNullOrWhiteSpace(s))
                {
                    return s.Trim();
                }
                return Name;
            }
        }
        /// <summary>
        /// Unlike Label, this neither trims nor treats whitespace-only display names as empty.
        /// </summary>
        public string NameIntelligent => !string.IsNullOrEmpty(DisplayName) ? DisplayName : Name;

        public double Width
        {
            get => FieldLayoutMagicValues.ToDouble(DynamicSettings["width"], 0, null);
            set => DynamicSettings["width"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// e.g. separator, spacer
        /// </summary>
        public virtual bool IsNonVisual => false;

        public string RawDefaults { get => DynamicSettings["defaultValue"]; set => DynamicSettings["defaultValue"] = value; }
        /// <summary>
        /// Parsed from the raw text on every read, so changes to RawDefaults show up at once.
        /// </summary>
        public IEnumerable<StyleDefault> Defaults => StyleDefaultHelper.MakeDefaults(RawDefaults);

        public string FolderPath { get; private set; } = null!;

        [JsonIgnore]
        public JObject RawContent { get; private set; } = null!;

        public IList<WebStyleFieldDefinitionBase> GetChildren()
        {
            // Returns a copy, so adding to or removing from the result does not change the
            // children.
            return _children?.ToArray() ?? [];
        }

        public void SetChildren(IList<WebStyleFieldDefinitionBase> children)
        {
            // Copies the list but sets neither Parent nor OrderPosition on the items; callers must
            // keep those in step themselves.
            _children = children.ToList();
        }

        public virtual string FormatString(object fieldValue, WebProject webProject)
        {
            return ConvertHelper.ToString(fieldValue) ?? string.Empty;
        }

        public virtual string ExtractIndexData(StringObjectDictionary values, WebProject project)
        {
            if (!string.IsNullOrEmpty(Name))
            {
                // Looks up this field's value by Name and formats it through the virtual
                // FormatString; a field without a name contributes an empty string.
                object fieldValue = values[Name];
                return FormatString(fieldValue, project);
            }
            return string.Empty;
        }

        public void Validate()
        {
            if (string.IsNullOrEmpty(Name))
            {
                // A field without a name cannot be indexed or stored meaningfully, so validation
                // fails with the resource message.
                throw new ValidationException(Resources.Str_WebStyleFieldDefinitionBase_ANameMustBeProvidedForTheField, null);
            }
        }

        public void GenerateID()
        {
            // Replaces the ID unconditionally, unlike checkGenerateID, which keeps a positive ID.
            ID = RandomHelper.GetNextRandomNumberInt();
        }

        #region Hierarchy

        public void AddFieldDefinition(WebStyleFieldDefinitionBase fieldDefinition)
        {
            // add element at the end of the collection

            if (fieldDefinition != null)
            {
                // An ID is only assigned when missing, so a field that already has one keeps it
                // when added.
                if (fieldDefinition.ID <= 0)
                {
                    fieldDefinition.GenerateID();
                }

                fieldDefinition.Parent = this;
                // Positions here are 1-based counts: with 3 children the new one gets 4. Children
                // from LoadFromJson start at 0, so after loading 3 and adding one, positions are
                // 0, 1, 2, 4.
                fieldDefinition.OrderPosition = (_children?.Count ?? 0) + 1;
                _children?.Add(fieldDefinition);
                SortFieldDefinitions();
            }
        }

        public void DeleteFieldDefinition(WebStyleFieldDefinitionBase fieldDefinition)
        {
            // Matches by ID rather than by reference and looks only at direct children; the first
            // match is removed.
            WebStyleFieldDefinitionBase? elementToRemove = _children?.FirstOrDefault(fd => fd.ID == fieldDefinition.ID);
            if (elementToRemove != null)
            {
                _ = _children?.Remove(elementToRemove);
            }
        }

        private void SortFieldDefinitions()
        {
            // Orders by position and breaks ties by ordinal name comparison, not by ID as
            // CompareTo does.
            _children?.Sort((a, b) =>
            {
                if (a.OrderPosition.CompareTo(b.OrderPosition) != 0)
                {
                    return a.OrderPosition.CompareTo(b.OrderPosition);
                }

                return string.CompareOrdinal(a.Name, b.Name);
            });
        }

        #endregion

        public static bool CheckValidity(string value)
        {
            // Any non-null, non-empty string counts as valid.
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// The base field accepts any values; subclasses override this to check their own.
        /// </summary>
        public virtual bool CheckValidityValues(StringObjectDictionary elementValues, WebProject webProject)
        {
            return true;
        }

        private void checkGenerateID()
        {
            // Keeps an existing positive ID and only draws a new random one when none is set.
            if (ID <= 0)
            {
                ID = RandomHelper.GetNextRandomNumberInt();
            }
        }

        /// <summary>
        /// Direct children of container fields; each child's Parent points back at this definition.
        /// </summary>
        private List<WebStyleFieldDefinitionBase>? _children = new();

        public virtual void LoadFromJson(JObject j, string folderPath)
        {
            // Existing settings are not cleared, so keys set before loading remain unless the JSON
            // overwrites them; only the children are reset.
            FolderPath = folderPath;
            RawContent = j;
            _children?.Clear();

            foreach (JProperty p in j.Children<JProperty>())
            {
                // Properties outside this case-insensitive list are copied verbatim as strings.
                // The listed ones are handled below or, like "type" and
                // "additionalToolBarButtons", are not stored in the dictionary; they stay
                // reachable only through RawContent.
                if (new[] { "rows", "columns", "fields", "values", "type", "defaultValue", "additionalToolBarButtons" }.None(e => e.EqualsNoCase(p.Name)))
                {
                    string v = p.Value.ToObject<string>()!;
                    DynamicSettings[p.Name] = v;
                }
                else if (p.Name.EqualsNoCase("rows") || p.Name.EqualsNoCase("columns"))
                {
                    // Rows and columns may be a string or a JSON structure; a structure is kept as
                    // indented JSON text so it fits the string dictionary.
                    if (p.Value.Type == JTokenType.String)
                    {
                        DynamicSettings[p.Name] = p.Value.ToObject<string>()!;
                    }
                    else
                    {
                        DynamicSettings[p.Name] = p.Value.ToString(Newtonsoft.Json.Formatting.Indented);
                    }
                }
            }

            // values

            JToken? cv = j.GetValueNoCase("values");
            if (cv != null)
            {
                List<string> vals = [];
                foreach (JToken itemValue in cv.Children())
                {
                    // Scalar entries become plain strings; an object entry must have exactly one
                    // property and becomes "name|value".
                    if (itemValue is JValue)
                    {
                        vals.Add(itemValue.ToObject<string>()!);
                    }
                    else if (itemValue is JObject jo)
                    {
                        if (jo.Properties().Count() != 1)
                        {
                            // An object entry with zero or several properties cannot be flattened
                            // to one pair, so loading stops with an exception.
                            throw new ZpRuntimeBusinessLogicException("Value-Werte-Array-Element-Typ darf nur eine Property haben.");
                        }

                        JProperty p = jo.Properties().First();
                        vals.Add(p.Name + "|" + p.Value.ToObject<string>());
                    }
                    else
                    {
                        throw new ZpRuntimeBusinessLogicException($"Unbekannter Value-Werte-Array-Element-Typ „{itemValue.GetType()}“.");
                    }
                }

                // Example: ["a", {"k": "v"}] is stored as "a" and "k|v" joined by the pairs
                // separator; StoreToJson splits it back into the same shape.
                DynamicSettings["values"] = string.Join(ValuesDefaultHelper.PairsSeparator, vals);
            }

            // defaults
            JToken? d = j.GetValueNoCase("defaultValue");
            if (d != null)
            {
                // Defaults are flattened to one string by the loader and parsed again through the
                // Defaults property.
                DynamicSettings["defaultValue"] = StyleDefaultsLoader.LoadDefaults(d);
            }

            // sub fields

            JToken? jSubFields = j.GetValueNoCase("fields");
            if (jSubFields != null)
            {
                int orderPosition = 0;
                // Only object entries of "fields" are read; each must carry a "type" property,
                // matched case-insensitively, or First throws.
                foreach (JObject fieldjo in jSubFields.Children<JObject>())
                {
                    // A type name with no type attribute yields null and that entry is skipped
                    // without error.
                    WebStyleFieldDefinitionBase? newSubFieldDefinition = StyleFieldTypeInformationAttribute.Get(StyleFieldTypeHelper.Convert(fieldjo.Properties().First(p => p.Name.EqualsNoCase("type")).Value.ToObject<string>()!))?.CreateWebStyleFieldDefinitionInstance(Style);
                    if (newSubFieldDefinition != null)
                    {
                        // Children load recursively with this field's folder path and are bound to
                        // this field's style.
                        newSubFieldDefinition.LoadFromJson(fieldjo, folderPath);
                        newSubFieldDefinition.Parent = this;
                        // Children get 0-based positions in array order, so the JSON order becomes
                        // the child order.
                        newSubFieldDefinition.OrderPosition = orderPosition++;
                        _children?.Add(newSubFieldDefinition);
                    }
                }
            }
        }

        public JObject StoreToJson()
        {
            // Ensures an ID before writing, though "id" itself is in the ignore list and is not
            // written.
            checkGenerateID();

            // These keys are written separately below or not at all; "position" and "id" are left
            // out, so reloading assigns a new random ID and takes order from array position.
            string[] ignores =  ["values", "position", "id", "helptext", "defaultValue"];

            List<string> keys = [.. DynamicSettings.Keys];
            // Case-insensitive sorting of keys gives the same property order on every save.
            keys.Sort((k, l) => k.CompareNoCase(l));
            // Keys whose value the defaults helper reports as default are left out. Names are
            // camel-cased and values are converted to typed JSON tokens.
            JObject whole = new(from d in keys
                                where ignores.None(i => i.EqualsNoCase(d)) && !WebArticleStyleJsonDefaultsHelper.IsDefaultFieldValue(d, DynamicSettings[d])
                                select new JProperty(ProducerStringHelper.MakeCamelCase(d), NorvoFenJsonHelper.GetRealTypedForJson(DynamicSettings[d])));

            // values
            string valuesRaw = DynamicSettings["values"];
            if (!string.IsNullOrEmpty(valuesRaw))
            {
                JArray arr = new();
                // Empty segments are dropped, so consecutive separators do not produce empty
                // items.
                foreach (string val in valuesRaw.Split([ValuesDefaultHelper.PairsSeparator], StringSplitOptions.RemoveEmptyEntries))
                {
                    if (val.Contains("|"))
                    {
                        // Example: "k|v" becomes {"k": "v"} with both sides trimmed, while "a"
                        // stays the string "a"; an item with more than one '|' yields three or
                        // more parts and is not written.
                        string[] parts = val.Split(["|"], StringSplitOptions.None);
                        if (parts.Length == 2)
                        {
                            arr.Add(new JObject(new JProperty(parts[0].Trim(), parts[1].Trim())));
                        }
                    }
                    else
                    {
                        arr.Add(val);
                    }
                }

                whole.Add("values", arr);
            }

            // defaults
            JToken? defs = StyleDefaultsWriter.StoreDefaults(Defaults);
            if (defs != null)
            {
                if (defs is JObject jD)
                {
                    // A defaults object whose only property has a name equal to its value is
                    // written as that single string, e.g. {"x": "x"} becomes "x".
                    if ((jD.Properties().Count() == 1) && jD.Properties().Single() is { } w && w.Name == (w.Value.ValueLazy<string>() ?? string.Empty))
                    {
                        whole.Add("defaultValue", w.Value.ValueLazy<string>());
                    }
                    else if (jD.Properties().None())
                    {
                        // An empty defaults object is written as a null "defaultValue".
                        whole.Add("defaultValue", null);
                    }
                    else
                    {
                        whole.Add("defaultValue", defs);
                    }
                }
                else
                {
                    whole.Add("defaultValue", defs);
                }
            }

            // Children are written recursively as "fields" only when there are any, which matches
            // what LoadFromJson reads.
            if (_children != null && _children.Count > 0)
            {
                whole.Add("fields", new JArray(from c in _children select c.StoreToJson()));
            }

            return whole;
        }
    }
}
