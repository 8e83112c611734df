/*
 * Validation failure exception that can carry an object to focus. Its message constructor trims a
 * doubled final dot.
 */
namespace NorvoFen.RuntimeBase.App;

public sealed class ValidationException : Exception
{
    public ValidationException()
    {
    }

    public ValidationException(string message, object? controlToFocus = null)
        : base(makeSingleDotEnd(message))
    {
        ControlToFocus = controlToFocus;
    }

    public object? ControlToFocus
    {
        get;
    }

    private static string makeSingleDotEnd(string? message)
    {
        if(string.IsNullOrEmpty(message))
        {
            return message;
        }

        // Only text ending in ".." changes, and by one character: "Bad value.." becomes "Bad
        // value.", and "Wait..." becomes "Wait..".
        if(message.EndsWith("..") == false)
        {
            return message;
        }

        var tmp = message;

        return tmp.Substring(0, tmp.Length - 1);
    }
}
