/*
 * Adapts a web style field definition to a WinForms property grid. Each property reads and writes
 * straight through to the owning definition, so the provider keeps no state of its own and every
 * edit lands immediately in the definition. The attributes supply the grid's localized category
 * and display name, its default value, its converter and its editor. The general-purpose layer
 * adds default-value, validation and height-mode properties and redeclares Width and Height as
 * double; the multi-line layer adds one flag, and the single-line layer hides the height settings
 * from the grid.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Core;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;

#pragma warning disable format

/// <summary>
/// Root of the provider hierarchy; concrete providers derive from it or from one of the layers
/// below.
/// </summary>
public abstract class StyleFieldDefinitionPropertyGridProviderBase
{
    /// <summary>
    /// The owner must not be null, since every property dereferences it.
    /// </summary>
    protected internal StyleFieldDefinitionPropertyGridProviderBase(
        WebStyleFieldDefinitionBase owner)
    {
        Owner = owner;
    }

    /// <summary>
    /// Subclasses may override this; Browsable(false) keeps it out of the grid's property list.
    /// </summary>
    [Browsable(false)]
    public virtual bool ShowGroups => true;

    /// <summary>
    /// The single object that all properties forward to; replacing it redirects every later read
    /// and write.
    /// </summary>
    [Browsable(false)]
    protected WebStyleFieldDefinitionBase Owner { get; set; }

    //================================================================================= 
    // Standard
    #region ================================================================= Standard

    [LocalizableCategory(nameof(StyleFieldResources.Category_Standard), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_Name), typeof(StyleFieldResources))]
    [DefaultValue("")]
    public virtual string Name
    {
        // A null name is shown as an empty string so it matches DefaultValue(""), which the grid
        // uses to decide whether a value counts as changed and whether it can be reset.
        get => Owner.Name ?? string.Empty;
        set => Owner.Name = value;
    }

    #endregion

    //================================================================================= 
    // Width, Height, MinWidth, MinHeight, MaxWidth, MaxHeight
    #region ================================================================= Width, Height, MinWidth, MinHeight, MaxWidth, MaxHeight


    [LocalizableCategory(nameof(StyleFieldResources.Category_Layout), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_Width), typeof(StyleFieldResources))]
    [DefaultValue(0)]
    public virtual int Width
    {
        // The cast truncates toward zero, so an owner width of 12.7 shows as 12, and editing it
        // here writes back a whole number.
        get => (int) Owner.Width;
        set => Owner.Width = value;
    }

    [LocalizableCategory(nameof(StyleFieldResources.Category_Layout), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_Height), typeof(StyleFieldResources))]
    [DefaultValue(0)]
    public virtual int Height
    {
        // Same truncation as Width; this reads Owner.Height, which is a different value from the
        // InitialHeight shown by the general-purpose Height.
        get => (int) Owner.Height;
        set => Owner.Height = value;
    }

    [LocalizableCategory(nameof(StyleFieldResources.Category_Layout), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_MinWidth), typeof(StyleFieldResources))]
    [DefaultValue(0)]
    public virtual int MinWidth
    {
        // The minimum and maximum sizes are truncated to whole numbers in the same way as Width.
        get => (int) Owner.MinWidth;
        set => Owner.MinWidth = value;
    }

    [LocalizableCategory(nameof(StyleFieldResources.Category_Layout), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_MinHeight), typeof(StyleFieldResources))]
    [DefaultValue(0)]
    public virtual int MinHeight
    {
        get => (int) Owner.MinHeight;
        set => Owner.MinHeight = value;
    }

    [LocalizableCategory(nameof(StyleFieldResources.Category_Layout), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_MaxWidth), typeof(StyleFieldResources))]
    [DefaultValue(0)]
    public virtual int MaxWidth
    {
        get => (int) Owner.MaxWidth;
        set => Owner.MaxWidth = value;
    }

    [LocalizableCategory(nameof(StyleFieldResources.Category_Layout), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_MaxHeight), typeof(StyleFieldResources))]
    [DefaultValue(0)]
    public virtual int MaxHeight
    {
        get => (int) Owner.MaxHeight;
        set => Owner.MaxHeight = value;
    }

    #endregion
    //================================================================================= 
    // RowIndex, ColumnIndex, RowSpan, ColumnSpan, Anchor, Dock
    #region ================================================================= RowIndex, ColumnIndex, RowSpan, ColumnSpan, Anchor, Dock

    [LocalizableCategory(nameof(StyleFieldResources.Category_Layout), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_RowIndex), typeof(StyleFieldResources))]
    [DefaultValue(0)]
    public virtual int RowIndex
    {
        get => Owner.RowIndex;
        set => Owner.RowIndex = value;
    }

    [LocalizableCategory(nameof(StyleFieldResources.Category_Layout), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_ColumnIndex), typeof(StyleFieldResources))]
    [DefaultValue(0)]
    public virtual int ColumnIndex
    {
        get => Owner.ColumnIndex;
        set => Owner.ColumnIndex = value;
    }

    [LocalizableCategory(nameof(StyleFieldResources.Category_Layout), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_RowSpan), typeof(StyleFieldResources))]
    [DefaultValue(1)]
    public virtual int RowSpan
    {
        // Spans default to 1, so an untouched field covers one row and one column.
        get => Owner.RowSpan;
        set => Owner.RowSpan = value;
    }

    [LocalizableCategory(nameof(StyleFieldResources.Category_Layout), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_ColumnSpan), typeof(StyleFieldResources))]
    [DefaultValue(1)]
    public virtual int ColumnSpan
    {
        get => Owner.ColumnSpan;
        set => Owner.ColumnSpan = value;
    }

    [LocalizableCategory(nameof(StyleFieldResources.Category_Layout), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_Anchor), typeof(StyleFieldResources))]
    [DefaultValue(FieldLayoutAnchorStyles.Top | FieldLayoutAnchorStyles.Left)]
    public virtual FieldLayoutAnchorStyles Anchor
    {
        // ?? binds more loosely than |, so this reads Owner.Anchor ?? (Top | Left), matching the
        // DefaultValue. The setter always stores a non-null value, so once edited the owner can no
        // longer hold null here.
        get => Owner.Anchor ?? FieldLayoutAnchorStyles.Top | FieldLayoutAnchorStyles.Left;
        set =>
            Owner.Anchor = value;
    }

    [LocalizableCategory(nameof(StyleFieldResources.Category_Layout), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_Dock), typeof(StyleFieldResources))]
    [DefaultValue(DockStyle.None)]
    public virtual DockStyle Dock
    {
        // A null dock is shown as None, which matches the DefaultValue; setting None stores it
        // explicitly instead of null.
        get => Owner.Dock ?? DockStyle.None;
        set => Owner.Dock = value;
    }

    #endregion
    //================================================================================= 
    // AutoSizeMode
    #region ================================================================= AutoSizeMode

    [LocalizableCategory(nameof(StyleFieldResources.Category_Layout), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_AutoSizeMode), typeof(StyleFieldResources))]
    [DefaultValue(AutoSizeMode.GrowOnly)]
    public virtual AutoSizeMode AutoSizeMode
    {
        get => Owner.AutoSizeMode;
        set => Owner.AutoSizeMode = value;
    }


    #endregion
    //================================================================================= 
    // IsRequired
    #region ================================================================= IsRequired

    [LocalizableCategory(nameof(StyleFieldResources.Category_Validation), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_IsRequired), typeof(StyleFieldResources))]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [DefaultValue(false)]
    public virtual bool IsRequired
    {
        // The type converter controls how the flag is displayed and parsed in the grid instead of
        // the plain bool converter.
        get => Owner.IsRequired;
        set => Owner.IsRequired = value;
    }

    #endregion
    //================================================================================= 
    // AllowReset
    #region ================================================================= AllowReset

    [LocalizableCategory(nameof(StyleFieldResources.Category_Standard), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_AllowReset), typeof(StyleFieldResources))]
    [DefaultValue(false)]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    public virtual bool AllowReset
    {
        get => Owner.AllowReset;
        set => Owner.AllowReset = value;
    }

    #endregion
    //================================================================================= 
    // IsRequiredOnlyWhenHeadlineIsEmpty
    #region ================================================================= IsRequiredOnlyWhenHeadlineIsEmpty

    [LocalizableCategory(nameof(StyleFieldResources.Category_Validation), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_IsRequiredOnlyWhenHeadlineIsEmpty), typeof(StyleFieldResources))]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [DefaultValue(false)]
    public virtual bool IsRequiredOnlyWhenHeadlineIsEmpty
    {
        get => Owner.IsRequiredOnlyWhenHeadlineIsEmpty;
        set => Owner.IsRequiredOnlyWhenHeadlineIsEmpty = value;
    }

    #endregion
    //================================================================================= 
    // IncludeInSearchIndex
    #region ================================================================= IncludeInSearchIndex

    [LocalizableCategory(nameof(StyleFieldResources.Category_Standard), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_IncludeInSearchIndex), typeof(StyleFieldResources))]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [DefaultValue(true)]
    public virtual bool IncludeInSearchIndex
    {
        get => Owner.IncludeInSearchIndex;
        set => Owner.IncludeInSearchIndex = value;
    }

    #endregion
    //================================================================================= 
    // InternalInformation
    #region ================================================================= InternalInformation


    [Browsable(false)]
    public virtual string InternalInformation =>
        StyleFieldTypeInformationAttribute.Get(Owner.FieldType)?.InternalInformation;

    #endregion
    //================================================================================= 
    // PlaceholderText
    #region ================================================================= PlaceholderText

    [LocalizableCategory(nameof(StyleFieldResources.Category_Standard), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_PlaceholderText), typeof(StyleFieldResources))]
    [DefaultValue("")]
    public string PlaceholderText
    {
        // Unlike the other properties this one is not virtual, so subclasses cannot override it.
        get => Owner.PlaceholderText;
        set => Owner.PlaceholderText = value;
    }

    #endregion
}

/// <summary>
/// Adds default text, validation settings, user info text and height mode to the base properties
/// for general input fields.
/// </summary>
public abstract class StyleFieldDefinitionPropertyGridProviderBaseGeneralPurpose :
    StyleFieldDefinitionPropertyGridProviderBase
{
    protected internal StyleFieldDefinitionPropertyGridProviderBaseGeneralPurpose(
        WebStyleFieldDefinitionBase owner) : base(owner)
    {
    }

    [LocalizableCategory(nameof(StyleFieldResources.Category_Standard), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_DefaultValue), typeof(StyleFieldResources))]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [DefaultValue("")]
    public virtual string DefaultValue
    {
        // Edited with the multi-line string editor, so the value may contain line breaks; it is
        // stored in RawDefaults unchanged.
        get => Owner.RawDefaults;
        set => Owner.RawDefaults = value;
    }

    [LocalizableCategory(nameof(StyleFieldResources.Category_Validation), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_ValidationExpression), typeof(StyleFieldResources))]
    [DefaultValue("")]
    public virtual string ValidationExpression
    {
        // Passed straight to the owner with no check that the expression is valid.
        get => Owner.ValidationExpression;
        set => Owner.ValidationExpression = value;
    }

    [LocalizableCategory(nameof(StyleFieldResources.Category_Validation), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_ValidationFlags), typeof(StyleFieldResources))]
    [DefaultValue("")]
    public virtual string ValidationFlags
    {
        get => Owner.ValidationFlags;
        set => Owner.ValidationFlags = value;
    }

    [LocalizableCategory(nameof(StyleFieldResources.Category_Validation), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_ValidationHelpText), typeof(StyleFieldResources))]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [DefaultValue("")]
    public virtual string ValidationHelpText
    {
        // The multi-line editor lets help text span several lines.
        get => Owner.ValidationHelpText;
        set => Owner.ValidationHelpText = value;
    }

    [LocalizableCategory(nameof(StyleFieldResources.Category_Standard), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_UserInfoText), typeof(StyleFieldResources))]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [DefaultValue("")]
    public virtual string UserInfoText
    {
        get => Owner.UserInfoText;
        set => Owner.UserInfoText = value;
    }


    #region ================================================================= LayoutHeightType, Height
    [LocalizableCategory(nameof(StyleFieldResources.Category_Layout), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_LayoutHeightType), typeof(StyleFieldResources))]
    [DefaultValue(HeightType.Zeilen)]
    public virtual HeightType LayoutHeightType
    {
        // The owner keeps a bool, and the grid shows it as a two-value enum: Pixel when
        // TreatHeightAsPixel is set, Zeilen otherwise. On set, any value other than Pixel clears
        // the flag.
        get => Owner.TreatHeightAsPixel ? HeightType.Pixel : HeightType.Zeilen;
        set => Owner.TreatHeightAsPixel = value == HeightType.Pixel;
    }

    /// <summary>
    /// Declared without override, so it hides the int Height of the base class. It is backed by
    /// Owner.InitialHeight, not Owner.Height, and code typed as the base class still reaches the
    /// truncated Owner.Height.
    /// </summary>
    [LocalizableCategory(nameof(StyleFieldResources.Category_Layout), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_Height), typeof(StyleFieldResources))]
    [DefaultValue(1.0)]
    public virtual double Height
    {
        get => Owner.InitialHeight;
        set => Owner.InitialHeight = value;
    }
    #endregion


    /// <summary>
    /// Hides the int Width of the base class; both are backed by Owner.Width, but this one keeps
    /// fractions, so 12.7 stays 12.7.
    /// </summary>
    [LocalizableCategory(nameof(StyleFieldResources.Category_Layout), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_Width), typeof(StyleFieldResources))]
    [DefaultValue(0.0)]
    public virtual double Width
    {
        get => Owner.Width;
        set => Owner.Width = value;
    }
}

/// <summary>
/// Adds only the single-line switch on top of the general-purpose properties.
/// </summary>
public abstract class StyleFieldDefinitionPropertyGridProviderBaseMultiLine : StyleFieldDefinitionPropertyGridProviderBaseGeneralPurpose
{
    protected internal StyleFieldDefinitionPropertyGridProviderBaseMultiLine(
        WebStyleFieldDefinitionBase owner)
        : base(owner)
    {
    }

    [LocalizableCategory(nameof(StyleFieldResources.Category_Layout), typeof(StyleFieldResources))]
    [LocalizableDisplayName(nameof(StyleFieldResources.DisplayName_TreatAsSingleLine), typeof(StyleFieldResources))]
    [DefaultValue(false)]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    public virtual bool TreatAsSingleLine
    {
        get => Owner.TreatAsSingleLine;
        set => Owner.TreatAsSingleLine = value;
    }
}

/// <summary>
/// Keeps every general-purpose property except the height pair, which stays in code but is hidden
/// from the grid.
/// </summary>
public abstract class StyleFieldDefinitionPropertyGridProviderBaseSingleLine :
    StyleFieldDefinitionPropertyGridProviderBaseGeneralPurpose
{
    protected internal StyleFieldDefinitionPropertyGridProviderBaseSingleLine(
        WebStyleFieldDefinitionBase owner) : base(owner)
    {
    }

    /// <summary>
    /// Overrides only to add Browsable(false); reads and writes still reach Owner.InitialHeight,
    /// which keeps whatever value it already has.
    /// </summary>
    [Browsable(false)]
    public override double Height
    {
        get => base.Height;
        set => base.Height = value;
    }

    /// <summary>
    /// Hidden from the grid in the same way, so TreatHeightAsPixel cannot be changed from a
    /// single-line field's grid.
    /// </summary>
    [Browsable(false)]
    public override HeightType LayoutHeightType
    {
        get => base.LayoutHeightType;
        set => base.LayoutHeightType = value;
    }
}

#pragma warning restore format
