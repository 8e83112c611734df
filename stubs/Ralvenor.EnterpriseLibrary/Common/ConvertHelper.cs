// Stand-in for the maker's Ralvenor.EnterpriseLibrary (ConvertHelper): lenient conversions of stored values.
using System;
using System.Globalization;

namespace Ralvenor.EnterpriseLibrary.Common
{
    /// <summary>
    /// Converts loosely typed values (settings, database cells, attributes). Null, DBNull, empty
    /// text and values that cannot be converted give the default value instead of throwing.
    /// Text is read with the invariant culture first, then with the current culture.
    /// </summary>
    public static class ConvertHelper
    {
        public static string ToString(object o)
        {
            return ToString(o, string.Empty);
        }

        public static string ToString(object o, string defaultValue)
        {
            if (isEmpty(o))
            {
                return defaultValue;
            }
            var formattable = o as IFormattable;
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : o.ToString();
        }

        public static bool ToBoolean(object o)
        {
            return ToBoolean(o, false);
        }

        public static bool ToBoolean(object o, IFormatProvider provider)
        {
            return ToBoolean(o, false);
        }

        public static bool ToBoolean(object o, bool defaultValue)
        {
            if (isEmpty(o))
            {
                return defaultValue;
            }
            if (o is bool)
            {
                return (bool)o;
            }
            var s = o.ToString().Trim();
            bool b;
            if (bool.TryParse(s, out b))
            {
                return b;
            }
            if (string.Equals(s, "yes", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(s, "on", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (string.Equals(s, "no", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(s, "off", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            double d;
            if (tryDouble(o, out d))
            {
                return d != 0;
            }
            return defaultValue;
        }

        public static int ToInt32(object o)
        {
            return ToInt32(o, 0);
        }

        public static int ToInt32(object o, IFormatProvider provider)
        {
            return ToInt32(o, 0);
        }

        public static int ToInt32(object o, int defaultValue)
        {
            double d;
            return tryDouble(o, out d) && d >= int.MinValue && d <= int.MaxValue ? (int)Math.Round(d) : defaultValue;
        }

        public static long ToInt64(object o)
        {
            return ToInt64(o, 0L);
        }

        public static long ToInt64(object o, long defaultValue)
        {
            if (!isEmpty(o))
            {
                long l;
                if (long.TryParse(o.ToString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
                {
                    return l;
                }
            }
            double d;
            return tryDouble(o, out d) && d >= long.MinValue && d <= long.MaxValue ? (long)Math.Round(d) : defaultValue;
        }

        public static double ToDouble(object o)
        {
            return ToDouble(o, 0.0);
        }

        public static double ToDouble(object o, IFormatProvider provider)
        {
            return ToDouble(o, 0.0);
        }

        public static double ToDouble(object o, double defaultValue)
        {
            double d;
            return tryDouble(o, out d) ? d : defaultValue;
        }

        public static DateTime ToDateTime(object o)
        {
            return ToDateTime(o, DateTime.MinValue);
        }

        public static DateTime ToDateTime(object o, DateTime defaultValue)
        {
            if (isEmpty(o))
            {
                return defaultValue;
            }
            if (o is DateTime)
            {
                return (DateTime)o;
            }
            var s = o.ToString().Trim();
            DateTime dt;
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt) ||
                DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out dt))
            {
                return dt;
            }
            return defaultValue;
        }

        public static bool IsInt32(object o)
        {
            int i;
            return !isEmpty(o) && (o is int || int.TryParse(o.ToString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out i));
        }

        private static bool isEmpty(object o)
        {
            return o == null || o is DBNull || (o is string && ((string)o).Trim().Length == 0);
        }

        private static bool tryDouble(object o, out double d)
        {
            d = 0;
            if (isEmpty(o))
            {
                return false;
            }
            if (o is bool)
            {
                d = (bool)o ? 1 : 0;
                return true;
            }
            if (o is IConvertible && !(o is string) && !(o is DateTime) && !(o is char))
            {
                try
                {
                    d = Convert.ToDouble(o, CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception x) when (x is FormatException || x is InvalidCastException || x is OverflowException)
                {
                    return false;
                }
            }
            var s = o.ToString().Trim();
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ||
                   double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out d);
        }
    }
}
