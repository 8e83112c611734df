using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Grids;
using NorvoFen.RuntimeBusinessLogic.Scripting;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Common;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Rendering;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web;
using NorvoFen.RuntimeBusinessLogic.Scripting.Engine;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using Ralvenor.VoyagerLibrary.Common.Collections;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core.Interpreter
{
	#region Using directives

	

	#endregion

	/// <summary>
	/// 
	/// ECMA:
	/// Instances of RenderGridScope are also reachable globally via:
	/// Grid: RenderGridScriptObject
	/// </summary>
	/// <see cref="RenderGridScriptObject"/>
	[ComVisible(true)]
	public class RenderGridScope : BaseScope
	{
		#region Private variables

		/// <summary>
		/// These are created lazily on first access and then cached for the lifetime of the scope.
		/// Each render call builds a new scope, so the cache never outlives one script run.
		/// </summary>
		private RenderLibraryScriptObject _library;
		private SimplifiedWebPageScriptObject _page;
		private RenderFunctionalitiesScriptObject _render;

		private readonly ScriptContextScriptObject _scriptContext;
		private readonly RenderGrid _realRenderGrid;
		private readonly ScriptContext _realScriptContext;

		#endregion

		#region Construction

		/// <summary>
		/// Constructor
		/// </summary>
		internal RenderGridScope(IRuntimeBusinessLogicHost host, RenderInterpreter parent, ScriptContext scriptContext, RenderGrid renderGrid)
			: base(host, parent)
		{
			_scriptContext = new ScriptContextScriptObject(scriptContext);
			_realScriptContext = scriptContext;
			_realRenderGrid = renderGrid;
		}

		#endregion

		#region Public properties
		/// <summary>
		/// *Debug-info** Provides debug information. Format is: Current scope,
		/// and current page item if any and open tags information.
		/// </summary>
		public override string DebugInfo
		{
			// Calls GetType on the grid, so a scope built with a null grid throws here. A missing
			// page item prints as "(null)".
			get
			{
				return string.Format(
					"{0} Grid: '{1}'. Page item: '{2}'.",
					base.DebugInfo,
					_realRenderGrid.GetType().Name,
					_realRenderGrid.CurrentPageItem == null ? "(null)" : _realRenderGrid.CurrentPageItem.NameIntelligent
				);
			}
		}


		/// <summary>
		/// Indicating whether this scope has a current page item or not.
		/// 
		/// ECMA:
		/// var b = Context.HasPageItem;
		/// </summary>
		public override bool HasPageItem { get { return false; } }

		/// <summary>
		/// Direct name for this script object.
		/// 
		/// ECMA:
		/// var name = Context.Name;
		/// </summary>
		public override string Name { get { return "Render grid scope"; } }

		/// <summary>
		/// Gets a dictionary of shortcuts defined in this context. Key is shortcut
		/// Value is actual object name in context. For example
		/// 				"article_", "CurrentArticle"
		///				"database_", "CurrentDatabase"
		///				"pageItem_", "CurrentPageItem"
		///				"grid_", "CurrentGrid"
		///				"page_", "CurrentPage"
		/// 				"projectFolder_", "CurrentProjectFolder"
		///				"template_", "CurrentTemplate"
		///				"project_", "CurrentWebProject"
		///				"lib_", "Library"
		///				"render_", "Render"
		///				"sc_", "ScriptContext"
		/// </summary>
		public override IList<MyTuple<string, string>> ShortCuts
		{
			// A new list is built on every access, so changes made by callers are never seen by
			// the scope.
			get
			{
				var shortcuts = new List<MyTuple<string, string>>
				                  	{
				                  		new MyTuple<string, string>("article_", "CurrentArticle"),
				                  		new MyTuple<string, string>("database_", "CurrentDatabase"),
				                  		new MyTuple<string, string>("pageItem_", "CurrentPageItem"),
				                  		new MyTuple<string, string>("grid_", "CurrentGrid"),
				                  		new MyTuple<string, string>("page_", "CurrentPage"),
				                  		new MyTuple<string, string>("projectFolder_", "CurrentProjectFolder"),
				                  		new MyTuple<string, string>("template_", "CurrentTemplate"),
				                  		new MyTuple<string, string>("project_", "CurrentWebProject"),
				                  		new MyTuple<string, string>("lib_", "Library"),
				                  		new MyTuple<string, string>("render_", "Render"),
				                  		new MyTuple<string, string>("sc_", "ScriptContext"),
				};

				return shortcuts;
			}
		}

		/// <summary>
		/// ECMA:
		/// var scriptContext = Context.ScriptContext;
		/// </summary>
		public ScriptContextScriptObject ScriptContext { get { return _scriptContext; } }

		#endregion

		#region Script object implementation

		/// <summary>
		/// Method collection : retrieves a rendering library method collection.
		/// 
		/// ECMA:
		/// var lib = Context.Library;
		/// </summary>
		public override RenderLibraryScriptObject Library
		{
			get
			{
				// Library and Render both take their context and input/output contexts from the
				// grid, not from the script context.
				return
					_library
					?? (_library = new RenderLibraryScriptObject(Host, _realRenderGrid, _realRenderGrid.Context
				    	                                      , _realRenderGrid.InputOutputContexts));
			}
		}

		/// <summary>
		/// Method collection: allows rendering fragments of markup retrieved via scripting.
		/// 
		/// ECMA:
		/// var render = Context.Render;
		/// </summary>
		public override RenderFunctionalitiesScriptObject Render
		{
			get
			{
				return
                    _render
					?? (_render = new RenderFunctionalitiesScriptObject(Host, _realRenderGrid, _realRenderGrid.Context
				    	                                             , _realRenderGrid.InputOutputContexts));
			}
		}

		/// <summary>
		/// Current grid.
		/// 
		/// ECMA:
		/// var grid = Context.CurrentGrid;
		/// </summary>
		public RenderGridScriptObject CurrentGrid { get { return new RenderGridScriptObject(Host, _realScriptContext, _realRenderGrid); } }

		/// <summary>
		/// Current page (from navigable page item).
		/// 
		/// ECMA:
		/// var p = Context.CurrentPage;
		/// </summary>
		public SimplifiedWebPageScriptObject CurrentPage
		{
			get
			{
				// The page is resolved once and cached. A later change to the current grid item
				// does not change the page returned.
				if (_page == null)
				{
					if (_realRenderGrid.CurrentGridItem != null)
					{
						var mip = _realRenderGrid.CurrentGridItem.MenuItemPageID;
						// A menu item page ID of zero or below means the item is not linked to
						// another page, so the page of the item itself is used. For example,
						// MenuItemPageID 0 with PageItem.PageID 42 resolves to page 42.
						if (mip <= 0)
						{
							mip = _realRenderGrid.CurrentGridItem.PageItem.PageID;
						}

						_page= new SimplifiedWebPageScriptObject(Host, _realScriptContext,  _realRenderGrid.WebProject.PageManager.GetPageByID(mip));
					}
					else
					{
						// With no current grid item, the page being rendered is looked up again by
						// its ID through the page manager.
						_page = new SimplifiedWebPageScriptObject(Host, _realScriptContext, _realRenderGrid.WebProject.PageManager.GetPageByID(_realRenderGrid.WebPage.ID));
					}
				}

				return _page;
			}
		}

		/// <summary>
		/// Current article.
		/// ECMA:
		/// var article = Context.CurrentArticle;
		/// </summary>
		public WebPageItemScriptObject CurrentArticle
		{
			// CurrentArticle, CurrentDatabase and CurrentPageItem all wrap the same
			// CurrentPageItem and differ only in name.
			get { return WebPageItemScriptObject.Construct(Host, _realScriptContext, _realRenderGrid.CurrentPageItem); }
		}

		/// <summary>
		/// Current database.
		/// ECMA:
		/// var database = Context.CurrentDatabase;
		/// </summary>
		public WebPageItemScriptObject CurrentDatabase
		{
			get { return WebPageItemScriptObject.Construct(Host, _realScriptContext, _realRenderGrid.CurrentPageItem); }
		}

		/// <summary>
		/// Current page item.
		/// 
		/// ECMA:
		/// var pageItem = Context.CurrentPageItem;
		/// </summary>
		public WebPageItemScriptObject CurrentPageItem
		{
			get { return WebPageItemScriptObject.Construct(Host, _realScriptContext, _realRenderGrid.CurrentPageItem); }
		}

		/// <summary>
		/// Current project folder.
		/// 
		/// ECMA:
		/// var projectFolder = Context.CurrentProjectFolder;
		/// </summary>
		public SimplifiedWebProjectFolderScriptObject CurrentProjectFolder { get { return new SimplifiedWebProjectFolderScriptObject(Host, _realScriptContext, _realRenderGrid.ProjectFolder); } }

		/// <summary>
		/// Current template link.
		/// 
		/// ECMA:
		/// var template = Context.CurrentTemplate;
		/// </summary>
		public WebSettingsTemplateLinkScriptObject CurrentTemplate { get { return new WebSettingsTemplateLinkScriptObject(Host, _realScriptContext, _realRenderGrid.TemplateLink); } }

		/// <summary>
		/// Current NorvoFen web project.
		/// 
		/// ECMA:
		/// var project = Context.CurrentWebProject;
		/// </summary>
		public SimplifiedWebProjectScriptObject CurrentWebProject { get { return new SimplifiedWebProjectScriptObject(Host, _realScriptContext, _realRenderGrid.WebProject); } }
		#endregion

	}
}
