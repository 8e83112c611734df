// Missing class of this part, written from its callers: the project's publishing servers, kept as XML in the dynamic setting "publishingSettings" (<settings><server .../></settings>, the shape the upgrade step to version 151 writes).
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings
{
	public class WebProjectSettingsPublishing
	{
		private const string SettingName = "publishingSettings";
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly WebProject _webProject;
		private readonly List<WebPublishingServer> _servers = new List<WebPublishingServer>();

		public WebProjectSettingsPublishing(IRuntimeBusinessLogicHost host, WebProject webProject)
		{
			_host = host;
			_webProject = webProject;
		}

		/// <summary>
		/// The server marked primary in older settings, else the first one; null without servers.
		/// </summary>
		public WebPublishingServer PrimaryPublishingServer => _servers.FirstOrDefault(s => s.LegacyIsPrimary) ?? _servers.FirstOrDefault();

		/// <summary>
		/// Older projects kept several servers; only the primary one stays.
		/// </summary>
		public void LegacyDeleteNonPrimaryPublishingServers()
		{
			var primary = PrimaryPublishingServer;
			_servers.RemoveAll(s => s != primary);
		}

		public void RemovePublishingServerByID(int id)
		{
			_servers.RemoveAll(s => s.ID == id);
		}

		public void ClearPublishingServer()
		{
			_servers.Clear();
		}

		public WebProjectSettingsPublishing Clone(WebProject webProject)
		{
			var clone = new WebProjectSettingsPublishing(_host, webProject);
			clone._servers.AddRange(_servers);
			return clone;
		}

		public void Load()
		{
			_servers.Clear();
			var nodes = WebProjectSettingsXml.Read(_webProject, SettingName)?.SelectNodes("server");
			if (nodes == null)
				return;
			foreach (XmlNode node in nodes)
			{
				var server = new WebPublishingServer(_host, _webProject);
				server.Load(node);
				_servers.Add(server);
			}
		}

		public void Store()
		{
			WebProjectSettingsXml.Write(_webProject, SettingName, root =>
			{
				foreach (var server in _servers)
				{
					var element = root.OwnerDocument.CreateElement("server");
					server.Store(element);
					root.AppendChild(element);
				}
			});
		}
	}
}
