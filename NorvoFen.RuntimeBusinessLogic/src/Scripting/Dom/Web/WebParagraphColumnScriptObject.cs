/*
 * Exposes one paragraph column to scripts as read-only values taken from the underlying
 * WebParagraphColumn. It also links to the column's paragraph, its page and its active page items,
 * and each linked object is wrapped anew on every access with this object's host and
 * RealScriptContext.
 */
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class WebParagraphColumnScriptObject : BaseScriptObject
    {
        private readonly WebParagraphColumn _associatedObject;

        internal WebParagraphColumnScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext,
                                                WebParagraphColumn associatedObject) : base(host, scriptContext)
        {
            _associatedObject = associatedObject;
        }

        /// <summary>
        /// Both the name and the alternative name are "CurrentParagraphColumn", so scripts reach it
        /// the same way under either.
        /// </summary>
        public override string NameForScript
        {
            get { return ("CurrentParagraphColumn"); }
        }

        public override string AlternativeNameForScript
        {
            get { return ("CurrentParagraphColumn"); }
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

        public int ParagraphID
        {
            get { return _associatedObject.ParagraphID; }
        }

        public string AreaName
        {
            get { return _associatedObject.AreaName; }
        }

        /// <summary>
        /// A column without a paragraph yields null. Otherwise a new wrapper is made on each read,
        /// so two reads give different objects for the same paragraph.
        /// </summary>
        public WebParagraphScriptObject Paragraph
        {
            get
            {
                WebParagraph p = _associatedObject.Paragraph;
                if (p == null)
                {
                    return null;
                }
                return new WebParagraphScriptObject(Host, RealScriptContext, p);
            }
        }

        /// <summary>
        /// The page is wrapped as a SimplifiedWebPageScriptObject and returned through the
        /// WebPageScriptObject type; the result is null when the column has no page.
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

        /// <summary>
        /// Asks only for active page items and wraps them in a new collection.
        /// </summary>
        public WebPageItemCollectionScriptObject GetPageItems()
        {
            return new WebPageItemCollectionScriptObject(Host, RealScriptContext, _associatedObject.GetPageItems(PageItemRetrieveActiveMode.OnlyActive));
        }
    }
}
