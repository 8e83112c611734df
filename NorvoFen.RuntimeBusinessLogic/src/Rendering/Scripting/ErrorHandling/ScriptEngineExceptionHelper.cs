/*
 * Exception extensions for script error handling: AsFullString joins the messages of an exception
 * and all its inner exceptions, and SetData stores a value in Data.
 */
using System.Text;
using NorvoFen.JavaScriptEngineRunner;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.ErrorHandling;

public static class ScriptEngineExceptionHelper
{
    #region public members

    public static string AsFullString(this Exception x)
    {
        StringBuilder sb = new StringBuilder();

        Exception? ex = x;
        for (; ex != null; ex = ex.InnerException)
        {
            sb.AppendLine(ex.Message);

            // A JsRunnerException adds its Description as an extra line after its message.
            if (ex is JsRunnerException jre)
            {
                sb.AppendLine(jre.Description);
            }
        }

        return sb.ToString();
    }

    public static Exception SetData(this Exception x, string key, object? value)
    {
        // The value's string form is stored, null stays null, and the same exception is returned
        // for chaining.
        x.Data[key] = value?.ToString();

        return x;
    }

    #endregion
}
