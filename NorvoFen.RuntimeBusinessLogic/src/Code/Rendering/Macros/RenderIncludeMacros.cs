/*
 * Replaces each #include(arg, "path") macro with the text of the file that its quoted path
 * resolves to through WebProject.CompletePaths. Text without the literal "#include(" is returned
 * untouched. Otherwise each match has its file read, run through a nested RenderDispatcher and
 * spliced in place of the macro.
 */
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Properties;
using System.IO;
using Zeta.EnterpriseLibrary.Common.IO;
using System.Collections.Generic;
using NorvoFen.RuntimeBase.Code.Sys;
namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Macros
{
    /// <summary>
    /// Renders #include(,) macros...
    /// </summary>
    public class RenderIncludeMacros : RenderMacrosBase
    {
        public RenderIncludeMacros(RenderDispatcher dispatcher, RenderingContext context) : base(dispatcher, context)
        {
        }

        #region class properties
        /// <summary>
        /// matched #include(,) macros...
        /// </summary>
        private const string _SEARCHPATTERN =
            @"#include\(\s*([^\s,]+)\s*,\s*""([^""]+)""\s*\)";
        /// <summary>
        /// Internal regex for include macros.
        /// </summary>
        private static readonly Regex _rx = new Regex(
            _SEARCHPATTERN, RegexOptions.Compiled);
        #endregion
        #region DoProcess (actual implementation, abstract override)
        /// <summary>
        /// Implements the actual rendering.
        /// </summary>
        protected override string DoProcess(string textToProcess)
        {
            if (textToProcess.Contains("#include("))
            {
                Engine.Gui.CheckAsyncStopProcessing();
                // Whitespace may surround both arguments, and the second one must be
                // double-quoted. For example, #include( x , "parts/a.html" ) matches, with
                // captures x and parts/a.html; an unquoted second argument is not matched and
                // stays in the text.
                MatchCollection mc = _rx.Matches(textToProcess);
                foreach (Match m in mc)
                {
                    List<Group> groups = ProducerStringHelper.GetEffectiveMatchGroups(m);
                    string langSource = groups[2].Value;

                    string filePathAndName =
                        WebProject.CompletePaths(langSource);

                    string includedText = null;
                    // A missing file is only logged, and only when Log exists; includedText then
                    // stays null and processing goes on.
                    if (File.Exists(filePathAndName))
                    {
                        FileInfo fl = new FileInfo(filePathAndName);
                        includedText = UnicodeString.ReadTextFile(fl);
                    }
                    else
                    {
                        if (Log != null)
                        {
                            Log.LogWarning(
                                string.Format(
                                    Resources.Str_RenderIncludeMacros_FileToIncludeDoesNotExists,
                                    filePathAndName));
                        }
                    }

                    // includedText is passed by ref, so whatever the dispatcher constructor
                    // assigns to it is what gets inserted; the new instance itself is not kept.
                    new RenderDispatcher(Dispatcher, Context, ref includedText);

                    // string.Replace swaps every occurrence of the macro text. A repeated macro is
                    // therefore filled in on its first match, and later identical matches find
                    // nothing left to replace.
                    textToProcess =
                        textToProcess.Replace(m.Value, includedText);
                }
                return textToProcess;
            }
            return textToProcess;
        }
        #endregion
        /// <summary>
        /// can be overrided: Initializes the instance...
        /// </summary>
        protected override void DoInitialize()
        {
        }
    }
}
