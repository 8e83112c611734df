/*
 * Exposes one paragraph to scripts: its identifiers, area name and page, its active page items,
 * and its columns as a WebParagraphColumnCollectionScriptObject. Linked objects are wrapped anew
 * on each access with this object's host and RealScriptContext.
 */
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.Grids;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
    /// <summary>
    /// WebParagraph
    /// </summary>
    [ComVisible(true)]
    public class WebParagraphScriptObject : BaseScriptObject
    {
        private readonly WebParagraph _associatedObject;

        internal WebParagraphScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext,
                                          WebParagraph associatedObject) : base(host, scriptContext)
        {
            _associatedObject = associatedObject;
        }

        public override string NameForScript
        {
            get { return ("CurrentParagraph"); }
        }

        public override string AlternativeNameForScript
        {
            get { return ("CurrentParagraph"); }
        }

        /// <summary>
        /// A null page gives null; any other page is wrapped as a SimplifiedWebPageScriptObject.
        /// </summary>
        public WebPageScriptObject Page
        {
            get
            {
                var page = _associatedObject.Page;
                if (page == null)
                {
                    return null;
                }
                return new SimplifiedWebPageScriptObject(Host, RealScriptContext, page);
            }
        }

        public int ID
        {
            get { return _associatedObject.ID; }
        }

        public int OrderPosition
        {
            get { return _associatedObject.OrderPosition; }
        }

        public int PageID
        {
            get { return _associatedObject.PageID; }
        }

        public string AreaName
        {
            get { return _associatedObject.AreaName; }
        }

        /// <summary>
        /// Only items in OnlyActive mode are returned, matching the column wrapper's GetPageItems.
        /// </summary>
        public WebPageItemCollectionScriptObject GetPageItems()
        {
            return new WebPageItemCollectionScriptObject(Host, RealScriptContext,
                                                         _associatedObject.GetPageItems(PageItemRetrieveActiveMode.OnlyActive));
        }

        /// <summary>
        /// Columns come from the project's paragraph manager for this paragraph's ID. The mode
        /// passed is computed by RenderAreaParagraphsGrid.CalculateActiveMode from the context's
        /// output flavor and the project. The output flavor is read from ScriptContext, while the
        /// resulting collection is wrapped with RealScriptContext.
        /// </summary>
        public WebParagraphColumnCollectionScriptObject GetColumns()
        {
            return
                new WebParagraphColumnCollectionScriptObject(Host, RealScriptContext,
                                                             _associatedObject.WebProject.ParagraphManager.GetParagraphColumns(
                                                                 _associatedObject.ID, RenderAreaParagraphsGrid.CalculateActiveMode(this.ScriptContext.ContextOutputFlavor, _associatedObject.WebProject)));
        }
    }
}
