using System.ComponentModel;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using System.Diagnostics.CodeAnalysis;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;

/// <summary>
/// Property-grid wrapper for category selection fields; it only hides the reset option.
/// </summary>
internal class StyleFieldDefinitionPropertyGridProviderCategorySelect : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
{
    /// <summary>
    /// Initializes a new instance of the <see cref="StyleFieldDefinitionPropertyGridProviderCategorySelect"/> class.
    /// </summary>
    /// <param name="owner">The owner.</param>

    [SuppressMessage("Major Bug Smell", "S3265:Non-flags enums should not be used in bitwise operations", Justification = "Autom. unterdrückt")]
    protected internal StyleFieldDefinitionPropertyGridProviderCategorySelect(WebStyleFieldDefinitionBase owner) : base(owner)
    {
    }

    /// <summary>
    /// Gets or sets a value indicating whether the editor should allow access to the Form in a way that it can be resetted.
    /// </summary>
    [Browsable(false)]
    public override bool AllowReset
    {
        // Hidden from the grid while keeping the base behaviour; the get and set pass through
        // unchanged.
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
