/*
 * Presents a web page collection to scripts as an indexed list of page wrappers. Before the base
 * constructor runs, convertArray wraps each page in a SimplifiedWebPageScriptObject, and that list
 * becomes the base collection's content. Reads through the indexer or GetItem cast the stored
 * entry to WebPageScriptObject.
 */
using System.Collections;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class WebPageCollectionScriptObject : BaseCollectionScriptObject
    {
        private readonly WebPageCollection _associatedObject;

        public WebPageCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebPageCollection associatedObject)
            : base(host, scriptContext, convertArray(host,scriptContext,associatedObject))
        {
            _associatedObject = associatedObject;
        }

        public new WebPageScriptObject this[int index]
        {
            get { return (WebPageScriptObject)base[index]; }
        }

        public override string NameForScript
        {
            get { return string.Empty; }
        }

        private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext,IEnumerable<WebPage> associatedObject)
        {
            var spa = new ArrayList();
            
            foreach (var webPage in associatedObject)
            {
                // Each page gets its own wrapper, sharing the host and script context passed to
                // the collection.
                spa.Add(new SimplifiedWebPageScriptObject(host, scriptContext, webPage));
            }

            return spa;
        }

        /// <summary>
        /// Returns exactly what the typed indexer returns for the same index.
        /// </summary>
        public WebPageScriptObject GetItem(int index)
        {
            return this[index];
        }
    }
}
