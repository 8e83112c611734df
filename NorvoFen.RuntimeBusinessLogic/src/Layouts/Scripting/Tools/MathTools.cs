/*
 * Clamps a value into the range 0 to max (default 1), e.g. 1.5 gives 1 and -0.2 gives 0; Number
 * inputs are first converted with ToNumber, which is given max.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

internal static class MathTools
{
    public static double Normalize(Number value, double max = 1d)
    {
        return Normalize(value, 0.0, max);
    }

    private static double Normalize(Number value, double min, double max)
    {
        return Normalize(value.ToNumber(max), min, max);
    }

    public static double Normalize(double value, double max = 1d)
    {
        return Normalize(value, 0.0, max);
    }

    private static double Normalize(double value, double min, double max)
    {
        return value < min ? min : value > max ? max : value;
    }
}
