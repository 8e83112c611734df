using System.Collections.Generic;
using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// If you want to send some folders with all their contents, you can use this object.
    /// </summary>
    public class SendFolderInformation : BaseInformation
    {
        private readonly List<SingleSendFolderInformation> _folders = new List<SingleSendFolderInformation>();

        public IList<SingleSendFolderInformation> Folders
        {
            get { return _folders; }
        }

        /// <summary>
        /// Whether files that exist remotely are overwritten (the default) or skipped.
        /// </summary>
        public bool OverwriteExisting { get; set; } = true;
    }

    /// <summary>
    /// Describes a single folder that should be sent.
    /// </summary>
    public class SingleSendFolderInformation
    {
        /// <summary>
        /// Absolute local folder path, must lie in <see cref="BaseInformation.LocalRootPath"/>
        /// </summary>
        public string LocalFolderPath { get; set; }
        /// <summary>
        /// Remote folder, can be relative (to <see cref="BaseInformation.RemoteTmpPath"/>) or absolute (for example '/var/www').
        /// </summary>
        public string RemoteFolderPath { get; set; }
    }

    /// <summary>
    /// Returns the result of sending a folder.
    /// </summary>
    public class SendFolderResult : BaseResult
    {
    }
}
