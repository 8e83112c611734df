/*
 * Empty abstract class over FunctionBase that adds no members of its own.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions {
    internal abstract class NumberFunctionBase : FunctionBase { }
}
