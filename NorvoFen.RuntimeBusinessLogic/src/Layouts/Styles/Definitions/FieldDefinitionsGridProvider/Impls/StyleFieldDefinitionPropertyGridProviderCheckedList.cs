/*
 * Exposes the list settings of a checked-list style field in a property grid. Each property
 * forwards to the owning field definition, so nothing is stored here and an edit in the grid
 * changes that definition at once. ListValues, MultiSelect and Separator appear under a localized
 * standard category, while AllowReset only passes through to the base and is hidden.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;

/// <summary>
/// Die visuellen Eigenschaften eines Form-Felds im PropertyGrid.
/// </summary>
public class StyleFieldDefinitionPropertyGridProviderCheckedList : StyleFieldDefinitionPropertyGridProviderBaseMultiLine
{
    /// <summary>
    /// Initializes a new instance of the <see cref="StyleFieldDefinitionPropertyGridProviderCheckedList"/> class.
    /// </summary>
    /// <param name="owner">The owner.</param>

    [SuppressMessage("Major Bug Smell", "S3265:Non-flags enums should not be used in bitwise operations", Justification = "Autom. unterdrückt")]
    protected internal StyleFieldDefinitionPropertyGridProviderCheckedList(WebStyleFieldDefinitionBase owner) : base(owner)
    {
    }

    /// <summary>
    /// This is a typed route to the owner and is kept out of the grid. The cast throws
    /// InvalidCastException if the owner given to the constructor is any other field type.
    /// </summary>
    [Browsable(false)]
    private WebStyleFieldDefinitionCheckedList Owner
    {
        get
        {
            return (WebStyleFieldDefinitionCheckedList)base.Owner;
        }
    }

    /// <summary>
    /// The multi-line string editor lets the whole value text be edited in a drop-down text box
    /// rather than a single-line cell.
    /// </summary>
    [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
    [LocalizableDisplayName("DisplayName_ListValues", typeof(StyleFieldResources))]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    public string ListValues
    {
        get
        {
            return Owner.ListValues;
        }
        set
        {
            Owner.ListValues = value;
        }
    }

    [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
    [LocalizableDisplayName("DisplayName_MultiSelect", typeof(StyleFieldResources))]
    [DefaultValue(false)]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    public bool MultiSelect
    {
        get
        {
            return Owner.MultiSelect;
        }
        set
        {
            Owner.MultiSelect = value;
        }
    }

    /// <summary>
    /// The grid shows any value other than ";" in bold and offers to reset the property to ";".
    /// </summary>
    [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
    [LocalizableDisplayName("DisplayName_Separator", typeof(StyleFieldResources))]
    [DefaultValue(";")]
    public string Separator
    {
        get
        {
            return Owner.Separator;
        }
        set
        {
            Owner.Separator = value;
        }
    }

    [Browsable(false)]
    public override bool AllowReset
    {
        get
        {
            return base.AllowReset;
        }
        set
        {
            base.AllowReset = value;
        }
    }
}
