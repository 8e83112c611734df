/*
 * Adds a list of the folder's RSS feeds and the same inherited-attribute checks used for pages to
 * the project folder script object. RssFeeds asks the project's RSS manager for the folder's feed
 * infos, scoped by the script context's page and store information, and wraps them in RssWrapper.
 * The attribute checks all call GetInheritedAttribute and differ only in how they judge the value.
 */
using System.Collections;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Common;


namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible (true)]
    public class SimplifiedWebProjectFolderScriptObject : WebProjectFolderScriptObject
    {
        /// <summary>
        /// Gives COM script the feed collection as a plain IEnumerable. It keeps the collection it
        /// was given and adds only enumeration.
        /// </summary>
        [ComVisible (true), Guid ("D4C6E4BD-25B6-460E-A023-D6BA4622FDE4")]
        public class RssWrapper : IEnumerable
        {
            #region IEnumerable Members

            public IEnumerator GetEnumerator ()
            {
                return _collection.GetEnumerator ();
            }

            #endregion

            private readonly RssFeedInformationCollection _collection;

            public RssWrapper (RssFeedInformationCollection collection)
            {
                _collection = collection;
            }
        }

        public SimplifiedWebProjectFolderScriptObject (IRuntimeBusinessLogicHost host, ScriptContext scriptContext,
                                                       WebProjectFolder associatedObject)
            : base (host, scriptContext, associatedObject)
        {
        }

        public IEnumerable RssFeeds
        {
            get
            {
                // The feeds are looked up again on every read of this property, so each read
                // queries the RSS manager.
                RssFeedInformationCollection feedInfos =
                    AssociatedObject.WebProject.RssManager.GetAllFeedInfosForProjectFolder (AssociatedObject,
                                                                                             RealScriptContext.
                                                                                                 ContextPage,
                                                                                             RealScriptContext.
                                                                                                 ContextStoreInformation);
                return new RssWrapper (feedInfos);
            }
        }
        public bool IsAttributeTrue(string name)
        {
            WebAttributeScriptObject a = base.GetInheritedAttribute(name);
            // True only when the attribute exists and its value converts to true through
            // ConvertHelper.ToBoolean.
            return ((a != null) && ConvertHelper.ToBoolean(a.Value));
        }

        public bool HasAttribute(string name)
        {
            WebAttributeScriptObject a = base.GetInheritedAttribute(name);
            // Values that are only whitespace count as missing, so IsAttributeEmpty also returns
            // true for them.
            return ((a != null) && !string.IsNullOrWhiteSpace(a.Value));
        }

        public bool IsAttributeEmpty(string name)
        {
            return !this.HasAttribute(name);
        }
    }
}
