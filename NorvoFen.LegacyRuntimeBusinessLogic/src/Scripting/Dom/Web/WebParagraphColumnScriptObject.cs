/*
 * Wraps one paragraph column for scripts. It forwards the column's ids, order position and area
 * name, and exposes its paragraph, page and active page items as further script objects. Related
 * objects are wrapped anew on each read, using Host and RealScriptContext.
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
    public class WebParagraphColumnScriptObject : BaseScriptObject {
        private readonly WebParagraphColumn _associatedObject;

        /// <summary>
        /// The constructor is internal, so only this assembly creates these wrappers, for example
        /// WebParagraphColumnCollectionScriptObject.convertArray.
        /// </summary>
        internal WebParagraphColumnScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext,
            WebParagraphColumn associatedObject)
            : base(host, scriptContext) {
            _associatedObject = associatedObject;
        }

        public override string NameForScript {
            get { return "CurrentParagraphColumn"; }
        }

        /// <summary>
        /// Both names return the same fixed string, so the column is reachable under one name only.
        /// </summary>
        public override string AlternativeNameForScript {
            get { return "CurrentParagraphColumn"; }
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

        public int ParagraphID {
            get { return _associatedObject.ParagraphID; }
        }

        public string AreaName {
            get { return _associatedObject.AreaName; }
        }

        /// <summary>
        /// Returns null when the column has no paragraph; otherwise returns a new wrapper on every
        /// read.
        /// </summary>
        public WebParagraphScriptObject Paragraph {
            get {
                WebParagraph paragraph = _associatedObject.Paragraph;

                if (paragraph != null) {
                    return new WebParagraphScriptObject(Host, RealScriptContext, paragraph);
                }
                return null;
            }
        }

        /// <summary>
        /// The page is wrapped as a SimplifiedWebPageScriptObject, not a full page wrapper; the
        /// result is null when the column has no page.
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

        /// <summary>
        /// Always requests active items only, whatever the output flavor.
        /// </summary>
        public WebPageItemCollectionScriptObject GetPageItems() {
            return new WebPageItemCollectionScriptObject(Host, RealScriptContext, _associatedObject.GetPageItems(PageItemRetrieveActiveMode.OnlyActive));
        }
    }
}
