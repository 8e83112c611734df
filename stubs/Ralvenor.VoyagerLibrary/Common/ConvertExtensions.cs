// Stand-in for the maker's Ralvenor.VoyagerLibrary: ConvertHelper's conversions as extension methods.
namespace Ralvenor.VoyagerLibrary.Common
{
    using System;

    public static class ConvertExtensions
    {
        public static bool ToBoolean(this object o, bool defaultValue = false) => ConvertHelper.ToBoolean(o, defaultValue);

        public static bool ToBoolean(this object o, bool defaultValue, IFormatProvider provider) => ConvertHelper.ToBoolean(o, defaultValue, provider);

        public static int ToInt32(this object o, int defaultValue = 0) => ConvertHelper.ToInt32(o, defaultValue);

        public static int ToInt32(this object o, IFormatProvider provider) => ConvertHelper.ToInt32(o, provider);

        public static DateTime ToDateTime(this object o) => ConvertHelper.ToDateTime(o);

        public static DateTime ToDateTime(this object o, IFormatProvider provider) => ConvertHelper.ToDateTime(o, provider);

        public static T ToEnum<T>(this object o) where T : struct => ConvertHelper.ToEnum<T>(o);

        public static T ToEnum<T>(this object o, T defaultValue) where T : struct => ConvertHelper.ToEnum(o, defaultValue);
    }
}
