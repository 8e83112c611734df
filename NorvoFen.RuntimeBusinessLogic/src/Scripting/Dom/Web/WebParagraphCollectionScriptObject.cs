/*
 * Defines two script-visible collections, one of paragraph columns and one of paragraphs. Each
 * wraps every item of an underlying collection in its script object before handing the list to
 * BaseCollectionScriptObject. The list is built once at construction, and the typed getters cast
 * elements back on read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class WebParagraphColumnCollectionScriptObject : BaseCollectionScriptObject
    {
        /// <summary>
        /// convertArray runs before the base constructor, so the base type check sees
        /// WebParagraphColumnScriptObject items, which derive from BaseScriptObject.
        /// </summary>
        public WebParagraphColumnCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext,
                                                        WebParagraphColumnCollection associatedObject):
            base(host, scriptContext, convertArray(host, scriptContext, associatedObject))
        {
            _associatedObject = associatedObject;
        }

        /// <summary>
        /// Hides the ArrayList indexer with a read-only typed one. An index outside 0 to Count-1
        /// throws as ArrayList does.
        /// </summary>
        public WebParagraphColumnScriptObject this[int index]
        {
            get { return (WebParagraphColumnScriptObject) base[index]; }
        }

        private readonly WebParagraphColumnCollection _associatedObject;

        public override string NameForScript
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Wraps each column in order with the same host and context. An empty input gives an empty
        /// list, which the base constructor accepts without a type check.
        /// </summary>
        private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext,
                                          IEnumerable<WebParagraphColumn> associatedObject)
        {
            var newList = new ArrayList();
            foreach (var webParagraphColumn in associatedObject)
            {
                newList.Add(new WebParagraphColumnScriptObject(host, scriptContext, webParagraphColumn));
            }
            return newList;
        }

        /// <summary>
        /// Same typed lookup as the indexer, exposed as a method.
        /// </summary>
        public WebParagraphColumnScriptObject GetItem(int index)
        {
            return (WebParagraphColumnScriptObject) base[index];
        }
    }

    [ComVisible(true)]
    public class WebParagraphCollectionScriptObject : BaseCollectionScriptObject
    {
        /// <summary>
        /// Same conversion as the column collection: each paragraph becomes a
        /// WebParagraphScriptObject before the base constructor checks the first item.
        /// </summary>
        public WebParagraphCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext,
                                                  WebParagraphCollection associatedObject):
            base(host, scriptContext, convertArray(host, scriptContext, associatedObject))
        {
            _associatedObject = associatedObject;
        }

        public WebParagraphScriptObject this[int index]
        {
            get { return (WebParagraphScriptObject) base[index]; }
        }

        private readonly WebParagraphCollection _associatedObject;

        public override string NameForScript
        {
            get { return string.Empty; }
        }

        private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext,
                                          IEnumerable<WebParagraph> associatedObject)
        {
            var newList = new ArrayList();
            foreach (var webParagraph in associatedObject)
            {
                newList.Add(new WebParagraphScriptObject(host, scriptContext, webParagraph));
            }
            return newList;
        }

        public WebParagraphScriptObject GetItem(int index)
        {
            return (WebParagraphScriptObject)base[index];
        }
    }

}
