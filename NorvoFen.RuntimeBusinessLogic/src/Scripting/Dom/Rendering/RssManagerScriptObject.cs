/*
 * Exposes the RSS manager to scripts as RssManager. Its properties pass through to the wrapped
 * RssManager, and scripts can also write LatestBuildDate. The two query methods unwrap their
 * script-object arguments, add the script context's store information and wrap the resulting
 * collection for the script.
 */
using System;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Rendering
{
    [ComVisible(true)]
    public class RssManagerScriptObject : BaseScriptObject
    {
        private readonly RssManager _associatedObject;

        public RssManagerScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, RssManager associatedObject) : base(host, scriptContext)
        {
            _associatedObject = associatedObject;
        }

        public bool NeedGenerateRss
        {
            get { return _associatedObject.NeedGenerateRss; }
        }

        public DateTime LatestBuildDate
        {
            get { return _associatedObject.LatestBuildDate; }
            // A value set by a script is written straight to the wrapped manager.
            set { _associatedObject.LatestBuildDate = value; }
        }

        public override string NameForScript
        {
            get
            {
                return "RssManager";
            }
        }

        public RssFeedInformationCollectionScriptObject GetAllFeedInfos(WebPageScriptObject scopePage)
        {
            // scopePage must not be null, since its AssociatedObject is read before the call; the
            // result is wrapped in a new collection script object.
            return new RssFeedInformationCollectionScriptObject(Host, RealScriptContext, _associatedObject.GetAllFeedInfos(scopePage.AssociatedObject, RealScriptContext.ContextStoreInformation));
        }

        public RssFeedInformationCollectionScriptObject GetAllFeedInfosForProjectFolder(WebProjectFolderScriptObject projectFolder, WebPageScriptObject scopePage)
        {
            // Both arguments must be non-null; the folder and the page are unwrapped to their
            // associated objects before the manager is queried.
            return new RssFeedInformationCollectionScriptObject(Host, RealScriptContext, _associatedObject.GetAllFeedInfosForProjectFolder(projectFolder.AssociatedObject, scopePage.AssociatedObject, RealScriptContext.ContextStoreInformation));
        }
    }
}
