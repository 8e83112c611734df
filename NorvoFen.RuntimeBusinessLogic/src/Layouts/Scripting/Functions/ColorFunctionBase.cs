/*
 * Empty abstract base that groups colour functions under FunctionBase.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions
{
    internal abstract class ColorFunctionBase : FunctionBase
    {
    }
}
