using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;

/// <summary>
/// Die visuellen Eigenschaften eines Form-Felds im PropertyGrid.
/// </summary>
public class StyleFieldDefinitionPropertyGridProviderArticleSelect : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
{
    /// <summary>
    /// Initializes a new instance of the <see cref="StyleFieldDefinitionPropertyGridProviderArticleSelect"/> class.
    /// </summary>
    /// <param name="owner">The owner.</param>
    [SuppressMessage("Major Bug Smell", "S3265:Non-flags enums should not be used in bitwise operations", Justification = "Autom. unterdrückt")]
    protected internal StyleFieldDefinitionPropertyGridProviderArticleSelect(WebStyleFieldDefinitionBase owner) : base(owner)
    {
    }

    /// <summary>
    /// Gets or sets a value indicating whether the editor should allow access to the Form in a way that it can be resetted.
    /// </summary>
    [Browsable(false)]
    public override bool AllowReset
    {
        // Only overridden so that [Browsable(false)] can hide it; the get and set pass through to
        // the base unchanged.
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
