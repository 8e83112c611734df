// Stand-in for the layout formula host: the program ran the formulas as VBScript in the Windows Script engine over COM (IActiveScript), which does not exist here (011's stand-in runs JavaScript only), so Run reports that as a script error. Plain colours and numbers never reach it (LayoutScriptController).
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.ErrorHandling;
using NorvoFen.RuntimeBusinessLogic.Scripting.Engine;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting
{
    /// <summary>
    /// Runs a layout formula with the global layout functions (Scope) in reach.
    /// </summary>
    public sealed class LayoutScriptInterpreter
    {
        private string _textToRun;

        public LayoutScriptInterpreter(Layout layout, LayoutScriptInformationCollection scriptInfos, LayoutScriptController scriptController,
            IRuntimeBusinessLogicHost host, IInterpreterUser user, LayoutScriptContext context, IList<string> touchedItemNames)
        {
            Host = host;
            User = user;
            Scope = new GlobalLayoutScriptFunctions(layout, scriptInfos, scriptController, touchedItemNames);
            Context = context;
        }

        public IRuntimeBusinessLogicHost Host { get; }

        public IInterpreterUser User { get; }

        public GlobalLayoutScriptFunctions Scope { get; }

        public LayoutScriptContext Context { get; }

        public void SetTextToRun(string text)
        {
            _textToRun = text;
        }

        public string Run()
        {
            throw new InterpreterException("Error during scripting.", null)
            {
                Description = "The VBScript host (Windows Script over COM) is not available.",
                CompleteSourceText = _textToRun
            };
        }
    }
}
