/*
 * Settings for publishing through a PHP web-service endpoint: an API key, the service URI, an
 * optional web proxy and the Expect 100-continue flag. Command execution and folder sends are
 * reported as unsupported.
 */
using System.Net;
using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Protocols.PhpFileTransferProtocol
{
	public class PhpFileTransferConfiguration : BasePublishingConfiguration
	{
		public PhpFileTransferConfiguration()
		{
			// ApiKey, Proxy and ServerWebServiceUri stay null until they are assigned.
			Expect100Continue = true; // default to modern defaults
		}

		public string ApiKey { get; set; }
		public bool Expect100Continue { get; set; }
		public IWebProxy Proxy { get; set; }
		public string ServerWebServiceUri { get; set; }

		#region Overrides of BasePublishingConfiguration

		public override bool SupportsCommandExecution
		{
			get { return false; }
		}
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
