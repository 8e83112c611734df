/*
 * Runs user macro scripts when project, preview, build and publish events occur, using one
 * ScriptInterpreter created on first use and reused for every run. Each event handler asks the
 * MacroManager for the active macro of its event type and does nothing when there is none or it is
 * empty. Otherwise it gives the interpreter a scope exposing the event arguments and a helper
 * library, loads the script text and runs it. Handlers for the "before" events preset _returnValue
 * to true and read it back as a bool afterwards, so a script run can veto the operation. Preview
 * events are stored in the _todoProcess fields and handed to the IProcessor, which calls back into
 * OnProcess. Build and publish events run directly and swap in the caller's log target only for
 * the duration of the run.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Zeta.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Extensibility.ObjectModel;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Publishing;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering;
using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Folders;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Macros {

    public class MacroInterpreter : IMacroPlugIn, IRenderEvents, IPublishEvents, IInterpreterUser, IProgressLogTargetUser {
        /// <summary>
        /// The build and publish handlers replace this target temporarily and restore the previous
        /// one in a finally block.
        /// </summary>
        private IProgressLogTarget _logTarget;
        private readonly WebProject _webProject;
        private readonly MacroManager _manager;
        /// <summary>
        /// Outcome of a script run: preset to true before a vetoable run, exposed through
        /// ReturnValue, and converted with Convert.ToBoolean afterwards.
        /// </summary>
        private object _returnValue;
        private IGuiUpdater _guiUpdater;
        /// <summary>
        /// Created lazily and kept for the lifetime of this object, so its Scope and script text
        /// are overwritten on every run.
        /// </summary>
        private ScriptInterpreter _coreInterpreter;

        public MacroInterpreter(WebProject webProject, MacroManager manager) {
            _webProject = webProject;
            _manager = manager;
        }

        /// <summary>
        /// Every run path calls this first, so the shared interpreter exists before its Scope is
        /// set.
        /// </summary>
        private void CheckInitializeInterpreter() {
            if (_coreInterpreter == null) {
                _coreInterpreter = new ScriptInterpreter(this);
            }
        }

        private void CheckFinalizeInterpreter() {
        }

        /// <summary>
        /// Returns false only when _returnValue was changed during the run to something that
        /// converts to false, such as false, 0 or null. If nothing is assigned, the preset true is
        /// returned. A value Convert.ToBoolean cannot convert, such as the string "maybe", throws.
        /// </summary>
        private bool DoOnWebProjectLoading(MacroScript macro, WebProject webProject) {
            CheckInitializeInterpreter();

            _coreInterpreter.Scope = new ScriptScope<EventArgsWebProjectLoading>(this, new EventArgsWebProjectLoading(webProject));
            _coreInterpreter.SetTextToRun(macro.ScriptCode);
            _returnValue = true;
            _coreInterpreter.Run();
            bool result = Convert.ToBoolean(_returnValue);

            CheckFinalizeInterpreter();

            return result;
        }

        /// <summary>
        /// Notification only: _returnValue is neither preset nor read, so anything assigned during
        /// the run is ignored here.
        /// </summary>
        private void DoOnWebProjectLoaded(MacroScript macro, WebProject webProject) {
            CheckInitializeInterpreter();

            _coreInterpreter.Scope = new ScriptScope<EventArgsWebProjectLoaded>(this, new EventArgsWebProjectLoaded(webProject));
            _coreInterpreter.SetTextToRun(macro.ScriptCode);
            _coreInterpreter.Run();

            CheckFinalizeInterpreter();
        }

        /// <summary>
        /// Same veto pattern as DoOnWebProjectLoading, with closing event arguments.
        /// </summary>
        private bool DoOnWebProjectClosing(MacroScript macro, WebProject webProject) {
            CheckInitializeInterpreter();

            _coreInterpreter.Scope = new ScriptScope<EventArgsWebProjectClosing>(this, new EventArgsWebProjectClosing(webProject));
            _coreInterpreter.SetTextToRun(macro.ScriptCode);
            _returnValue = true;
            _coreInterpreter.Run();
            bool result = Convert.ToBoolean(_returnValue);

            CheckFinalizeInterpreter();

            return result;
        }

        private void DoOnWebProjectClosed(MacroScript macro, WebProject webProject) {
            CheckInitializeInterpreter();

            _coreInterpreter.Scope = new ScriptScope<EventArgsWebProjectClosed>(this, new EventArgsWebProjectClosed(webProject));
            _coreInterpreter.SetTextToRun(macro.ScriptCode);
            _coreInterpreter.Run();

            CheckFinalizeInterpreter();
        }

        /// <summary>
        /// Same veto pattern, with the preview path added to the event arguments.
        /// </summary>
        private bool DoOnPreviewing(MacroScript macro, WebProject webProject, string path) {
            CheckInitializeInterpreter();

            _coreInterpreter.Scope = new ScriptScope<EventArgsPreviewing>(this, new EventArgsPreviewing(webProject, path));
            _coreInterpreter.SetTextToRun(macro.ScriptCode);
            _returnValue = true;
            _coreInterpreter.Run();
            bool result = Convert.ToBoolean(_returnValue);

            CheckFinalizeInterpreter();

            return result;
        }

        private void DoOnPreviewed(MacroScript macro, WebProject webProject, string path) {
            CheckInitializeInterpreter();

            _coreInterpreter.Scope = new ScriptScope<EventArgsPreviewed>(this, new EventArgsPreviewed(webProject, path));
            _coreInterpreter.SetTextToRun(macro.ScriptCode);
            _coreInterpreter.Run();

            CheckFinalizeInterpreter();
        }

        #region "IProgressLogTargetUser"

        /// <summary>
        /// Write-only. A non-null target gets this object as its User, so the target can reach back
        /// to the interpreter.
        /// </summary>
        public IProgressLogTarget LogTarget {
            set {
                _logTarget = value;
                if (value != null) {
                    value.User = this;
                }
            }
        }

        #endregion

        #region "IHubUser"

        /// <summary>
        /// OnPreviewing and OnPreviewed call DoProcess on this, so it must be assigned before a
        /// preview event with a non-empty macro arrives.
        /// </summary>
        private IProcessor _processor;

        public IProcessor Processor {
            set { _processor = value; }
        }

        /// <summary>
        /// These fields hold one pending request at a time: the preview handlers fill them, and
        /// OnProcess reads them when the processor calls back.
        /// </summary>
        private object _todoProcessResult;
        private WebProject _todoProcessWeb;
        private string _todoProcessPath;
        private MacroScript.MacroEvent _todoProcessWhat;
        private MacroScript _todoProcessMacro;

        /// <summary>
        /// Dispatches the pending request to the matching Do method; only the vetoing events store
        /// their bool in _todoProcessResult. Build and publish events, and any other value, do
        /// nothing here because those handlers run the interpreter directly.
        /// </summary>
        public void OnProcess() {
            switch (_todoProcessWhat) {
                case MacroScript.MacroEvent.WebProjectLoading:
                    _todoProcessResult = DoOnWebProjectLoading(_todoProcessMacro, _todoProcessWeb);
                    break;

                case MacroScript.MacroEvent.WebProjectLoaded:
                    DoOnWebProjectLoaded(_todoProcessMacro, _todoProcessWeb);
                    break;

                case MacroScript.MacroEvent.WebProjectClosing:
                    _todoProcessResult = DoOnWebProjectClosing(_todoProcessMacro, _todoProcessWeb);
                    break;

                case MacroScript.MacroEvent.WebProjectClosed:
                    DoOnWebProjectClosed(_todoProcessMacro, _todoProcessWeb);
                    break;

                case MacroScript.MacroEvent.Previewing:
                    _todoProcessResult = DoOnPreviewing(_todoProcessMacro, _todoProcessWeb, _todoProcessPath);
                    break;

                case MacroScript.MacroEvent.Previewed:
                    DoOnPreviewed(_todoProcessMacro, _todoProcessWeb, _todoProcessPath);
                    break;

                case MacroScript.MacroEvent.Building:
                case MacroScript.MacroEvent.Built:
                case MacroScript.MacroEvent.Publishing:
                case MacroScript.MacroEvent.Published:
                default:
                    break;
            }
        }

        #endregion

        public IGuiUpdater GuiUpdater {
            get { return _guiUpdater; }
            set { _guiUpdater = value; }
        }

        public object ReturnValue {
            get { return _returnValue; }
            set { _returnValue = value; }
        }

        /// <summary>
        /// Runs a macro with a SimpleScriptScope that carries no event argument; _returnValue is
        /// neither preset nor read.
        /// </summary>
        public void RunMacroScript(MacroScript macro) {
            CheckInitializeInterpreter();

            _coreInterpreter.Scope = new SimpleScriptScope(this);
            _coreInterpreter.SetTextToRun(macro.ScriptCode);
            _coreInterpreter.Run();

            CheckFinalizeInterpreter();
        }

        public void ResetEngine() {
        }

        #region IRenderEvents Members

        /// <summary>
        /// With no active, non-empty Previewing macro the preview proceeds. The result is read as
        /// soon as DoProcess returns; if no result has been stored by then, the preset true is
        /// returned.
        /// </summary>
        public bool OnPreviewing(WebProject webProject, string path) {
            MacroScript macro = _manager.GetMacroScriptByEventType(MacroScript.MacroEvent.Previewing, PageRetrieveActiveMode.OnlyActive);
            if (macro == null || macro.IsEmpty) {
                return true;
            }

            // prepare to start the core working thread
            _todoProcessMacro = macro;
            _todoProcessWeb = webProject;
            _todoProcessPath = path;
            _todoProcessWhat = MacroScript.MacroEvent.Previewing;
            // Preset so the preview is allowed unless the script run stores a different result.
            _todoProcessResult = Convert.ToBoolean(true);

            // start the core working thread
            _processor.DoProcess(this);

            // check the result and return it
            return Convert.ToBoolean(_todoProcessResult);
        }

        /// <summary>
        /// _todoProcessResult is left untouched here, since the Previewed run yields no result.
        /// </summary>
        public void OnPreviewed(WebProject webProject, string path) {
            MacroScript macro = _manager.GetMacroScriptByEventType(MacroScript.MacroEvent.Previewed, PageRetrieveActiveMode.OnlyActive);
            if (macro != null && !macro.IsEmpty) {

                // prepare to start the core working thread
                _todoProcessMacro = macro;
                _todoProcessWeb = webProject;
                _todoProcessPath = path;
                _todoProcessWhat = MacroScript.MacroEvent.Previewed;

                // start the core working thread
                _processor.DoProcess(this);
            }
        }

        /// <summary>
        /// Runs the Building macro on the calling thread rather than through the processor. It
        /// returns true when there is no macro; otherwise the converted _returnValue decides, so
        /// false stops the build.
        /// </summary>
        public bool OnBuilding(IProgressLogTarget logTarget, WebProject webProject, bool buildAll, IntCollection pageIDs) {
            MacroScript macro = _manager.GetMacroScriptByEventType(MacroScript.MacroEvent.Building, PageRetrieveActiveMode.OnlyActive);
            if (macro == null || macro.IsEmpty) {
                return true;
            }
            // The caller's log target is used only for this run; the finally block puts the old
            // one back even when the script run throws.
            IProgressLogTarget old = _logTarget;
            _logTarget = logTarget;
            try {
                CheckInitializeInterpreter();

                _coreInterpreter.Scope = new ScriptScope<EventArgsBuilding>(this, new EventArgsBuilding(webProject, buildAll, pageIDs));
                _coreInterpreter.SetTextToRun(macro.ScriptCode);
                _returnValue = true;
                _coreInterpreter.Run();
                bool result = Convert.ToBoolean(_returnValue);

                CheckFinalizeInterpreter();

                return result;
            } finally {
                _logTarget = old;
            }
        }

        /// <summary>
        /// Counterpart of OnBuilding with the same log target swap; no result is read.
        /// </summary>
        public void OnBuilt(IProgressLogTarget logTarget, WebProject webProject, bool buildAll, IntCollection pageIDs) {
            MacroScript macro = _manager.GetMacroScriptByEventType(MacroScript.MacroEvent.Built, PageRetrieveActiveMode.OnlyActive);
            if (macro != null && !macro.IsEmpty) {
                IProgressLogTarget old = _logTarget;
                _logTarget = logTarget;
                try {
                    CheckInitializeInterpreter();

                    _coreInterpreter.Scope = new ScriptScope<EventArgsBuilt>(this, new EventArgsBuilt(webProject, buildAll, pageIDs));
                    _coreInterpreter.SetTextToRun(macro.ScriptCode);
                    _coreInterpreter.Run();

                    CheckFinalizeInterpreter();
                } finally {
                    _logTarget = old;
                }
            }
        }

        #endregion

        #region IPublishEvents Members

        /// <summary>
        /// Reports the veto through args.Cancel instead of a return value: no macro gives Cancel
        /// false.
        /// </summary>
        public void OnPublishing(PublishingEventArgs args) {
            MacroScript macro = _manager.GetMacroScriptByEventType(MacroScript.MacroEvent.Publishing, PageRetrieveActiveMode.OnlyActive);
            if (macro == null || macro.IsEmpty) {
                args.Cancel = false;
                return;
            }

            IProgressLogTarget old = _logTarget;
            _logTarget = args.LogTarget;
            try {
                CheckInitializeInterpreter();

                _coreInterpreter.Scope = new ScriptScope<EventArgsPublishing>(this, new EventArgsPublishing(args.WebProject, args.PublishAll, args.FilePaths));
                _coreInterpreter.SetTextToRun(macro.ScriptCode);
                _returnValue = true;
                _coreInterpreter.Run();
                bool result = Convert.ToBoolean(_returnValue);

                CheckFinalizeInterpreter();

                // Inverted because true means "go on": a _returnValue of 0 sets Cancel to true. If
                // Run throws, this line is skipped and Cancel keeps its earlier value.
                args.Cancel = !result;
            } finally {
                _logTarget = old;
            }
        }

        /// <summary>
        /// Counterpart of OnPublishing: the macro runs with the publish arguments and the caller's
        /// log target, and no result is read.
        /// </summary>
        public void OnPublished(PublishedEventArgs args) {
            MacroScript macro = _manager.GetMacroScriptByEventType(MacroScript.MacroEvent.Published, PageRetrieveActiveMode.OnlyActive);
            if (macro != null && !macro.IsEmpty) {
                IProgressLogTarget old = _logTarget;
                _logTarget = args.LogTarget;
                try {
                    CheckInitializeInterpreter();

                    _coreInterpreter.Scope = new ScriptScope<EventArgsPublished>(this, new EventArgsPublished(args.WebProject, args.PublishAll, args.FilePaths));
                    _coreInterpreter.SetTextToRun(macro.ScriptCode);
                    _coreInterpreter.Run();

                    CheckFinalizeInterpreter();
                } finally {
                    _logTarget = old;
                }
            }
        }

        #endregion

        #region "IInterpreterUser"

        /// <summary>
        /// Wraps the main include file under the host's stationary folder in a scriptInclude
        /// element of type file and lets the interpreter expand it. This needs _coreInterpreter to
        /// exist already.
        /// </summary>
        string IInterpreterUser.GetAdvancedLibrary() {
            string lib = String.Format("<scriptInclude type=\"file\" source=\"{0}\" />",
                PathHelper.Combine(Host.Current.StationaryFolder.FullName, @"Scripting\MacroScripting\MainInclude.zpinclude"));
            return _coreInterpreter.ExpandIncludes(lib);
        }

        /// <summary>
        /// The include type is lowercased, so "Macro" and "MACRO" both match. "macro" loads another
        /// macro's code by object ID, and "file" reads a file whose name is resolved through the
        /// project's CompletePaths. Any other type yields an empty string.
        /// </summary>
        string IInterpreterUser.OnNeedInclude(string includeType, string includeName) {
            includeType = includeType.ToLowerInvariant();
            if (includeType == "macro") {
                MacroScript macroScript = _manager.GetMacroScriptByObjectID(includeName);
                // A missing or empty macro yields an empty include instead of an error.
                if (DBObjectBase.IsNullOrEmpty(macroScript)) {
                    return String.Empty;
                }
                return macroScript.ScriptCode;
            }

            if (includeType == "file") {
                string completePath = _webProject.CompletePaths(includeName);
                return UnicodeString.ReadTextFile(new FileInfo(completePath));
            }

            return String.Empty;
        }

        /// <summary>
        /// The text is returned unchanged.
        /// </summary>
        string IInterpreterUser.OnUnescape(string input) {
            return input;
        }

        #endregion

        public bool KeepOutputWindowOpenAtEnd { get; set; }

        /// <summary>
        /// Set as the interpreter's Scope for a run; ComVisible makes its public members reachable
        /// through COM.
        /// </summary>
        [ComVisible(true)]
        public class SimpleScriptScope {
            private readonly MacroInterpreter _interpreter;
            private MacroInterpreterLibrary _library;

            internal SimpleScriptScope(MacroInterpreter interpreter) {
                _interpreter = interpreter;
            }

            // ReSharper disable UnusedMember.Global

            public MacroInterpreterLibrary Library {
                // Created on first access and then reused. Because every run builds a new scope,
                // each run gets its own library bound to this interpreter.
                get {
                    if (_library == null) {
                        _library = new MacroInterpreterLibrary(_interpreter);
                    }
                    return _library;
                }
            }

            // ReSharper restore UnusedMember.Global
        }

        /// <summary>
        /// Adds the typed event arguments as Argument. A new instance is built for every event run,
        /// so each run sees only the arguments of the event that started it.
        /// </summary>
        public class ScriptScope<T> : SimpleScriptScope
            where T : EventArgsBase {
            private readonly T _t;

            internal ScriptScope(MacroInterpreter interpreter, T t)
                : base(interpreter) {
                _t = t;
            }

            // ReSharper disable UnusedMember.Global

            public T Argument {
                get { return _t; }
            }

            // ReSharper restore UnusedMember.Global
        }
    }
}
