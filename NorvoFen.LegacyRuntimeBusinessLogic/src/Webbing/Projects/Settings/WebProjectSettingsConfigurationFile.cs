// Missing class of this part, written from its callers (and the reading of 010's and 014's copies): a project's settings file (.zpweb).
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings
{
	/// <summary>
	/// Settings read from a project's XML settings file. A missing file is allowed and leaves every
	/// value null.
	/// </summary>
	public class WebProjectSettingsConfigurationFile
	{
		public const string LegacyV10FixConfigurationFileName = "web.producer";
		public const string FixConfigurationFileExtension = ".zpweb";

		private string _version;
		private string _alternativeConnectionString;
		private string _alternativeConnectionStringProviderName;
		private string _useConnectionPoolGuard;

		public WebProjectSettingsConfigurationFile(WebProject project, string configFilePath)
		{
			ConfigFilePath = configFilePath;
			if (ZlpIOHelper.FileExists(configFilePath))
				readFromXml(XmlHelper.LoadXmlDocumentFromFile(configFilePath));
		}

		public string ConfigFilePath { get; }

		public bool IsValid { get; private set; }

		/// <summary>
		/// The program version the project was last saved with ("14.0").
		/// </summary>
		public string Version
		{
			get { return _version; }
			set { _version = value; }
		}

		public string AlternativeTitle { get; internal set; }

		/// <summary>
		/// Null when no connection string is stored: the project then uses its database file.
		/// </summary>
		public SmartConnectionString AlternativeConnectionString
		{
			get
			{
				if (string.IsNullOrEmpty(_alternativeConnectionString)) return null;
				return new SmartConnectionString(_alternativeConnectionString, _alternativeConnectionStringProviderName);
			}
		}

		public string RawAlternativeConnectionString
		{
			set { _alternativeConnectionString = value; }
		}

		public string AlternativeConnectionStringProviderName
		{
			set { _alternativeConnectionStringProviderName = value; }
		}

		public ConnectionPoolGuardUsage UseConnectionPoolGuard
		{
			get
			{
				if (string.IsNullOrEmpty(_useConnectionPoolGuard)) return ConnectionPoolGuardUsage.Default;
				return ConvertHelper.ToBoolean(_useConnectionPoolGuard) ? ConnectionPoolGuardUsage.True : ConnectionPoolGuardUsage.False;
			}
			set
			{
				_useConnectionPoolGuard = value == ConnectionPoolGuardUsage.Default ? null : (value == ConnectionPoolGuardUsage.True).ToString().ToLowerInvariant();
			}
		}

		/// <summary>
		/// The copy that a project's clone gets; the values don't depend on the project.
		/// </summary>
		public WebProjectSettingsConfigurationFile Clone(WebProject project)
		{
			return (WebProjectSettingsConfigurationFile)MemberwiseClone();
		}

		/// <summary>
		/// Writes the values to the file, keeping the rest of an existing file.
		/// </summary>
		public void Store()
		{
			XmlDocument doc;
			if (ZlpIOHelper.FileExists(ConfigFilePath))
				doc = XmlHelper.LoadXmlDocumentFromFile(ConfigFilePath);
			else
			{
				doc = new XmlDocument();
				doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
			}

			var node = doc.SelectSingleNode("/norvoFen/webProject/configuration") ?? doc.SelectSingleNode("/norvoFen/configuration");
			if (node == null)
			{
				var root = doc.SelectSingleNode("/norvoFen") ?? doc.AppendChild(doc.CreateElement("norvoFen"));
				var webProject = root.SelectSingleNode("webProject") ?? root.AppendChild(doc.CreateElement("webProject"));
				node = webProject.AppendChild(doc.CreateElement("configuration"));
			}

			var element = (XmlElement)node;
			setAttribute(element, "version", _version);
			setAttribute(element, "alternativeTitle", AlternativeTitle);
			setAttribute(element, "alternativeConnectionString", _alternativeConnectionString);
			setAttribute(element, "alternativeConnectionStringProviderName", _alternativeConnectionStringProviderName);
			setAttribute(element, "useConnectionPoolGuard", _useConnectionPoolGuard);
			doc.Save(ConfigFilePath);
			IsValid = true;
		}

		private static void setAttribute(XmlElement element, string name, string value)
		{
			if (string.IsNullOrEmpty(value))
				element.RemoveAttribute(name);
			else
				element.SetAttribute(name, value);
		}

		/// <summary>
		/// The first settings file in the folder, else the name a new one gets: the folder's name.
		/// </summary>
		public static string GetFixConfigurationFileName(IRuntimeBusinessLogicHost host, ZlpDirectoryInfo projectFolderPath)
		{
			var files = projectFolderPath.Exists ? projectFolderPath.GetFiles("*" + FixConfigurationFileExtension) : new ZlpFileInfo[0];
			return files.Length > 0 ? files[0].Name : projectFolderPath.Name + FixConfigurationFileExtension;
		}

		public static string GetLegacyV10FixConfigurationFileName(IRuntimeBusinessLogicHost host, ZlpDirectoryInfo projectFolderPath)
		{
			return LegacyV10FixConfigurationFileName;
		}

		public static SmartConnectionString GetAlternativeConnectionString(string configFilePath)
		{
			return new WebProjectSettingsConfigurationFile(null, configFilePath).AlternativeConnectionString;
		}

		public static void SetAlternativeConnectionString(string configFilePath, SmartConnectionString connectionString)
		{
			var settings = new WebProjectSettingsConfigurationFile(null, configFilePath)
			{
				RawAlternativeConnectionString = connectionString?.ConnectionString,
				AlternativeConnectionStringProviderName = connectionString?.ProviderName,
			};
			settings.Store();
		}

		private void readFromXml(XmlNode doc)
		{
			// The newer layout nests the configuration under webProject; the older one keeps it
			// right below the root.
			var node = doc.SelectSingleNode("/norvoFen/webProject/configuration") ?? doc.SelectSingleNode("/norvoFen/configuration");
			if (node?.Attributes != null)
			{
				XmlHelper.ReadAttribute(out _version, node.Attributes["version"]);
				XmlHelper.ReadAttribute(out string alternativeTitle, node.Attributes["alternativeTitle"]);
				AlternativeTitle = alternativeTitle;
				XmlHelper.ReadAttribute(out _alternativeConnectionString, node.Attributes["alternativeConnectionString"]);
				XmlHelper.ReadAttribute(out _alternativeConnectionStringProviderName, node.Attributes["alternativeConnectionStringProviderName"]);
				XmlHelper.ReadAttribute(out _useConnectionPoolGuard, node.Attributes["useConnectionPoolGuard"]);
				IsValid = true;
			}
		}
	}
}
