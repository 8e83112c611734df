using System.Collections.Generic;

namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// If you want to download some files, you can use this object.
    /// </summary>
    public class DownloadFileInformation : BaseInformation
    {
        private readonly List<SingleDownloadFileInformation> _files = new List<SingleDownloadFileInformation>();

        public IList<SingleDownloadFileInformation> Files
        {
            get { return _files; }
        }
    }

    /// <summary>
    /// Describes a single file that should be downloaded into a local folder.
    /// </summary>
    public class SingleDownloadFileInformation
    {
        public string RemoteFilePath { get; set; }
        public string LocalFolderPath { get; set; }
    }
}
