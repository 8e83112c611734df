using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;

/// <summary>
/// Gives the collapsed caption of the table panel's rows (and columns) in the property grid: each
/// entry as its own text, separated by semicolons.
/// </summary>
public class TablePanelRowArrayConverter : TypeConverter
{
    public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
    {
        if (destinationType == typeof(string) && value is IEnumerable items)
        {
            return string.Join("; ", items.Cast<object>());
        }

        return base.ConvertTo(context, culture, value, destinationType);
    }
}
