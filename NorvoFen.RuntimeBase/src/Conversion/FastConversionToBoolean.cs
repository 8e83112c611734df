using System;
using System.Globalization;

namespace NorvoFen.RuntimeBase.Conversion;

/// <summary>
///  Offers fast conversion methods for values to bool.
/// </summary>
public static class FastConversionToBoolean
{
  /// <summary>
  /// Tries to convert <paramref name="value"/> to <see cref="bool"/>.
  /// </summary>
  /// <param name="value">Value to convert.</param>
  /// <param name="result">Target which recieves result.</param>
  /// <param name="fallBackTo">Return value in case of conversion is not possible.</param>
  /// <returns>True if could convert, otherwise false.</returns>
  public static bool TryConvert(object? value, out bool result, bool fallBackTo = false)
  {
    if (value is null)
    {
      result = fallBackTo;
      return false;
    }

    switch (value)
    {
      case string str:
        // Strings are not trimmed here, unlike in the default branch.
        return doHandleString(str, out result, fallBackTo);

      case bool b when value is bool:
        result = b;
        return true;

      // Any non-zero int or byte is true, e.g. 2 or -1.
      case int i:
        result = i != 0;
        return true;

      case byte b:
        result = b != 0;
        return true;

      default:
        var ci = CultureInfo.InvariantCulture;
        return doHandleString(Convert.ToString(value, ci)
                                     ?.Trim(), out result, fallBackTo);
    }
  }

  private static bool doHandleString(string? s, out bool result, bool fallBackTo)
  {
    if (s!.Length > 0)
    {
      // Only "True"/"False" match case-insensitively. "1", "j", "ja", "y", "yes" and "-1" must
      // match exactly, so "Yes" falls through and fails.
      if (string.Compare(s, bool.TrueString, StringComparison.OrdinalIgnoreCase) == 0 || s == @"1" || s == @"j" || s == @"ja" || s == @"y" || s == @"yes" || s == @"-1")
      {
        result = true;
        return true;
      }

      if (string.Compare(s, bool.FalseString, StringComparison.OrdinalIgnoreCase) == 0 || s == @"n" || s == @"no" || s == @"nein" || s == @"0")
      {
        result = false;
        return true;
      }

      // bool.TryParse ignores surrounding whitespace, so an untrimmed " true " still converts
      // here.
      if (bool.TryParse(s, out var b))
      {
        result = b;
        return true;
      }
    }

    result = fallBackTo;
    return false;
  }
}
