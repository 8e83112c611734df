using System;
using System.Globalization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;

/// <summary>
/// Base class for fields that are multi line.
/// </summary>
public abstract class WebStyleFieldDefinitionBaseMultiLine : WebStyleFieldDefinitionBase
{

    /// <summary>
    /// Initializes a new instance of the <see cref="WebStyleFieldDefinitionBaseMultiLine"/> class.
    /// </summary>
    /// <param name="fieldType">Type of the field.</param>
    /// <param name="style">The style.</param>

    protected WebStyleFieldDefinitionBaseMultiLine(StyleFieldType fieldType, IArticleStyleLike style) : base(fieldType, style)
    {
    }

    /// <summary>
    /// Gets a value indicating whether the editor can be resized in Y.
    /// </summary>
    public override bool IsCapableOfBeingResizedInY
    {
        // Multi-line editors can always be resized vertically; this is the difference from the
        // single-line base.
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Initial height of the field.
    /// </summary>
    public override double InitialHeight
    {
        get
        {
            // Falls back to 4 lines when no "height" setting can be read, so multi-line editors
            // start taller than single-line ones.
            return FieldLayoutMagicValues.ToDouble(DynamicSettings["height"], 4, null);
        }
        set
        {
            // Written with the invariant culture so that a value such as 2.5 is stored as "2.5"
            // and not "2,5", and reads back the same on any machine.
            DynamicSettings["height"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Current height of the field.
    /// </summary>
    public override double Height
    {
        get
        {
            // Reads the same "height" key and the same default of 4 as InitialHeight, so the two
            // properties always agree.
            return FieldLayoutMagicValues.ToDouble(DynamicSettings["height"], 4, null);
        }
        set
        {
            // Writes the shared "height" key, so setting Height also changes InitialHeight.
            DynamicSettings["height"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
