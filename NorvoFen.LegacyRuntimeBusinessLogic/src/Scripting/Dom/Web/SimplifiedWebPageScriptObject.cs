/*
 * Gives scripts a simplified view of a web page on top of WebPageScriptObject.
 * IsCurrentlyBeingRendered compares this page's ID with the page ID of the item currently being
 * rendered. The other members return a plain-text title, the page's items, checks on inherited
 * attributes, and checks for active items by style or by area. IsAttributeTrue, HasAttribute and
 * IsAttributeEmpty all read through GetInheritedAttribute.
 */
using Ralvenor.VoyagerLibrary.Common;
using System.Linq;using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core.Interpreter;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;using System.Runtime.InteropServices;
namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]    public class SimplifiedWebPageScriptObject : WebPageScriptObject
    {
        internal SimplifiedWebPageScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebPage associatedObject)
            : base(host, scriptContext, associatedObject)
        {
        }

        /// <summary>
        /// Returns true only when the page, the script context and the current page item all exist
        /// and the item's PageID equals this page's ID. For example, page ID 42 and item PageID 42
        /// give true.
        /// </summary>
        public bool IsCurrentlyBeingRendered
        {
            get
            {
                if (AssociatedObject == null)
                {
                    return false;
                }

                if (RealScriptContext == null)
                {
                    return false;
                }

                var ctx = RealScriptContext.ContextRenderContext;
                if (ctx.CurrentPageItem == null)
                {
                    return false;
                }

                int id1 = this.AssociatedObject.ID;
                int id2 = RealScriptContext.ContextRenderContext.CurrentPageItem.PageID;

                return id1 == id2;
            }
        }

        /// <summary>
        /// Renders NameOrTitle through the scope's library first, then strips HTML tags from the
        /// rendered text, so scripts get plain text.
        /// </summary>
        public string NameOrTitleIntelli
        {
            get
            {
                return NorvoFen.LegacyRuntimeBase.Sys.ProducerStringHelper.StripHtmlTags(
                    ((IScope)RealScriptContext.Scope).Library.RenderText(NameOrTitle));
            }
        }

        public System.Collections.IEnumerable PageItems
        {
            get
            {
                return ScriptingGetPageItems(null);
            }
        }

        /// <summary>
        /// A missing attribute gives false. Otherwise the inherited value is converted with
        /// ConvertHelper.ToBoolean.
        /// </summary>
        public bool IsAttributeTrue(string name)
        {
            var res = GetInheritedAttribute(name);
            if (res == null)
            {
                return false;
            }
            return ConvertHelper.ToBoolean(res.Value);
        }

        /// <summary>
        /// An empty or whitespace-only value counts as absent, just like a missing attribute.
        /// </summary>
        public bool HasAttribute(string name)
        {
            var res = GetInheritedAttribute(name);
            if (res == null)
            {
                return false;
            }
            return !string.IsNullOrWhiteSpace(res.Value);
        }

        /// <summary>
        /// Returns true for a missing, empty or blank attribute.
        /// </summary>
        public bool IsAttributeEmpty(string name)
        {
            return !HasAttribute(name);
        }

        /// <summary>
        /// Each item is cast to WebPageItemScriptObject, and only active items count. Any stops at
        /// the first item whose StyleName equals the given name.
        /// </summary>
        public bool HasArticleWithStyle(string name)
        {
            var col = ScriptingGetPageItems(null);

            return (from x in col.Cast<WebPageItemScriptObject>()
                    where x.IsActive
                    where x.StyleName == name
                    select x).Any();
        }

        /// <summary>
        /// Uses the same filter as HasArticleWithStyle but matches on AreaName instead of
        /// StyleName.
        /// </summary>
        public bool HasArticleInArea(string name)
        {
            var col = ScriptingGetPageItems(null);

            return (from x in col.Cast<WebPageItemScriptObject>()
                    where x.IsActive
                    where x.AreaName == name
                    select x).Any();
        }
    }
}
