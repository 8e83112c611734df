/*
 * Scope exposed to scripts running inside a render grid. It wraps the grid's current page, page
 * item, template, folder and project as script objects. ShortCuts maps prefixes onto these
 * property names. Library and Render are built once per scope and cached, and so is the page once
 * read. The other properties build a fresh wrapper on each access.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web;
using Ralvenor.VoyagerLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core.Interpreter {
    [ComVisible(true)]
    public class RenderGridScope : BaseScope {
        /// <summary>
        /// The grid whose current state all the Current* properties read.
        /// </summary>
        private readonly RenderGrid _realRenderGrid;
        private readonly ScriptContext _realScriptContext;
        private readonly ScriptContextScriptObject _scriptContext;

        private RenderLibraryScriptObject _library;
        private SimplifiedWebPageScriptObject _page;
        private RenderFunctionalitiesScriptObject _render;


        internal RenderGridScope(IRuntimeBusinessLogicHost host, RenderInterpreter parent, ScriptContext scriptContext, RenderGrid renderGrid)
            : base(host, parent) {
            // Wraps the same ScriptContext that is kept raw below. The raw one is passed to each
            // wrapper this scope builds.
            _scriptContext = new ScriptContextScriptObject(scriptContext);

            this._realScriptContext = scriptContext;
            _realRenderGrid = renderGrid;
        }

        public override string DebugInfo {
            // Example: "Type: 'RenderGridScope'. Grid: 'X'. Page item: '(null)'." when the grid
            // has no current item.
            get { return string.Format("{0} Grid: '{1}'. Page item: '{2}'.", base.DebugInfo, _realRenderGrid.GetType().Name, _realRenderGrid.CurrentPageItem == null ? "(null)" : _realRenderGrid.CurrentPageItem.NameIntelligent); }
        }

        public override bool HasPageItem {
            // Always false for this scope, even though the grid may have a current page item.
            get { return false; }
        }

        public override string Name {
            get { return "Render grid scope"; }
        }

        public override IList<MyTuple<string, string>> ShortCuts {
            get {
                // Each pair maps a prefix to a property of this scope; "lib_" maps to Library. A
                // new list is built on each call, so callers may change it freely.
                return new List<MyTuple<string, string>> {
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
                            new MyTuple<string, string>("sc_", "ScriptContext")
                           };
            }
        }

        public ScriptContextScriptObject ScriptContext {
            get { return _scriptContext; }
        }

        public override RenderLibraryScriptObject Library {
            // Created on first use and reused afterward, bound to the grid, its rendering context
            // and its input/output contexts.
            get { return this._library ?? (this._library = new RenderLibraryScriptObject(Host, _realRenderGrid, _realRenderGrid.Context, _realRenderGrid.InputOutputContexts)); }
        }

        public override RenderFunctionalitiesScriptObject Render {
            get { return this._render ?? (this._render = new RenderFunctionalitiesScriptObject(Host, _realRenderGrid, _realRenderGrid.Context, _realRenderGrid.InputOutputContexts)); }
        }

        public RenderGridScriptObject CurrentGrid {
            get { return new RenderGridScriptObject(Host, _realScriptContext, _realRenderGrid); }
        }

        public SimplifiedWebPageScriptObject CurrentPage {
            get {
                // Computed once. Later changes to the grid's current item do not change the page
                // this scope returns.
                if (this._page == null) {
                    if (_realRenderGrid.CurrentGridItem != null) {
                        int pageID = _realRenderGrid.CurrentGridItem.MenuItemPageID;
                        // A menu item's page takes precedence. Example: MenuItemPageID 0 with the
                        // page item's PageID 42 loads page 42.
                        if (pageID <= 0) {
                            pageID = _realRenderGrid.CurrentGridItem.PageItem.PageID;
                        }

                        this._page = new SimplifiedWebPageScriptObject(Host, this._realScriptContext, _realRenderGrid.WebProject.PageManager.GetPageByID(pageID, DataCacheUsage.Allow));
                    }
                    else {
                        // With no current grid item, the page is reloaded by the ID of the grid's
                        // own page, with cached data allowed.
                        this._page = new SimplifiedWebPageScriptObject(Host, this._realScriptContext, _realRenderGrid.WebProject.PageManager.GetPageByID(_realRenderGrid.WebPage.ID, DataCacheUsage.Allow));
                    }
                }
                return this._page;
            }
        }

        public WebPageItemScriptObject CurrentArticle {
            // CurrentArticle, CurrentDatabase and CurrentPageItem all wrap the same grid page
            // item. They are three names for one object.
            get { return WebPageItemScriptObject.Construct(Host, this._realScriptContext, _realRenderGrid.CurrentPageItem); }
        }

        public WebPageItemScriptObject CurrentDatabase {
            get { return WebPageItemScriptObject.Construct(Host, this._realScriptContext, _realRenderGrid.CurrentPageItem); }
        }

        public WebPageItemScriptObject CurrentPageItem {
            get { return WebPageItemScriptObject.Construct(Host, this._realScriptContext, _realRenderGrid.CurrentPageItem); }
        }

        public SimplifiedWebProjectFolderScriptObject CurrentProjectFolder {
            get { return new SimplifiedWebProjectFolderScriptObject(Host, _realScriptContext, _realRenderGrid.ProjectFolder); }
        }

        public WebSettingsTemplateLinkScriptObject CurrentTemplate {
            get { return new WebSettingsTemplateLinkScriptObject(Host, _realScriptContext, _realRenderGrid.TemplateLink); }
        }

        public SimplifiedWebProjectScriptObject CurrentWebProject {
            get { return new SimplifiedWebProjectScriptObject(Host, _realScriptContext, _realRenderGrid.WebProject); }
        }
    }
}
