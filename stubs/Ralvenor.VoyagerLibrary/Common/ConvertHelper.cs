// Stand-in for the maker's Ralvenor.VoyagerLibrary: tolerant conversion of loosely typed values (settings, XML, database fields).
namespace Ralvenor.VoyagerLibrary.Common
{
    using System;
    using System.Globalization;

    public static class ConvertHelper
    {
        private static bool isEmpty(object o) => o == null || o is DBNull || o is string s && s.Trim().Length == 0;

        private static string text(object o, IFormatProvider provider = null) =>
            o is IFormattable f ? f.ToString(null, provider ?? CultureInfo.InvariantCulture) : o?.ToString()?.Trim();

        public static string ToString(object o) => o == null || o is DBNull ? null : o is string s ? s : text(o);

        public static string ToString(object o, string fallBackTo) => ToString(o, fallBackTo, CultureInfo.InvariantCulture);

        public static string ToString(object o, string fallBackTo, IFormatProvider provider) =>
            o == null || o is DBNull || o is string e && e.Length == 0 ? fallBackTo : o is string s ? s : text(o, provider);

        public static bool ToBoolean(object o) => ToBoolean(o, false);

        public static bool ToBoolean(object o, bool fallBackTo, IFormatProvider provider) => ToBoolean(o, fallBackTo);

        public static bool ToBoolean(object o, bool fallBackTo)
        {
            if (isEmpty(o)) return fallBackTo;
            if (o is bool b) return b;
            var s = text(o).ToLowerInvariant();
            switch (s)
            {
                case "true": case "1": case "-1": case "yes": case "on": case "ja": case "wahr": return true;
                case "false": case "0": case "no": case "off": case "nein": case "falsch": return false;
            }
            return double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out var d) ? d != 0 : fallBackTo;
        }

        public static int ToInt32(object o) => ToInt32(o, 0);

        public static int ToInt32(object o, int fallBackTo) => ToInt32(o, fallBackTo, CultureInfo.InvariantCulture);

        public static int ToInt32(object o, IFormatProvider provider) => ToInt32(o, 0, provider);

        public static int ToInt32(object o, int fallBackTo, IFormatProvider provider)
        {
            if (isEmpty(o)) return fallBackTo;
            if (o is int i) return i;
            if (o is Enum || o is bool) return Convert.ToInt32(o);
            var s = text(o, provider);
            if (int.TryParse(s, NumberStyles.Integer, provider, out var r)) return r;
            return double.TryParse(s, NumberStyles.Any, provider, out var d) && d >= int.MinValue && d <= int.MaxValue ? (int)Math.Round(d) : fallBackTo;
        }

        public static long ToInt64(object o) => ToInt64(o, 0);

        public static long ToInt64(object o, long fallBackTo)
        {
            if (isEmpty(o)) return fallBackTo;
            if (o is Enum || o is bool) return Convert.ToInt64(o);
            return long.TryParse(text(o), NumberStyles.Integer, CultureInfo.InvariantCulture, out var r) ? r : fallBackTo;
        }

        public static double ToDouble(object o) => ToDouble(o, 0d);

        public static double ToDouble(object o, double fallBackTo) => ToDouble(o, fallBackTo, CultureInfo.InvariantCulture);

        public static double ToDouble(object o, IFormatProvider provider) => ToDouble(o, 0d, provider);

        public static double ToDouble(object o, IFormatProvider provider, double fallBackTo) => ToDouble(o, fallBackTo, provider);

        public static double ToDouble(object o, IFormatProvider provider, NumberStyles styles) => ToDouble(o, styles, provider, 0d);

        public static double ToDouble(object o, NumberStyles styles) => ToDouble(o, styles, CultureInfo.InvariantCulture, 0d);

        public static double ToDouble(object o, double fallBackTo, IFormatProvider provider) => ToDouble(o, NumberStyles.Any, provider, fallBackTo);

        public static double ToDouble(object o, NumberStyles styles, IFormatProvider provider, double fallBackTo)
        {
            if (isEmpty(o)) return fallBackTo;
            if (o is double d) return d;
            if (o is IConvertible && !(o is string)) return Convert.ToDouble(o, provider);
            return double.TryParse(text(o, provider), styles, provider, out var r) ? r : fallBackTo;
        }

        public static decimal ToDecimal(object o) => ToDecimal(o, 0m);

        public static decimal ToDecimal(object o, decimal fallBackTo) => ToDecimal(o, fallBackTo, CultureInfo.InvariantCulture, NumberStyles.Any);

        public static decimal ToDecimal(object o, IFormatProvider provider, NumberStyles styles) => ToDecimal(o, 0m, provider, styles);

        public static decimal ToDecimal(object o, decimal fallBackTo, IFormatProvider provider, NumberStyles styles)
        {
            if (isEmpty(o)) return fallBackTo;
            if (o is IConvertible && !(o is string)) return Convert.ToDecimal(o, provider);
            return decimal.TryParse(text(o, provider), styles, provider, out var r) ? r : fallBackTo;
        }

        public static DateTime ToDateTime(object o) => ToDateTime(o, DateTime.MinValue);

        public static DateTime ToDateTime(object o, DateTime fallBackTo) => ToDateTime(o, fallBackTo, CultureInfo.InvariantCulture);

        public static DateTime ToDateTime(object o, IFormatProvider provider) => ToDateTime(o, DateTime.MinValue, provider);

        public static DateTime ToDateTime(object o, DateTime fallBackTo, IFormatProvider provider)
        {
            if (isEmpty(o)) return fallBackTo;
            if (o is DateTime dt) return dt;
            var s = text(o, provider);
            if (DateTime.TryParse(s, provider, DateTimeStyles.None, out var r)) return r;
            return DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out r) ? r : fallBackTo;
        }

        public static T ToEnum<T>(object o) where T : struct => ToEnum(o, default(T));

        public static T ToEnum<T>(object o, T fallBackTo) where T : struct
        {
            if (isEmpty(o)) return fallBackTo;
            if (o is T t) return t;
            var s = text(o);
            if (Enum.TryParse(s, true, out T r)) return r;
            return fallBackTo;
        }

        public static T ToT<T>(object o, T fallBackTo)
        {
            if (isEmpty(o)) return fallBackTo;
            if (o is T t) return t;
            try
            {
                if (typeof(T).IsEnum) return (T)Enum.Parse(typeof(T), text(o), true);
                return (T)Convert.ChangeType(text(o), typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception x) when (x is FormatException || x is InvalidCastException || x is ArgumentException || x is OverflowException)
            {
                return fallBackTo;
            }
        }

        public static bool IsInt32(object o) => IsInt32(o, CultureInfo.InvariantCulture);

        public static bool IsInt32(object o, IFormatProvider provider) => !isEmpty(o) && (o is int || int.TryParse(text(o, provider), NumberStyles.Integer, provider, out _));

        public static bool IsInteger(object o) => !isEmpty(o) && long.TryParse(text(o), NumberStyles.Integer, CultureInfo.InvariantCulture, out _);

        public static bool IsDouble(object o) => IsDouble(o, CultureInfo.InvariantCulture);

        public static bool IsDouble(object o, IFormatProvider provider) => IsDouble(o, provider, NumberStyles.Any);

        public static bool IsDouble(object o, IFormatProvider provider, NumberStyles styles) => !isEmpty(o) && double.TryParse(text(o, provider), styles, provider, out _);

        public static bool IsNumeric(object o) => IsDouble(o);

        public static bool IsNumeric(object o, NumberStyles styles) => IsDouble(o, CultureInfo.InvariantCulture, styles);

        public static bool IsBoolean(object o) => !isEmpty(o) && (o is bool || bool.TryParse(text(o), out _));

        public static bool IsBoolean(object o, IFormatProvider provider) => IsBoolean(o);

        public static bool IsDateTime(object o) => IsDateTime(o, CultureInfo.InvariantCulture);

        public static bool IsDateTime(object o, IFormatProvider provider) => !isEmpty(o) && (o is DateTime || DateTime.TryParse(text(o, provider), provider, DateTimeStyles.None, out _));
    }
}
