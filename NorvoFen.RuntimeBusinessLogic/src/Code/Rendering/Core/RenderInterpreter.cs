/*
 * Runs the scripts embedded in rendered text for each render stage: articles, databases, database
 * items, grids, menu entries and whole pages. Text with no script marker, or any text when the
 * disableRenderScripting app setting is on, comes back unchanged. Otherwise one lazily created
 * MixInterpreter is reused: each call initializes the project's ScriptContext, sets a scope object
 * that exposes the current grid or page to the script, sets the text and runs it. Scripts can
 * queue further scripts through their scope, and OnRenderPage runs these after the page's own
 * script, chaining their output. The interpreter calls back through IInterpreterUser for library
 * code, includes and unescaping.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Runtime.InteropServices;
using System.Text;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Macros;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Grids;
using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using System.IO;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core
{
	public class RenderInterpreter :
		IRenderPlugIn, IDisposable, IInterpreterUser
	{
		#region Nested Types

		#region Classes

		/// <summary>
		/// Scopes are what a running script sees as the interpreter's Scope; each keeps its parent
		/// so that queued scripts land in that parent's list.
		/// </summary>
		[ComVisible(true)]
		public abstract class BaseScope
		{
			private readonly RenderInterpreter _parent;

			protected BaseScope(RenderInterpreter parent)
			{
				_parent = parent;
			}

			public void AddScriptToRunOnFinishedPage(string scriptText)
			{
				// Queued scripts run once, on the next OnRenderPage call on this instance, and are
				// then cleared.
				_parent._scriptsToRunOnFinishedPage.Add(scriptText);
			}
		}

		/// <summary>
		/// Scope for article, database, database item and grid calls; every property reads through
		/// to the grid when accessed, so values follow the grid's current item rather than a
		/// snapshot.
		/// </summary>
		[ComVisible(true)]
		public class RenderPageItemScope : BaseScope
		{
			private RenderInterpreterLibrary _library;
			private readonly RenderGrid _renderGrid;

			internal RenderPageItemScope(RenderInterpreter parent, RenderGrid renderGrid) :
				base(parent)
			{
				_renderGrid = renderGrid;
			}

			/// <summary>
			/// Built on first access and kept for this scope; since each render call creates a new
			/// scope, it is built at most once per call.
			/// </summary>
			public RenderInterpreterLibrary Library
			{
				get
				{
					if (_library == null)
						_library = new RenderInterpreterLibrary(_renderGrid, _renderGrid.Context);
					return _library;
				}
			}

			public RenderGrid CurrentGrid
			{
				get { return _renderGrid; }
			}

			public WebPageItem CurrentPageItem
			{
				get { return _renderGrid.CurrentPageItem; }
			}

			/// <summary>
			/// CurrentArticle and CurrentDatabase both return CurrentPageItem, the same object
			/// under other names.
			/// </summary>
			public WebPageItem CurrentArticle
			{
				get { return CurrentPageItem; }
			}

			public WebPageItem CurrentDatabase
			{
				get { return CurrentPageItem; }
			}

			/// <summary>
			/// Reads through CurrentGridItem, so the grid must have a current grid item when a
			/// script asks for this.
			/// </summary>
			public WebDatabaseItem CurrentDatabaseItem
			{
				get { return _renderGrid.CurrentGridItem.DatabaseItem; }
			}

			public WebPage CurrentPage
			{
				get { return _renderGrid.WebPage; }
			}

			public WebProjectFolder CurrentProjectFolder
			{
				get { return _renderGrid.ProjectFolder; }
			}

			public WebSettingsTemplateLink CurrentTemplate
			{
				get { return _renderGrid.TemplateLink; }
			}

			public WebProject CurrentWebProject
			{
				get { return _renderGrid.WebProject; }
			}
		}

		/// <summary>
		/// Scope for the page pass; RenderedText is null for the page's own script and holds the
		/// page result so far for scripts queued on the finished page.
		/// </summary>
		[ComVisible(true)]
		public class RenderPageScope : BaseScope
		{
			private RenderInterpreterLibrary _library;
			private readonly RenderPage _renderPage;

			internal RenderPageScope(RenderInterpreter parent, RenderPage renderPage, string renderedText) :
				base(parent)
			{
				_renderPage = renderPage;
				RenderedText = renderedText;
			}

			public RenderInterpreterLibrary Library
			{
				get
				{
					if (_library == null)
						_library = new RenderInterpreterLibrary(_renderPage);
					return _library;
				}
			}

			public WebPage CurrentPage
			{
				get { return _renderPage.WebPage; }
			}

			public WebProjectFolder CurrentProjectFolder
			{
				get { return _renderPage.ProjectFolder; }
			}

			public WebSettingsTemplateLink CurrentTemplate
			{
				get { return _renderPage.TemplateLink; }
			}

			public WebProject CurrentWebProject
			{
				get { return _renderPage.WebProject; }
			}

			public string RenderedText { get; private set; }
		}

		/// <summary>
		/// Scope used only for menu entries.
		/// </summary>
		[ComVisible(true)]
		public class RenderGridScope : BaseScope
		{
			private readonly RenderGrid _renderGrid;
			private RenderInterpreterLibrary _library;
			private WebPage _page;

			internal RenderGridScope(RenderInterpreter parent, RenderGrid renderGrid) :
				base(parent)
			{
				_renderGrid = renderGrid;
			}

			public RenderInterpreterLibrary Library
			{
				get
				{
					if (_library == null)
						_library = new RenderInterpreterLibrary(_renderGrid, _renderGrid.Context);
					return _library;
				}
			}

			public RenderGrid CurrentGrid
			{
				get { return _renderGrid; }
			}

			/// <summary>
			/// Looked up from the current grid item's MenuItemPageID on first access and cached, so
			/// later moves of the grid's current item do not change it within this scope.
			/// </summary>
			public WebPage CurrentPage
			{
				get
				{
					if (_page == null)
						_page = _renderGrid.WebProject.PageManager.GetPageByID(_renderGrid.CurrentGridItem.MenuItemPageID);
					return _page;
				}
			}

			public WebProjectFolder CurrentProjectFolder
			{
				get { return _renderGrid.ProjectFolder; }
			}

			public WebSettingsTemplateLink CurrentTemplate
			{
				get { return _renderGrid.TemplateLink; }
			}

			public WebProject CurrentWebProject
			{
				get { return _renderGrid.WebProject; }
			}
		}

		#endregion

		#endregion

		#region Variables

		/// <summary>
		/// Shared by every scope this instance creates; filled by scripts and drained by
		/// OnRenderPage.
		/// </summary>
		private readonly List<string> _scriptsToRunOnFinishedPage = new List<string>();
		/// <summary>
		/// Null means the app setting has not been read yet.
		/// </summary>
		private bool? _disableRenderScripting;
		private readonly WebProject _webProject;
		/// <summary>
		/// Created on the first script run and reused for every later call until disposed.
		/// </summary>
		private MixInterpreter _coreInterpreter;
		private readonly bool _wantUnescapeQuotes;

		#endregion

		#region Constructor

		public RenderInterpreter(WebProject webProject)
		{
			_webProject = webProject;
			// Read once per instance from the project's global attributes, with true passed as the
			// default for the conversion.
			_wantUnescapeQuotes =
				Zeta.EnterpriseLibrary.Common.ConvertHelper.ToBoolean(
					_webProject.AttributeManager.LookupGlobalAttributeValue("rendering_scripting_unescapequotes"), true);
		}

		~RenderInterpreter()
		{
			doDispose();
		}

		public void Dispose()
		{
			doDispose();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Nulling the field lets Dispose and the finalizer both call this without disposing twice.
		/// </summary>
		private void doDispose()
		{
			if (_coreInterpreter != null)
			{
				_coreInterpreter.Dispose();
				_coreInterpreter = null;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Reads the setting once per instance; a missing setting converts to false, so scripting
		/// is on by default.
		/// </summary>
		private bool isScriptingEnabled
		{
			get
			{
				if (!_disableRenderScripting.HasValue)
					_disableRenderScripting =
						Zeta.EnterpriseLibrary.Common.ConvertHelper.ToBoolean(
							ConfigurationManager.AppSettings["disableRenderScripting"], false);
				return !_disableRenderScripting.Value;
			}
		}

		#endregion
		#region Methods

		private void checkInitializeInterpreter()
		{
			if (_coreInterpreter == null)
				_coreInterpreter = new MixInterpreter(this);
		}

		private void checkFinalizeInterpreter()
		{
		}

		public string OnRenderArticle(string text, RenderGrid grid)
		{
			// Plain text returns before the interpreter is created or the script context is
			// touched.
			if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
				return text;
			checkInitializeInterpreter();
			// Must precede Run: library functions such as those in GetAdvancedLibrary read
			// ScriptContext.ContextVersioningVersion.
			_webProject.ScriptContext.Initialize(grid.WebProject, grid.WebPage, grid.TemplateLink,
				grid.Engine.VersioningVersion, grid.Dispatcher, grid.Context, grid.Engine.MakeAllRenderedUrlsAbsolute);
			_coreInterpreter.Scope = new RenderPageItemScope(this, grid);
			_coreInterpreter.SetTextToRun(text);
			string result = _coreInterpreter.Run();
			checkFinalizeInterpreter();
			return result;
		}

		/// <summary>
		/// Same steps as OnRenderArticle, with a RenderPageItemScope.
		/// </summary>
		public string OnRenderDatabase(string text, RenderGrid grid)
		{
			if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
				return text;
			checkInitializeInterpreter();
			_webProject.ScriptContext.Initialize(grid.WebProject, grid.WebPage, grid.TemplateLink,
				grid.Engine.VersioningVersion, grid.Dispatcher, grid.Context, grid.Engine.MakeAllRenderedUrlsAbsolute);
			_coreInterpreter.Scope = new RenderPageItemScope(this, grid);
			_coreInterpreter.SetTextToRun(text);
			string result = _coreInterpreter.Run();
			checkFinalizeInterpreter();
			return result;
		}

		public string OnRenderDatabaseItem(string text, RenderGrid grid)
		{
			if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
				return text;
			checkInitializeInterpreter();
			_webProject.ScriptContext.Initialize(grid.WebProject, grid.WebPage, grid.TemplateLink,
				grid.Engine.VersioningVersion, grid.Dispatcher, grid.Context, grid.Engine.MakeAllRenderedUrlsAbsolute);
			_coreInterpreter.Scope = new RenderPageItemScope(this, grid);
			_coreInterpreter.SetTextToRun(text);
			string result = _coreInterpreter.Run();
			checkFinalizeInterpreter();
			return result;
		}

		/// <summary>
		/// Menu entries get a RenderGridScope, so CurrentPage comes from the grid item's menu page
		/// rather than the grid's WebPage.
		/// </summary>
		public string OnRenderMenuEntry(string text, RenderGrid grid)
		{
			if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
				return text;
			checkInitializeInterpreter();
			_webProject.ScriptContext.Initialize(grid.WebProject, grid.WebPage, grid.TemplateLink,
				grid.Engine.VersioningVersion, grid.Dispatcher, grid.Context, grid.Engine.MakeAllRenderedUrlsAbsolute);
			_coreInterpreter.Scope = new RenderGridScope(this, grid);
			_coreInterpreter.SetTextToRun(text);
			string result = _coreInterpreter.Run();
			checkFinalizeInterpreter();
			return result;
		}

		public string OnRenderPage(string text, RenderPage page)
		{
			// Queued scripts are only drained past this check, so when the page text holds no
			// script they wait for a later OnRenderPage.
			if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
				return text;
			checkInitializeInterpreter();
			// No dispatcher is passed, and the fresh RenderingContext reports MenuLevel 1 because
			// it was never set.
			_webProject.ScriptContext.Initialize(page.WebProject, page.WebPage, page.TemplateLink, page.Engine.VersioningVersion,
				  null, new RenderingContext(), page.Engine.MakeAllRenderedUrlsAbsolute);
			_coreInterpreter.Scope = new RenderPageScope(this, page, null);
			_coreInterpreter.SetTextToRun(text);
			string result = _coreInterpreter.Run();
			checkFinalizeInterpreter();
			if (_scriptsToRunOnFinishedPage.Count > 0)
			{
				// Copying before clearing means scripts queued while these run go to the emptied
				// list and wait for a later OnRenderPage rather than altering the list being
				// looped over.
				List<string> scripts = new List<string>(_scriptsToRunOnFinishedPage);
				_scriptsToRunOnFinishedPage.Clear();
				// Each script's output replaces the result; e.g. the page yields "A", the first
				// queued script sees RenderedText "A" and returns "B", the second sees "B".
				foreach (string script in scripts)
					result = runScriptOnFinishedPage(unescapeScript(script), result, page);
			}
			return result;
		}
        
		/// <summary>
		/// Turns escaped script delimiters back into real ones, e.g. "&amp;lt;$ x $&amp;gt;"
		/// becomes "&lt;$ x $&gt;"; null or empty input is returned as is.
		/// </summary>
		private static string unescapeScript(string script)
		{
			if (string.IsNullOrEmpty(script))
				return script;
			// NOTE: Do not ever unescape &gt; here, as it will screw things up!
			return script.Replace("&lt;$", "<$").Replace("$&gt;", "$>");
		}

		/// <summary>
		/// Runs one queued script with the page result so far exposed as RenderedText, and returns
		/// the script's output as the new page text.
		/// </summary>
		private string runScriptOnFinishedPage(string scriptToRunOnFinishedPage, string text, RenderPage page)
		{
			_webProject.ScriptContext.Initialize(page.WebProject, page.WebPage, page.TemplateLink, page.Engine.VersioningVersion,
				  null, new RenderingContext(), page.Engine.MakeAllRenderedUrlsAbsolute);
			_coreInterpreter.Scope = new RenderPageScope(this, page, text);
			_coreInterpreter.SetTextToRun(scriptToRunOnFinishedPage);
			string result = _coreInterpreter.Run();
			checkFinalizeInterpreter();
			return result;
		}

		/// <summary>
		/// Grids use RenderPageItemScope, unlike menu entries.
		/// </summary>
		public string OnRenderGrid(string text, RenderGrid grid)
		{
			if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
				return text;
			checkInitializeInterpreter();
			_webProject.ScriptContext.Initialize(grid.WebProject, grid.WebPage, grid.TemplateLink,
				grid.Engine.VersioningVersion, grid.Dispatcher, grid.Context, grid.Engine.MakeAllRenderedUrlsAbsolute);
			_coreInterpreter.Scope = new RenderPageItemScope(this, grid);
			_coreInterpreter.SetTextToRun(text);
			string result = _coreInterpreter.Run();
			checkFinalizeInterpreter();
			return result;
		}

		public void OnRenderStart(RenderEngine engine)
		{
		}

		public void OnRenderEnd(RenderEngine engine)
		{
		}

		public void OnRenderStartPage(RenderPage page)
		{
		}

		public void OnRenderEndPage(RenderPage page)
		{
		}

		/// <summary>
		/// Builds library code: an include of the standard macro file from the stationary folder,
		/// then two functions that return an image asset's description, or an empty string when the
		/// asset is not found.
		/// </summary>
		string IInterpreterUser.GetAdvancedLibrary()
		{
			StringBuilder script = new StringBuilder();
			// include standard macros
			script.AppendLine(string.Format("<scriptInclude type=\"file\" source=\"{0}\\{1}\" />",
				Host.Current.StationaryFolder.FullName, "Scripting\\RenderScripting\\MainInclude.zpinclude"));
			// ... and more functions, can be grown over time
			script.AppendLine(
@"
    function GetImageAssetDescriptionByID( imageAssetID )
        dim a : set a = _ 
            Context.Scope.CurrentWebProject.AssetManager.GetImageAssetByID( _ 
                imageAssetID, _ 
                Context.Scope.CurrentWebProject.ScriptContext.ContextVersioningVersion )

        if IsNothing( a ) then 
			GetImageAssetDescriptionByID = """" 
        else 
			GetImageAssetDescriptionByID = a.Description 
        end if 
    end function

");
			script.AppendLine(
@"    function GetImageAssetDescriptionByUniqueID( imageAssetUniqueID )
        dim a : set a = _ 
            Context.Scope.CurrentWebProject.AssetManager.GetImageAssetByUniqueID( _ 
                imageAssetUniqueID, _ 
                Context.Scope.CurrentWebProject.ScriptContext.ContextVersioningVersion )

        if IsNothing( a ) then 
			GetImageAssetDescriptionByUniqueID = """" 
        else 
			GetImageAssetDescriptionByUniqueID = a.Description 
        end if 
    end function
");
			// The scriptInclude line is resolved by ExpandIncludes before the text is returned.
			return _coreInterpreter.ExpandIncludes(script.ToString());
		}

		/// <summary>
		/// Resolves an include by type: "macro" loads a stored macro by object ID, "file" reads a
		/// file whose path goes through the project's CompletePaths, and any other type yields an
		/// empty string.
		/// </summary>
		string IInterpreterUser.OnNeedInclude(string includeType, string includeName)
		{
			// Lowercased first, so "MACRO" and "Macro" both match.
			includeType = includeType.ToLowerInvariant();
			// include from DataBase?
			if (includeType == "macro")
			{
				MacroManager manager = new MacroManager(_webProject);
				MacroScript macro = manager.GetMacroScriptByObjectID(includeName);
				// A missing macro gives empty text instead of an error.
				if (DBObjectBase.IsNullOrEmpty(macro))
					return string.Empty;
				return macro.ScriptCode;
			}
			// or include from FileSystem under root directory of the webproject?
			if (includeType == "file")
			{
				string filename = _webProject.CompletePaths(includeName);
				return UnicodeString.ReadTextFile(new FileInfo(filename));
			}
			// unknown source found!
			return string.Empty;
		}

		/// <summary>
		/// When the project attribute is on, turns "&amp;quot;" into a double quote, e.g. "say
		/// &amp;quot;hi&amp;quot;" becomes "say \"hi\""; otherwise the input is returned unchanged.
		/// </summary>
		string IInterpreterUser.OnUnescape(string input)
		{
			if (string.IsNullOrEmpty(input))
				return input;

			if (_wantUnescapeQuotes)
			{
				input = input.Replace("&quot;", @"""");
				return input;
			}

			return input;
		}

		#endregion
	}
}
