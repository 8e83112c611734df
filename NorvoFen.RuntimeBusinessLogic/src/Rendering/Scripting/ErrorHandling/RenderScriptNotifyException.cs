/*
 * Carries script-raised notification messages through the engine. ThrowNew wraps the text between
 * two marker strings, and IsRenderScriptNotifyException looks for both markers anywhere in the
 * exception chain's full text. Create builds a new exception from that text with the markers
 * removed and keeps the original as inner exception.
 */
namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.ErrorHandling;

[Serializable]
public class RenderScriptNotifyException : Exception
{
    #region consts

    private const string MessageWrapperPrefix = "<<<<<<<<<BEFORE<<<<<<<<";
    private const string MessageWrapperSuffix = ">>>>>>>>>AFTER>>>>>>>>>";

    #endregion

    #region constructor

    private RenderScriptNotifyException(string message)
        : base(message)
    {
    }

    private RenderScriptNotifyException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    #endregion

    #region public members

    public static bool IsRenderScriptNotifyException(Exception sx)
    {
        string rawMessage = sx.AsFullString();

        return isRenderScriptNotifyException(rawMessage);
    }

    private static bool isRenderScriptNotifyException(string rawMessage)
    {
        return !string.IsNullOrEmpty(rawMessage) && rawMessage.Contains(MessageWrapperPrefix) && rawMessage.Contains(MessageWrapperSuffix);
    }

    public static string? ExtractMessage(string rawMessage)
    {
        if (string.IsNullOrEmpty(rawMessage))
        {
            return rawMessage;
        }

        // Only the markers are removed, so text outside them, such as other messages from the
        // chain, stays. For example, "Error: " + prefix + "Hi" + suffix becomes "Error: Hi".
        return rawMessage.Replace(MessageWrapperPrefix, string.Empty).Replace(MessageWrapperSuffix, string.Empty);
    }

    public static RenderScriptNotifyException Create(Exception x)
    {
        return new RenderScriptNotifyException(ExtractMessage(x.AsFullString()) ?? string.Empty, x);
    }

    public static void ThrowNew(string message)
    {
        throw new RenderScriptNotifyException(MessageWrapperPrefix + message + MessageWrapperSuffix);
    }

    #endregion

    #region private members

    #endregion
}
