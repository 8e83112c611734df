/*
 * Holds the details of a failed script run in settable properties, such as the source text,
 * position, description and file path. Its alternative message feeds these into a resource
 * template. Both that message and DescriptionOrMessage prefer Description over the base Message.
 */
using NorvoFen.RuntimeBusinessLogic.Properties;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.ErrorHandling;

[Serializable]
public class InterpreterException : Exception, IExtendedException
{
    public InterpreterException(string message, Exception? inner)
        : base(message, inner)
    {
    }

    #region public members

    /// <summary>
    /// Computed on each read, so later changes to Description show up at once.
    /// </summary>
    public string DescriptionOrMessage => getDescriptionOrMessage();

    public string? ErrorDetailsWithStack { get; set; }
    public string? CompleteSourceTextWithHiddenRegions { get; set; }
    public string? CompleteSourceText { get; set; }
    public string[]? CompleteSourceLines { get; set; }
    public int LineNumber { get; set; }
    public int ColumnNumber { get; set; }
    public string? SourceLine { get; set; }
    public string? Description { get; set; }
    public string? SourceFilePath { get; set; }
    public bool WasCanceled { get; set; }

    string IExtendedException.AlternativeMessage
    {
        get
        {
            string msgTemplate = Resources.Str_BaseInterpreterException_ScriptError;
            // The stored positions are treated as zero-based and printed one-based, so LineNumber
            // 4 and ColumnNumber 0 appear as 5 and 1. An empty path or source line prints as "-".
            string msg = string.Format(msgTemplate,
                                       getDescriptionOrMessage(),
                                       LineNumber + 1,
                                       ColumnNumber + 1,
                                       CompleteSourceText,
                                       string.IsNullOrEmpty(SourceFilePath) ? "-" : SourceFilePath,
                                       string.IsNullOrEmpty(SourceLine) ? "-" : SourceLine);
            return msg;
        }
    }

    #endregion

    #region private members

    private string getDescriptionOrMessage()
    {
        // A blank Description falls back to the exception Message.
        if (!string.IsNullOrWhiteSpace(Description))
        {
            return Description;
        }

        return Message;
    }

    #endregion
}
