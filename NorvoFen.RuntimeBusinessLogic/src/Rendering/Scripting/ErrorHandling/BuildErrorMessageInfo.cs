/*
 * Turns a build failure into a message for the user and finds the file the failure came from.
 * BuildErrorMessageInfo holds only the exception, and its two typed properties look up the
 * interpreter or Less exception again on each read. GetSourceFilePath and GetPrintableMessage
 * check the same exception chain in a fixed order of preference, so a JSON read error, a script
 * interpreter error and a Less error each get their own wording. For interpreter errors, the
 * private helpers append a source excerpt and then a shortened file path, each after a blank line.
 */
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.TemplateFileProcessing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.ErrorHandling;

public class BuildErrorMessageInfo
{
    /// <summary>
    /// The only stored state; both derived properties are null whenever this is null.
    /// </summary>
    public Exception Exception { get; set; }

    public InterpreterException InterpreterException => Exception?.GetInterpreterException();

    public LessException LessException => Exception?.GetLessException();
}

public static class BuildErrorMessageInfoExtensions
{
    /// <summary>
    /// Asks ExceptionHelper for the innermost InterpreterException in the chain, so a script error
    /// is found even under outer wrappers; the as cast yields null when there is none.
    /// </summary>
    public static InterpreterException GetInterpreterException(this Exception x)
        => ExceptionHelper.GetInnermostExceptionOfType(x, typeof(InterpreterException)) as InterpreterException;

    /// <summary>
    /// Candidates are tried in this order: a top-level JSON read error, then the interpreter error,
    /// the Less error and the nesting-depth error. A path is returned only if the file exists, so a
    /// missing file falls through to the next candidate, and the result is null when none exists.
    /// </summary>
    public static string GetSourceFilePath(this BuildErrorMessageInfo info)
    {
        // zBase-1007
        if (info?.Exception is ProducerJsonReadException jre && ZspSafeFileOperations.SafeFileExists(jre.JsonFilePath))
        {
            return jre.JsonFilePath;
        }
        
        var ie = info?.Exception?.GetInterpreterException();
        if (ie != null && ZspSafeFileOperations.SafeFileExists(ie.SourceFilePath))
        {
            return ie.SourceFilePath;
        }

        var le = info?.Exception?.GetLessException();
        if (le != null && ZspSafeFileOperations.SafeFileExists(le.SourceFilePath))
        {
            return le.SourceFilePath;
        }

        var ne = info?.Exception?.GetNestingLevelTooDeepException();
        if (ne != null && ZspSafeFileOperations.SafeFileExists(ne.FilePath))
        {
            return ne.FilePath;
        }
        
        return null;
    }

    /// <summary>
    /// A ShopGuaranteeValidationException anywhere in the chain wins with its bare message. After
    /// that come a top-level JSON read error, then the interpreter error, then a Less error, and
    /// finally the generic text of the outer exception.
    /// </summary>
    public static string GetPrintableMessage(this BuildErrorMessageInfo info)
    {
        // Walks every InnerException level, not just the top one, so a wrapped validation error
        // still reaches the user unchanged.
        for (Exception x = info?.Exception; x != null; x = x.InnerException)
        {
            if (x is ShopGuaranteeValidationException)
            {
                return x.Message;
            }
        }

        if (info?.Exception is ProducerJsonReadException)
        {
            return info.Exception.Message;
        }
        
        var ie = info?.Exception?.GetInterpreterException();
        if (ie == null)
        {
            var le = info?.Exception?.GetLessException();
            if (le != null)
            {
                return le.GetPrintableMessage();
            }

            return info?.Exception?.GetTextWithReplacedDataValues();
        }

        // Description is preferred; Message is used when Description is empty or whitespace.
        string msg = string.IsNullOrWhiteSpace(ie.Description) ? ie.Message : ie.Description;
        int lin = ie.LineNumber;
        int col = ie.ColumnNumber;
        string ssc = ie.SourceLine;

        if (!string.IsNullOrWhiteSpace(msg))
        {
            // Line and column are shown plus one: for LineNumber 4 and ColumnNumber 9 the text
            // reads the message, a blank line, then "Zeile 5, Spalte 10: " followed by the source
            // line.
            if (lin > 0 && col > 0)
            {
                string sf = "{0}{1}{1}Zeile {2}, Spalte {3}";
                var s = string.Format(sf, msg.Trim(), Environment.NewLine, lin + 1, col + 1);
                if (!string.IsNullOrWhiteSpace(ssc))
                {
                    s += ": " + ssc;
                }

                // The excerpt is added before the file name so that the path ends up as the last
                // block.
                s = checkAddSourceExcerpt(s, info);

                s = checkAddSourceFileName(s, info);

                return makeBr(s);
            }

            if (lin > 0)
            {
                string sf = "{0}{1}{1}Zeile {2}";
                var s = string.Format(sf, msg.Trim(), Environment.NewLine, lin + 1);
                if (!string.IsNullOrWhiteSpace(ssc))
                {
                    s += ": " + ssc;
                }

                s = checkAddSourceExcerpt(s, info);

                s = checkAddSourceFileName(s, info);

                return makeBr(s);
            }
        }

        // Reached when the message is blank but a line number exists; the text then starts with
        // the line label alone.
        if (lin > 0)
        {
            string sf = "Zeile " + (lin + 1);
            if (!string.IsNullOrWhiteSpace(ssc))
            {
                sf += ": " + ssc;
            }

            sf = checkAddSourceExcerpt(sf, info);

            sf = checkAddSourceFileName(sf, info);

            return makeBr(sf);
        }

        // Reached when there is no positive line number; the message is followed by the source
        // line after a blank line, with no position.
        if (!string.IsNullOrWhiteSpace(msg))
        {
            var s = msg;

            if (!string.IsNullOrWhiteSpace(ssc))
            {
                s += string.Format("{0}{0}{1}", Environment.NewLine, ssc);
            }

            s = checkAddSourceExcerpt(s, info);

            s = checkAddSourceFileName(s, info);

            return makeBr(s);
        }

        // With neither a message nor a line, the generic exception text is used, as for errors
        // that are not interpreter errors.
        return makeBr(info?.Exception?.GetTextWithReplacedDataValues());
    }

    private static string checkAddSourceFileName(string text, BuildErrorMessageInfo info)
    {
        var ie = info?.Exception?.GetInterpreterException();
        if (!string.IsNullOrEmpty(ie?.SourceFilePath))
        {
            // Passes a limit of 80 to ProducerStringHelper.GetShortenedPath. Unlike
            // GetSourceFilePath, this does not check that the file exists, and only the
            // interpreter error's path is used.
            var p = ProducerStringHelper.GetShortenedPath(ie.SourceFilePath, 80);
            return text?.Trim() + Environment.NewLine + Environment.NewLine + p;
        }

        return text;
    }

    private static string makeBr(string text)
    {
        return text;
    }

    private static string checkAddSourceExcerpt(string text, BuildErrorMessageInfo info)
    {
        var ie = info?.Exception?.GetInterpreterException();

        // Needs a positive line number and non-blank complete source; otherwise the text is
        // returned unchanged.
        if (ie != null && ie.LineNumber > 0 && !string.IsNullOrWhiteSpace(ie.CompleteSourceText))
        {
            // Takes seven lines starting three before LineNumber: for LineNumber 10 it skips 7 and
            // takes indices 7 to 13, so the reported line is fourth in the block. Math.Max keeps
            // the skip at zero for LineNumber 1 or 2, which leaves fewer lines before it.
            var lines = ie.CompleteSourceLines?
                .Skip(Math.Max(0, ie.LineNumber - 3))
                .Take(7);
            
            // A null line list becomes an empty excerpt, which the blank check below turns into
            // returning the text unchanged.
            var s = string.Join(Environment.NewLine, lines ?? []);
            if (string.IsNullOrWhiteSpace(s))
            {
                return text;
            }

            return text?.Trim() + Environment.NewLine + Environment.NewLine + s.Trim();
        }

        return text;
    }
}
