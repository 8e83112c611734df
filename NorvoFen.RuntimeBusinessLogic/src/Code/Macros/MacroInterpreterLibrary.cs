using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;

using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Windows.DocumentWindow;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Documents;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Gui;
using NorvoFen.RuntimeBusinessLogic.Code.Commands;
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Scripting.Java;

using NorvoFen.RuntimeBase.Code.App;
using NorvoFen.RuntimeBase.Code.Helpper;
using NorvoFen.RuntimeBase.Code.Sys;

using Ralvenor.EnterpriseLibrary.Common.IO;



namespace NorvoFen.RuntimeBusinessLogic.Code.Macros
{
    /// <summary>
    /// Macro-Script-Object
    /// </summary>
    /// <remarks>documented class</remarks>
    [ComVisible(true)]
    public class MacroInterpreterLibrary :
        IScriptObject
    {
        /// <summary>
        /// The interpreter whose output-window flag, return value and GUI updater are exposed to
        /// scripts.
        /// </summary>
        readonly MacroInterpreter _interpreter;
        public MacroInterpreterLibrary(MacroInterpreter interpreter)
        {
            _interpreter = interpreter;
        }


        #region Helpper-Methods

        /// <summary>
        /// Strips specific HTML-tags of a string
        /// </summary>
        /// <param name="text">content</param>
        /// <param name="tags">tag-pattern to strip</param>
        /// <returns>as the method-name says</returns>
        [ProducerScripting()]
        public string StripHtmlTags(string text, string tags)
        {
            // Tags are split on spaces and semicolons, so "b i;span" names b, i and span. Empty
            // entries are kept: "b; i" yields "b", "" and "i". The tags argument must not be null.
            return ProducerStringHelper.StripHtmlTags(text, tags.Split(new char[] { ' ', ';' }));
        }

        /// <summary>
        /// Encodes invalid HTML in a string for HTML
        /// </summary>
        /// <param name="text">content</param>
        /// <returns>as method says</returns>
        [ProducerScripting()]
        public string HtmlEncode(string text)
        {
            return Ralvenor.EnterpriseLibrary.Common.IO.PathHelper.HtmlEncode(text);
        }

        /// <summary>
        /// Encodes invalid HTML of htmlEncoded strings
        /// </summary>
        /// <param name="text">content</param>
        /// <returns>as method says</returns>
        [ProducerScripting()]
        public string HtmlDecode(string text)
        {
            return Ralvenor.EnterpriseLibrary.Common.IO.PathHelper.HtmlDecode(text);
        }

        /// <summary>
        /// Encodes invalid characters to have URL-link-downlevel-compliance
        /// </summary>
        /// <param name="text">text</param>
        /// <param name="flags">how it shall be encoded</param>
        /// <returns>as method says</returns>
        [ProducerScripting()]
        public string UrlEncode(string text, Ralvenor.EnterpriseLibrary.Common.IO.PathHelper.UrlEncoding flags)
        {
            // Encoding.Default is the machine's ANSI code page on .NET Framework. The bytes
            // escaped for non-ASCII characters therefore depend on the regional settings of the
            // machine running the macro.
            return ProducerPathHelper.UrlEncode(text, flags, Encoding.Default);
        }

        /// <summary>
        /// Decodes URL-encoded characters
        /// </summary>
        /// <param name="text">text</param>
        /// <returns>as method says</returns>
        [ProducerScripting()]
        public string UrlDecode(string text)
        {
            return Ralvenor.EnterpriseLibrary.Common.IO.PathHelper.UrlDecode(text);
        }

        /// <summary>
        /// Combines two path-pieces, removing needless double-inverted-semi
        /// </summary>
        /// <param name="one">first</param>
        /// <param name="two">second</param>
        /// <returns>combined</returns>
        [ProducerScripting()]
        public string CombinePath(string one, string two)
        {
            return Ralvenor.EnterpriseLibrary.Common.IO.PathHelper.Combine(one, two);
        }

        /// <summary>
        /// Combines two path-pieces, removing needless double-slash,
        /// adds prefixed slashs, if first param is "/"
        /// </summary>
        /// <param name="one">first</param>
        /// <param name="two">second</param>
        /// <returns>combined</returns>
        [ProducerScripting()]
        public string CombinePathV(string one, string two)
        {
            return Ralvenor.EnterpriseLibrary.Common.IO.PathHelper.CombineVirtual(one, two);
        }

        /// <summary>
        /// Sends a message to the output-window
        /// </summary>
        [ProducerScripting()]
        public void Log(string text)
        {
            ((ILogTargetSimple)GuiAbstractor.Current.LogTarget).Log(text);
        }

        /// <summary>
        /// Sends a warning to the output-window
        /// </summary>
        [ProducerScripting()]
        public void LogWarning(string text)
        {
            ((ILogTargetSimple)GuiAbstractor.Current.LogTarget).LogWarning(text);
        }

        /// <summary>
        /// Sends an error to the output-window
        /// </summary>
        [ProducerScripting()]
        public void LogError(string text)
        {
            ((ILogTargetSimple)GuiAbstractor.Current.LogTarget).LogError(text);
        }

        /// <summary>
        /// Gets/Sets if output-window shall be kept open
        /// </summary>
        [ProducerScripting()]
        public bool KeepOutputWindowOpenAtExit
        {
            // Reads and writes go straight to the interpreter; this object keeps no copy.
            get { return _interpreter.KeepOutputWindowOpenAtEnd; }
            set { _interpreter.KeepOutputWindowOpenAtEnd = value; }
        }

        /// <summary>
        /// Shows a message-box to the user
        /// </summary>
        /// <remarks>
        /// In async-processing-mode, this does not appear.
        /// So it is wrapped and becomes an synced call to the gui, on other modes it has no side-effect
        /// </remarks>
        [ProducerScripting()]
        public DialogResult MessageBoxShow(string text)
        {
            // All MessageBoxShow overloads go through the GUI's provider instead of
            // MessageBox.Show, so the async-mode wrapping described above applies to each of them.
            return GuiAbstractor.Current.Services.MessageBoxProvider.MessageBoxShow(text);
        }

        /// <summary>
        /// Shows a message-box to the user
        /// </summary>
        /// <remarks>
        /// In async-processing-mode, this does not appear.
        /// So it is wrapped and becomes an synced call to the gui, on other modes it has no side-effect
        /// </remarks>
        [ProducerScripting()]
        public DialogResult MessageBoxShow(IWin32Window owner, string text)
        {
            return GuiAbstractor.Current.Services.MessageBoxProvider.MessageBoxShow(owner, text);
        }

        /// <summary>
        /// Shows a message-box to the user
        /// </summary>
        /// <remarks>
        /// In async-processing-mode, this does not appear.
        /// So it is wrapped and becomes an synced call to the gui, on other modes it has no side-effect
        /// </remarks>
        [ProducerScripting()]
        public DialogResult MessageBoxShow(string text, string caption)
        {
            return GuiAbstractor.Current.Services.MessageBoxProvider.MessageBoxShow(text, caption);
        }

        /// <summary>
        /// Shows a message-box to the user
        /// </summary>
        /// <remarks>
        /// In async-processing-mode, this does not appear.
        /// So it is wrapped and becomes an synced call to the gui, on other modes it has no side-effect
        /// </remarks>
        [ProducerScripting()]
        public DialogResult MessageBoxShow(IWin32Window owner, string text, string caption)
        {
            return GuiAbstractor.Current.Services.MessageBoxProvider.MessageBoxShow(owner, text, caption);
        }

        /// <summary>
        /// Shows a message-box to the user
        /// </summary>
        /// <remarks>
        /// In async-processing-mode, this does not appear.
        /// So it is wrapped and becomes an synced call to the gui, on other modes it has no side-effect
        /// </remarks>
        [ProducerScripting()]
        public DialogResult MessageBoxShow(string text, string caption, MessageBoxButtons buttons)
        {
            return GuiAbstractor.Current.Services.MessageBoxProvider.MessageBoxShow(text, caption, buttons);
        }

        /// <summary>
        /// Shows a message-box to the user
        /// </summary>
        /// <remarks>
        /// In async-processing-mode, this does not appear.
        /// So it is wrapped and becomes an synced call to the gui, on other modes it has no side-effect
        /// </remarks>
        [ProducerScripting()]
        public DialogResult MessageBoxShow(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
        {
            return GuiAbstractor.Current.Services.MessageBoxProvider.MessageBoxShow(owner, text, caption, buttons);
        }

        /// <summary>
        /// Shows a message-box to the user
        /// </summary>
        /// <remarks>
        /// In async-processing-mode, this does not appear.
        /// So it is wrapped and becomes an synced call to the gui, on other modes it has no side-effect
        /// </remarks>
        [ProducerScripting()]
        public DialogResult MessageBoxShow(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return GuiAbstractor.Current.Services.MessageBoxProvider.MessageBoxShow(text, caption, buttons, icon);
        }

        /// <summary>
        /// Shows a message-box to the user
        /// </summary>
        /// <remarks>
        /// In async-processing-mode, this does not appear.
        /// So it is wrapped and becomes an synced call to the gui, on other modes it has no side-effect
        /// </remarks>
        [ProducerScripting()]
        public DialogResult MessageBoxShow(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return GuiAbstractor.Current.Services.MessageBoxProvider.MessageBoxShow(owner, text, caption, buttons, icon);
        }

        /// <summary>
        /// Shows a message-box to the user
        /// </summary>
        /// <remarks>
        /// In async-processing-mode, this does not appear.
        /// So it is wrapped and becomes an synced call to the gui, on other modes it has no side-effect
        /// </remarks>
        [ProducerScripting()]
        public DialogResult MessageBoxShow(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return GuiAbstractor.Current.Services.MessageBoxProvider.MessageBoxShow(text, caption, buttons, icon, defaultButton);
        }

        /// <summary>
        /// Shows a message-box to the user
        /// </summary>
        /// <remarks>
        /// In async-processing-mode, this does not appear.
        /// So it is wrapped and becomes an synced call to the gui, on other modes it has no side-effect
        /// </remarks>
        [ProducerScripting()]
        public DialogResult MessageBoxShow(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return GuiAbstractor.Current.Services.MessageBoxProvider.MessageBoxShow(owner, text, caption, buttons, icon, defaultButton);
        }

        /// <summary>
        /// Shows a message-box to the user
        /// </summary>
        /// <remarks>
        /// In async-processing-mode, this does not appear.
        /// So it is wrapped and becomes an synced call to the gui, on other modes it has no side-effect
        /// </remarks>
        [ProducerScripting()]
        public DialogResult MessageBoxShow(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
        {
            return GuiAbstractor.Current.Services.MessageBoxProvider.MessageBoxShow(text, caption, buttons, icon, defaultButton, options);
        }

        /// <summary>
        /// Shows a message-box to the user
        /// </summary>
        /// <remarks>
        /// In async-processing-mode, this does not appear.
        /// So it is wrapped and becomes an synced call to the gui, on other modes it has no side-effect
        /// </remarks>
        [ProducerScripting()]
        public DialogResult MessageBoxShow(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
        {
            return GuiAbstractor.Current.Services.MessageBoxProvider.MessageBoxShow(owner, text, caption, buttons, icon, defaultButton, options);
        }

        /// <summary>
        /// Gets or sets the return-value of the generator/renderer
        /// It can be interpreted by procedures/renders which shall react to the script
        /// </summary>
        [ProducerScripting()]
        public object ReturnValue
        {
            // Stored on the interpreter, so the value is still there for the caller once the
            // script has finished.
            get { return _interpreter.ReturnValue; }
            set { _interpreter.ReturnValue = value; }
        }

        /// <summary>
        /// Expands the dollar-stands to their physical paths
        /// </summary>
        /// <param name="text">text</param>
        /// <returns>expanded text</returns>
        [ProducerScripting()]
        public string ExpandDollarMacros(string text)
        {
            return CurrentWebProject.CompletePaths(text);
        }

        /// <summary>
        /// Executes an external application
        /// </summary>
        /// <param name="commandLine">commandline</param>
        /// <param name="waitForExit">to wait or not</param>
        [ProducerScripting()]
        public object ExecuteExternalApplication(string commandLine, bool waitForExit)
        {
            ProcessStartInfo psi = new ProcessStartInfo();
            // Dollar macros are expanded first. The expanded string is then split into the program
            // (quoted, or up to the first space) and its arguments, unless it names an existing file.
            string expanded = CurrentWebProject.CompletePaths(commandLine).Trim();
            int split = expanded.StartsWith("\"") ? expanded.IndexOf('"', 1) + 1 : expanded.IndexOf(' ');
            if (split <= 0 || System.IO.File.Exists(expanded)) split = expanded.Length;
            psi.FileName = expanded.Substring(0, split).Trim('"');
            psi.Arguments = expanded.Substring(split).Trim();
            // The file is started directly, not through the shell, so documents and URLs are not
            // opened by association. ShellExecute below is the call for that.
            psi.UseShellExecute = false;
            Process process = Process.Start(psi);

            // The exit code is only returned after waiting. Without waiting, or when no process
            // object comes back, the result is 0, which a script cannot tell apart from a
            // successful exit.
            if (waitForExit && process != null)
            {
                // WaitForExit has no timeout, so the script thread blocks until the started
                // program ends.
                process.WaitForExit();
                int exitCode = process.ExitCode;
                // Close releases the process handle, so the exit code must be read before it;
                // reading ExitCode after Close throws InvalidOperationException.
                process.Close();
                return exitCode;
            }
            return 0;
        }

        /// <summary>
        /// Executes the shell-context of the specific document-type
        /// </summary>
        /// <param name="commandLine">
        /// path of local file or url of a location
        /// </param>
        [ProducerScripting()]
        public void ShellExecute(string commandLine)
        {
            Host.Current.ShellExecute(commandLine);
        }

        /// <summary>
        /// Throws an immediately exception
        /// </summary>
        /// <remarks>interrupts all execution</remarks>
        /// <param name="message"></param>
        [ProducerScripting()]
        public void ThrowException(string message)
        {
            // The script's own message is passed through unchanged, so whoever catches the
            // exception sees the script's text.
            throw new ApplicationException(message);
        }

        /// <summary>
        /// Waits the specific amount of milliseconds
        /// </summary>
        /// <remarks>it will hang the program, a background threads is non-blockingly</remarks>
        /// <param name="milliseconds">amount of milliseconds</param>
        [ProducerScripting()]
        public void Sleep(int milliseconds)
        {
            // The calling thread is blocked. A value of -1 waits forever, and any other negative
            // value throws ArgumentOutOfRangeException.
            System.Threading.Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// Checks on async-processing, if it needs to stop, or continues processing
        /// </summary>
        /// <remarks>need for making blockings processings cancellable also</remarks>
        [ProducerScripting()]
        public void CheckAsyncStopProcessing()
        {
            // This is a cooperative stop point: a long-running script only reacts to a stop
            // request where it calls this.
            GuiAbstractor.Current.Services.CheckAsyncStopProcessing();
        }

        /// <summary>
        /// Refreshes the preview-display by the current pageID
        /// </summary>
        /// <remarks>Refresh, forces, so it ignores its caching-behavior</remarks>
        [ProducerScripting()]
        public void RefreshDisplay(int pageID)
        {
            // Without a GUI updater on the interpreter the call does nothing and reports nothing.
            if (_interpreter.GuiUpdater != null)
            {
                _interpreter.GuiUpdater.RefreshDisplay(pageID);
            }
        }

        /// <summary>
        /// Renavigates the preview-display to the current pageID
        /// </summary>
        /// <remarks>Refresh, forces, so it ignores its caching-behavior</remarks>
        [ProducerScripting()]
        public void NavigateDisplayToPage(int pageID)
        {
            // As with RefreshDisplay, the call is skipped silently when no GUI updater is set.
            if (_interpreter.GuiUpdater != null)
            {
                _interpreter.GuiUpdater.NavigateDisplayToPage(pageID);
            }
        }

        /// <summary>
        /// Gets the data that exists just while runtime is available
        /// But the scope of the data is global, what means, it is accessable from all macro-scripts
        /// </summary>
        [ProducerScripting()]
        public SessionCollection Session
        {
            // A fresh wrapper per access is enough because the wrapper holds no state. All values
            // live in the current project's settings, so every script sees the same entries.
            get { return new SessionCollection(); }
        }

        /// <summary>
        /// Gets the data that is stored persistently with the project settings
        /// Global scope, accessable from all macro-scripts
        /// </summary>
        [ProducerScripting()]
        public CookiesCollection Cookies
        {
            get { return new CookiesCollection(); }
        }

        #endregion

        #region Application-Access

        /// <summary>
        /// Provides access to current WebProject
        /// </summary>
        /// <remarks>documented method</remarks>
        [ProducerScripting()]
        public WebProject CurrentWebProject
        {
            // Resolved on every access rather than cached, so a script always sees the project the
            // host currently holds.
            get { return Host.Current.WebProject; }
        }

        #endregion

        public string NameForScript
        {
            // Fixed name reported through IScriptObject; the alternative name below returns the
            // same string.
            get { return "Interpreter"; }
        }

        public string AlternativeNameForScript
        {
            get { return NameForScript; }
        }

        /// <summary>
        /// Script keys get the prefix "ScriptSession_", so key "count" is stored as
        /// "ScriptSession_count" among the project's volatile settings. A null key becomes the bare
        /// prefix.
        /// </summary>
        public class SessionCollection
        {
            public object this[string index]
            {
                get
                {
                    // The project is looked up on each access, so values follow whichever project
                    // the host has open at that moment.
                    return Host.Current.WebProject.Settings.VolatileSettings["ScriptSession_" + index];
                }
                set
                {
                    Host.Current.WebProject.Settings.VolatileSettings["ScriptSession_" + index] = value;
                }
            }
        }

        /// <summary>
        /// Script keys get the prefix "ScriptCookies_" and land in the project's dynamic settings,
        /// the store the summary above calls persistent.
        /// </summary>
        public class CookiesCollection
        {
            public object this[string index]
            {
                get
                {
                    return Host.Current.WebProject.Settings.DynamicSettings["ScriptCookies_" + index];
                }
                set
                {
                    Host.Current.WebProject.Settings.DynamicSettings["ScriptCookies_" + index] = value;
                }
            }
        }

    }
}
