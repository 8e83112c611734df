using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Protocols.ScpProtocol
{
	/// <summary>
	/// The SCP configuration.
	/// </summary>
	public class ScpConfiguration : BaseFtpConfiguration
	{
		#region BasePublishingConfiguration Members

		public override bool SupportsCommandExecution
		{
			// Commands cannot run over this transport.
			get { return false; }
		}

		public override bool SupportsSendFolderExecution
		{
			get { return false; }
		}

		/// <summary>
		/// We cannot remove files.
		/// </summary>
		public override bool SupportsFileRemovalExecution
		{
			get { return false; }
		}

		/// <summary>
		/// We cannot remove folders.
		/// </summary>
		public override bool SupportsFolderRemovalExecution
		{
			get { return false; }
		}

		/// <summary>
		/// We cannot download.
		/// </summary>
		public override bool SupportsDownloadingFromServer
		{
			// Callers must not attempt downloads with this configuration.
			get { return false; }
		}

		#endregion
	}
}
