using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering;
using NorvoFen.RuntimeBusinessLogic.Rendering.Grids;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Scripting;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Rendering;
using NorvoFen.RuntimeBusinessLogic.Scripting.Engine;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core.Interpreter
{
	#region Using directives

	

	#endregion

	/// <summary>
	/// Render interpreter for NorvoFen using ECMA scripting language (ECMA5). 
	/// </summary>
	/// <see cref="MixInterpreter"/>
	/// <see cref="ScriptContext" />
	///
	/// All scripting DOM objects are in name space:
	/// using NorvoFen.RuntimeBusinessLogic.Scripting.Dom;
	public class RenderInterpreter : IRenderPlugIn, IInterpreterUser
	{
		#region Private variables
		private MixInterpreter _coreInterpreter;
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly ScriptContext _scriptContext;
		private readonly bool _wantUnescapeQuotes;

	    /// <summary>
	    /// Filled by scripts while the page renders and run by OnRenderPage after the page layout
	    /// script has finished. The list is cleared only through ClearScriptsToRunOnFinishedPage.
	    /// </summary>
	    private readonly List<string> _scriptsToRunOnFinishedPage = new List<string>();
		private bool? _disableRenderScripting;

		#endregion

		#region Properties

		/// <summary>
		/// Scripts to run on finished page.
		/// 
		/// Add script strings to this list. Ensure the scripts are encoded as XML scripts.
		/// Ensure that the script does produce return strings and does not contain NorvoFen
		/// expandable scripts.
		/// </summary>
		/// <value>The scripts to run on finished page.</value>
		public List<string> ScriptsToRunOnFinishedPage
		{
			get { return _scriptsToRunOnFinishedPage; }
		}

		private bool isScriptingEnabled
		{
			get
			{
				// The app setting is read once per interpreter and then cached. A missing or
				// unparsable value means scripting stays enabled.
				if (!_disableRenderScripting.HasValue)
				{
					_disableRenderScripting = ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["disableRenderScripting"], false);
				}

				return !_disableRenderScripting.Value;
			}
		}

		#endregion

		#region Implementation of IRenderPlugIn

		/// <summary>
		/// event called when rendering start, i.e. after transforming control commands
		/// but before rendering grids, text snippets, etc.
		/// </summary>
		public void OnRenderStart()
		{
		}

		/// <summary>
		/// event called when rendering end, i.e. after render is completed.
		/// </summary>
		public void OnRenderEnd()
		{
		}

		/// <summary>
		/// Event called when rendering of page is initialized.
		/// </summary>
		public void OnRenderStartPage()
		{
		}

		/// <summary>
		/// Event called when rendering of page is ended.
		/// </summary>
		public void OnRenderEndPage()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public RenderInterpreter(IRuntimeBusinessLogicHost host, WebProject webProject)
		{
			_host = host;
			_scriptContext = new ScriptContext();
			// Read once when the interpreter is built. When the attribute is absent, the default
			// is to unescape quotes.
			_wantUnescapeQuotes = ConvertHelper.ToBoolean(webProject.AttributeManager.LookupGlobalAttributeValue("rendering_scripting_unescapequotes"), true);
		}

		/// <summary>
		/// Called when rendering an article.
		/// </summary>
		/// <param name="text">Article text to render including scripts.</param>
		/// <param name="grid">Corresponding grid instance.</param>
		/// <returns>article text processed.</returns>
		/// <see cref="RenderGridScope"/>
		/// <see cref="RenderGrid"/>
		/// <see cref="RenderGridScriptObject"/>
		public string OnRenderArticle(string text, RenderGrid grid)
		{
			// Text without script markup, or any text while scripting is disabled, is returned
			// unchanged and the interpreter is never created. The same guard opens every OnRender
			// method.
			if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
				return text;

			// The interpreter must exist before Scope is assigned below. It is created once and
			// then reused for every later call.
			checkInitializeInterpreter();

			// Initialize script context
			_scriptContext.Initialize(grid.WebPage, grid.TemplateLink,
				grid.Engine.StoreInformation, grid.Engine.CurrentlyRenderedOutputFlavor,
				grid.Dispatcher,
				grid.Context,
				grid.InputOutputContexts,
				grid.Engine.MakeAllRenderedUrlsAbsolute
			);

			// Assign scope spsecific to grid.
			_coreInterpreter.Scope = new RenderPageItemScope(_host, this, _scriptContext, grid);
			// Scope must be set on the interpreter first and then copied to the script context, so
			// that both refer to the same object while the script runs.
			_scriptContext.Scope = _coreInterpreter.Scope;

			_coreInterpreter.SetTextToRun(text);

			// Get return value
			var result = _coreInterpreter.Run();

			checkFinalizeInterpreter();

			// Done.
			return result;
		}

		/// <summary>
		/// Called when rendering a database.
		/// </summary>
		/// <param name="text">Database text to render including scripts.</param>
		/// <param name="grid">Corresponding grid instance.</param>
		/// <returns>database text processed.</returns>
		/// <see cref="RenderGridScope"/>
		/// <see cref="RenderGrid"/>
		/// <see cref="RenderGridScriptObject"/>
		public string OnRenderDatabase(string text, RenderGrid grid)
		{
			if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
				return text;

			checkInitializeInterpreter();

			// Initialize script context
			_scriptContext.Initialize(grid.WebPage, grid.TemplateLink,
				grid.Engine.StoreInformation, grid.Engine.CurrentlyRenderedOutputFlavor,
				grid.Dispatcher,
				grid.Context,
				grid.InputOutputContexts,
				grid.Engine.MakeAllRenderedUrlsAbsolute
			);

			// Assign scope spsecific to grid.
			_coreInterpreter.Scope = new RenderPageItemScope(_host, this, _scriptContext, grid);
			_scriptContext.Scope = _coreInterpreter.Scope;

			_coreInterpreter.SetTextToRun(text);

			// Get return value
			var result = _coreInterpreter.Run();

			checkFinalizeInterpreter();

			// Done.
			return result;
		}

		/// <summary>
		/// Called when rendering a database item.
		/// </summary>
		/// <param name="text">Database text to render including scripts.</param>
		/// <param name="grid">Corresponding grid instance.</param>
		/// <returns>database text processed.</returns>
		/// <see cref="RenderGridScope"/>
		/// <see cref="RenderGrid"/>
		/// <see cref="RenderGridScriptObject"/>
		public string OnRenderDatabaseItem(string text, RenderGrid grid)
		{
			if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
				return text;

			checkInitializeInterpreter();

			// Initialize script context
			_scriptContext.Initialize(grid.WebPage, grid.TemplateLink,
				grid.Engine.StoreInformation, grid.Engine.CurrentlyRenderedOutputFlavor,
				grid.Dispatcher,
				grid.Context,
				grid.InputOutputContexts,
				grid.Engine.MakeAllRenderedUrlsAbsolute
			);

			// Assign scope spsecific to grid.
			_coreInterpreter.Scope = new RenderPageItemScope(_host, this, _scriptContext, grid);
			_scriptContext.Scope = _coreInterpreter.Scope;

			_coreInterpreter.SetTextToRun(text);

			// Get return value
			var result = _coreInterpreter.Run();

			checkFinalizeInterpreter();

			// Done.
			return result;
		}

		/// <summary>
		/// Called when rendering a menu entry.
		/// </summary>
		/// <param name="text">Menu entry text to render including scripts.</param>
		/// <param name="grid">Corresponding grid instance.</param>
		/// <returns>Menu entry text processed.</returns>
		/// <see cref="RenderGridScope"/>
		/// <see cref="RenderGrid"/>
		/// <see cref="RenderGridScriptObject"/>
		public string OnRenderMenuEntry(string text, RenderGrid grid)
		{
			if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
				return text;

			checkInitializeInterpreter();

			// Initialize script context
			_scriptContext.Initialize(grid.WebPage, grid.TemplateLink,
				grid.Engine.StoreInformation, grid.Engine.CurrentlyRenderedOutputFlavor,
				grid.Dispatcher,
				grid.Context,
				grid.InputOutputContexts,
				grid.Engine.MakeAllRenderedUrlsAbsolute
			);

			// Assign scope spsecific to grid.
			_coreInterpreter.Scope = new RenderGridScope(_host, this, _scriptContext, grid);
			_scriptContext.Scope = _coreInterpreter.Scope;

			_coreInterpreter.SetTextToRun(text);

			// Get return value
			var result = _coreInterpreter.Run();

			checkFinalizeInterpreter();

			// Done.
			return result;
		}

		/// <summary>
		/// Called when rendering a page, i.e. page layout text.
		/// 
		/// This is where pre-rendering output scripting may occur.
		/// </summary>
		/// <param name="text">Page text to render including scripts.</param>
		/// <param name="page">Corresponding page rendering instance.</param>
		/// <returns>page layout text processed.</returns>
		/// <see cref="RenderPageScope"/>
		/// <see cref="RenderPage"/>
		/// <see cref="RenderPageScriptObject"/>
		public string OnRenderPage(string text, RenderPage page)
		{
			if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
				return text;

			checkInitializeInterpreter();

			// Initialize script context
			_scriptContext.Initialize(page.WebPage, page.TemplateLink,
				page.Engine.StoreInformation, page.Engine.CurrentlyRenderedOutputFlavor,
				null,
				new RenderingContext(),
				page.Engine.InputOutputContexts,
				page.Engine.MakeAllRenderedUrlsAbsolute
			);

			// Assign scope spsecific to grid.
			_coreInterpreter.Scope = new RenderPageScope(_host, this, _scriptContext, page, null);
			_scriptContext.Scope = _coreInterpreter.Scope;

			_coreInterpreter.SetTextToRun(text);

			// Get return value
			var result = _coreInterpreter.Run();

			checkFinalizeInterpreter();

			// Run on finished page scripts.
			if(ScriptsToRunOnFinishedPage.Count > 0)
			{
				// The finished-page scripts run in the order they were added. Each one receives
				// the output of the one before it, starting from the page layout result.
				for (int i = 0; i < ScriptsToRunOnFinishedPage.Count; i++)
				{
					result = runScriptOnFinishedPage(unescapeScript(ScriptsToRunOnFinishedPage[i]), result, page);
				}
			}

			// Done.
			return result;
		}

	    /// <summary>
	    /// Called when rendering a grid.
	    /// </summary>
	    /// <param name="text">Grid text to render including scripts.</param>
	    /// <param name="grid">Grid instance.</param>
	    /// <returns>grid text processed.</returns>
	    /// <see cref="RenderGridScope"/>
	    /// <see cref="RenderGrid"/>
	    /// <see cref="RenderGridScriptObject"/>
	    public string OnRenderGrid(string text, RenderGrid grid)
		{
			if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
				return text;

			checkInitializeInterpreter();

			// Initialize script context
			_scriptContext.Initialize(grid.WebPage, grid.TemplateLink, grid.Engine.StoreInformation,
				grid.Engine.CurrentlyRenderedOutputFlavor, grid.Dispatcher,
				grid.Context, 
				grid.InputOutputContexts,
				grid.Engine.MakeAllRenderedUrlsAbsolute
			);

			// Assign scope spsecific to grid.
			_coreInterpreter.Scope = new RenderGridScope(_host, this, _scriptContext, grid);
			_scriptContext.Scope = _coreInterpreter.Scope;

			_coreInterpreter.SetTextToRun(text);

			// Get return value
			var result = _coreInterpreter.Run();

			checkFinalizeInterpreter();

			// Done.
			return result;
		}

		/// <summary>
		/// Unescape qoutes from the unescaped input string.
		/// </summary>
		string IInterpreterUser.OnUnescape(string input)
		{
			// Only "&quot;" is turned back into a double quote, and only when the project
			// attribute allows it. Null or empty input is returned unchanged.
			return _wantUnescapeQuotes && !string.IsNullOrEmpty(input) ? input.Replace("&quot;", "\"") : input;
		}

		#endregion

		#region Private methods

		private void checkInitializeInterpreter()
		{
			// Lazy creation means that pages whose text has no scripts never create a
			// MixInterpreter.
			if (_coreInterpreter == null)
				_coreInterpreter = new MixInterpreter(_host, this);
		}

		private static void checkFinalizeInterpreter()
		{
		}

		#endregion

		#region Scripts that are run when page is finished rendering

		/// <summary>
		/// Clears the scripts to run on finished page.
		/// </summary>
		public void ClearScriptsToRunOnFinishedPage()
		{
			ScriptsToRunOnFinishedPage.Clear();
		}

		private static string unescapeScript(string script)
		{
			// Restores the script delimiters that had to be XML-escaped so they could be stored in
			// the list.
			return string.IsNullOrEmpty(script) ? script : script.Replace("&lt;$", "<$").Replace("$&gt;", "$>");
		}

		private string runScriptOnFinishedPage(string scriptToRunOnFinishedPage, string text, RenderPage page)
		{
			// Initialize script context
			_scriptContext.Initialize(page.WebPage, page.TemplateLink,
				page.Engine.StoreInformation, page.Engine.CurrentlyRenderedOutputFlavor,
				null,
				new RenderingContext(),
				page.Engine.InputOutputContexts,
				page.Engine.MakeAllRenderedUrlsAbsolute
			);

			// Assign scope spsecific to grid.
			_coreInterpreter.Scope = new RenderPageScope(_host, this, _scriptContext, page, text);
			_scriptContext.Scope = _coreInterpreter.Scope;

			_coreInterpreter.SetTextToRun(scriptToRunOnFinishedPage);

			// Get return value
			var result = _coreInterpreter.Run();

			checkFinalizeInterpreter();

			// Done.
			return result;
		}

		#endregion

	}
}
