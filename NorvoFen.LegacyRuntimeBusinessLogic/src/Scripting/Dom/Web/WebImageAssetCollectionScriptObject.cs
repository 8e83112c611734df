/*
 * Presents an image asset collection to scripts as an indexed list of WebImageAssetScriptObject
 * wrappers. The static convertArray runs before the base constructor and wraps each image asset
 * once, and the base collection holds the resulting list. The typed indexer and GetItem cast
 * entries back out of that base list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class WebImageAssetCollectionScriptObject : BaseCollectionScriptObject
    {
        private readonly WebImageAssetCollection _associatedObject;

        public WebImageAssetCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebImageAssetCollection associatedObject)
            : base(host, scriptContext, convertArray(host,scriptContext,associatedObject))
        {
            _associatedObject = associatedObject;
        }

        public new WebImageAssetScriptObject this[int index]
        {
            get { return (WebImageAssetScriptObject)base[index]; }
        }

        public override string NameForScript
        {
            get { return string.Empty; }
        }

        private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IEnumerable<WebImageAsset> associatedObject)
        {
            var spa = new ArrayList();

            // The list follows the source's enumeration order, so index 0 is the first asset the
            // collection yields.
            foreach (var webPage in associatedObject)
            {
                spa.Add(new WebImageAssetScriptObject(host, scriptContext, webPage));
            }

            return spa;
        }

        public WebImageAssetScriptObject GetItem(int index)
        {
            return this[index];
        }
    }
}
