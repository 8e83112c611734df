/*
 * Presents a page item collection to scripts as an indexed list of WebPageItemScriptObject
 * entries. convertArray builds the list before the base constructor runs, and instead of calling a
 * constructor directly it lets WebPageItemScriptObject.Construct produce the wrapper for each
 * item. The indexer and GetItem cast stored entries back to WebPageItemScriptObject.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class WebPageItemCollectionScriptObject : BaseCollectionScriptObject
    {
        private readonly WebPageItemCollection _associatedObject;

        public WebPageItemCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebPageItemCollection associatedObject)
            : base(host, scriptContext, convertArray(host, scriptContext, associatedObject))
        {
            _associatedObject = associatedObject;
        }

        public new WebPageItemScriptObject this[int index]
        {
            get { return (WebPageItemScriptObject)base[index]; }
        }

        public override string NameForScript
        {
            get { return string.Empty; }
        }

        private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IEnumerable<WebPageItem> associatedObject)
        {
            var spa = new ArrayList();

            foreach (var webPageItem in associatedObject)
            {
                // Construct receives the host and context shared by the whole collection; whatever
                // it returns is stored as it is, in enumeration order.
                spa.Add(WebPageItemScriptObject.Construct(host,scriptContext,webPageItem));
            }

            return spa;
        }

        public WebPageItemScriptObject GetItem(int index)
        {
            return this[index];
        }
    }
}
