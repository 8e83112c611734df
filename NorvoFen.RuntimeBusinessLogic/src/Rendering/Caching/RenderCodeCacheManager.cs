/*
 * Classifies render grids as menu or area grids for the cache item type. It builds a cache object
 * name from a grid's runtime type name plus a hash of its original parameters. It also decides,
 * from the project's render-cache setting, the dispatcher nesting depth and the page's no-cache
 * items, whether code may be cached. The classification helpers are plain type casts, and
 * getTypeForGrid combines them in a fixed order.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Grids;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.EnterpriseLibrary.Tools;
using WB = NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Caching
{
    /// <summary>
    /// manager class for render cache. Provides methods to clear render cache, load and store code
    /// </summary>
    public class RenderCodeCacheManager : WB.WebManagerBase
    {
        public RenderCodeCacheManager(WebProject webProject) : base(webProject) { }

        ~RenderCodeCacheManager() { }

        #region methods
        public void SwitchToQueryProvider(int numberOfPagesToRender) { }

        public void FlushQueryProvider() { }

        public void RemoveCachedItemsFromDatabase() { }

        public string LoadPageItemCode(IRenderEnvironment env, WebPageItem item) { return null; }

        public string LoadGridCode(IRenderEnvironment env, RenderGrid grid) { return null; }

        public void StorePageItemCode(IRenderEnvironment env, WebPageItem item, string code) { }

        public void StoreGridCode(IRenderEnvironment env, RenderGrid grid, string code) { }
        
        public void InvalidatePageItemCode(int pageItemID, PageDirtyReason dirtyReason) { }

        public void InvalidateGridCode(IRenderEnvironment env, RenderGrid grid) { }

        public void InvalidatePageCodes(int pageID, PageDirtyReason dirtyReason, OutputInformation outputInformation) { }

        public void InvalidateAllPageCodes() { }
        #endregion

        #region helpers
        /// <summary>
        /// The menu cast is tried before the area cast, so a grid matching both is typed as
        /// MenuGrid. A grid matching neither throws an ArgumentException whose message embeds the
        /// grid's ToString text.
        /// </summary>
        private static RenderCodeCacheItemType getTypeForGrid(RenderGrid grid)
        {
            var menuGrid = isMenuGrid(grid);
            if (menuGrid != null)
                return RenderCodeCacheItemType.MenuGrid;
            var areaGrid = isAreaGrid(grid);
            if (areaGrid != null)
                return RenderCodeCacheItemType.AreaGrid;
            throw new ArgumentException(string.Format("Grid '{0}' is neither menu grid nor area grid.", grid), "grid");
        }

        /// <summary>
        /// Produces "&lt;runtime type name&gt; &lt;hash&gt;". For example, an area grid with
        /// parameters a=1 and b=2 hashes the string "a1b2". Keys and values are appended in the
        /// dictionary's enumeration order with no separator between them.
        /// </summary>
        private static string generateObjectNameFromGrid(RenderGrid grid)
        {
            string objectName = generateObjectNameFromGridType(grid) + " ";

            string paramString = string.Empty;
            var dict = grid.OriginalParams;
            // A null or empty parameter dictionary throws rather than producing a name without a
            // hash part.
            if (dict != null && dict.Count > 0)
            {
                foreach (string param in dict.Keys)
                {
                    paramString += param;
                    paramString += dict[param];
                }
            }
            else
            {
                throw new Exception(message: "Grid original parameters must be non-empty.");
            }

            string objectParamString = StringHelper.GenerateHash(paramString);

            return objectName + objectParamString;
        }

        /// <summary>
        /// GetType returns the runtime type, so a subclass instance yields the subclass name, not
        /// the declared parameter type.
        /// </summary>
        private static string generateObjectNameFromGridType(object o)
        {
            return o.GetType().Name;
        }

        /// <summary>
        /// true if we can use cache considering common objects
        /// </summary>
        private bool isNestingLevelCachable(IRenderEnvironment env)
        {
            // Both conditions must hold: the project setting enables the render cache, and
            // rendering is at the top level (nesting depth zero). Any nested render is not
            // cachable.
            return WebProject.Settings.UseRenderCache && env.Dispatcher.NestingDepth == 0;
        }

        private static RenderAreaGrid isAreaGrid(RenderGrid grid)
        {
            return grid as RenderAreaGrid;
        }

        /// <summary>
        /// true if the render cache is off or the page has items in this area that must not be cached
        /// </summary>
        private bool checkDontCacheAreaGrid(IRenderEnvironment env, RenderAreaGrid areaGrid)
        {
            // The OR short-circuits, so when the render cache is disabled the page manager is
            // never queried. Only items in the active page mode for this area are considered.
            return !WebProject.Settings.UseRenderCache || WebProject.PageManager.HasPageDontCacheItems(env.WebPage, areaGrid.AreaName, PageActiveMode.Active);
        }

        private static RenderMenuGridBase isMenuGrid(RenderGrid grid)
        {
            return grid as RenderMenuGridBase;
        }
        #endregion
    }
}
