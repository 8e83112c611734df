/*
 * Runs the scripts embedded in rendered text through one MixInterpreter that is created lazily and
 * then reused for each article, database, database item, menu entry, grid and page. Every
 * OnRender* hook returns the text unchanged when it holds no script or when scripting is switched
 * off. Otherwise it reinitializes the shared ScriptContext from the grid or page, installs a fresh
 * scope object whose public properties scripts can read, and returns the interpreter's output.
 * Scopes can queue deferred scripts in a shared list. OnRenderPage runs that list after the page
 * itself, feeding each script the text produced so far. The list stays filled until
 * ClearScriptsToRunOnFinishedPage is called.
 */
#region

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Runtime.InteropServices;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.Grids;
using NorvoFen.RuntimeBusinessLogic.Scripting;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Common;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Rendering;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web;
using NorvoFen.RuntimeBusinessLogic.Scripting.Engine;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core
{
    /// <summary>
    /// Serves as a render plug-in and as the IInterpreterUser callback that the interpreter it
    /// creates receives. One instance keeps one interpreter and one ScriptContext, so each call
    /// overwrites the scope and context that the previous call left behind.
    /// </summary>
    public class RenderInterpreter : IRenderPlugIn, IInterpreterUser
    {
        /// <summary>
        /// Passed to the interpreter and to every scope, which in turn hands it to the script
        /// objects it builds.
        /// </summary>
        private readonly IRuntimeBusinessLogicHost _host;

        private readonly WebProject _webProject;

        /// <summary>
        /// Null until the first call whose text actually contains a script; the same instance is
        /// reused for all later calls.
        /// </summary>
        private MixInterpreter _coreInterpreter;

        /// <summary>
        /// Controls whether OnUnescape turns &amp;quot; back into a double quote; it is read once
        /// per instance.
        /// </summary>
        private readonly bool _wantUnescapeQuotes;

        /// <summary>
        /// Only one instance exists, and it is reinitialized before every run; each scope wraps
        /// this same object, so any scope sees whatever was initialized last.
        /// </summary>
        private readonly ScriptContext _scriptContext;

        /// <summary>
        /// Filled by BaseScope.AddScriptToRunOnFinishedPage, which drops null, empty and duplicate
        /// entries; OnRenderPage consumes it in insertion order.
        /// </summary>
        private readonly List<string> _scriptsToRunOnFinishedPage = new List<string>();

        public RenderInterpreter(IRuntimeBusinessLogicHost host, WebProject webProject)
        {
            _host = host;
            _webProject = webProject;
            _scriptContext = new ScriptContext();

            // True is the fallback passed to ConvertHelper, so unescaping stays on unless the
            // global attribute says otherwise.
            _wantUnescapeQuotes = ConvertHelper.ToBoolean(
                _webProject.AttributeManager.LookupGlobalAttributeValue("rendering_scripting_unescapequotes"),
                true);
        }

        #region Properties

        /// <summary>
        /// Null means the app setting has not been read yet; after the first read the value is
        /// cached for the lifetime of this instance.
        /// </summary>
        private bool? _disableRenderScripting;

        /// <summary>
        /// Reads appSettings "disableRenderScripting" once, with false as the fallback, and inverts
        /// it. Scripting is therefore enabled unless that setting converts to true, and later
        /// config changes are not seen by this instance.
        /// </summary>
        private bool isScriptingEnabled
        {
            get
            {
                if (!_disableRenderScripting.HasValue)
                {
                    _disableRenderScripting =
                        ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["disableRenderScripting"], false);
                }
                return !_disableRenderScripting.Value;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Passes this instance as the IInterpreterUser, so the interpreter can call back into
        /// OnUnescape.
        /// </summary>
        private void checkInitializeInterpreter()
        {
            if (_coreInterpreter == null)
            {
                _coreInterpreter = new MixInterpreter(_host, this);
            }
        }

        /// <summary>
        /// Empty, but every run calls it, so it is the single place to add per-run cleanup.
        /// </summary>
        private static void checkFinalizeInterpreter()
        {
        }

        #endregion

        #region IRenderPlugIn Members

        /// <summary>
        /// ContainsScript is tested first, so the configuration is only read once some text
        /// actually carries a script. Article text gets a RenderPageItemScope, whose
        /// CurrentArticle, CurrentPageItem and CurrentDatabase properties all resolve the grid's
        /// current page item.
        /// </summary>
        public string OnRenderArticle(string text, RenderGrid grid)
        {
            if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
            {
                return text;
            }

            checkInitializeInterpreter();

            // The context must be initialized before the scope is built, because the scope and its
            // script objects wrap this same context instance.
            _scriptContext.Initialize(grid.WebPage, grid.TemplateLink, grid.Engine.OutputInformation,
                grid.Engine.CurrentlyRenderedOutputFlavor, grid.Dispatcher, grid.Context,
                grid.Engine.MakeAllRenderedUrlsAbsolute);
            // The scope is replaced on every call, so scripts only see the grid passed to this
            // call.
            _coreInterpreter.Scope = new RenderPageItemScope(_host, this, _scriptContext, grid);
            _coreInterpreter.SetTextToRun(text);

            // Run executes the text set just before it and returns the result, which becomes the
            // rendered text.
            string plainText = _coreInterpreter.Run();
            checkFinalizeInterpreter();

            return plainText;
        }

        /// <summary>
        /// Handled the same way as articles, using the same scope type.
        /// </summary>
        public string OnRenderDatabase(string text, RenderGrid grid)
        {
            if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
            {
                return text;
            }

            checkInitializeInterpreter();

            _scriptContext.Initialize(grid.WebPage, grid.TemplateLink, grid.Engine.OutputInformation,
                grid.Engine.CurrentlyRenderedOutputFlavor, grid.Dispatcher, grid.Context,
                grid.Engine.MakeAllRenderedUrlsAbsolute);
            _coreInterpreter.Scope = new RenderPageItemScope(_host, this, _scriptContext, grid);
            _coreInterpreter.SetTextToRun(text);

            string plainText = _coreInterpreter.Run();
            checkFinalizeInterpreter();

            return plainText;
        }

        /// <summary>
        /// Uses RenderPageItemScope as well, so CurrentDatabaseItem is read from the grid's current
        /// grid item.
        /// </summary>
        public string OnRenderDatabaseItem(string text, RenderGrid grid)
        {
            if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
            {
                return text;
            }

            checkInitializeInterpreter();

            _scriptContext.Initialize(grid.WebPage, grid.TemplateLink, grid.Engine.OutputInformation,
                grid.Engine.CurrentlyRenderedOutputFlavor, grid.Dispatcher, grid.Context,
                grid.Engine.MakeAllRenderedUrlsAbsolute);
            _coreInterpreter.Scope = new RenderPageItemScope(_host, this, _scriptContext, grid);
            _coreInterpreter.SetTextToRun(text);

            string plainText = _coreInterpreter.Run();
            checkFinalizeInterpreter();

            return plainText;
        }

        /// <summary>
        /// Menu entries get a RenderGridScope instead, whose CurrentPage resolves the page the
        /// current menu item points to.
        /// </summary>
        public string OnRenderMenuEntry(string text, RenderGrid grid)
        {
            if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
            {
                return text;
            }

            checkInitializeInterpreter();

            _scriptContext.Initialize(grid.WebPage, grid.TemplateLink, grid.Engine.OutputInformation,
                grid.Engine.CurrentlyRenderedOutputFlavor, grid.Dispatcher, grid.Context,
                grid.Engine.MakeAllRenderedUrlsAbsolute);
            _coreInterpreter.Scope = new RenderGridScope(_host, this, _scriptContext, grid);
            _coreInterpreter.SetTextToRun(text);

            string plainText = _coreInterpreter.Run();
            checkFinalizeInterpreter();

            return plainText;
        }

        /// <summary>
        /// There is no grid at page level, so the dispatcher is null and a new RenderingContext is
        /// created. The main run passes no rendered text to its scope. If the page text itself
        /// contains no script, or scripting is off, the method returns early and the queued
        /// deferred scripts are not run.
        /// </summary>
        public string OnRenderPage(string text, RenderPage page)
        {
            if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
            {
                return text;
            }

            checkInitializeInterpreter();

            _scriptContext.Initialize(page.WebPage, page.TemplateLink, page.Engine.OutputInformation,
                page.Engine.CurrentlyRenderedOutputFlavor, null, new RenderingContext(),
                page.Engine.MakeAllRenderedUrlsAbsolute);
            _coreInterpreter.Scope = new RenderPageScope(_host, this, _scriptContext, page, null);
            _coreInterpreter.SetTextToRun(text);

            string plainText = _coreInterpreter.Run();
            checkFinalizeInterpreter();

            // Each deferred script runs against the output of the step before it, and its result
            // replaces plainText. For scripts A then B: A sees the page output as RenderedText, B
            // sees A's output, and B's output is returned. Count is re-read on every pass, so a
            // script that queues a new deferred script during the loop causes that script to run
            // in this same loop.
            if (_scriptsToRunOnFinishedPage.Count > 0)
            {
                for (int i = 0; i < _scriptsToRunOnFinishedPage.Count; i++)
                {
                    string item = _scriptsToRunOnFinishedPage[i];
                    // Note that we must render also the item so that all tags within the 
                    // string are rendered.
                    plainText = runScriptOnFinishedPage(unescapeScript(item), plainText, page);
                }
            }

            return plainText;
        }

        /// <summary>
        /// Nothing in this class calls it. Until the owner calls it, every later OnRenderPage
        /// reruns every script queued so far.
        /// </summary>
        public void ClearScriptsToRunOnFinishedPage()
        {
            _scriptsToRunOnFinishedPage.Clear();
        }

        /// <summary>
        /// Turns HTML-escaped script delimiters back into real ones. For example, "&amp;lt;$ x
        /// $&amp;gt;" becomes "&lt;$ x $&gt;". Null or empty input is returned as is.
        /// </summary>
        private static string unescapeScript(string script)
        {
            if (string.IsNullOrEmpty(script))
            {
                return script;
            }
            return script.Replace("&lt;$", "<$").Replace("$&gt;", "$>");
        }

        /// <summary>
        /// Runs one deferred script with a RenderPageScope whose RenderedText is the page text so
        /// far. It does no ContainsScript or enabled check of its own, and it relies on
        /// OnRenderPage having already created the interpreter.
        /// </summary>
        private string runScriptOnFinishedPage(string scriptToRunOnFinishedPage, string text, RenderPage page)
        {
            _scriptContext.Initialize(page.WebPage, page.TemplateLink, page.Engine.OutputInformation,
                page.Engine.CurrentlyRenderedOutputFlavor, null, new RenderingContext(),
                page.Engine.MakeAllRenderedUrlsAbsolute);
            _coreInterpreter.Scope = new RenderPageScope(_host, this, _scriptContext, page, text);
            _coreInterpreter.SetTextToRun(scriptToRunOnFinishedPage);

            string plainText = _coreInterpreter.Run();
            checkFinalizeInterpreter();

            return plainText;
        }

        /// <summary>
        /// Same as OnRenderMenuEntry: the grid gets a RenderGridScope.
        /// </summary>
        public string OnRenderGrid(string text, RenderGrid grid)
        {
            if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
            {
                return text;
            }

            checkInitializeInterpreter();

            _scriptContext.Initialize(grid.WebPage, grid.TemplateLink, grid.Engine.OutputInformation,
                grid.Engine.CurrentlyRenderedOutputFlavor, grid.Dispatcher, grid.Context,
                grid.Engine.MakeAllRenderedUrlsAbsolute);
            _coreInterpreter.Scope = new RenderGridScope(_host, this, _scriptContext, grid);
            _coreInterpreter.SetTextToRun(text);

            string plainText = _coreInterpreter.Run();
            checkFinalizeInterpreter();

            return plainText;
        }

        /// <summary>
        /// The render-start and render-end hooks are empty, so they do not reset the
        /// deferred-script list.
        /// </summary>
        public void OnRenderStart()
        {
        }

        public void OnRenderEnd()
        {
        }

        public void OnRenderStartPage()
        {
        }

        public void OnRenderEndPage()
        {
        }

        #endregion

        #region IInterpreterUser Members

        /// <summary>
        /// Reachable only through the interface. When enabled it replaces &amp;quot; with a quote
        /// character, so say(&amp;quot;hi&amp;quot;) becomes say("hi"). Null or empty input is
        /// returned unchanged.
        /// </summary>
        string IInterpreterUser.OnUnescape(string input)
        {
            if (!_wantUnescapeQuotes || string.IsNullOrEmpty(input))
            {
                return input;
            }
            return input.Replace("&quot;", "\"");
        }

        #endregion

        #region ComVisible Classes / Interfaces

        /// <summary>
        /// Base for the objects handed to the interpreter as its Scope. ComVisible makes their
        /// public members visible to COM.
        /// </summary>
        [ComVisible(true)]
        public abstract class BaseScope
        {
            private readonly RenderInterpreter _parent;

            public abstract bool HasPageItem { get; }

            protected IRuntimeBusinessLogicHost Host { get; private set; }

            protected BaseScope(IRuntimeBusinessLogicHost host, RenderInterpreter parent)
            {
                Host = host;
                _parent = parent;
            }

            /// <summary>
            /// Writes into the parent's list, not into the scope. A script text that is already
            /// queued, compared by exact string, is ignored, so it runs only once per page.
            /// </summary>
            public void AddScriptToRunOnFinishedPage(string scriptText)
            {
                if (string.IsNullOrEmpty(scriptText) ||
                    _parent._scriptsToRunOnFinishedPage.Contains(scriptText))
                {
                    return;
                }

                _parent._scriptsToRunOnFinishedPage.Add(scriptText);
            }

            /// <summary>
            /// For example, a RenderPageScope yields "Type: 'RenderPageScope'."; RenderGridScope
            /// appends grid details to this text.
            /// </summary>
            public virtual string DebugInfo
            {
                get { return string.Format("Type: '{0}'.", GetType().Name); }
            }
        }

        /// <summary>
        /// Scope used for articles, databases and database items, all of which render one item of a
        /// grid.
        /// </summary>
        [ComVisible(true)]
        public class RenderPageItemScope : BaseScope
        {
            /// <summary>
            /// This wrapper and the grid wrapper are built once in the constructor and returned on
            /// every access, whereas most other properties build a new wrapper each time they are
            /// read.
            /// </summary>
            private readonly ScriptContextScriptObject _scriptContext;

            private readonly RenderGridScriptObject _renderGrid;

            private RenderInterpreterLibrary _library;

            private readonly ScriptContext _realScriptContext;

            private readonly RenderGrid _realRenderGrid;

            #region Constructor

            internal RenderPageItemScope(IRuntimeBusinessLogicHost host, RenderInterpreter parent,
                                         ScriptContext scriptContext,
                                         RenderGrid renderGrid)
                : base(host, parent)
            {
                _scriptContext = new ScriptContextScriptObject(scriptContext);
                _realScriptContext = scriptContext;

                _renderGrid = new RenderGridScriptObject(Host, scriptContext, renderGrid);
                _realRenderGrid = renderGrid;
            }

            #endregion

            #region Properties

            public ScriptContextScriptObject ScriptContext
            {
                get { return _scriptContext; }
            }

            /// <summary>
            /// Created on first access from the grid and the grid's context, then reused for the
            /// rest of this scope's run.
            /// </summary>
            public RenderInterpreterLibrary Library
            {
                get
                {
                    if (_library == null)
                    {
                        _library = new RenderInterpreterLibrary(Host, _realRenderGrid, _realRenderGrid.Context);
                    }
                    return _library;
                }
            }

            public RenderGridScriptObject CurrentGrid
            {
                get { return _renderGrid; }
            }

            /// <summary>
            /// CurrentPageItem, CurrentArticle and CurrentDatabase all wrap the same
            /// grid.CurrentPageItem through WebPageItemScriptObject.Construct.
            /// </summary>
            public WebPageItemScriptObject CurrentPageItem
            {
                get { return WebPageItemScriptObject.Construct(Host, _realScriptContext, _realRenderGrid.CurrentPageItem); }
            }

            public WebPageItemScriptObject CurrentArticle
            {
                get { return WebPageItemScriptObject.Construct(Host, _realScriptContext, _realRenderGrid.CurrentPageItem); }
            }

            public WebPageItemScriptObject CurrentDatabase
            {
                get { return WebPageItemScriptObject.Construct(Host, _realScriptContext, _realRenderGrid.CurrentPageItem); }
            }

            /// <summary>
            /// Dereferences CurrentGridItem directly, so it assumes the grid has a current grid
            /// item.
            /// </summary>
            public WebDatabaseItemScriptObject CurrentDatabaseItem
            {
                get
                {
                    return new WebDatabaseItemScriptObject(Host, _realScriptContext, _realRenderGrid.CurrentGridItem.DatabaseItem);
                }
            }

            public WebPageScriptObject CurrentPage
            {
                get
                {
                    return new WebPageScriptObject(Host, _realScriptContext, _realRenderGrid.WebPage);
                }
            }

            public WebProjectFolderScriptObject CurrentProjectFolder
            {
                get
                {
                    return
                        new WebProjectFolderScriptObject(Host, _realScriptContext, _realRenderGrid.ProjectFolder);
                }
            }

            public WebSettingsTemplateLinkScriptObject CurrentTemplate
            {
                get { return new WebSettingsTemplateLinkScriptObject(Host, _realScriptContext, _realRenderGrid.TemplateLink); }
            }

            public WebProjectScriptObject CurrentWebProject
            {
                get { return new WebProjectScriptObject(Host, _realScriptContext, _realRenderGrid.WebProject); }
            }

            /// <summary>
            /// True only while the grid has a current page item.
            /// </summary>
            public override bool HasPageItem
            {
                get { return _realRenderGrid.CurrentPageItem != null; }
            }

            #endregion
        }

        /// <summary>
        /// Scope for page-level scripts. RenderedText is null for the page's own run and holds the
        /// text produced so far when a deferred script runs.
        /// </summary>
        [ComVisible(true)]
        public class RenderPageScope : BaseScope
        {
            private readonly ScriptContext _realScriptContext;

            private readonly ScriptContextScriptObject _scriptContext;

            private readonly RenderPage _renderPage;

            private RenderInterpreterLibrary _library;

            #region Constructor

            internal RenderPageScope(IRuntimeBusinessLogicHost host, RenderInterpreter parent,
                                     ScriptContext scriptContext, RenderPage renderPage,
                                     string renderedText)
                : base(host, parent)
            {
                _scriptContext = new ScriptContextScriptObject(scriptContext);
                _realScriptContext = scriptContext;

                _renderPage = renderPage;
                RenderedText = renderedText;
            }

            #endregion

            #region Properties

            public ScriptContextScriptObject ScriptContext
            {
                get { return _scriptContext; }
            }

            /// <summary>
            /// Built from the page alone, with no grid or rendering context.
            /// </summary>
            public RenderInterpreterLibrary Library
            {
                get
                {
                    if (_library == null)
                    {
                        _library = new RenderInterpreterLibrary(Host, _renderPage);
                    }
                    return _library;
                }
            }

            public WebPageScriptObject CurrentPage
            {
                get
                {
                    return
                        new WebPageScriptObject(Host, _realScriptContext, _renderPage.WebPage);
                }
            }

            public WebProjectFolderScriptObject CurrentProjectFolder
            {
                get
                {
                    return
                        new WebProjectFolderScriptObject(Host, _realScriptContext, _renderPage.ProjectFolder);
                }
            }

            public WebSettingsTemplateLinkScriptObject CurrentTemplate
            {
                get { return new WebSettingsTemplateLinkScriptObject(Host, _realScriptContext, _renderPage.TemplateLink); }
            }

            public WebProjectScriptObject CurrentWebProject
            {
                get { return new WebProjectScriptObject(Host, _realScriptContext, _renderPage.WebProject); }
            }

            /// <summary>
            /// Set only by the constructor, from the text passed in by runScriptOnFinishedPage.
            /// </summary>
            public string RenderedText { get; private set; }

            /// <summary>
            /// Page scripts never have a page item.
            /// </summary>
            public override bool HasPageItem
            {
                get { return false; }
            }

            #endregion
        }

        /// <summary>
        /// Scope for grids and menu entries; it builds its grid wrapper on demand rather than in
        /// the constructor.
        /// </summary>
        [ComVisible(true)]
        public class RenderGridScope : BaseScope
        {
            private readonly ScriptContext _realScriptContext;

            private readonly ScriptContextScriptObject _scriptContext;

            private RenderInterpreterLibrary _library;

            private WebPageScriptObject _page;

            private readonly RenderGrid _realRenderGrid;

            #region Constructor

            internal RenderGridScope(IRuntimeBusinessLogicHost host, RenderInterpreter parent,
                                     ScriptContext scriptContext,
                                     RenderGrid renderGrid)
                : base(host, parent)
            {
                _scriptContext = new ScriptContextScriptObject(scriptContext);

                _realScriptContext = scriptContext;

                _realRenderGrid = renderGrid;
            }

            #endregion

            #region Support Dumping

            /// <summary>
            /// Adds the grid's type name and the current page item's NameIntelligent to the base
            /// text, or "(null)" when the grid has no page item.
            /// </summary>
            public override string DebugInfo
            {
                get
                {
                    return string.Format("{0} Grid: '{1}'. Page item: '{2}'.", base.DebugInfo,
                                         _realRenderGrid.GetType().Name,
                                         _realRenderGrid.CurrentPageItem == null
                                             ? "(null)"
                                             : _realRenderGrid.CurrentPageItem.NameIntelligent);
                }
            }

            #endregion

            #region Properties

            /// <summary>
            /// Returns false even when the grid has a current page item, unlike
            /// RenderPageItemScope.
            /// </summary>
            public override bool HasPageItem
            {
                get { return false; }
            }

            public ScriptContextScriptObject ScriptContext
            {
                get { return _scriptContext; }
            }

            public RenderInterpreterLibrary Library
            {
                get
                {
                    if (_library == null)
                    {
                        _library = new RenderInterpreterLibrary(Host, _realRenderGrid, _realRenderGrid.Context);
                    }
                    return _library;
                }
            }

            /// <summary>
            /// A new wrapper is created on every access.
            /// </summary>
            public RenderGridScriptObject CurrentGrid
            {
                get
                {
                    return new RenderGridScriptObject(Host, _realScriptContext, _realRenderGrid);
                }
            }

            /// <summary>
            /// Resolved on first access and then cached for this scope, which lives for one run.
            /// With a current grid item, a positive MenuItemPageID wins; otherwise the item's
            /// PageItem.PageID is used. For example, MenuItemPageID 0 with PageID 17 loads page 17.
            /// Without a grid item, the grid's own page is reloaded by ID. All lookups use the page
            /// cache.
            /// </summary>
            public WebPageScriptObject CurrentPage
            {
                get
                {
                    if (_page == null)
                    {
                        if (this._realRenderGrid.CurrentGridItem != null)
                        {
                            int id = this._realRenderGrid.CurrentGridItem.MenuItemPageID;
                            if (id <= 0)
                            {
                                id = this._realRenderGrid.CurrentGridItem.PageItem.PageID;
                            }
                            _page = new WebPageScriptObject(Host, _realScriptContext,
                                                            _realRenderGrid.WebProject.PageManager.
                                                                GetPageByID(id, DataCacheUsage.FromCache));
                        }
                        else
                        {
                            _page = new WebPageScriptObject(Host, _realScriptContext,
                                                            _realRenderGrid.WebProject.PageManager.
                                                                GetPageByID(_realRenderGrid.WebPage.ID,
                                                                            DataCacheUsage.FromCache));
                        }
                    }
                    return _page;
                }
            }

            public WebPageItemScriptObject CurrentArticle
            {
                get { return WebPageItemScriptObject.Construct(Host, _realScriptContext, _realRenderGrid.CurrentPageItem); }
            }

            public WebPageItemScriptObject CurrentDatabase
            {
                get { return WebPageItemScriptObject.Construct(Host, _realScriptContext, _realRenderGrid.CurrentPageItem); }
            }

            public WebProjectFolderScriptObject CurrentProjectFolder
            {
                get
                {
                    return
                        new WebProjectFolderScriptObject(Host, _realScriptContext, _realRenderGrid.ProjectFolder);
                }
            }

            public WebSettingsTemplateLinkScriptObject CurrentTemplate
            {
                get { return new WebSettingsTemplateLinkScriptObject(Host, _realScriptContext, _realRenderGrid.TemplateLink); }
            }

            public WebProjectScriptObject CurrentWebProject
            {
                get { return new WebProjectScriptObject(Host, _realScriptContext, _realRenderGrid.WebProject); }
            }

            #endregion
        }

        #endregion
    }
}
