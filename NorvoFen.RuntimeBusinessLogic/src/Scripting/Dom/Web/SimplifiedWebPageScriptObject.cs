/*
 * Adds script-facing helpers to the web page script object: whether this page is the one being
 * rendered, a plain-text name, and checks over inherited attributes and page items. Attribute
 * checks share the base GetInheritedAttribute lookup and differ only in how they judge the value.
 * Item checks scan ScriptingGetPageItems(null) and consider only active items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using System.Runtime.InteropServices;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible (true)]
    public class SimplifiedWebPageScriptObject : WebPageScriptObject
    {
        internal SimplifiedWebPageScriptObject (IRuntimeBusinessLogicHost host, ScriptContext scriptContext,
                                                WebPage associatedObject)
            : base (host, scriptContext, associatedObject)
        {
        }

        public bool IsCurrentlyBeingRendered
        {
            get
            {
                // If any link in the chain is missing, including no current page item in the
                // render context, the result is false and no error is raised.
                if (AssociatedObject == null || RealScriptContext == null ||
                    RealScriptContext.ContextRenderContext.CurrentPageItem == null) return false;
                int currentRenderId = AssociatedObject.ID;
                int currentPageId = RealScriptContext.ContextRenderContext.CurrentPageItem.PageID;
                // The match is by ID. A page with ID 42 counts as being rendered while the current
                // page item's PageID is 42.
                return currentRenderId == currentPageId;
            }
        }

        public string NameOrTitleIntelli
        {
            // NameOrTitle goes through the library's text renderer first, and the HTML tags are
            // then stripped, so script receives plain text.
            get { return RealScriptContext.Scope.Library.RenderText (NameOrTitle).StripHtmlTags (); }
        }

        public IEnumerable PageItems
        {
            get
            {
                return ScriptingGetPageItems (null);
            }
        }
        public bool IsAttributeTrue(string name)
        {
            WebAttributeScriptObject a = base.GetInheritedAttribute(name);
            return ((a != null) && ConvertHelper.ToBoolean(a.Value));
        }

        public bool HasAttribute(string name)
        {
            WebAttributeScriptObject a = base.GetInheritedAttribute(name);
            // A value that is empty or only whitespace counts the same as no attribute.
            return ((a != null) && !string.IsNullOrWhiteSpace(a.Value));
        }

        public bool IsAttributeEmpty(string name)
        {
            return !this.HasAttribute(name);
        }

        public bool HasArticleWithStyle(string name)
        {
            var items = this.ScriptingGetPageItems(null);
            // Cast requires every item to be a WebPageItemScriptObject. Inactive items never
            // match, and the style name must be exactly equal.
            return items.Cast<WebPageItemScriptObject>().Any(item => item.IsActive && item.StyleName == name);
        }

        public bool HasArticleInArea(string name)
        {
            var items = this.ScriptingGetPageItems(null);
            return items.Cast<WebPageItemScriptObject>().Any(item => item.IsActive && item.AreaName == name);
        }
    }
}
