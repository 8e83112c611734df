/*
 * Exposes a feed's name and URL to scripts, reading them from the wrapped RssFeedInformation on
 * each access rather than copying them.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public sealed class RssFeedInformationScriptObject : BaseScriptObject
    {
        private readonly RssFeedInformation _associatedObject;

        internal RssFeedInformationScriptObject(RenderingContext renderingContext, RssFeedInformation associatedObject) : base(renderingContext)
        {
            _associatedObject = associatedObject;
        }

        public string name => _associatedObject.RssFeedName;
        public string url => _associatedObject.RssFeedUrl;
    }
}
