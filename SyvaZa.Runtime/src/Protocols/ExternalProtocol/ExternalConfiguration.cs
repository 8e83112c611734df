using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Protocols.ExternalProtocol
{
    /// <summary>
    /// External program configuration: one program start per kind of operation.
    /// </summary>
    public class ExternalConfiguration : BasePublishingConfiguration
    {
        /// <summary>
        /// Determines whether to run the programs under the configured Windows account.
        /// </summary>
        public bool UseImpersonation { get; set; }

        public ExternalProcessStartConfiguration SendFileCommand { get; set; }
        public ExternalProcessStartConfiguration SendFolderCommand { get; set; }
        public ExternalProcessStartConfiguration RemoveFileCommand { get; set; }
        public ExternalProcessStartConfiguration RemoveFolderCommand { get; set; }

        public override bool SupportsCommandExecution
        {
            get { return false; }
        }

        public override bool SupportsSendFolderExecution
        {
            get { return SendFolderCommand != null; }
        }

        public override bool SupportsFileRemovalExecution
        {
            get { return RemoveFileCommand != null; }
        }

        public override bool SupportsFolderRemovalExecution
        {
            get { return RemoveFolderCommand != null; }
        }

        public override bool SupportsDownloadingFromServer
        {
            get { return false; }
        }
    }
}
