/*
 * DarkenFunction, HueFunction, LightenFunction, LightnessFunction and SaturationFunction derive
 * from this empty abstract class.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions {
    internal abstract class HslColorFunctionBase : ColorFunctionBase { }
}
