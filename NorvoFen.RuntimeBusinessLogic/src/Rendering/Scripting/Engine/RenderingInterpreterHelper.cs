/*
 * Finds and tokenizes script tags in template text and runs built scripts with error wrapping.
 * SplitText turns "<$=", "<$$" and "<$" sections, including their bracket spellings, into typed
 * EvalItem tokens. GuardEngineRun executes a script and converts engine errors into
 * InterpreterException objects that carry numbered source listings. It also records how long each
 * execution took.
 */
using System.Diagnostics;
using NorvoFen.CommonInterfaces;
using NorvoFen.JavaScriptEngineRunner;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.ErrorHandling;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Engine;

public static class RenderingInterpreterHelper
{
    #region public members

    public static bool ContainsScript(string? text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }

        // lies Evaluationsinformationen (<$=) oder Skriptabschnitte (<$)
        if (containsScriptCore(text, "<$", "$>") || containsScriptCore(text, "[$", "$]"))
        {
            return true;
        }

        // oder lies Script-Includes
        return text.Contains("{{scriptInclude");
    }

    private static bool containsScriptCore(string? text, string p1, string p2)
    {
        int i = text?.IndexOf(p1, StringComparison.Ordinal) ?? -1;

        // The close tag is searched from the open tag's own position, so "<$>" alone already
        // counts as script.
        return i != -1 && text?.IndexOf(p2, i, StringComparison.Ordinal) != -1;
    }

    /// <summary>
    /// Fragmentiert den String in der Weise, dass mit &lt;$ und folgendem Text beginnende Tokens gebildet werden
    /// </summary>
    /// <param name="text"> </param>
    /// <returns> </returns>
    public static IList<EvalItem> SplitText(string? text)
    {
        // Null or empty input yields an empty array, and non-empty results are arrays too, so
        // callers get a fixed-size list.
        if (string.IsNullOrEmpty(text))
        {
            return new List<EvalItem>().ToArray();
        }

        // Fängt der Text mit <$ an, dann stehen dort statt dessen [$ und $]
        // Das kann sonst nicht im Browser angezeigt werden

        text = text.Replace("[$", "<$");
        text = text.Replace("[$=", "<$=");
        text = text.Replace("[$$", "<$$");
        text = text.Replace("$]", "$>");
        // After the replacements, the bracket forms split like the angle forms: "[$=x$]" ends up
        // as one Eval item with value "x".
        return doSplitText(text);
    }

    /// <summary>
    /// Walks the text from each "&lt;$" to the next "$&gt;", emitting the literal text before each
    /// tag as a Text item. The tag body, untrimmed, becomes Eval for "&lt;$=", ExecuteGlobal for
    /// "&lt;$$" and Execute otherwise. Example: "a&lt;$=x$&gt;b&lt;$ y $&gt;" gives Text "a", Eval
    /// "x", Text "b", Execute " y ".
    /// </summary>
    private static IList<EvalItem> doSplitText(string? text)
    {
        List<EvalItem> evalItems = new();
        int adaptedIndex = 0;

        int nextOpenTagStart = 0;

        while (adaptedIndex != -1)
        {
            adaptedIndex = text?.IndexOf("<$", adaptedIndex, StringComparison.Ordinal) ?? -1;

            if (adaptedIndex == -1)
            {
                break;
            }

            int nextCloseTagStart = text?.IndexOf("$>", adaptedIndex + "<$".Length, StringComparison.Ordinal) ?? -1;

            // An opening tag without a closing tag ends the scan, and that tag and everything
            // after it are kept as trailing Text.
            if (nextCloseTagStart == -1)
            {
                break;
            }

            if (adaptedIndex > nextOpenTagStart)
            {
                string? evalItemText = text?.Substring(nextOpenTagStart, adaptedIndex - nextOpenTagStart);

                EvalItem evalItem = new(EvalItem.EvalType.Text, evalItemText);
                evalItems.Add(evalItem);
            }

            // Reading three characters here stays in range, because a "$>" was found at or after
            // the open position plus two.
            if (text?.Substring(adaptedIndex, "<$=".Length) == "<$=")
            {
                string evalCall = text.Substring(adaptedIndex + "<$=".Length, nextCloseTagStart - (adaptedIndex + "<$=".Length));

                EvalItem evalItem = new(EvalItem.EvalType.Eval, evalCall);
                evalItems.Add(evalItem);
            }
            else if (text?.Substring(adaptedIndex, "<$$".Length) == "<$$")
            {
                string evalCall = text.Substring(adaptedIndex + "<$$".Length, nextCloseTagStart - (adaptedIndex + "<$$".Length));

                EvalItem evalItem = new(EvalItem.EvalType.ExecuteGlobal, evalCall);
                evalItems.Add(evalItem);
            }
            else
            {
                string? evalCall = text?.Substring(adaptedIndex + "<$".Length, nextCloseTagStart - (adaptedIndex + "<$".Length));

                EvalItem evalItem = new(EvalItem.EvalType.Execute, evalCall);
                evalItems.Add(evalItem);
            }

            adaptedIndex = nextCloseTagStart + "$>".Length;
            nextOpenTagStart = adaptedIndex;
        }

        // Text after the last closing tag, or the whole text when no tag closes, becomes the final
        // Text item.
        if (nextOpenTagStart < (text?.Length ?? 0))
        {
            string? plainText = text?.Substring(nextOpenTagStart);
            EvalItem lastEvalItem = new(EvalItem.EvalType.Text, plainText);
            evalItems.Add(lastEvalItem);
        }

        return evalItems.ToArray();
    }

    [DebuggerDisplay("{Type} - {Value}")]
    public class EvalItem
    {
        public enum EvalType
        {
            Text,
            Eval,
            Execute,
            ExecuteGlobal
        }

        public EvalItem(EvalType type, string? value)
        {
            Type = type;
            Value = value;
        }

        public EvalType Type { get; }

        public string? Value { get; }
    }

    /// <summary>
    /// Only a JsRunnerException is logged and handed to the engine as an InterpreterException with
    /// source listing, error position and cancel flag; other exceptions pass through unlogged. A
    /// null engine runs nothing, and execution time is recorded either way.
    /// </summary>
    public static void GuardEngineRun(IJsRunner? engine, string? scriptToExecute, RenderingContext? renderingContext, string? runString)
    {
        Stopwatch sw = Stopwatch.StartNew();

        try
        {
            engine?.Execute(scriptToExecute);
        }
        catch (JsRunnerException jret)
        {
            if (engine?.Logger?.IsLoggingActive == true)
            {
                engine.Logger?.Log(jret, "Script error.");
            }

            LogAndTraceHelper.LogError(jret, "Script error.");

            // Messages raised through RenderScriptNotifyException.ThrowNew become the inner
            // exception with their markers stripped; otherwise the engine exception itself is
            // kept.
            Exception ex = RenderScriptNotifyException.IsRenderScriptNotifyException(jret) ? RenderScriptNotifyException.Create(jret) : jret;

            // The listing with hidden regions expands the omitted block that contains the error
            // line. The other two listing fields number every line, marker lines included.
            InterpreterException wrapper = new(jret.Message, ex)
            {
                ErrorDetailsWithStack = jret.Description,
                Source = runString,
                SourceLine = jret.SourceLine,
                Description = jret.Description,
                LineNumber = jret.LineNumber,
                ColumnNumber = jret.ColumnNumber,
                CompleteSourceTextWithHiddenRegions = RenderingInterpreterSourceHelper.GetRunString(runString, true, jret.LineNumber),
                CompleteSourceText = RenderingInterpreterSourceHelper.GetRunString(runString, true),
                CompleteSourceLines = RenderingInterpreterSourceHelper.GetLines(runString, true),
                SourceFilePath = renderingContext?.FilePath,
                WasCanceled = jret.WasCanceled
            };

            engine?.ThrowHostException(wrapper);
        }
        finally
        {
            sw.Stop();

            renderingContext?.Shared?.Statistics.RecordScriptEngineExecute(sw.Elapsed);
        }
    }

    #endregion

    #region private members

    #endregion
}
