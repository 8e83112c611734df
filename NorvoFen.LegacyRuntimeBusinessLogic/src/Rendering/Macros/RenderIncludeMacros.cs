/*
 * Expands #include(file, "path") macros by reading the named file and putting its text where the
 * macro stood. The web project completes the path, and the file is read with its encoding
 * detected. Its contents pass through a nested RenderDispatcher first, so macros inside the
 * included file, including further includes, are expanded before insertion.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Macros
{
    using System;
    using System.Text;
    using System.Text.RegularExpressions;
    using LegacyRuntimeBase.Logging;
    using LegacyRuntimeBase.Sys;
    using LegacyRuntimeBusinessLogic.AppHost;
    using LegacyRuntimeBusinessLogic.Rendering.Contexts;
    using LegacyRuntimeBusinessLogic.Rendering.Core;
    using ZetaLongPaths;
    using ZetaLongPaths.Native;

    public class RenderIncludeMacros : RenderMacrosBase
    {
        #region Constants

        /// <summary>
        /// Group 1 is the include type and group 2 the quoted file name; #include(file,
        /// "parts/head.html") gives "file" and "parts/head.html".
        /// </summary>
        private const string SearchPattern = "#include\\(\\s*([^\\s,]+)\\s*,\\s*\"([^\"]+)\"\\s*\\)";

        #endregion

        #region Fields

        private readonly IRuntimeBusinessLogicHost _host;

        private readonly Regex _rx = new Regex(
            SearchPattern);

        #endregion

        #region Constructors

        public RenderIncludeMacros(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
            : base(dispatcher, context, inputOutputContexts)
        {
            _host = host;
        }

        #endregion

        protected override string DoProcess(string textToProcess)
        {
            if (textToProcess.Contains("#include("))
            {
                // Check if the user has requested to stop the thread.
                Engine.Gui.CheckAsyncStopProcessing();

                MatchCollection rxResultInclude = this._rx.Matches(textToProcess);

                foreach (Match rxMatch in rxResultInclude)
                {
                    var rxMatchGroups = ProducerStringHelper.GetEffectiveMatchGroups(rxMatch);
                    string includeType = rxMatchGroups[1].Value;
                    string fileName = rxMatchGroups[2].Value;

                    // Only the type file is accepted; any other type throws and stops processing
                    // of the whole text.
                    if (includeType != "file")
                    {
                        throw new Exception(String.Format(Properties.Resources.RenderIncludeMacros_DoProcess_Type_was_expected_to_be__file__but_is___0___, includeType));
                    }

                    // The raw name from the macro is turned into a full path by the project before
                    // the existence check.
                    string completeFileName = WebProject.CompletePaths(fileName);

                    string fileContents = null;
                    if (ZlpIOHelper.FileExists(completeFileName))
                    {
                        Encoding fileEncoding;
                        // The detected encoding comes back through the out parameter, but only the
                        // text is used.
                        fileContents = UnicodeString.ReadTextFile(new ZlpFileInfo(completeFileName), out fileEncoding);
                    }
                    else
                    {
                        // A missing file only logs a warning; fileContents then stays null and
                        // still goes through the dispatcher and the replacement below.
                        if (Log != null)
                        {
                            Log.LogWarning(string.Format(Properties.Resources.Str_RenderIncludeMacros_FileToIncludeDoesNotExists, completeFileName));
                        }
                    }

                    new RenderDispatcher(_host, this.Dispatcher, this.Context, this.InputOutputContexts, ref fileContents);

                    // Every identical occurrence is replaced in one call, so a later duplicate
                    // match still reads and dispatches the file but finds nothing left to replace.
                    textToProcess = textToProcess.Replace(rxMatch.Value, fileContents);
                }
            }

            return textToProcess;
        }

        protected override void DoInitialize()
        {
        }
    }
}
