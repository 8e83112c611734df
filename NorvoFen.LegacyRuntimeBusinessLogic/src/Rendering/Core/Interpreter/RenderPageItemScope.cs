/*
 * Gives scripts run for articles, databases and database items the objects around the grid being
 * rendered. These are the grid itself, its current page item or database item, the page, project
 * folder, template and project, a script-context wrapper, and library and render helpers. The
 * Current* getters return null when the value they wrap is null on the grid. Otherwise they hand
 * out a wrapper for it. ShortCuts pairs name prefixes such as article_ with the properties they
 * refer to.
 */
using Ralvenor.VoyagerLibrary.Common.Collections;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core.Interpreter
{
	/// <summary>
	/// ComVisible(true) makes the public members of this class reachable from COM clients.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class RenderPageItemScope : BaseScope
	{
		private readonly RenderGrid _realRenderGrid;
		private readonly ScriptContext _realScriptContext;
		/// <summary>
		/// Built once in the constructor; null when the scope is created without a grid.
		/// </summary>
		private readonly RenderGridScriptObject _renderGrid;
		private readonly ScriptContextScriptObject _scriptContext;
		/// <summary>
		/// _library and _render stay null until Library or Render is first read, then are kept for
		/// the life of this scope, which RenderInterpreter recreates for each run.
		/// </summary>
		private RenderLibraryScriptObject _library;
		private RenderFunctionalitiesScriptObject _render;

		internal RenderPageItemScope(IRuntimeBusinessLogicHost host,
		                             RenderInterpreter parent, ScriptContext scriptContext, RenderGrid renderGrid)
			: base(host, parent)
		{
			_scriptContext = new ScriptContextScriptObject(scriptContext);
			_realScriptContext = scriptContext;
			// The grid wrapper receives the real script context, not the _scriptContext wrapper.
			_renderGrid = renderGrid == null ? null : new RenderGridScriptObject(Host, scriptContext, renderGrid);
			_realRenderGrid = renderGrid;
		}

		public ScriptContextScriptObject ScriptContext
		{
			get { return _scriptContext; }
		}

		/// <summary>
		/// Built from the grid's own context and input/output contexts, so this needs the scope to
		/// have a grid.
		/// </summary>
		public override RenderLibraryScriptObject Library
		{
			get { return _library ?? (_library = new RenderLibraryScriptObject(Host, _realRenderGrid, _realRenderGrid.Context, _realRenderGrid.InputOutputContexts)); }
		}

		public override RenderFunctionalitiesScriptObject Render
		{
			get { return _render ?? (_render = new RenderFunctionalitiesScriptObject(Host, _realRenderGrid, _realRenderGrid.Context, _realRenderGrid.InputOutputContexts)); }
		}

		public RenderGridScriptObject CurrentGrid
		{
			get { return _renderGrid; }
		}

		/// <summary>
		/// Null when the grid has no current page item.
		/// </summary>
		public WebPageItemScriptObject CurrentPageItem
		{
			get
			{
				if (_realRenderGrid.CurrentPageItem != null)
				{
					return WebPageItemScriptObject.Construct(Host, _realScriptContext, _realRenderGrid.CurrentPageItem);
				}

				return null;
			}
		}

		/// <summary>
		/// CurrentArticle and CurrentDatabase give the same result as CurrentPageItem: a wrapper
		/// over the grid's current page item.
		/// </summary>
		public WebPageItemScriptObject CurrentArticle
		{
			get
			{
				if (_realRenderGrid.CurrentPageItem != null)
				{
					return WebPageItemScriptObject.Construct(Host, _realScriptContext, _realRenderGrid.CurrentPageItem);
				}

				return null;
			}
		}

		public WebPageItemScriptObject CurrentDatabase
		{
			get
			{
				if (_realRenderGrid.CurrentPageItem != null)
				{
					return WebPageItemScriptObject.Construct(Host, _realScriptContext, _realRenderGrid.CurrentPageItem);
				}

				return null;
			}
		}

		public WebDatabaseItemScriptObject CurrentDatabaseItem
		{
			get
			{
				// Null when the grid has no current item.
				if (_realRenderGrid.CurrentGridItem != null && _realRenderGrid.CurrentGridItem.DatabaseItem != null)
				{
					// Each read creates a new wrapper object over the same database item.
					return new WebDatabaseItemScriptObject(Host, _realScriptContext, _realRenderGrid.CurrentGridItem.DatabaseItem);
				}

				return null;
			}
		}

		public SimplifiedWebPageScriptObject CurrentPage
		{
			get
			{
				if (_realRenderGrid.WebPage != null)
				{
					return new SimplifiedWebPageScriptObject(Host, _realScriptContext, _realRenderGrid.WebPage);
				}

				return null;
			}
		}

		public SimplifiedWebProjectFolderScriptObject CurrentProjectFolder
		{
			get
			{
				if (_realRenderGrid.ProjectFolder != null)
				{
					return new SimplifiedWebProjectFolderScriptObject(Host, _realScriptContext, _realRenderGrid.ProjectFolder);
				}

				return null;
			}
		}

		public WebSettingsTemplateLinkScriptObject CurrentTemplate
		{
			get
			{
				if (_realRenderGrid.TemplateLink != null)
				{
					return new WebSettingsTemplateLinkScriptObject(Host, _realScriptContext, _realRenderGrid.TemplateLink);
				}

				return null;
			}
		}

		public SimplifiedWebProjectScriptObject CurrentWebProject
		{
			get
			{
				if (_realRenderGrid.WebProject != null)
				{
					return new SimplifiedWebProjectScriptObject(Host, _realScriptContext, _realRenderGrid.WebProject);
				}

				return null;
			}
		}

		/// <summary>
		/// Unlike the Current* getters, this check also copes with a scope that has no grid.
		/// </summary>
		public override bool HasPageItem
		{
			get { return _realRenderGrid != null && _realRenderGrid.CurrentPageItem != null; }
		}

		public override string Name
		{
			get { return "Render page item scope"; }
		}

		/// <summary>
		/// A new list is built on each read; each pair joins a prefix with a property name of this
		/// scope, e.g. lib_ with Library and sc_ with ScriptContext.
		/// </summary>
		public override System.Collections.Generic.IList<MyTuple<string, string>> ShortCuts
		{
			get
			{
				return new System.Collections.Generic.List<MyTuple<string, string>>
				       	{
				       		new MyTuple<string, string>("article_", "CurrentArticle"),
				       		new MyTuple<string, string>("database_", "CurrentDatabase"),
				       		new MyTuple<string, string>("grid_", "CurrentGrid"),
				       		new MyTuple<string, string>("page_", "CurrentPage"),
				       		new MyTuple<string, string>("pageItem_", "CurrentPageItem"),
				       		new MyTuple<string, string>("projectFolder_", "CurrentProjectFolder"),
				       		new MyTuple<string, string>("template_", "CurrentTemplate"),
				       		new MyTuple<string, string>("project_", "CurrentWebProject"),
				       		new MyTuple<string, string>("lib_", "Library"),
				       		new MyTuple<string, string>("render_", "Render"),
				       		new MyTuple<string, string>("sc_", "ScriptContext")
				       	};
			}
		}
	}
}
