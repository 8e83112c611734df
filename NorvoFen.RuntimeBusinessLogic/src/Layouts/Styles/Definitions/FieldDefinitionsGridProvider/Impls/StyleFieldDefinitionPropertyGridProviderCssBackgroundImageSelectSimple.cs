/*
 * Property-grid provider for the simple variant of the background image field. Apart from a typed
 * owner accessor, it adds nothing to the single-line provider base.
 */
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;

/// <summary>
/// Collects information about getting a picture. (simple)
/// </summary>
public class StyleFieldDefinitionPropertyGridProviderCssBackgroundImageSelectSimple : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
{
    /// <summary>
    /// Initializes a new instance of the <see cref="StyleFieldDefinitionPropertyGridProviderCssBackgroundImageSelectSimple"/> class.
    /// </summary>
    /// <param name="owner">The owner.</param>
    [SuppressMessage("Major Bug Smell", "S3265:Non-flags enums should not be used in bitwise operations", Justification = "Autom. unterdrückt")]
    protected internal StyleFieldDefinitionPropertyGridProviderCssBackgroundImageSelectSimple(WebStyleFieldDefinitionBase owner) : base(owner)
    {
    }

    /// <summary>
    /// Being hidden from the grid and protected, it gives derived providers the owner as
    /// WebStyleFieldDefinitionCssBackgroundImageSelectSimple. The cast throws InvalidCastException
    /// if the constructor received another field type.
    /// </summary>
    [Browsable(false)]
    protected WebStyleFieldDefinitionCssBackgroundImageSelectSimple Owner
    {
        get
        {
            // The cast runs on each read, and nothing is cached.
            return (WebStyleFieldDefinitionCssBackgroundImageSelectSimple)base.Owner;
        }
    }
}
