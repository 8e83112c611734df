/*
 * Extends the shared FTP configuration for SFTP: it reports file and folder removal as supported
 * and command execution, folder sending and downloading as unsupported, and carries an optional
 * private key.
 */
using SyvaZa.Runtime.Configuration;
using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Protocols.SftpProtocol
{
	public class SftpConfiguration : BaseFtpConfiguration
	{
		#region Public Properties

		public SftpSshSettings SftpSshSettings { get; set; }

		public override bool SupportsCommandExecution
		{
			get
			{
				return false;
			}
		}

		public override bool SupportsSendFolderExecution
		{
			get
			{
				return false;
			}
		}

		public override bool SupportsFileRemovalExecution
		{
			get
			{
				return true;
			}
		}

		public override bool SupportsFolderRemovalExecution
		{
			get
			{
				return true;
			}
		}

		public override bool SupportsDownloadingFromServer
		{
			get { return false; }
		}

		/// <summary>
		/// When set, SftpEngine logs in with this key instead of the password.
		/// </summary>
		public ZetaSshPrivateKey SshPrivateKey { get; set; }

		#endregion
	}
}
