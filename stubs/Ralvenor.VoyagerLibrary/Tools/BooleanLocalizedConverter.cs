// Stand-in for the maker's Ralvenor.VoyagerLibrary: shows booleans in property grids as "Yes"/"No" ("Ja"/"Nein" in German).
namespace Ralvenor.VoyagerLibrary.Tools
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    public class BooleanLocalizedConverter : BooleanConverter
    {
        private static string text(bool value, CultureInfo culture)
        {
            var german = (culture ?? CultureInfo.CurrentUICulture).TwoLetterISOLanguageName == "de";
            return value ? (german ? "Ja" : "Yes") : (german ? "Nein" : "No");
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) =>
            destinationType == typeof(string) && value is bool b ? text(b, culture) : base.ConvertTo(context, culture, value, destinationType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string s)
            {
                if (s == text(true, culture)) return true;
                if (s == text(false, culture)) return false;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
