/*
 * Gives scripts a simplified view of a web project folder on top of WebProjectFolderScriptObject.
 * RssFeeds asks the project's RSS manager for this folder's feed infos and wraps them in
 * RssWrapper. The attribute helpers read inherited attributes in the same way as the simplified
 * page object.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]    public class SimplifiedWebProjectFolderScriptObject : WebProjectFolderScriptObject
    {
        public SimplifiedWebProjectFolderScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebProjectFolder associatedObject)
            : base(host, scriptContext, associatedObject)
        {
        }

        /// <summary>
        /// Queries the RSS manager again on every read. The folder, the context page and the
        /// context store information are passed in from the script context.
        /// </summary>
        public IEnumerable RssFeeds
        {
            get
            {
                var col = AssociatedObject.WebProject.RssManager.GetAllFeedInfosForProjectFolder(AssociatedObject, RealScriptContext.ContextPage, RealScriptContext.ContextStoreInformation);
                return new RssWrapper(col);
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

        public bool IsAttributeEmpty(string name)
        {
            return !HasAttribute(name);
        }

        /// <summary>
        /// Exposes the feed collection only as a non-generic IEnumerable and hands enumeration to
        /// the wrapped collection. The fixed GUID gives the class a stable COM identity.
        /// </summary>
        [ComVisible(true)]
        [Guid("d4c6e4bd-25b6-460e-a023-d6ba4622fde4")]
        public class RssWrapper : IEnumerable
        {
            private readonly RssFeedInformationCollection _collection;

            public RssWrapper(RssFeedInformationCollection collection)
            {
                _collection = collection;
            }

            public IEnumerator GetEnumerator()
            {
                return _collection.GetEnumerator();
            }
        }
    }
}
