/*
 * Property-grid provider for the CSS background image selection field. It adds no browsable
 * properties of its own, so every entry the grid shows comes from the single-line provider base.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;

/// <summary>
/// Collects information about getting a picture CSS class.
/// </summary>
public class StyleFieldDefinitionPropertyGridProviderCssBackgroundImageSelect : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
{
    /// <summary>
    /// Initializes a new instance of the <see cref="StyleFieldDefinitionPropertyGridProviderCssBackgroundImageSelect"/> class.
    /// </summary>
    /// <param name="owner">The owner.</param>

    [SuppressMessage("Major Bug Smell", "S3265:Non-flags enums should not be used in bitwise operations", Justification = "Autom. unterdrückt")]
    protected internal StyleFieldDefinitionPropertyGridProviderCssBackgroundImageSelect(WebStyleFieldDefinitionBase owner) : base(owner)
    {
    }

    /// <summary>
    /// Being protected, it lets subclasses reach the owning field as its concrete type without
    /// casting, and it is hidden from the grid. It throws InvalidCastException if the owner given
    /// to the constructor is of another type.
    /// </summary>
    [Browsable(false)]
    protected WebStyleFieldDefinitionCssBackgroundImageSelect Owner
    {
        get
        {
            // The cast runs on every read, and no typed reference is cached.
            return (WebStyleFieldDefinitionCssBackgroundImageSelect)base.Owner;
        }
    }
}
