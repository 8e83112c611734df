using System;
using System.Globalization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;

/// <summary>
/// Base class for fields that can be displayed usually in one line and do not provide resizeability.
/// </summary>
public abstract class WebStyleFieldDefinitionBaseSingleLine : WebStyleFieldDefinitionBase
{

    /// <summary>
    /// Initializes a new instance of the <see cref="WebStyleFieldDefinitionBaseSingleLine"/> class.
    /// </summary>
    /// <param name="fieldType">Type of the field.</param>
    /// <param name="style">The style.</param>

    protected WebStyleFieldDefinitionBaseSingleLine(StyleFieldType fieldType, IArticleStyleLike style) : base(fieldType, style)
    {
    }

    /// <summary>
    /// Gets or sets a value indicating whether the editor can be treated as 'single line' only.
    /// </summary>
    /// <value><c>true</c> if treated as single line; otherwise, <c>false</c>.</value>
    public override bool TreatAsSingleLine
    {
        // Single-line fields always report true, whatever was set.
        get
        {
            return true;
        }
        set
        {
            // Any assigned value is replaced by true, so callers cannot switch these fields to
            // multi-line.
            base.TreatAsSingleLine = true;
        }
    }

    /// <summary>
    /// Gets the initial height of the style field.
    /// </summary>
    /// <value>The 'height' in 'lines'.</value>
    public override double InitialHeight
    {
        get
        {
            // Falls back to 1 line when no "height" setting can be read.
            return FieldLayoutMagicValues.ToDouble(DynamicSettings["height"], 1, null);
        }
        set
        {
            // Invariant culture keeps the stored number independent of the user's decimal
            // separator.
            DynamicSettings["height"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
