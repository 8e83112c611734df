using System.Globalization;

namespace NorvoFen.RuntimeBase.Conversion;

/// <summary>
///  Offers fast conversion methods from and to double.
/// </summary>
public static class FastConversionToDouble
{
  /// <summary>
  /// Tries to convert <paramref name="value"/> to <see cref="double"/>.
  /// </summary>
  /// <param name="value">Value to convert.</param>
  /// <param name="result">Target which recieves result.</param>
  /// <param name="fallBackTo">Return value in case of conversion is not possible.</param>
  /// <returns>True if conversion works.</returns>
  public static bool TryConvert(object? value, out double result, double fallBackTo = 0.0d)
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

      case double d when value is double:
        result = d;
        return true;

      case float f when value is float:
        // Widening keeps the float's binary value, so 0.1f yields 0.100000001490116…, not 0.1.
        result = f;
        return true;

      default:
        return doHandleString(System.Convert.ToString(value, CultureInfo.InvariantCulture), out result, fallBackTo);
    }
  }

  private static bool doHandleString(string? s, out double result, double fallBackTo)
  {
    var ci = CultureInfo.InvariantCulture;

    // Invariant culture with NumberStyles.Float: "1.5e3" gives 1500, while "1,5", "1,000" and null
    // fail and yield fallBackTo.
    if (double.TryParse(s, NumberStyles.Float, ci, out result))
      return true;

    result = fallBackTo;
    return false;
  }
}
