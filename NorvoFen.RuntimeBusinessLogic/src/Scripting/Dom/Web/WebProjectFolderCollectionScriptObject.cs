/*
 * Exposes a web project folder collection to scripts as a COM-visible collection object. While the
 * base constructor runs, each folder is wrapped in a SimplifiedWebProjectFolderScriptObject, in
 * enumeration order, and the list is handed to the base collection. The original collection is
 * kept as well.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class WebProjectFolderCollectionScriptObject : BaseCollectionScriptObject
    {
        #region Private Fields

        private readonly WebProjectFolderCollection _associatedObject;

        #endregion

        public WebProjectFolderCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebProjectFolderCollection associatedObject)
            : base(host, scriptContext, convertArray(host, scriptContext, associatedObject))
        {
            _associatedObject = associatedObject;
        }

        public override string NameForScript
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Static because it runs as a base-constructor argument, before _associatedObject is
        /// assigned. A null collection throws at the foreach.
        /// </summary>
        private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext runtimeScriptContext, IEnumerable<WebProjectFolder> associatedObject)
        {
            ArrayList theList = new ArrayList();
            foreach (WebProjectFolder webProjectFolder in associatedObject)
            {
                theList.Add(new SimplifiedWebProjectFolderScriptObject(host, runtimeScriptContext, webProjectFolder));
            }
            
            return theList;
        }

        /// <summary>
        /// Reads from the list built by convertArray through the base indexer, which handles the
        /// range of the index, and casts the element to WebProjectFolderScriptObject.
        /// </summary>
        public WebProjectFolderScriptObject GetItem(int index)
        {
            return (WebProjectFolderScriptObject)this[index];
        }            
    }
}
