using System;
using System.Net;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Http;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings
{
	/// <summary>
	/// The account of a publishing server on the vendor's hosting: user name, password (held and
	/// written encrypted), the desired subdomain, proxy and Expect100Continue; stored as child
	/// elements of the server's "producerHostingSettings" element, like PhpFileTransferSettingsExt.
	/// </summary>
	public class ProducerHostingSettingsExt : ICloneable
	{
		readonly WebProject _webProject;
		string _encryptedPassword = string.Empty;

		public ProducerHostingSettingsExt(WebProject webProject)
		{
			this._webProject = webProject;
		}

		public string UserName { get; set; }

		public string Password
		{
			get { return string.IsNullOrEmpty(_encryptedPassword) ? string.Empty : StringHelper.DecryptString(_encryptedPassword, false); }
			set { _encryptedPassword = string.IsNullOrEmpty(value) ? string.Empty : StringHelper.EncryptString(value); }
		}

		public string DesiredSubdomain { get; set; }

		public IWebProxy WebProxy { get; private set; }

		public bool Expect100Continue { get; set; } = true;

		public object Clone()
		{
			return new ProducerHostingSettingsExt(_webProject)
			{
				UserName = UserName,
				_encryptedPassword = _encryptedPassword,
				DesiredSubdomain = DesiredSubdomain,
				WebProxy = WebProxy,
				Expect100Continue = Expect100Continue
			};
		}

		public void Load(XmlNode node)
		{
			string userName;
			XmlHelper.ReadNode(out userName, node.SelectSingleNode("userName"), string.Empty);
			UserName = userName;
			XmlHelper.ReadNode(out _encryptedPassword, node.SelectSingleNode("password"), string.Empty);
			string desiredSubdomain;
			XmlHelper.ReadNode(out desiredSubdomain, node.SelectSingleNode("desiredSubdomain"), string.Empty);
			DesiredSubdomain = desiredSubdomain;
			bool expect;
			XmlHelper.ReadNode(out expect, node.SelectSingleNode("expect100Continue"), true);
			Expect100Continue = expect;
			string wpSer;
			XmlHelper.ReadNode(out wpSer, node.SelectSingleNode("webProxy"));
			var wpSerDes = StringHelper.DeserializeFromString(wpSer) as WebProxySerializator;
			WebProxy = wpSerDes == null ? null : wpSerDes.WebProxy;
		}

		public void Store(XmlElement element)
		{
			var own = element.OwnerDocument;
			if (own == null)
			{
				return;
			}

			appendChild(element, "userName", UserName);
			appendChild(element, "password", _encryptedPassword);
			appendChild(element, "desiredSubdomain", DesiredSubdomain);
			appendChild(element, "expect100Continue", Expect100Continue.ToString());
			appendChild(element, "webProxy", StringHelper.SerializeToString(new WebProxySerializator(WebProxy as WebProxy)));
		}

		static void appendChild(XmlElement element, string name, string text)
		{
			var child = element.OwnerDocument.CreateElement(name);
			child.InnerText = text ?? string.Empty;
			element.AppendChild(child);
		}
	}
}
