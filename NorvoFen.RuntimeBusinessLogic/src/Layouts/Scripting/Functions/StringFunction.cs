/*
 * Implements e: returns its single argument as trimmed text, or an empty string for null; for
 * example "  12px " gives "12px".
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions;

internal class StringFunction : FunctionBase
{
    public override object Calculate(params object[] arguments)
    {
        Guard.ExpectMaxArguments(1, arguments.Length, this);

        return arguments[0] == null
            ? string.Empty
            : arguments[0]?.ToString()?.Trim() ?? string.Empty;
    }
}
