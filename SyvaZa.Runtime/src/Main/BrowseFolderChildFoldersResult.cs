using System.Collections.Generic;
using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// Returns the child folders of a remote folder.
    /// </summary>
    public class BrowseFolderChildFoldersResult : BaseResult
    {
        private readonly List<SingleBrowseFolderChildFoldersResult> _folders = new List<SingleBrowseFolderChildFoldersResult>();

        public IList<SingleBrowseFolderChildFoldersResult> Folders
        {
            get { return _folders; }
        }
    }

    /// <summary>
    /// One child folder.
    /// </summary>
    public class SingleBrowseFolderChildFoldersResult
    {
        public string FolderName { get; set; }
        public string FolderPath { get; set; }
        public bool HasChildFolders { get; set; }
    }
}
