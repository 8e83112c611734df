using System.Net;
using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Protocols.ProducerHostingProtocol
{
	public class ProducerHostingConfiguration : BasePublishingConfiguration
	{
		/// <summary>
		/// Expect100Continue defaults to true; set false to send request bodies without waiting for
		/// a 100 reply.
		/// </summary>
		public ProducerHostingConfiguration()
		{
			Expect100Continue = true;
		}

		/// <summary>
		/// API key authentication method.
		/// </summary>
		public string ApiKey
		{
			get;
			set;
		}

		/// <summary>
		/// Producer user's e-mail address authentication method.
		/// </summary>
		public string ProducerUserEMailAddress
		{
			get;
			set;
		}

		/// <summary>
		/// Producer user's password authentication method.
		/// </summary>
		public string ProducerUserPassword
		{
			get;
			set;
		}

		/// <summary>
		/// Expect 100-Continue
		/// </summary>
		public bool Expect100Continue
		{
			get;
			set;
		}

		/// <summary>
		/// Proxy to use
		/// </summary>
		public IWebProxy Proxy
		{
			get;
			set;
		}

		/// <summary>
		/// Producer hosting server web service URI.
		/// </summary>
		public string ServerWebServiceUri
		{
			get;
			set;
		}

		#region BasePublishingConfiguration Members

		///
		/// summary
		/// Get a value indicating whether the BasePublishingConfiguration derived type
		/// supports command execution on the target.
		/// /summary
		public override bool SupportsCommandExecution
		{
			// The capability flags tell callers which operations this protocol accepts.
			get { return true; }
		}

		///
		/// summary
		/// Get a value indicating whether the BasePublishingConfiguration derived type
		/// supports folder send operation.
		/// /summary
		public override bool SupportsSendFolderExecution
		{
			// Reports no folder send even though the engine implements DoSendFolder file by file.
			get { return false; }
		}

		/// <summary>
		/// Get a value indicating whether the BasePublishingConfiguration derived type
		/// supports file remove operation.
		/// </summary>
		public override bool SupportsFileRemovalExecution
		{
			get { return true; }
		}

		/// <summary>
		/// Get a value indicating whether the BasePublishingConfiguration derived type
		/// supports folder remove operation.
		/// </summary>
		public override bool SupportsFolderRemovalExecution
		{
			get { return true; }
		}

		/// <summary>
		/// Get a value indicating whether the BasePublishingConfiguration derived tpye
		/// supports downloading files and folders from server.
		/// </summary>
		public override bool SupportsDownloadingFromServer
		{
			get { return true; }
		}

		#endregion
	}
}
