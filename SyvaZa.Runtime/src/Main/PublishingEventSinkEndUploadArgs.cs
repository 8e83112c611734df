using System;
using ZetaLongPaths;

namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// These <see cref="EventArgs"/> are passed when the upload of a single file has ended.
    /// </summary>
    public class PublishingEventSinkEndUploadArgs : EventArgs
    {
        public ZlpFileInfo LocalFilePath { get; set; }
        public string RemoteFolder { get; set; }
        public string RemoteFilePath { get; set; }
        public int FileSize { get; set; }
        public TimeSpan TransferDuration { get; set; }
    }
}
