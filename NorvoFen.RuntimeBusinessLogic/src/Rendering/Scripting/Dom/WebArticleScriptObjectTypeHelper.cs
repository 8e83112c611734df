/*
 * Converts loosely typed script values into concrete CLR types and formats values back into
 * strings for script output. GetAsRealType and GetAsRealTypeForString try the FastConversion Int32
 * converter, then Double, then Boolean, and return the first successful result or else the input
 * unchanged. ToStringIntelligent goes the other way and formats numbers with the invariant culture
 * and booleans as lowercase literals. Because Int32 is tried first, an input that both the Int32
 * and Double converters accept comes back as the Int32 result.
 */
using System.Reflection;
using NorvoFen.RuntimeBase.Conversion;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;

internal static class WebArticleScriptObjectTypeHelper
{
    /// <summary>
    /// Null gives null. An empty string is returned as it is, so it never reaches the converters.
    /// Every other value, including a non-empty string, goes through the Int32, Double and Boolean
    /// converters in that order.
    /// </summary>
    public static object GetAsRealType(this object value)
    {
        if (value == null)
        {
            return null;
        }

        if (value is string plainString)
        {
            if (string.IsNullOrEmpty(plainString))
            {
                return plainString;
            }
        }

        if (checkGetAsInt32(value, out var result))
        {
            return result;
        }

        if (checkGetAsDouble(value, out result))
        {
            return result;
        }

        if (checkGetAsBoolean(value, out result))
        {
            return result;
        }

        return value;
    }

    /// <summary>
    /// Same conversion chain as GetAsRealType, but without the empty-string guard, so an empty
    /// string is passed to all three converters.
    /// </summary>
    public static object GetAsRealTypeForString(object value)
    {
        if (value == null)
        {
            return null;
        }

        if (checkGetAsInt32(value, out var result))
        {
            return result;
        }

        if (checkGetAsDouble(value, out result))
        {
            return result;
        }

        if (checkGetAsBoolean(value, out result))
        {
            return result;
        }

        return value;
    }

    /// <summary>
    /// On failure the out value is set to the input so the out contract is met; callers read it
    /// only when the method returns true. The Int32 and Double helpers below follow the same
    /// pattern.
    /// </summary>
    private static bool checkGetAsBoolean(object value, out object result)
    {
        if (FastConversionToBoolean.TryConvert(value, out var toReturn))
        {
            {
                result = toReturn;
                return true;
            }
        }

        result = value;
        return false;
    }

    private static bool checkGetAsInt32(object value, out object result)
    {
        if (FastConversionToInt32.TryConvert(value, out var toReturn))
        {
            {
                result = toReturn;
                return true;
            }
        }

        result = value;
        return false;
    }

    private static bool checkGetAsDouble(object value, out object result)
    {
        if (FastConversionToDouble.TryConvert(value, out var toReturn))
        {
            {
                result = toReturn;
                return true;
            }
        }

        result = value;
        return false;
    }

    /// <summary>
    /// Returns null for null and for Missing.Value, and returns strings unchanged. int, long, byte,
    /// double and float are formatted with the invariant culture, so 1.5 gives "1.5" even under a
    /// culture that uses a decimal comma. Any other type, decimal included, falls back to its own
    /// ToString.
    /// </summary>
    public static string ToStringIntelligent(this object value)
    {
        if (value == null)
        {
            return null;
        }

        // Missing.Value is a singleton, so the reference comparison is enough to treat an omitted
        // optional argument as absent.
        if (value == Missing.Value)
        {
            return null;
        }

        if (value is string actualString)
        {
            return actualString;
        }

        if (checkToStringInt32(value, out var result))
        {
            return result;
        }

        if (checkToStringDouble(value, out result))
        {
            return result;
        }

        if (checkToStringBoolean(value, out result))
        {
            return result;
        }

        return value.ToString();
    }

    private static bool checkToStringInt32(object value, out string result)
    {
        if (value is int i32)
        {
            result = i32.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return true;
        }

        if (value is long l)
        {
            result = l.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return true;
        }

        if (value is byte b)
        {
            result = b.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return true;
        }

        result = null;
        return false;
    }

    private static bool checkToStringDouble(object value, out string result)
    {
        if (value is double d)
        {
            result = d.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return true;
        }

        if (value is float f)
        {
            result = f.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return true;
        }

        result = null;
        return false;
    }

    private static bool checkToStringBoolean(object value, out string result)
    {
        if (value is bool boolean)
        {
            // bool.ToString would give "True" or "False", so the lowercase literals are written
            // out explicitly.
            result = boolean ? "true" : "false";
            return true;
        }

        result = null;
        return false;
    }
}
