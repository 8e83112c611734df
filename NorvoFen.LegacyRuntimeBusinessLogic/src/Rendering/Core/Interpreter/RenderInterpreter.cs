/*
 * Runs the embedded scripts found in the rendered text of articles, databases, database items,
 * menu entries, grids and whole pages, and returns the text the interpreter produces. Each
 * OnRender* hook returns early when the text holds no script or scripting is switched off.
 * Otherwise it creates the shared interpreter on first use and reinitializes the single
 * ScriptContext from its grid or page. It then installs a fresh scope on both the interpreter and
 * the context and runs the text. Page rendering also works through the ScriptsToRunOnFinishedPage
 * queue, and only ClearScriptsToRunOnFinishedPage empties that queue.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Engine;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core.Interpreter
{
	public class RenderInterpreter : IRenderPlugIn, IInterpreterUser
	{
		private readonly IRuntimeBusinessLogicHost _host;
		/// <summary>
		/// One ScriptContext is reused by every run; each hook reinitializes it from its own grid
		/// or page before running.
		/// </summary>
		private readonly ScriptContext _scriptContext;
		private readonly List<string> _scriptsToRunOnFinishedPage = new List<string>();
		/// <summary>
		/// Read once in the constructor from the project's global attribute, with true passed as
		/// the fallback; it decides whether OnUnescape turns &amp;quot; back into quotes.
		/// </summary>
		private readonly bool _wantUnescapeQuotes;
		private MixInterpreter _coreInterpreter;
		/// <summary>
		/// Null until isScriptingEnabled is first read, then it holds the disableRenderScripting
		/// app setting for the rest of this instance's life.
		/// </summary>
		private bool? _disableRenderScripting;

		public RenderInterpreter(IRuntimeBusinessLogicHost host, WebProject webProject)
		{
			_host = host;
			_scriptContext = new ScriptContext();
			_wantUnescapeQuotes = ConvertHelper.ToBoolean(webProject.AttributeManager.LookupGlobalAttributeValue("rendering_scripting_unescapequotes"), true);
		}

		/// <summary>
		/// Negates the cached disableRenderScripting app setting, which is read on first access
		/// with false as the fallback, so scripting is on unless that setting says otherwise.
		/// </summary>
		private bool isScriptingEnabled
		{
			get
			{
				if (!_disableRenderScripting.HasValue)
				{
					_disableRenderScripting = ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["disableRenderScripting"], false);
				}

				return !_disableRenderScripting.Value;
			}
		}

		/// <summary>
		/// OnRenderPage runs the scripts queued here in queue order, after the page's own script.
		/// </summary>
		public List<string> ScriptsToRunOnFinishedPage
		{
			get { return _scriptsToRunOnFinishedPage; }
		}

		/// <summary>
		/// With the flag on, every &amp;quot; becomes a double quote, e.g. say
		/// &amp;quot;hi&amp;quot; gives say "hi"; with the flag off, or for null or empty input,
		/// the input is returned unchanged.
		/// </summary>
		string IInterpreterUser.OnUnescape(string input)
		{
			if (_wantUnescapeQuotes && !string.IsNullOrEmpty(input))
			{
				return input.Replace("&quot;", "\"");
			}

			return input;
		}

		/// <summary>
		/// Text with no script, or any text while scripting is disabled, is returned untouched and
		/// the interpreter is not created.
		/// </summary>
		public string OnRenderArticle(string text, RenderGrid grid)
		{
			if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
			{
				return text;
			}

			checkInitializeInterpreter();

			_scriptContext.Initialize(grid.WebPage, grid.TemplateLink, grid.Engine.StoreInformation,
			                          grid.Engine.CurrentlyRenderedOutputFlavor,
			                          grid.Dispatcher, grid.Context,
			                          grid.InputOutputContexts, grid.Engine.MakeAllRenderedUrlsAbsolute);
			// The same scope object is set on both the interpreter and the context;
			// RenderPageItemScope gives the script the grid's current page item, database item and
			// related objects.
			_coreInterpreter.Scope = new RenderPageItemScope(_host, this, _scriptContext, grid);
			_scriptContext.Scope = _coreInterpreter.Scope;
			_coreInterpreter.SetTextToRun(text);
			string ret = _coreInterpreter.Run();

			checkFinalizeInterpreter();
			return ret;
		}

		public string OnRenderDatabase(string text, RenderGrid grid)
		{
			if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
			{
				return text;
			}

			checkInitializeInterpreter();

			_scriptContext.Initialize(grid.WebPage, grid.TemplateLink, grid.Engine.StoreInformation,
			                          grid.Engine.CurrentlyRenderedOutputFlavor,
			                          grid.Dispatcher, grid.Context,
			                          grid.InputOutputContexts, grid.Engine.MakeAllRenderedUrlsAbsolute);
			_coreInterpreter.Scope = new RenderPageItemScope(_host, this, _scriptContext, grid);
			_scriptContext.Scope = _coreInterpreter.Scope;
			_coreInterpreter.SetTextToRun(text);
			string ret = _coreInterpreter.Run();

			checkFinalizeInterpreter();
			return ret;
		}

		public string OnRenderDatabaseItem(string text, RenderGrid grid)
		{
			if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
			{
				return text;
			}

			checkInitializeInterpreter();

			_scriptContext.Initialize(grid.WebPage, grid.TemplateLink, grid.Engine.StoreInformation,
			                          grid.Engine.CurrentlyRenderedOutputFlavor,
			                          grid.Dispatcher, grid.Context,
			                          grid.InputOutputContexts, grid.Engine.MakeAllRenderedUrlsAbsolute);
			_coreInterpreter.Scope = new RenderPageItemScope(_host, this, _scriptContext, grid);
			_scriptContext.Scope = _coreInterpreter.Scope;
			_coreInterpreter.SetTextToRun(text);
			string ret = _coreInterpreter.Run();

			checkFinalizeInterpreter();
			return ret;
		}

		public string OnRenderMenuEntry(string text, RenderGrid grid)
		{
			if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
			{
				return text;
			}

			checkInitializeInterpreter();

			_scriptContext.Initialize(grid.WebPage, grid.TemplateLink, grid.Engine.StoreInformation,
			                          grid.Engine.CurrentlyRenderedOutputFlavor,
			                          grid.Dispatcher, grid.Context,
			                          grid.InputOutputContexts, grid.Engine.MakeAllRenderedUrlsAbsolute);
			// Menu entries get a RenderGridScope rather than the page item scope used for articles
			// and databases.
			_coreInterpreter.Scope = new RenderGridScope(_host, this, _scriptContext, grid);
			_scriptContext.Scope = _coreInterpreter.Scope;
			_coreInterpreter.SetTextToRun(text);
			string ret = _coreInterpreter.Run();

			checkFinalizeInterpreter();
			return ret;
		}

		/// <summary>
		/// Unlike the other hooks, this one still runs when the text has no script but
		/// finished-page scripts are queued.
		/// </summary>
		public string OnRenderPage(string text, RenderPage page)
		{
			if ((!MixInterpreter.ContainsScript(text) && ScriptsToRunOnFinishedPage.Count == 0) || !isScriptingEnabled)
			{
				return text;
			}

			checkInitializeInterpreter();

			string ret = text;
			if (MixInterpreter.ContainsScript(text))
			{
				// Pages pass no dispatcher and a new RenderingContext where grids pass their own
				// dispatcher and context.
				_scriptContext.Initialize(page.WebPage, page.TemplateLink, page.Engine.StoreInformation,
				                          page.Engine.CurrentlyRenderedOutputFlavor,
				                          null, new RenderingContext(), page.Engine.InputOutputContexts,
				                          page.Engine.MakeAllRenderedUrlsAbsolute);
				// The last argument carries finished page text; it is null here because the page's
				// own script is still producing that text.
				_coreInterpreter.Scope = new RenderPageScope(_host, this, _scriptContext, page, null);
				_scriptContext.Scope = _coreInterpreter.Scope;
				_coreInterpreter.SetTextToRun(text);
				ret = _coreInterpreter.Run();

				checkFinalizeInterpreter();
			}

			if (ScriptsToRunOnFinishedPage.Count > 0)
			{
				// Indexed, so scripts that a running script queues run too, after it.
				for (int i = 0; i < _scriptsToRunOnFinishedPage.Count; i++)
				{
					// Each queued script is unescaped and run over the output of the step before,
					// so with scripts A and B and page text T the result is B run over (A run over
					// T).
					ret = runScriptOnFinishedPage(unescapeScript(_scriptsToRunOnFinishedPage[i]), ret, page);
				}
			}

			return ret;
		}

		public string OnRenderGrid(string text, RenderGrid grid)
		{
			if (!MixInterpreter.ContainsScript(text) || !isScriptingEnabled)
			{
				return text;
			}

			checkInitializeInterpreter();

			_scriptContext.Initialize(grid.WebPage, grid.TemplateLink, grid.Engine.StoreInformation,
			                          grid.Engine.CurrentlyRenderedOutputFlavor,
			                          grid.Dispatcher, grid.Context,
			                          grid.InputOutputContexts, grid.Engine.MakeAllRenderedUrlsAbsolute);
			_coreInterpreter.Scope = new RenderGridScope(_host, this, _scriptContext, grid);
			_scriptContext.Scope = _coreInterpreter.Scope;
			_coreInterpreter.SetTextToRun(text);
			string ret = _coreInterpreter.Run();

			checkFinalizeInterpreter();
			return ret;
		}

		/// <summary>
		/// These render lifecycle callbacks do nothing here; all script work happens in the
		/// OnRender* text hooks.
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

		/// <summary>
		/// Creates the interpreter lazily and reuses it for every later run of this instance.
		/// </summary>
		private void checkInitializeInterpreter()
		{
			if (_coreInterpreter == null)
			{
				_coreInterpreter = new MixInterpreter(_host, this);
			}
		}

		private static void checkFinalizeInterpreter()
		{
		}

		public void ClearScriptsToRunOnFinishedPage()
		{
			ScriptsToRunOnFinishedPage.Clear();
		}

		/// <summary>
		/// Turns escaped script delimiters back into real ones, e.g. &amp;lt;$ x $&amp;gt; becomes
		/// &lt;$ x $&gt;; null or empty scripts are returned as is.
		/// </summary>
		private static string unescapeScript(string script)
		{
			if (string.IsNullOrEmpty(script)) return script;

			return script.Replace("&lt;$", "<$").Replace("$&gt;", "$>");
		}

		/// <summary>
		/// Runs one queued script with a RenderPageScope that carries the page text so far; what
		/// the script returns becomes the new page text.
		/// </summary>
		private string runScriptOnFinishedPage(string scriptToRunOnFinishedPage, string text, RenderPage page)
		{
			_scriptContext.Initialize(page.WebPage, page.TemplateLink, page.Engine.StoreInformation,
			                          page.Engine.CurrentlyRenderedOutputFlavor,
			                          null, new RenderingContext(), page.Engine.InputOutputContexts,
			                          page.Engine.MakeAllRenderedUrlsAbsolute);
			_coreInterpreter.Scope = new RenderPageScope(_host, this, _scriptContext, page, text);
			_scriptContext.Scope = _coreInterpreter.Scope;
			_coreInterpreter.SetTextToRun(scriptToRunOnFinishedPage);
			string ret = _coreInterpreter.Run();

			checkFinalizeInterpreter();
			return ret;
		}
	}
}
