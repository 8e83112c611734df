/*
 * Property-grid provider for the CSS gradient selection field. It shows no properties of its own
 * beyond those of the single-line provider base and only narrows the owner type.
 */
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;

/// <summary>
/// Collects information about getting a gradient CSS class.
/// </summary>
public class StyleFieldDefinitionPropertyGridProviderCssGradientSelect : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
{
    /// <summary>
    /// Initializes a new instance of the <see cref="StyleFieldDefinitionPropertyGridProviderCssGradientSelect"/> class.
    /// </summary>
    /// <param name="owner">The owner.</param>

    [SuppressMessage("Major Bug Smell", "S3265:Non-flags enums should not be used in bitwise operations", Justification = "Autom. unterdrückt")]
    protected internal StyleFieldDefinitionPropertyGridProviderCssGradientSelect(WebStyleFieldDefinitionBase owner) : base(owner)
    {
    }

    /// <summary>
    /// Being protected and hidden from the grid, it lets derived providers use the owner as the
    /// gradient field type without casting. It throws InvalidCastException when the constructor
    /// received a field of another type.
    /// </summary>
    [Browsable(false)]
    protected WebStyleFieldDefinitionCssGradientSelect Owner
    {
        get
        {
            return (WebStyleFieldDefinitionCssGradientSelect)base.Owner;
        }
    }
}
