using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Main
{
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
