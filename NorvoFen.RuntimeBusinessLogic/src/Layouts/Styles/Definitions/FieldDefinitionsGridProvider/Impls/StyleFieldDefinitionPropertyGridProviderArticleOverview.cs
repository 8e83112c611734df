using System.ComponentModel;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBase.Localization;
using System.Diagnostics.CodeAnalysis;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;

/// <summary>
/// Property-grid wrapper for article overview fields. It keeps the single-line base behaviour and
/// only hides the reset option.
/// </summary>
internal class StyleFieldDefinitionPropertyGridProviderArticleOverview : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
{
    /// <summary>
    /// Initializes a new instance of the <see cref="StyleFieldDefinitionPropertyGridProviderArticleOverview"/> class.
    /// </summary>
    /// <param name="owner">The owner.</param>

    [SuppressMessage("Major Bug Smell", "S3265:Non-flags enums should not be used in bitwise operations", Justification = "Autom. unterdrückt")]
    protected internal StyleFieldDefinitionPropertyGridProviderArticleOverview(WebStyleFieldDefinitionBase owner) : base(owner)
    {
    }

    /// <summary>
    /// Gets or sets a value indicating whether the editor should allow access to the Form in a way that it can be resetted.
    /// </summary>
    [Browsable(false)]
    public override bool AllowReset
    {
        // Only overridden so that [Browsable(false)] can hide it from the grid. The value still
        // passes through to the base.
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
