/*
 * Turns a list of parsed evaluation items into one JavaScript source string for the script engine.
 * Global items are emitted first, at top level. The other items go, in their order, into an
 * executeScript method on a uniquely named constructor function, followed by scope shortcuts and a
 * call that runs it. Text items become escaped string literals and Eval items become expressions,
 * and both are passed to context.write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Engine;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.EngineHelper
{
    internal static class RenderingInterpreterBuilderSubsequent
    {
        public static string BuildRunString(IList<RenderingInterpreterHelper.EvalItem> evalItems, string sourceFilePath)
        {
            var sb = new StringBuilder();

            // Global items are placed outside the function so their declarations are visible at
            // top level. CoreProcessEvalItems has no case for them, so they are not emitted twice.
            var globalItems = evalItems.Where(item => item.Type == RenderingInterpreterHelper.EvalItem.EvalType.ExecuteGlobal);
            foreach (var item in globalItems)
            {
                sb.AppendLine();
                sb.AppendLine(item.Value);
                sb.AppendLine();
            }

            // The ##RND## marker is later replaced by the current tick count, so ticks 12345 give
            // function SE12345, and run strings built at different ticks get different names.
            sb.AppendLine("function SE##RND##() {}");
            sb.AppendLine();
            sb.AppendLine();

            sb.AppendLine("SE##RND##.prototype.executeScript = function(){");

            if (!string.IsNullOrEmpty(sourceFilePath))
            {
                sb.Append("// Start source file: '");
                sb.Append(sourceFilePath);
                sb.AppendLine("'.");
            }


            CoreProcessEvalItems(sb, evalItems);


            if (!string.IsNullOrEmpty(sourceFilePath))
            {
                sb.Append("// End source file: '");
                sb.Append(sourceFilePath);
                sb.AppendLine("'.");
            }


            sb.AppendLine("};");

            sb.AppendLine();

            sb.AppendLine(RenderingInterpreterBuilderInitial.GetScopeShortcuts(false));
            sb.AppendLine();

            sb.AppendLine("new SE##RND##().executeScript();");

            sb = sb.Replace("##RND##", DateTime.Now.Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture));

            string ret = sb.ToString();

            return ret;
        }

        public static void CoreProcessEvalItems(StringBuilder sb, IEnumerable<RenderingInterpreterHelper.EvalItem> evalItems)
        {
            if (evalItems == null)
            {
                return;
            }
            foreach (var item in evalItems)
            {
                switch (item.Type)
                {
                    case RenderingInterpreterHelper.EvalItem.EvalType.Execute:
                        sb.AppendLine();
                        sb.AppendLine(item.Value);
                        sb.AppendLine();
                        break;

                    case RenderingInterpreterHelper.EvalItem.EvalType.Eval:
                        sb.AppendLine();
                        // The item value is inserted raw as a JavaScript expression, and its
                        // result is written.
                        sb.Append("context.write(");
                        sb.Append(item.Value);
                        sb.AppendLine(");");
                        sb.AppendLine();
                        break;

                    case RenderingInterpreterHelper.EvalItem.EvalType.Text:
                        string val = item.Value;
                        // Backslashes must be doubled first; otherwise the backslashes added for
                        // \r, \n, \t and quotes would be doubled again. For example, a"b followed
                        // by a line break becomes a\"b\n inside the literal.
                        val = val?.Replace("\\", "\\\\");
                        val = val?.Replace("\r", "\\r");
                        val = val?.Replace("\n", "\\n");
                        val = val?.Replace("\t", "\\t");
                        val = val?.Replace("\"", "\\\"");
                        sb.Append("    context.write(\"");
                        sb.Append(val);
                        sb.AppendLine("\");");
                        break;
                }
            }
        }
    }
}
