/*
 * Exposes one RSS feed entry to scripts as RssFeedInformation. The two page properties wrap the
 * entry's pages in a new SimplifiedWebPageScriptObject on every read, typed as
 * WebPageScriptObject. The URL, file path and name properties return the entry's values unchanged.
 */
using System.Runtime.InteropServices;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Rendering
{
    [ComVisible(true)]
    public class RssFeedInformationScriptObject : BaseScriptObject
    {
        private readonly RssFeedInformation _associatedObject;

        public RssFeedInformationScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, RssFeedInformation associatedObject) : base(host, scriptContext)
        {
            _associatedObject = associatedObject;
        }

        /// <summary>
        /// Each read creates a new wrapper, so two reads do not return the same object; PageFrom
        /// below works the same way.
        /// </summary>
        public WebPageScriptObject ScopePage
        {
            get
            {
                return new SimplifiedWebPageScriptObject(Host, RealScriptContext, _associatedObject.ScopePage);
            }
        }

        public WebPageScriptObject PageFrom
        {
            get
            {
                return new SimplifiedWebPageScriptObject(Host, RealScriptContext, _associatedObject.PageFrom);
            }
        }

        public string RssFileUrl
        {
            get
            {
                return _associatedObject.RssFileUrl;
            }
        }

        /// <summary>
        /// The file information object itself is handed to scripts, not a path string.
        /// </summary>
        public ZlpFileInfo RssFilePath
        {
            get
            {
                return _associatedObject.RssFilePath;
            }
        }

        public string RssFeedName
        {
            get
            {
                return _associatedObject.RssFeedName;
            }
        }

        public string RssFeedUrl
        {
            get
            {
                return _associatedObject.RssFeedUrl;
            }
        }

        public override string NameForScript
        {
            get { return "RssFeedInformation"; }
        }
    }
}
