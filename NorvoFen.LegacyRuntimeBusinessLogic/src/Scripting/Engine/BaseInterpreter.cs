// Stand-in for the template scripting host: the program ran the generated VBScript in the Windows Script engine over COM (IActiveScript), which does not exist here, so Run reports that as a script error.
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Engine {
    /// <summary>
    ///     Base of the interpreters: holds the text to run, the scope object that the script reaches as
    ///     Context.Scope, and runs the text.
    /// </summary>
    public abstract class BaseInterpreter {
        private string _textToRun;

        protected BaseInterpreter(IRuntimeBusinessLogicHost host, IInterpreterUser user) {
            Host = host;
            User = user;
        }

        public IRuntimeBusinessLogicHost Host { get; private set; }

        public IInterpreterUser User { get; private set; }

        public object Scope { get; set; }

        public virtual void SetTextToRun(string text) {
            _textToRun = text;
        }

        /// <summary>
        ///     The library of helper functions placed inside the generated script class; none here.
        /// </summary>
        protected virtual string GetAdvancedLibrary() {
            return string.Empty;
        }

        /// <summary>
        ///     Runs the text and returns what the script wrote.
        /// </summary>
        public virtual string Run() {
            throw new InterpreterException(Resources.BaseInterpreter_OnScriptError_Error_during_scripting_, null) {
                Description = "The VBScript host (Windows Script over COM) is not available.",
                CompleteSourceText = _textToRun
            };
        }
    }
}
