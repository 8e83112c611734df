/*
 * Supplies the fixed choices "html" and "markdown" to a TypeConverter-driven editor such as a
 * property grid.
 */
using System.ComponentModel;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;

public class HtmlSorceCodeLanguageConverter : TypeConverter
{
    /// <summary>
    /// Returning true means the grid offers only these two values as a drop-down and accepts no
    /// free text.
    /// </summary>
    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
        return true;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
        return true;
    }

    public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
    {
        return new StandardValuesCollection(new string[] { "html", "markdown" });
    }
}
