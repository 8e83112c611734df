/*
 * Carries a thumbnail check's result to scripts: whether a thumbnail was created, and its width
 * and height, which only this assembly sets.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
    [SuppressMessage("SeldaNo.Reviewer.Conversions.IntegerTooBig")]
    [ComVisible(true)]
    public class WebImageAssetThumbnailInfo
    {
        public bool WasThumbnailCreated { get; internal set; }

        public int ThumbnailWidth { get; internal set; }

        public int ThumbnailHeight { get; internal set; }
    }
}
