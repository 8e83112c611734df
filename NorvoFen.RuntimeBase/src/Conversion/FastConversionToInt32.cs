using System.Globalization;

namespace NorvoFen.RuntimeBase.Conversion;

/// <summary>
///  Offers fast conversion methods from and to int.
/// </summary>
public static class FastConversionToInt32
{
  /// <summary>
  /// Tries to convert <paramref name="value"/> to <see cref="int"/>.
  /// </summary>
  /// <param name="value">Value to convert.</param>
  /// <param name="result">Target which recieves result.</param>
  /// <param name="fallBackTo">Return value in case of conversion is not possible.</param>
  /// <returns>True if could convert properly, otherwise false.</returns>
  public static bool TryConvert(object? value, out int result, int fallBackTo = 0)
  {
    if (value is null)
    {
      result = fallBackTo;
      return false;
    }

    switch (value)
    {
      case string str:
        return doHandleString(str, out result, fallBackTo);

      case int i when value is int:
        result = i;
        return true;

      case byte b:
        result = b;
        return true;

      case long l:
        // In the default unchecked context a long outside the int range keeps its low 32 bits,
        // e.g. 4294967297 becomes 1, and true is still returned.
        result = (int)l;
        return true;

      default:
        // Other types go through their own ToString, e.g. a short 7 becomes "7".
        return doHandleString(value.ToString(), out result, fallBackTo);
    }
  }

  private static bool doHandleString(string? s, out int result, int fallBackTo)
  {
    var ci = CultureInfo.InvariantCulture;

    // NumberStyles.Integer allows only surrounding whitespace and a leading sign: " -42 " parses,
    // while "1.0" and "1,000" fall back.
    if (int.TryParse(s, NumberStyles.Integer, ci, out result))
      return true;

    result = fallBackTo;
    return false;
  }
}
