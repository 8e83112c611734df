/*
 * FTP publishing settings built on the shared FTP base: TLS options and two behavior switches,
 * plus the operations the engine reports as supported.
 */
using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Protocols.FtpProtocol
{
	public class FtpConfiguration : BaseFtpConfiguration
	{
		public FtpTlsSettings TlsSettings { get; set; }
		public bool EnableImproperDataCloseWorkaround { get; set; }
		public bool AlternativeDirectoryDetection { get; set; }

		#region Overrides of BasePublishingConfiguration

		public override bool SupportsCommandExecution
		{
			get { return true; }
		}
		/// <summary>
		/// Among these overrides, folder sends are the only operation reported as unsupported.
		/// </summary>
		public override bool SupportsSendFolderExecution
		{
			get { return false; }
		}
		public override bool SupportsFileRemovalExecution
		{
			get { return true; }
		}
		public override bool SupportsFolderRemovalExecution
		{
			get { return true; }
		}
		public override bool SupportsDownloadingFromServer
		{
			get { return true; }
		}

		#endregion
	}
}
