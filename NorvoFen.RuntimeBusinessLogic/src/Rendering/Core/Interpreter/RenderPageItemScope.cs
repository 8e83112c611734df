using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.Grids;
using NorvoFen.RuntimeBusinessLogic.Scripting;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Common;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Rendering;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web;
using Ralvenor.VoyagerLibrary.Common.Collections;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core.Interpreter
{
	/// <summary>
	/// A scope for render section or seamless renders for page items.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class RenderPageItemScope : BaseScope
	{
		#region Fields

		private readonly RenderGrid _realRenderGrid;
		private readonly ScriptContext _realScriptContext;
		private readonly RenderGridScriptObject _renderGrid;
		private readonly ScriptContextScriptObject _scriptContext;

		#endregion Fields

		#region Script Objects

		private RenderLibraryScriptObject _library;
		private RenderFunctionalitiesScriptObject _render;

		#endregion Script Objects

		#region Constructor

		internal RenderPageItemScope(IRuntimeBusinessLogicHost host, RenderInterpreter parent, ScriptContext scriptContext, RenderGrid renderGrid)
			: base(host, parent)
		{
			// Both the script wrapper and the raw context are kept: the wrapper is handed to
			// scripts, the raw one is used to build child script objects.
			_scriptContext = new ScriptContextScriptObject(scriptContext);
			_realScriptContext = scriptContext;
			// A null grid leaves CurrentGrid null, yet most other members dereference the grid and
			// so expect it to be present.
			_renderGrid = renderGrid == null ? null : new RenderGridScriptObject(Host, scriptContext, renderGrid);
			_realRenderGrid = renderGrid;
		}
		#endregion Constructor
		#region Public Properties

		/// <summary>
		/// Gets the script context.
		/// </summary>
		/// <remarks>
		/// <c>sc_</c>
		/// </remarks>
		public ScriptContextScriptObject ScriptContext
		{
			get { return _scriptContext; }
		}

		/// <summary>
		/// Gets the current page item.
		/// </summary>
		/// <remarks>
		/// <c>pageItem_</c>
		/// </remarks>
		public WebPageItemScriptObject CurrentPageItem
		{
			get
			{
				// A new wrapper is built on every access, so two reads in a script give distinct
				// objects.
				if (_realRenderGrid.CurrentPageItem != null)
					return WebPageItemScriptObject.Construct(Host, _realScriptContext, _realRenderGrid.CurrentPageItem);
				return null;
			}
		}

		/// <summary>
		/// Gets the current article.
		/// </summary>
		/// <remarks>
		/// <c>article_</c>
		/// </remarks>
		public WebPageItemScriptObject CurrentArticle
		{
			get
			{
				// Returns the same kind of wrapper for the same current page item as
				// CurrentPageItem.
				if (_realRenderGrid.CurrentPageItem != null)
					return WebPageItemScriptObject.Construct(Host, _realScriptContext, _realRenderGrid.CurrentPageItem);
				return null;
			}
		}

		/// <summary>
		/// Gets the current database row.
		/// </summary>
		/// <remarks>
		/// <c>database_</c>
		/// </remarks>
		public WebPageItemScriptObject CurrentDatabase
		{
			get
			{
				// Also wraps the current page item, not a separate database row object.
				if (_realRenderGrid.CurrentPageItem != null)
					return WebPageItemScriptObject.Construct(Host, _realScriptContext, _realRenderGrid.CurrentPageItem);
				return null;
			}
		}

		/// <summary>
		/// Gets the current database item.
		/// </summary>
		/// <remarks>
		/// <c>databaseItem_</c>
		/// </remarks>
		public WebDatabaseItemScriptObject CurrentDatabaseItem
		{
			get
			{
				// Reads the current grid item first; null when the grid has no current item.
				if (_realRenderGrid.CurrentGridItem != null && _realRenderGrid.CurrentGridItem.DatabaseItem != null)
					return new WebDatabaseItemScriptObject(Host, _realScriptContext, _realRenderGrid.CurrentGridItem.DatabaseItem);
				return null;
			}
		}

		/// <summary>
		/// Gets the grid of the rendering process.
		/// </summary>
		/// <remarks>
		/// Can be undefined, if the rendering process does not contain a grid.
		/// <c>grid_</c>
		/// </remarks>
		public RenderGridScriptObject CurrentGrid
		{
			get { return _renderGrid; }
		}

		/// <summary>
		/// Gets the rendered page.
		/// </summary>
		/// <remarks>
		/// Can be undefined, if the rendering process refers to a database row 
		/// instead of a web page.
		/// <c>page_</c>
		/// </remarks>
		public SimplifiedWebPageScriptObject CurrentPage
		{
			get
			{
				// Null when the grid renders something other than a web page.
				if (_realRenderGrid.WebPage != null)
					return new SimplifiedWebPageScriptObject(Host, _realScriptContext, _realRenderGrid.WebPage);
				return null;
			}
		}

		/// <summary>
		/// Gets the current project folder.
		/// </summary>
		/// <remarks>
		/// <c>projectFolder_</c>
		/// </remarks>
		public SimplifiedWebProjectFolderScriptObject CurrentProjectFolder
		{
			get
			{
				if (_realRenderGrid.ProjectFolder != null)
					return new SimplifiedWebProjectFolderScriptObject(Host, _realScriptContext, _realRenderGrid.ProjectFolder);
				return null;
			}
		}

		/// <summary>
		/// Gets the rendered template.
		/// </summary>
		/// <remarks>
		/// <c>template_</c>
		/// </remarks>
		public WebSettingsTemplateLinkScriptObject CurrentTemplate
		{
			get
			{
				if (_realRenderGrid.TemplateLink != null)
					return new WebSettingsTemplateLinkScriptObject(Host, _realScriptContext, _realRenderGrid.TemplateLink);
				return null;
			}
		}

		/// <summary>
		/// Gets the web project which contains the rendered content.
		/// </summary>
		/// <remarks>
		/// <c>project_</c>
		/// </remarks>
		public SimplifiedWebProjectScriptObject CurrentWebProject
		{
			get
			{
				if (_realRenderGrid.WebProject != null)
					return new SimplifiedWebProjectScriptObject(Host, _realScriptContext, _realRenderGrid.WebProject);
				return null;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has a current page item.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance has page item; otherwise, <c>false</c>.
		/// </value>
		public override bool HasPageItem
		{
			get { return _realRenderGrid.CurrentPageItem != null; }
		}
		#endregion Public Properties

		#region Script Objects
		/// <summary>
		/// Gets the library with script functions and properties which independ on the rendered page.
		/// </summary>
		/// <remarks>
		/// <c>lib_</c>
		/// </remarks>
		public override RenderLibraryScriptObject Library
		{
			// Created once on first use and then reused. The grid is passed as the render
			// environment along with its own context and I/O contexts.
			get { return _library ?? (_library = new RenderLibraryScriptObject(Host, _realRenderGrid, _realRenderGrid.Context, _realRenderGrid.InputOutputContexts)); }
		}

		/// <summary>
		/// Gets the functionalities of the rendering core.
		/// </summary>
		/// <remarks>
		/// <c>render_</c>
		/// </remarks>
		public override RenderFunctionalitiesScriptObject Render
		{
			// Same lazy, once-per-scope creation as Library.
			get { return _render ?? (_render = new RenderFunctionalitiesScriptObject(Host, _realRenderGrid, _realRenderGrid.Context, _realRenderGrid.InputOutputContexts)); }
		}
		#endregion Script Objects
		#region Overrides

		/// <summary>
		/// Gets the name displayed in the UI (in the debugger)
		/// </summary>
		public override string Name
		{
			get { return "Render page item scope"; }
		}

		/// <summary>
		/// Gets the short cuts (to use in the interpreter's Evaluate function)
		/// </summary>
		/// <value>
		/// The short cuts in the form [original, shortCut].
		/// </value>
		public override IList<MyTuple<string, string>> ShortCuts
		{
			get
			{
				// A new list on every call; the first value of each pair is the short name scripts
				// type, the second the property it maps to.
				return new List<MyTuple<string, string>>
					{
						new MyTuple<string, string>("article_", "CurrentArticle"),
						new MyTuple<string, string>("database_", "CurrentDatabase"),
						new MyTuple<string, string>("databaseItem_", "CurrentDatabaseItem"),
						new MyTuple<string, string>("grid_", "CurrentGrid"),
						new MyTuple<string, string>("page_", "CurrentPage"),
						new MyTuple<string, string>("pageItem_", "CurrentPageItem"),
						new MyTuple<string, string>("projectFolder_", "CurrentProjectFolder"),
						new MyTuple<string, string>("template_", "CurrentTemplate"),
						new MyTuple<string, string>("project_", "CurrentWebProject"),
						new MyTuple<string, string>("lib_", "Library"),
						new MyTuple<string, string>("render_", "Render"),
						new MyTuple<string, string>("sc_", "ScriptContext"),
					};
			}
		}
		#endregion Overrides
	}
}
