using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Protocols.FileProtocol
{
    /// <summary>
    /// File configuration
    /// </summary>
    public class FileConfiguration : BasePublishingConfiguration
    {
        /// <summary>
        /// Remote path name
        /// </summary>
        public string RemoteName { get; set; }

        /// <summary>
        /// Determines whether to use MS Windows impersonation
        /// </summary>
        public bool UseImpersonation { get; set; }

        /// <summary>
        /// Server folder
        /// </summary>
        public string ServerFolder { get; set; }

        /// <summary>
        /// The capability flags below tell callers which operations this file protocol allows.
        /// </summary>
        public override bool SupportsCommandExecution
        {
            // Free-form commands are not offered for file publishing.
            get { return false; }
        }

        public override bool SupportsSendFolderExecution
        {
            get { return false; }
        }

        public override bool SupportsFileRemovalExecution
        {
            // Removing remote files is supported.
            get { return true; }
        }

        public override bool SupportsFolderRemovalExecution
        {
            // Removing remote folders is supported as well.
            get { return true; }
        }

        public override bool SupportsDownloadingFromServer
        {
            // Downloading from the server is not offered.
            get { return false; }
        }
    }
}
