/*
 * Presents a collection of web project folders to scripts as an indexed list. convertArray wraps
 * each folder in a SimplifiedWebProjectFolderScriptObject before the base constructor runs, and
 * the base collection keeps that list. This class has no typed indexer, so GetItem casts the entry
 * from the base indexer to WebProjectFolderScriptObject.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class WebProjectFolderCollectionScriptObject : BaseCollectionScriptObject
    {
        private readonly WebProjectFolderCollection _associatedObject;

        public WebProjectFolderCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebProjectFolderCollection associatedObject)
            : base(host,scriptContext,convertArray(host,scriptContext,associatedObject))
        {
            _associatedObject = associatedObject;
        }

        public override string NameForScript
        {
            get { return string.Empty; }
        }

        private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IEnumerable<WebProjectFolder> associatedObject)
        {
            var spa = new ArrayList();

            foreach (var webProjectFolder in associatedObject)
            {
                // Folders keep their enumeration order, so index n in scripts is the n-th folder
                // the collection yields.
                spa.Add(new SimplifiedWebProjectFolderScriptObject(host,scriptContext,webProjectFolder));
            }

            return spa;
        }

        public WebProjectFolderScriptObject GetItem(int index)
        {
            return (WebProjectFolderScriptObject)this[index];
        }
    }
}
