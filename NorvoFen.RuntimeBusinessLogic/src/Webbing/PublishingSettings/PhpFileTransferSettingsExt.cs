/*
 * Keeps a project's settings for PHP file transfer publishing: the API key, whether the server
 * package was created, the Expect100Continue flag and an optional web proxy. Load reads these from
 * child elements of an XML node, and Store appends the same elements to a given element. The proxy
 * is turned into a string and back through WebProxySerializator. Clone makes a new instance for
 * the same project and copies all four values with CopyFrom.
 */
using System;
using System.Net;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Http;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings
{
	public class PhpFileTransferSettingsExt : ICloneable
	{
		#region Private

		readonly WebProject _webProject;
		bool _didCreateServerPackage;
		string _apiKey;

		IWebProxy _webProxy;

		/// <summary>
		/// Defaults to true until Load or the setter changes it.
		/// </summary>
		bool _expect100Continue = true;
		#endregion Private

		#region Constructor

		public PhpFileTransferSettingsExt(WebProject webProject)
		{
			this._webProject = webProject;
		}

		#endregion Constructor
		#region Properties
		public IWebProxy WebProxy
		{
			get { return this._webProxy; }
			private set { this._webProxy = value; }
		}
		public bool Expect100Continue
		{
			get
			{
				return this._expect100Continue;
			}
			set
			{
				this._expect100Continue = value;
			}
		}

		public bool DidCreateServerPackage
		{
			get
			{
				return this._didCreateServerPackage;
			}
			set
			{
				this._didCreateServerPackage = value;
			}
		}

		public string ApiKey
		{
			get { return this._apiKey; }
			set { this._apiKey = value; }
		}

		#endregion Properties
		#region TransferEngineExtensions

		public object Clone()
		{
			// The clone shares the same WebProject and, because CopyFrom assigns the reference,
			// the same proxy object.
			var clone = new PhpFileTransferSettingsExt(_webProject);
			clone.CopyFrom(this);
			return clone;
		}

		public void Load(XmlNode node)
		{
			// The hash code in the log lines tells messages from different instances apart.
			LogCentral.Current.LogInfo(string.Format(
				"[HC {0}]. Loading PhpFileTransferSettingsExt for publishing server.",
				GetHashCode()));
			bool expect;
			// Missing elements fall back to defaults: true for both flags and an empty string for
			// the key.
			XmlHelper.ReadNode(out expect, node.SelectSingleNode("expect100Continue"), true);
			Expect100Continue = expect;
			bool dids;
			XmlHelper.ReadNode(out dids, node.SelectSingleNode("didCreateServerPackage"), true);
			DidCreateServerPackage = dids;
			string apiKey;
			XmlHelper.ReadNode(out apiKey, node.SelectSingleNode("apiKey"), string.Empty);
			ApiKey = apiKey;
			string wpSer;
			XmlHelper.ReadNode(out wpSer, node.SelectSingleNode("webProxy"));
			// Anything that does not deserialize to a WebProxySerializator leaves the proxy null.
			var wpSerDes = StringHelper.DeserializeFromString(wpSer) as WebProxySerializator;
			this._webProxy = wpSerDes == null ? null : wpSerDes.WebProxy;

			LogCentral.Current.LogInfo(string.Format(
				"[HC {0}]. Finished loading PhpFileTransferSettingsExt.",
				GetHashCode()));
		}

		public void Store(XmlElement element)
		{
			var le = LogCentral.Current;
			le.LogInfo(
				string.Format("[HC {0}]. Storing PhpFileTransferSettingsExt for current publishing server.",
				GetHashCode()));
			var own = element.OwnerDocument;
			// Without an owner document nothing is written, but both log lines still run.
			if (own != null)
			{
				var expect = own.CreateElement("expect100Continue");
				element.AppendChild(expect);
				// bool.ToString writes "True" or "False", which Load reads back.
				expect.InnerText = Expect100Continue.ToString();

				var dids = own.CreateElement("didCreateServerPackage");
				element.AppendChild(dids);
				dids.InnerText = DidCreateServerPackage.ToString();

				var apiKey = own.CreateElement("apiKey");
				element.AppendChild(apiKey);
				apiKey.InnerText = ApiKey;

				var wp = own.CreateElement("webProxy");
				element.AppendChild(wp);
				// Only a WebProxy instance is passed on; any other IWebProxy implementation
				// reaches the serializator as null.
				wp.InnerText = StringHelper.SerializeToString(new WebProxySerializator(this._webProxy as WebProxy));
			}

			le.LogInfo(
				string.Format("[HC {0}]. Finished storing PhpFileTransferSettingsExt.",
				GetHashCode()));
		}

		public void SetProxySettings(IWebProxy webProxy)
		{
			// The WebProxy setter is private, so outside code sets the proxy only through this
			// method, Load or Clone.
			this.WebProxy = webProxy;
		}


		protected void CopyFrom(PhpFileTransferSettingsExt source)
		{
			this.ApiKey = source.ApiKey;
			this.WebProxy = source.WebProxy;

			this.Expect100Continue = source.Expect100Continue;
			this.DidCreateServerPackage = source.DidCreateServerPackage;
		}


		#endregion TransferEngineExtensions
	}
}
