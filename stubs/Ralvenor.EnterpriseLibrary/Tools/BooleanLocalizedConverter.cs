// Stand-in for the maker's Ralvenor.EnterpriseLibrary (BooleanLocalizedConverter): shows booleans in property grids as Yes/No.
using System;
using System.ComponentModel;
using System.Globalization;

namespace Ralvenor.EnterpriseLibrary.Tools
{
    /// <summary>
    /// Shows true and false as "Yes" and "No" and reads those back (as well as "true"/"false").
    /// </summary>
    public class BooleanLocalizedConverter : BooleanConverter
    {
        private const string YesText = "Yes";
        private const string NoText = "No";

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is bool)
            {
                return (bool)value ? YesText : NoText;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text != null)
            {
                if (string.Equals(text.Trim(), YesText, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                if (string.Equals(text.Trim(), NoText, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
