using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace NorvoFen.RuntimeBusinessLogic.Code.Scripting
{
    /// <summary>
    /// Interprets a script. The <see cref="MixInterpreter"/> enables script creation 
    /// in a style like ASP or ASP with .NET 
    /// (http://msdn2.microsoft.com/en-us/library/79xhwe43(VS.80).aspx). 
    /// </summary>
    /// <remarks>
    /// The syntax looks similar to Microsoft's ASP or ASP.NET, for example:
    /// <code>&lt;$ function() $&gt;
    /// &lt;h1&gt;template&lt;/h1&gt;
    /// &lt;h2&gt;&lt;$= Context.Project.TemplateName $&gt;&lt;/h2&gt;
    /// &lt;h3&gt;version:&lt;/h3&gt;
    /// &lt;h2&gt;&lt;$= Context.Project.TemplateVersion $&gt;&lt;/h2&gt;
    /// </code>
    /// 
    /// VBScript is the only supported script language so far.
    /// </remarks>
    [ComVisible(true)]
    public class MixInterpreter : BaseInterpreter
    {
		/// <summary>
		/// One segment of the source text: plain text, a &lt;$= $&gt; expression, a &lt;$ $&gt;
		/// statement block, or a &lt;$$ $&gt; block placed at global script level.
		/// </summary>
		private class EvalItem
		{
            public enum EvalType
            {
                Text,
                Eval,
                Execute,
                ExecuteGlobal
            };

            private readonly EvalType _type;
			private readonly string _value;

			public EvalItem(EvalType type, string value)
			{
				_type = type;
				_value = value;
			}

			public EvalType Type
			{
				get { return _type; }
			}

			public string Value
			{
				get { return _value; }
			}
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="MixInterpreter"/> class.
        /// </summary>
        public MixInterpreter()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MixInterpreter"/> class
        /// using the specifed IInterpreterUser.
        /// </summary>
        /// <param name="user">The object that uses this interpreter instance.</param>
		public MixInterpreter(IInterpreterUser user)
			: base(user)
		{
		}

        /// <summary>
        /// Returns a value indicating whether the given string contains scripts
        /// that need to be interpreted by this class.
        /// </summary>
        /// <param name="text">The text to inspect.</param>
        /// <returns>With certainty true if the string contains scripts to be interpreted;
        /// false if the string contains no scripts or false scripts to be interpreted. 
        /// Be aware: Following the function's name, 
        /// it is possible that the function returns true and the string still contains 
        /// scripts to be interpreted.</returns>
		public static bool ContainsScript(string text)
		{
			// A begin tag without a later end tag counts as no script. A <scriptInclude tag alone
			// is enough to return true.
			int scriptBeginTagPos = text.IndexOf("<$");
			if (scriptBeginTagPos == -1)
			{
				if (text.IndexOf("<scriptInclude") == -1)
				{
					return false;
				}

				return true;
			}

			int scriptEndTagPos = text.IndexOf("$>", scriptBeginTagPos);
			if (scriptEndTagPos == -1)
			{
				return false;
			}

			return true;
		}

        /// <summary>
        /// Specifies the text to interpret.
        /// </summary>
        /// <param name="text">The text to run.</param>
		public override void SetTextToRun(string text)
		{
            // Includes are expanded before splitting, so tags inside included text are parsed as
            // well.
            string expandedText = this.ExpandIncludes(text);
            IEnumerable<EvalItem> evalItems = splitText(expandedText);
            string innerText = this.buildRunString(evalItems);

			base.SetTextToRun(innerText);
		}

        private static IEnumerable<EvalItem> splitText(string text)
        {
            List<EvalItem> result = new List<EvalItem>();

            int startScriptTagPos = 0;
            int startTextPos = 0;
            // An unterminated <$ stops parsing, and everything from the last closed tag onward
            // becomes plain text.
            while ((startScriptTagPos = text.IndexOf("<$", startScriptTagPos)) != -1)
            {
                int endScriptTagPos = text.IndexOf("$>", startScriptTagPos + "<$".Length);
                if (endScriptTagPos == -1)
                {
                    break;
                }

                if (startScriptTagPos > startTextPos)
                {
                    string plainText = text.Substring(startTextPos, startScriptTagPos - startTextPos);
                    EvalItem evalItemText = new EvalItem(EvalItem.EvalType.Text, plainText);
                    result.Add(evalItemText);
                }

                // Three characters are read at the tag start. Since $> was found after it, the
                // substring cannot run past the end.
                if (text.Substring(startScriptTagPos, "<$=".Length) == "<$=")
                {
                    string evalCode = text.Substring(
                        startScriptTagPos + "<$=".Length, 
                        endScriptTagPos - (startScriptTagPos + "<$=".Length)
                        );

                    EvalItem evalItemEval = new EvalItem(EvalItem.EvalType.Eval, evalCode);
                    result.Add(evalItemEval);
                }
                else if (text.Substring(startScriptTagPos, "<$$".Length) == "<$$")
                {
                    string globalExecuteCode = text.Substring(
                        startScriptTagPos + "<$$".Length,
                        endScriptTagPos - (startScriptTagPos + "<$$".Length)
                        );

                    EvalItem evalItemGlobal = new EvalItem(EvalItem.EvalType.ExecuteGlobal, globalExecuteCode);
                    result.Add(evalItemGlobal);
                }
                else
                {
                    string executeCode = text.Substring(
                        startScriptTagPos + "<$".Length, 
                        endScriptTagPos - (startScriptTagPos + "<$".Length)
                        );

                    EvalItem evalItemExecute = new EvalItem(EvalItem.EvalType.Execute, executeCode);
                    result.Add(evalItemExecute);
                }

                startScriptTagPos = endScriptTagPos + "$>".Length;
                startTextPos = startScriptTagPos;
            }

            // Any text after the last closed tag becomes a final Text item. For example, "<$ x $>!"
            // yields a Text item for "!".
            if (startTextPos < text.Length)
            {
                string remainingPlainText = text.Substring(startTextPos);
                EvalItem remainingEvalItem = new EvalItem(EvalItem.EvalType.Text, remainingPlainText);
                result.Add(remainingEvalItem);
            }

            return result.ToArray();
        }

        private string buildRunString(IEnumerable<EvalItem> evalItems) 
        {
            StringBuilder result = new StringBuilder();

            // Layout of the script: option explicit, a call to ExecuteScript, the library, all <$$
            // $> blocks at global level, then ExecuteScript holding the statements, expressions
            // and text in source order.
            result.AppendLine("option explicit");

            result.AppendLine("");

            result.AppendLine("ExecuteScript");

            result.AppendLine("");

            result.AppendLine(GetAdvancedLibrary());

            result.AppendLine("");

            if (evalItems != null)
            {
                foreach (var evalItem in evalItems)
                {
                    // Global blocks are emitted verbatim, without OnUnescape, unlike Execute and
                    // Eval blocks.
                    if (evalItem.Type == EvalItem.EvalType.ExecuteGlobal)
                    {
                        result.AppendLine("");

                        result.AppendLine(evalItem.Value);

                        result.AppendLine("");
                    }
                }
            }

            result.AppendLine("");

            result.AppendLine("public sub ExecuteScript()");

            if (evalItems != null)
            {
                var user = User;

                foreach (var evalItem in evalItems)
                {
                    if (evalItem.Type == EvalItem.EvalType.Execute)
                    {
                        result.AppendLine();

                        result.AppendLine(user != null ? user.OnUnescape(evalItem.Value) : evalItem.Value);

                        result.AppendLine();
                    }

                    if (evalItem.Type == EvalItem.EvalType.Eval)
                    {
                        result.AppendLine();

                        result.AppendLine(string.Format("Context.Write {0}", user != null ? user.OnUnescape(evalItem.Value) : evalItem.Value));

                        result.AppendLine();
                    }
                    else if (evalItem.Type == EvalItem.EvalType.Text)
                    {
                        string value = evalItem.Value;

                        // Doubles quotes so the text is a valid VBScript string literal. For
                        // example, say "hi" becomes say ""hi"".
                        value = value.Replace("\"", "\"\"");

                        value = value.Replace("\t", "\" & vbTab & \"");

                        // Normalizes CRLF and lone CR to LF so each line break produces exactly
                        // one vbCrLf.
                        value = value.Replace("\r\n", "\n");

                        value = value.Replace("\r", "\n");

                        // Each line break closes the current Context.Write with & vbCrLf and opens
                        // a new Context.Write for the next line.
                        value = value.Replace("\n", "\" & vbCrLf\r\n    Context.Write \"");

                        result.AppendLine(string.Format("    Context.Write \"{0}\"", value));
                    }
                }

                result.AppendLine();
            }

            result.AppendLine("end sub");

            result.AppendLine();

            return result.ToString();
        }
	}
}
