/*
 * Parses strings into int and bool with fallbacks and tests whether strings parse as int, double,
 * bool or DateTime, treating null, empty or whitespace input as a failure before any TryParse
 * call.
 */
using System;
using System.Globalization;

namespace NorvoFen.ToolsConverterRuntime.Tools
{
  public static class ConvertHelper
  {
    /// <summary/>
    public static bool IsInt32(string value, CultureInfo ci)
    {
      if (string.IsNullOrWhiteSpace(value))
        return false;
      // A null culture means invariant culture, so "1,000" fails because Integer style allows no
      // group separators, while " 42 " and "-7" pass.
      if (ci == null)
        ci = CultureInfo.InvariantCulture;
      return Int32.TryParse(value, NumberStyles.Integer, ci, out _);
    }

    /// <summary/>
    public static int ToInt32(string value, int fallback = 0, CultureInfo ci = null)
    {
      if (string.IsNullOrWhiteSpace(value))
        return fallback;

      if (ci == null)
        ci = CultureInfo.InvariantCulture;

      // Any parse failure, including overflow such as "3000000000", yields fallback rather than an
      // exception.
      return Int32.TryParse(value, NumberStyles.Integer, ci, out var iVal) ? iVal : fallback;
    }

    /// <summary/>
    public static bool ToBoolean(string value, bool fallback = false)
    {
      if (string.IsNullOrWhiteSpace(value))
        return fallback;

      // Boolean.TryParse accepts only "true" or "false", ignoring case and surrounding whitespace,
      // so "1" or "yes" give fallback.
      return Boolean.TryParse(value, out var iVal) ? iVal : fallback;
    }

    /// <summary/>
    public static bool IsDouble(string value, CultureInfo ci)
    {
      if (string.IsNullOrWhiteSpace(value))
        return false;

      // NumberStyles.Any accepts thousands separators, exponents and currency symbols of ci, and a
      // null ci falls back to the current culture, unlike IsInt32.
      return double.TryParse(value, NumberStyles.Any, ci, out _);
    }

    /// <summary/>
    public static bool IsBoolean(string value, CultureInfo ci)
    {
      if (string.IsNullOrWhiteSpace(value))
        return false;

      return bool.TryParse(value, out _);
    }

    /// <summary/>
    public static bool IsDateTime(string value, CultureInfo ci)
    {
      if (string.IsNullOrWhiteSpace(value))
        return false;

      return DateTime.TryParse(value, ci, DateTimeStyles.AllowWhiteSpaces, out _);
    }
  }
}
