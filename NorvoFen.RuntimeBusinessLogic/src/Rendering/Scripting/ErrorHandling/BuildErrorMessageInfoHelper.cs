/*
 * Classifies exceptions for error reporting. A quota exception is recognised by an
 * "exception-type" data entry of "quota-exceeded" or a fixed code in its message. A cancel
 * exception is recognised by a fixed code in its message or by the WasCanceled flag of an
 * InterpreterException.
 */
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.ErrorHandling;

public static class BuildErrorMessageInfoHelper
{
    #region public members

    public static bool IsQuotaException(Exception? error)
    {
        if (error?.Data["exception-type"] is string quotaExceptionType && !string.IsNullOrEmpty(quotaExceptionType) && quotaExceptionType == "quota-exceeded")
        {
            return true;
        }

        return error != null && error.Message.ContainsNoCase("E574812788");
    }

    public static bool IsCancelException(Exception? error)
    {
        // A blank message returns false before the WasCanceled flag is ever checked.
        if (string.IsNullOrWhiteSpace(error?.Message))
        {
            return false;
        }

        if (error.Message.ContainsNoCase("3472389472389"))
        {
            return true;
        }

        return error is InterpreterException intEx && intEx.WasCanceled;
    }

    public static BuildErrorMessageInfo MakeErrorMessageInfo(Exception? error)
    {
        return new BuildErrorMessageInfo { Exception = error };
    }

    #endregion

    #region private members

    #endregion
}
