/*
 * Presents the color-select style field in a property grid and adds one option,
 * ShowAutomaticButton, on top of the single-line provider base. The value is not held here. The
 * getter and setter forward to the owning field definition, so a change in the grid updates that
 * definition at once.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms.Design;
using System.ComponentModel;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;

/// <summary>
/// Collects information around a color selection style field.
/// </summary>
internal class StyleFieldDefinitionPropertyGridProviderColorSelect: StyleFieldDefinitionPropertyGridProviderBaseSingleLine
{

    /// <summary>
    /// Initializes a new instance of the <see cref="StyleFieldDefinitionPropertyGridProviderColorSelect"/> class.
    /// </summary>
    /// <param name="owner">The owner.</param>
    [SuppressMessage("Major Bug Smell", "S3265:Non-flags enums should not be used in bitwise operations", Justification = "Autom. unterdrückt")]
    protected internal StyleFieldDefinitionPropertyGridProviderColorSelect(WebStyleFieldDefinitionBase owner) : base(owner)
    {
    }

    /// <summary>
    /// This is a typed view of the base owner and is kept out of the grid. It throws
    /// InvalidCastException when the owner given to the constructor is not a color-select field.
    /// </summary>
    [Browsable(false)]
    private WebStyleFieldDefinitionColorSelect Owner
    {
        get
        {
            return (WebStyleFieldDefinitionColorSelect)base.Owner;
        }
    }

    /// <summary>
    /// False is the declared default, so the grid shows true in bold and can reset the property to
    /// false.
    /// </summary>
    [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
    [LocalizableDisplayName("DisplayName_ShowAutomaticButton", typeof(StyleFieldResources))]
    [DefaultValue(false)]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    public bool ShowAutomaticButton
    {
        get
        {
            return Owner.ShowAutomaticButton;
        }
        set
        {
            Owner.ShowAutomaticButton = value;
        }
    }

}
