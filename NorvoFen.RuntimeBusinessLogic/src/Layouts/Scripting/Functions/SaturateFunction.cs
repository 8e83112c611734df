/*
 * Adds no code to SaturationFunction, so saturate computes exactly what saturation does.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions;

using Tools;

internal class SaturateFunction : SaturationFunction
{
    public SaturateFunction()
    {
    }
}
