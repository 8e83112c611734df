using System;
using System.Configuration;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Ralvenor.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Macros;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Grids;
using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering {

	/// <summary>
	/// Performs a RenderPlugin to interpret SourceCode-Scripting during running
	/// rendering process of the RenderEngine.
	/// </summary>
	public class RenderInterpreter : IRenderPlugIn, IInterpreterUser, IDisposable {

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="webProject"></param>
		public RenderInterpreter (WebProject webProject)
		{
			_webProject = webProject;
			// Unescaping "&quot;" in scripts is on unless the project attribute turns it off.
			_wantUnescapeQuotes = ConvertHelper.ToBoolean (_webProject.AttributeManager.LookupGlobalAttributeValue ("rendering_scripting_unescapequotes"), true);
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		~RenderInterpreter ()
		{
			DoDispose ();
		}

		/// <summary>
		/// Interface implementation for IDisposable
		/// </summary>
		public void Dispose ()
		{
			DoDispose ();
			GC.SuppressFinalize (this);
		}

		void DoDispose ()
		{
			// Setting the field to null makes a second dispose, from Dispose and then the
			// finalizer, do nothing.
			if (_coreInterpreter != null) {
				_coreInterpreter.Dispose ();
				_coreInterpreter = null;
			}
		}

		bool IsScriptingEnabled
		{
			get {
				// The app setting is read once per instance, on first use, and cached after that.
				if (!_disableRenderScripting.HasValue) {
					_disableRenderScripting = ConvertHelper.ToBoolean (ConfigurationManager.AppSettings ["disableRenderScripting"], false);
				}
				return !_disableRenderScripting.Value; 
			}
		}

		void CheckInitializeInterpreter ()
		{
			// Initialize the scripting interpreter at first usage
			// (so deactivated will reduce overhead to almost zero)
			if (_coreInterpreter == null) {
				_coreInterpreter = new MixInterpreter (this);
			}
		}

		void CheckFinalizeInterpreter ()
		{
		}

		/// <summary>
		/// Rendering interpreter step
		/// </summary>
		public string OnRenderArticle (string text, RenderGrid grid)
		{
			// The scripting check comes after the cheaper ContainsScript test, and the interpreter
			// is created only when a script is actually present.
			if (!MixInterpreter.ContainsScript (text) || !IsScriptingEnabled)
				return text;

			CheckInitializeInterpreter ();

			// The shared script context is reinitialised on every call, because one interpreter
			// serves all grids and pages, one after another.
			_webProject.ScriptContext.Initialize (
				grid.WebProject,
				grid.WebPage,
				grid.TemplateLink,
				grid.Engine.VersioningVersion,
				grid.Dispatcher,
				grid.Context
			);

			_coreInterpreter.Scope = new RenderPageItemScope (grid);
			_coreInterpreter.SetTextToRun (text);
			string convertedText = _coreInterpreter.Run ();

			CheckFinalizeInterpreter ();

			return convertedText;
		}

		/// <summary>
		/// Rendering interpreter step
		/// </summary>
		public string OnRenderDatabase (string text, RenderGrid grid)
		{
			if (!MixInterpreter.ContainsScript (text) || !IsScriptingEnabled)
				return text;

			CheckInitializeInterpreter ();

			_webProject.ScriptContext.Initialize (
				grid.WebProject, 
				grid.WebPage, 
				grid.TemplateLink, 
				grid.Engine.VersioningVersion, 
				grid.Dispatcher, 
				grid.Context
			);

			_coreInterpreter.Scope = new RenderPageItemScope (grid);
			_coreInterpreter.SetTextToRun (text);
			string convertedText = _coreInterpreter.Run ();

			CheckFinalizeInterpreter ();

			return convertedText;
		}

		/// <summary>
		/// Rendering interpreter step
		/// </summary>
		public string OnRenderDatabaseItem (string text, RenderGrid grid)
		{
			if (!MixInterpreter.ContainsScript (text) || !IsScriptingEnabled)
				return text;

			CheckInitializeInterpreter ();

			_webProject.ScriptContext.Initialize (
				grid.WebProject,
				grid.WebPage,
				grid.TemplateLink,
				grid.Engine.VersioningVersion,
				grid.Dispatcher,
				grid.Context
			);

			_coreInterpreter.Scope = new RenderPageItemScope (grid);
			_coreInterpreter.SetTextToRun (text);
			string convertedText = _coreInterpreter.Run ();

			CheckFinalizeInterpreter ();

			return convertedText;
		}

		/// <summary>
		/// Rendering interpreter step
		/// </summary>
		public string OnRenderMenuEntry (string text, RenderGrid grid)
		{
			if (!MixInterpreter.ContainsScript (text) || !IsScriptingEnabled)
				return text;

			CheckInitializeInterpreter ();

			_webProject.ScriptContext.Initialize (
				grid.WebProject,
				grid.WebPage,
				grid.TemplateLink,
				grid.Engine.VersioningVersion,
				grid.Dispatcher,
				grid.Context
			);

			// Menu entries use the grid scope, whose CurrentPage resolves the page that the menu
			// item points to.
			_coreInterpreter.Scope = new RenderGridScope (grid);
			_coreInterpreter.SetTextToRun (text);
			string convertedText = _coreInterpreter.Run ();

			CheckFinalizeInterpreter ();

			return convertedText;
		}

		/// <summary>
		/// Rendering interpreter step
		/// </summary>
		public string OnRenderPage (string text, RenderPage page)
		{
			if (!MixInterpreter.ContainsScript (text) || !IsScriptingEnabled)
				return text;

			CheckInitializeInterpreter ();

			// Page-level scripts run with no dispatcher and with an empty rendering context.
			_webProject.ScriptContext.Initialize (page.WebProject, page.WebPage, page.TemplateLink, page.Engine.VersioningVersion, null, new RenderingContext ());
			_coreInterpreter.Scope = new RenderPageScope (page);
			_coreInterpreter.SetTextToRun (text);
			string convertedText = _coreInterpreter.Run ();

			CheckFinalizeInterpreter ();

			return convertedText;
		}

		/// <summary>
		/// Rendering interpreter step
		/// </summary>
		public string OnRenderGrid (string text, RenderGrid grid)
		{
			if (!MixInterpreter.ContainsScript (text) || !IsScriptingEnabled)
				return text;

			CheckInitializeInterpreter ();

			_webProject.ScriptContext.Initialize (
				grid.WebProject,
				grid.WebPage,
				grid.TemplateLink,
				grid.Engine.VersioningVersion,
				grid.Dispatcher,
				grid.Context
			);

			_coreInterpreter.Scope = new RenderPageItemScope (grid);
			_coreInterpreter.SetTextToRun (text);
			string convertedText = _coreInterpreter.Run ();

			CheckFinalizeInterpreter ();

			return convertedText;
		}

		/// <summary>
		/// Rendering interpreter step
		/// </summary>
		public void OnRenderStart (RenderEngine engine)
		{
		}

		/// <summary>
		/// Rendering interpreter step
		/// </summary>
		public void OnRenderEnd (RenderEngine engine)
		{
		}

		/// <summary>
		/// Rendering interpreter step
		/// </summary>
		public void OnRenderStartPage (RenderPage page)
		{
		}

		/// <summary>
		/// Rendering interpreter step
		/// </summary>
		public void OnRenderEndPage (RenderPage page)
		{
		}

		string IInterpreterUser.GetAdvancedLibrary ()
		{
			StringBuilder src = new StringBuilder ();
			src.AppendLine (string.Format ("<scriptInclude type=\"file\" source=\"{0}\\{1}\" />", Host.Current.StationaryFolder.FullName, @"Scripting\RenderScripting\MainInclude.zpinclude"));
			src.AppendLine ("");
			src.AppendLine ("    function GetImageAssetDescriptionByID( imageAssetID )");
			src.AppendLine ("        dim a : set a = _ ");
			src.AppendLine ("            Context.Scope.CurrentWebProject.AssetManager.GetImageAssetByID( _ ");
			src.AppendLine ("                imageAssetID, _ ");
			src.AppendLine ("                Context.Scope.CurrentWebProject.ScriptContext.ContextVersioningVersion )");
			src.AppendLine ("");
			src.AppendLine ("        if IsNothing( a ) then ");
			src.AppendLine ("\t\t\tGetImageAssetDescriptionByID = \"\" ");
			src.AppendLine ("        else ");
			src.AppendLine ("\t\t\tGetImageAssetDescriptionByID = a.Description ");
			src.AppendLine ("        end if ");
			src.AppendLine ("    end function");
			src.AppendLine ("");
			src.AppendLine ("");
			src.AppendLine ("    function GetImageAssetDescriptionByUniqueID( imageAssetUniqueID )");
			src.AppendLine ("        dim a : set a = _ ");
			src.AppendLine ("            Context.Scope.CurrentWebProject.AssetManager.GetImageAssetByUniqueID( _ ");
			src.AppendLine ("                imageAssetUniqueID, _ ");
			src.AppendLine ("                Context.Scope.CurrentWebProject.ScriptContext.ContextVersioningVersion )");
			src.AppendLine ("");
			src.AppendLine ("        if IsNothing( a ) then ");
			src.AppendLine ("\t\t\tGetImageAssetDescriptionByUniqueID = \"\" ");
			src.AppendLine ("        else ");
			src.AppendLine ("\t\t\tGetImageAssetDescriptionByUniqueID = a.Description ");
			src.AppendLine ("        end if ");
			src.AppendLine ("    end function");
			src.AppendLine ("");
			// This uses _coreInterpreter, so it relies on the interpreter having been created by
			// CheckInitializeInterpreter beforehand.
			return _coreInterpreter.ExpandIncludes (src.ToString ());
		}

		string IInterpreterUser.OnNeedInclude (string includeType, string includeName)
		{
			// The include type is matched case-insensitively. Unknown types, and macros that
			// cannot be found, give empty text.
			includeType = includeType.ToLowerInvariant ();

			// Macro
			if (includeType == "macro") {

				MacroManager macroManager = new MacroManager (_webProject);
				MacroScript ms = macroManager.GetMacroScriptByObjectID (includeName);
				
				if (DBObjectBase.IsNullOrEmpty (ms)) {
					return string.Empty;
				}

				return ms.ScriptCode;
			}
			else if (includeType == "file") {
				string includeFile = _webProject.CompletePaths (includeName);
				return UnicodeString.ReadTextFile (new FileInfo (includeFile));
			}

			return string.Empty;
		}

		string IInterpreterUser.OnUnescape (string input)
		{
			if (string.IsNullOrEmpty (input))
				return input;

			if (_wantUnescapeQuotes) {
				// Only "&quot;" is unescaped; other entities are left untouched.
				input = input.Replace ("&quot;", "\"");
				return input;
			}

			return input;
		}

		[ComVisible (true)]
		public class RenderPageItemScope {
			readonly RenderGrid _renderGrid;

			/// <summary>
			/// Constructor
			/// </summary>
			internal RenderPageItemScope (RenderGrid renderGrid)
			{
				_renderGrid = renderGrid;
			}

			RenderInterpreterLibrary _library;

			/// <summary>
			/// Get a handy library contents for easier usage in script-programming.
			/// </summary>
			public RenderInterpreterLibrary Library
			{
				get {
					if (_library == null) {
						_library = new RenderInterpreterLibrary (_renderGrid, _renderGrid.Context);
					}
					return _library;
				}
			}

			/// <summary>
			/// Returns an instance of the RenderGrid of the current rendering context (OID scripting).
			/// </summary>
			public RenderGrid CurrentGrid
			{
				get {
					return _renderGrid;
				}
			}

			/// <summary>
			/// Returns WebPageItem of the current rendering context (OID scripting).
			/// </summary>
			public WebPageItem CurrentPageItem
			{
				get {
					return _renderGrid.CurrentPageItem;
				}
			}

			/// <summary>
			/// Returns WebPageItem of the current rendering context (OID scripting).
			/// </summary>
			public WebPageItem CurrentArticle
			{
				get {
					return CurrentPageItem;
				}
			}

			/// <summary>
			/// Returns WebPageItem of the current rendering context (OID scripting).
			/// </summary>
			public WebPageItem CurrentDatabase
			{
				get {
					return CurrentPageItem;
				}
			}

			/// <summary>
			/// Returns WebItem of the current rendering context (OID scripting).
			/// </summary>
			public WebDatabaseItem CurrentDatabaseItem
			{
				get {
					// This needs the grid to have a current item at the time it is called.
					return _renderGrid.CurrentGridItem.DatabaseItem;
				}
			}

			/// <summary>
			/// Returns WebPage of the current rendering context (OID scripting).
			/// </summary>
			public WebPage CurrentPage
			{
				get {
					return _renderGrid.WebPage;
				}
			}

			/// <summary>
			/// Returns WebProjectFolder of the current rendering context (OID scripting).
			/// </summary>
			public WebProjectFolder CurrentProjectFolder
			{
				get {
					return _renderGrid.ProjectFolder;
				}
			}

			/// <summary>
			/// Returns WebTemplateLink of the current rendering context (OID scripting).
			/// </summary>
			public Webbing.Entities.WebSettingsTemplateLink CurrentTemplate
			{
				get {
					return _renderGrid.TemplateLink;
				}
			}

			/// <summary>
			/// Returns WebProject of the current rendering context (OID scripting).
			/// </summary>
			public WebProject CurrentWebProject
			{
				get {
					return _renderGrid.WebProject;
				}
			}
		}

		[ComVisible (true)]
		public class RenderPageScope {
			readonly RenderPage _renderPage;

			/// <summary>
			/// Constructor
			/// </summary>
			internal RenderPageScope (RenderPage renderPage)
			{
				_renderPage = renderPage;
			}

			RenderInterpreterLibrary _library;

			/// <summary>
			/// Get a handy library contents for easier usage in script-programming.
			/// </summary>
			public RenderInterpreterLibrary Library
			{
				get {
					if (_library == null) {
						_library = new RenderInterpreterLibrary (_renderPage);
					}
					return _library;
				}
			}

			/// <summary>
			/// Returns WebPage of the current rendering context (OID scripting).
			/// </summary>
			public WebPage CurrentPage
			{
				get {
					return _renderPage.WebPage;
				}
			}

			/// <summary>
			/// Returns WebProjectFolder of the current rendering context (OID scripting).
			/// </summary>
			public WebProjectFolder CurrentProjectFolder
			{
				get {
					return _renderPage.ProjectFolder;
				}
			}

			/// <summary>
			/// Returns WebTemplateLink of the current rendering context (OID scripting).
			/// </summary>
			public Webbing.Entities.WebSettingsTemplateLink CurrentTemplate
			{
				get {
					return _renderPage.TemplateLink;
				}
			}

			/// <summary>
			/// Returns WebProject of the current rendering context (OID scripting).
			/// </summary>
			public WebProject CurrentWebProject
			{
				get {
					return _renderPage.WebProject;
				}
			}
		}

		[ComVisible (true)]
		public class RenderGridScope {
			readonly RenderGrid _renderGrid;

			/// <summary>
			/// Constructor
			/// </summary>
			internal RenderGridScope (RenderGrid renderGrid)
			{
				_renderGrid = renderGrid;
			}

			RenderInterpreterLibrary _library;
			WebPage _page;

			/// <summary>
			/// Get a handy library contents for easier usage in script-programming.
			/// </summary>
			public RenderInterpreterLibrary Library
			{
				get {
					if (_library == null) {
						_library = new RenderInterpreterLibrary (_renderGrid, _renderGrid.Context);
					}
					return _library;
				}
			}

			/// <summary>
			/// Returns grid element, if menu-item.
			/// </summary>
			public RenderGrid CurrentGrid
			{
				get {
					return _renderGrid;
				}
			}

			/// <summary>
			/// Returns grid element, if menu-item.
			/// </summary>
			public WebPage CurrentPage
			{
				get {
					// The page is looked up once per scope and cached. A scope instance is created
					// fresh for each interpreter run.
					if ((object) _page == null) {
						_page = _renderGrid.WebProject.PageManager.GetPageByID (_renderGrid.CurrentGridItem.MenuItemPageID);
					}
					return _page;
				}
			}

			/// <summary>
			/// Returns WebProjectFolder of the current rendering context (OID scripting).
			/// </summary>
			public WebProjectFolder CurrentProjectFolder
			{
				get {
					return _renderGrid.ProjectFolder;
				}
			}

			/// <summary>
			/// Returns WebTemplateLink of the current rendering context (OID scripting).
			/// </summary>
			public Webbing.Entities.WebSettingsTemplateLink CurrentTemplate
			{
				get {
					return _renderGrid.TemplateLink;
				}
			}

			/// <summary>
			/// Returns WebProject of the current rendering context (OID scripting).
			/// </summary>
			public WebProject CurrentWebProject
			{
				get {
					return _renderGrid.WebProject;
				}
			}
		}

		bool? _disableRenderScripting = null;
		readonly WebProject _webProject;
		MixInterpreter _coreInterpreter = null;
		readonly bool _wantUnescapeQuotes;
	}
}
