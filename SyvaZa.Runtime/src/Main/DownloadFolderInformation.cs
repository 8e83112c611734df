using System.Collections.Generic;

namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// If you want to download some folders, you can use this object.
    /// </summary>
    public class DownloadFolderInformation : BaseInformation
    {
        private readonly List<SingleDownloadFolderInformation> _folders = new List<SingleDownloadFolderInformation>();

        public IList<SingleDownloadFolderInformation> Folders
        {
            get { return _folders; }
        }
    }

    /// <summary>
    /// Describes a single remote folder whose contents should be downloaded into a local folder.
    /// </summary>
    public class SingleDownloadFolderInformation
    {
        public string RemoteFolderPath { get; set; }
        public string LocalFolderPath { get; set; }
    }
}
