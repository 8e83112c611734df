/*
 * Turns a mixed template into one generated VBScript program and hands it to the base interpreter;
 * the template is plain text interleaved with script blocks marked "<$ ... $>" or "[$ ... $]".
 * SetTextToRun drives the work: splitText rewrites bracket markers, doSplitText cuts the text into
 * typed EvalItem pieces, and buildRunString assembles a program from those pieces, the base
 * library text and the scope shortcuts. Text pieces become Context.Write calls, and "<$=" pieces
 * write an expression's value. "<$" pieces run as statements inside one sub, while "<$$" pieces
 * are placed at class level. ContainsScript is a separate static check for whether text needs this
 * processing at all.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core.Interpreter;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Engine {
    /// <summary>
    ///     Interpreter for the mixed mode.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MixInterpreter : BaseInterpreter {
        /// <summary>
        /// "&lt;$" is a prefix of both "&lt;$=" and "&lt;$$", so parsing must test the longer
        /// openers before falling back to this one.
        /// </summary>
        private const string PreText1 = @"<$";
        private const string PreText1Eval = @"<$=";
        private const string PreText1Global = @"<$$";
        private const string PreText2 = @"$>";

        /// <summary>
        ///     Initializes a new instance of the <see cref="MixInterpreter" /> class.
        /// </summary>
        /// <param name="host">The host.</param>
        /// <param name="user">The user.</param>
        public MixInterpreter(IRuntimeBusinessLogicHost host, IInterpreterUser user)
            : base(host, user) {
        }

        /// <summary>
        ///     Contains the script.
        /// </summary>
        /// <param name="text">The text to check.</param>
        /// <returns></returns>
        public static bool ContainsScript(string text) {
            // Either marker style counts, so a template using only "[$ ... $]" is detected here
            // even though it is rewritten to the angle form later.
            if (containsScriptCore(text, "<$", "$>") || containsScriptCore(text, "[$", "$]")) {
                return true;
            }

            // An include element alone is enough to treat the text as script, even without any
            // markers.
            if (text.IndexOf("<scriptInclude", StringComparison.Ordinal) != -1) {
                return true;
            }

            return false;
        }

        /// <summary>
        ///     Checks whether the text contains a start marker followed by an end marker.
        /// </summary>
        /// <param name="text">The text to check.</param>
        /// <param name="p1">The start marker.</param>
        /// <param name="p2">The end marker.</param>
        /// <returns></returns>
        private static bool containsScriptCore(string text, string p1, string p2) {
            int start = text.IndexOf(p1, StringComparison.Ordinal);
            if (start == -1) {
                return false;
            }

            // The end search starts at the opening marker's own position, not after it, so for
            // "<$>" the "$>" at index 1 is accepted and the result is true.
            int end = text.IndexOf(p2, start, StringComparison.Ordinal);
            return end != -1;
        }

        /// <summary>
        ///     Sets the script to run.
        /// </summary>
        /// <param name="text">The text.</param>
        public override void SetTextToRun(string text) {
            // The whole template is compiled into one program before any of it runs, so text
            // output and script output are interleaved by the generated code.
            IList<EvalItem> evalItems = splitText(text);
            string newText = buildRunString(evalItems);

            base.SetTextToRun(newText);
        }

        /// <summary>
        ///     Splits the code text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        private static IList<EvalItem> splitText(string text) {
            if (string.IsNullOrEmpty(text)) {
                // Null or empty input yields no items, which still produces a complete program
                // with an empty ExecuteScript.
                return new List<EvalItem>().ToArray();
            }

            // Only the angle form is scanned later, so bracket markers are rewritten first; this
            // also rewrites any "[$" or "$]" inside plain text.
            text = text.Replace("[$", "<$");
            text = text.Replace("[$=", "<$=");
            text = text.Replace("[$$", "<$$");
            text = text.Replace("$]", "$>");

            IList<EvalItem> evalItems = doSplitText(text);
            return evalItems;
        }

        /// <summary>
        ///     Do the split from text to evaluation items.
        /// </summary>
        /// <param name="text">The text.</param>
        private static IList<EvalItem> doSplitText(string text) {
            var list = new List<EvalItem>();

            int start = 0;
            int lastEnd = 0;
            while ((start = text.IndexOf(PreText1, start, StringComparison.Ordinal)) != -1) {
                int end = text.IndexOf(PreText2, start + PreText1.Length, StringComparison.Ordinal);
                // An opener with no closing marker stops the scan, and the check after the loop
                // then keeps everything from lastEnd, including that opener, as plain text.
                if (end == -1) {
                    break;
                }

                // Text between the previous block and this opener becomes a Text item; nothing is
                // added when two blocks touch.
                if (start > lastEnd) {
                    string strText = text.Substring(lastEnd, start - lastEnd);
                    var evalItem = new EvalItem(EvalItem.EvalType.Text, strText);

                    list.Add(evalItem);
                }

                // Reading three characters stays inside the string because the closing marker
                // starts at least two characters after start and is two characters long. Example:
                // for "a<$=x$>b", start is 1 and end is 5, so the items are Text "a", Eval "x" and
                // then Text "b".
                if (text.Substring(start, PreText1Eval.Length) == PreText1Eval) {
                    string strCode = text.Substring(start + PreText1Eval.Length, end - (start + PreText1Eval.Length));
                    var evalItem = new EvalItem(EvalItem.EvalType.Eval, strCode);

                    list.Add(evalItem);
                } else if (text.Substring(start, PreText1Global.Length) == PreText1Global) {
                    string strCode = text.Substring(start + PreText1Global.Length,
                        end - (start + PreText1Global.Length));
                    var evalItem = new EvalItem(EvalItem.EvalType.ExecuteGlobal, strCode);

                    list.Add(evalItem);
                } else {
                    string strCode = text.Substring(start + PreText1.Length, end - (start + PreText1.Length));
                    var evalItem = new EvalItem(EvalItem.EvalType.Execute, strCode);

                    list.Add(evalItem);
                }

                // Scanning resumes after "$>", and that position is also where the next plain text
                // run begins.
                start = end + PreText2.Length;
                lastEnd = start;
            }

            if (lastEnd < text.Length) {
                string strText = text.Substring(lastEnd);
                var evalItem = new EvalItem(EvalItem.EvalType.Text, strText);

                list.Add(evalItem);
            }

            return list.ToArray();
        }

        /// <summary>
        ///     Builds the run string.
        /// </summary>
        /// <param name="evalItems">The eval items.</param>
        private string buildRunString(IList<EvalItem> evalItems) {
            var vbStr = new StringBuilder();

            // The program creates a ScriptExecutor and calls ExecuteScript, so all template code
            // runs as members of that class.
            vbStr.AppendLine(@"option explicit");
            vbStr.AppendLine();
            vbStr.AppendLine(@"Dim c__");
            vbStr.AppendLine(@"Set c__ = new ScriptExecutor");
            vbStr.AppendLine(@"c__.ExecuteScript");
            vbStr.AppendLine();

            vbStr.AppendLine(@"Class ScriptExecutor");

            // Library text from the base class sits inside the class, so its members can be called
            // from global blocks and from ExecuteScript.
            vbStr.AppendLine(GetAdvancedLibrary());
            vbStr.AppendLine();

            if (evalItems != null) {
                foreach (EvalItem evalItem in evalItems) {
                    // Global blocks go at class level, outside ExecuteScript, and unlike Execute
                    // and Eval blocks they are not passed through OnUnescape.
                    if (evalItem.Type == EvalItem.EvalType.ExecuteGlobal) {
                        vbStr.AppendLine();
                        vbStr.AppendLine(evalItem.Value);
                        vbStr.AppendLine();
                    }
                }
            }

            // Shortcut properties are declared as class members, so template code can use each
            // shortcut name as if it were a variable.
            vbStr.AppendLine(getScopeShortcuts());
            vbStr.AppendLine();

            vbStr.AppendLine();
            vbStr.AppendLine(@"public sub ExecuteScript()");

            if (evalItems != null) {
                IInterpreterUser user = User;

                foreach (EvalItem evalItem in evalItems) {
                    if (evalItem.Type == EvalItem.EvalType.Execute) {
                        vbStr.AppendLine();
                        // Without a user the block text is emitted unchanged; otherwise the user
                        // may rewrite it first.
                        vbStr.AppendLine(user == null ? evalItem.Value : user.OnUnescape(evalItem.Value));
                        vbStr.AppendLine();
                    }

                    if (evalItem.Type == EvalItem.EvalType.Eval) {
                        vbStr.AppendLine();
                        // The block text follows Context.Write directly, so an Eval block has to
                        // hold one VBScript expression.
                        vbStr.AppendLine(string.Format(@"Context.Write {0}",
                            user == null ? evalItem.Value : user.OnUnescape(evalItem.Value)));
                        vbStr.AppendLine();
                    }
                    else if (EvalItem.EvalType.Text == evalItem.Type) {
                        // Plain text becomes string literals: quotes are doubled, tabs become
                        // vbTab concatenations, and each line break closes the literal with vbCrLf
                        // and opens a new Context.Write line, since a literal cannot span lines.
                        string strOut = evalItem.Value;
                        strOut = strOut.Replace("\"", "\"\"");
                        strOut = strOut.Replace("\t", "\" & vbTab & \"");
                        // CRLF is folded first so it yields one break rather than two. Example:
                        // a"b CRLF c becomes Context.Write "a""b" & vbCrLf followed by
                        // Context.Write "c".
                        strOut = strOut.Replace("\r\n", "\n");
                        strOut = strOut.Replace("\r", "\n");
                        strOut = strOut.Replace("\n", "\" & vbCrLf" + "\r\n" +
                                                      "    Context.Write \"");
                        vbStr.AppendLine(string.Format(@"    Context.Write ""{0}""", strOut));
                    }
                }
            }

            vbStr.AppendLine();
            vbStr.AppendLine(@"end sub");
            vbStr.AppendLine();

            vbStr.AppendLine(@"End Class");
            vbStr.AppendLine();

            return vbStr.ToString();
        }

        /// <summary>
        ///     Gets the scope shortcuts.
        /// </summary>
        private string getScopeShortcuts() {
            // Shortcuts are emitted only when Scope implements IScope and has at least one entry;
            // otherwise an empty string is returned.
            var scope = Scope as IScope;
            if (scope != null) {
                var shortCuts = scope.ShortCuts;

                if (shortCuts != null && shortCuts.Count > 0) {
                    var shortCutsSource = new StringBuilder();

                    // These lines are appended without formatting, so the doubled braces appear
                    // literally in the generated source.
                    shortCutsSource.AppendLine(@"' ------------- {{OmitSourceOutput:Begin}} --------------");
                    shortCutsSource.AppendLine(string.Format(@"    ' Shortcuts for {0}.", scope.Name));

                    foreach (var shortCut in shortCuts) {
                        // Each shortcut becomes a read-only property named by Item1 that returns
                        // the Context.Scope member named by Item2; the Set assignment requires
                        // that member to be an object.
                        shortCutsSource.AppendLine(string.Format(@"    public property get {0}", shortCut.Item1));
                        shortCutsSource.AppendLine(string.Format(@"        set {0} = Context.Scope.{1}",
                            shortCut.Item1,
                            shortCut.Item2));
                        shortCutsSource.AppendLine(@"    end property");
                    }

                    shortCutsSource.AppendLine("");
                    shortCutsSource.AppendLine(@"' ------------- {{OmitSourceOutput:End}} --------------");

                    return shortCutsSource.ToString();
                }
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        ///     Evaluation item.
        /// </summary>
        private class EvalItem {
            /// <summary>
            ///     Initializes a new instance of the <see cref="EvalItem" /> class.
            /// </summary>
            /// <param name="type">The type.</param>
            /// <param name="value">The value.</param>
            public EvalItem(EvalType type, string value) {
                // Items are not changed after construction, and Value holds the text or code
                // between the markers, without the markers themselves.
                Type = type;
                Value = value;
            }

            /// <summary>
            ///     Gets the type.
            /// </summary>
            /// <value>The type.</value>
            public EvalType Type { get; private set; }

            /// <summary>
            ///     Gets the value.
            /// </summary>
            /// <value>The value.</value>
            public string Value { get; private set; }

            /// <summary>
            ///     Specifies the type of an evaluation item
            /// </summary>
            public enum EvalType {
                /// <summary>
                /// Plain text outside of script markers.
                /// </summary>
                Text,

                /// <summary>
                /// &lt;$= ... $&gt;
                /// </summary>
                Eval,

                /// <summary>
                /// &lt;$ ... $&gt;
                /// </summary>
                Execute,

                /// <summary>
                /// &lt;$$ ... $&gt;
                /// </summary>
                ExecuteGlobal
            }
        }
    }
}
