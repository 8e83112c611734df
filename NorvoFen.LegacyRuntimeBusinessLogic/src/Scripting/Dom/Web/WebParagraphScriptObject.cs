/*
 * Wraps one paragraph for scripts. It forwards the paragraph's ids, order position and area name,
 * and exposes its page, active page items and columns as script objects built from Host and
 * RealScriptContext.
 */
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web {
    [ComVisible(true)]
    public class WebParagraphScriptObject : BaseScriptObject {
        private readonly WebParagraph _associatedObject;

        /// <summary>
        /// The constructor is internal, so only this assembly creates these wrappers, for example
        /// WebParagraphCollectionScriptObject.convertArray.
        /// </summary>
        internal WebParagraphScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext,
            WebParagraph associatedObject)
            : base(host, scriptContext) {
            _associatedObject = associatedObject;
        }

        public override string NameForScript {
            get { return "CurrentParagraph"; }
        }

        public override string AlternativeNameForScript {
            get { return "CurrentParagraph"; }
        }

        /// <summary>
        /// Returns null when the paragraph has no page; otherwise returns a new
        /// SimplifiedWebPageScriptObject on each read.
        /// </summary>
        public WebPageScriptObject Page {
            get {
                WebPage page = _associatedObject.Page;

                if (page != null) {
                    return new SimplifiedWebPageScriptObject(Host, RealScriptContext, page);
                }
                return null;
            }
        }

        public int ID {
            get { return _associatedObject.ID; }
        }

        public int OrderPosition {
            get { return _associatedObject.OrderPosition; }
        }

        public int PageID {
            get { return _associatedObject.PageID; }
        }

        public string AreaName {
            get { return _associatedObject.AreaName; }
        }

        /// <summary>
        /// Page items are fetched with OnlyActive whatever the output flavor, unlike GetColumns.
        /// </summary>
        public WebPageItemCollectionScriptObject GetPageItems() {
            return new WebPageItemCollectionScriptObject(Host, RealScriptContext, _associatedObject.GetPageItems(PageItemRetrieveActiveMode.OnlyActive));
        }

        /// <summary>
        /// Looks up the columns through the project's ParagraphManager by this paragraph's ID.
        /// RenderAreaParagraphsGrid.CalculateActiveMode decides which columns count as active, from
        /// ScriptContext.ContextOutputFlavor and the project. The result is wrapped column by
        /// column in a new collection.
        /// </summary>
        public WebParagraphColumnCollectionScriptObject GetColumns() {
            return new WebParagraphColumnCollectionScriptObject(Host, RealScriptContext, _associatedObject.WebProject.ParagraphManager.GetParagraphColumns(_associatedObject.ID, RenderAreaParagraphsGrid.CalculateActiveMode(ScriptContext.ContextOutputFlavor, _associatedObject.WebProject)));
        }
    }
}
