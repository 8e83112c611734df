/*
 * Reads and writes a small XML settings file for a web project: version, alternative title,
 * alternative connection string with its provider name, and the connection-pool-guard mode. The
 * constructor loads the file when it exists and accepts either a nested
 * /norvoFen/webProject/configuration element or a flatter /norvoFen/configuration one. IsValid is
 * set only when one of these elements is found. Store always writes the nested layout, replacing
 * the whole file, so loading and storing converts the flat layout. Static helpers locate the
 * current and two older configuration file names in a project folder, and
 * SetAlternativeConnectionString performs load, change and store in one call.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings
{
    #region Using Directives

    using System;
    using System.IO;

    using Ralvenor.EnterpriseLibrary.Common;
    using System.Xml;
    using System.Text;
    using Ralvenor.VoyagerLibrary.Data;

    #endregion

    public class WebProjectSettingsConfigurationFile
    {
        public const string LegacyV10FixConfigurationFileName = "web.producer";
        public const string LegacyV11FixConfigurationFileExtension = ".zpweb";
        public const string FixConfigurationFileExtension = ".zpproject";

        /// <summary>
        /// Used when the useConnectionPoolGuard attribute yields an empty value.
        /// </summary>
        private const ConnectionPoolGuardUsage DefaultUseConnectionPoolGuard = ConnectionPoolGuardUsage.Default;

        private String _version;
        private String _alternativeTitle;
        private String _alternativeConnectionString;
        private ConnectionPoolGuardUsage _useConnectionPoolGuard;
        private String _alternativeConnectionStringProviderName;

        /// <summary>
        /// File.Exists returns false for a null or malformed path instead of throwing, so such
        /// input gives an empty instance with IsValid false. The path is kept in either case, so
        /// Store can create the file. XML load errors propagate.
        /// </summary>
        public WebProjectSettingsConfigurationFile(string configFilePath)
        {
            if (File.Exists(configFilePath))
            {
                XmlDocument doc = XmlHelper.LoadXmlDocumentFromFile(configFilePath);
                ConfigFilePath = configFilePath;
                readFromXml(doc);
            }
            else
            {
                ConfigFilePath = configFilePath;
            }
        }

        public String ConfigFilePath { get; private set; }

        /// <summary>
        /// Becomes true only when readFromXml finds a configuration element. It stays false for a
        /// missing file, even after Store writes one.
        /// </summary>
        public Boolean IsValid { get; private set; }

        public String Version
        {
            get { return _version; }
            internal set { _version = value; }
        }

        public String AlternativeTitle
        {
            get { return _alternativeTitle; }
            internal set { _alternativeTitle = value; }
        }

        /// <summary>
        /// Builds a new SmartConnectionString on every read, or returns null when the raw string is
        /// null or empty. The provider name passed along may be null.
        /// </summary>
        public SmartConnectionString AlternativeConnectionString
        {
            get
            {
                if (String.IsNullOrEmpty(_alternativeConnectionString))
                    return null;
                return new SmartConnectionString(_alternativeConnectionString, _alternativeConnectionStringProviderName);
            }
        }

        public String RawAlternativeConnectionString
        {
            get
            {
                return _alternativeConnectionString;
            }
            internal set
            {
                _alternativeConnectionString = value;
            }
        }

        internal string AlternativeConnectionStringProviderName
        {
            get { return _alternativeConnectionStringProviderName; }
            set { _alternativeConnectionStringProviderName = value; }
        }

        public ConnectionPoolGuardUsage UseConnectionPoolGuard
        {
            get { return _useConnectionPoolGuard; }
            internal set { _useConnectionPoolGuard = value; }
        }

        /// <summary>
        /// The file name of the first "*.zpproject" file in the folder, or an empty string.
        /// </summary>
        public static string GetFixConfigurationFileName(DirectoryInfo projectFolderPath)
        {
            // Directory.GetFiles does not guarantee any order, so when several files match, which
            // one counts as first is not fixed. A missing folder throws.
            var files = projectFolderPath.GetFiles("*" + FixConfigurationFileExtension);
            return files.Length > 0 ? files[0].Name : string.Empty;
        }

        public static string GetLegacyV11FixConfigurationFileName(DirectoryInfo projectFolderPath)
        {
            var files = projectFolderPath.GetFiles("*" + LegacyV11FixConfigurationFileExtension);
            return files.Length > 0 ? files[0].Name : string.Empty;
        }

        public static string GetLegacyV10FixConfigurationFileName(DirectoryInfo projectFolderPath)
        {
            // The pattern is an exact file name, so at most one file can match.
            var files = projectFolderPath.GetFiles(LegacyV10FixConfigurationFileName);
            return files.Length > 0 ? files[0].Name : string.Empty;
        }

        private void readFromXml(XmlNode doc)
        {
            // The nested element is preferred; the flatter one is only a fallback.
            XmlNode nGen = doc.SelectSingleNode("/norvoFen/webProject/configuration") ??
                doc.SelectSingleNode("/norvoFen/configuration");
            if (nGen != null && nGen.Attributes != null)
            {
                XmlHelper.ReadAttribute(out _version, nGen.Attributes["version"]);
                XmlHelper.ReadAttribute(out _alternativeTitle, nGen.Attributes["alternativeTitle"]);
                XmlHelper.ReadAttribute(out _alternativeConnectionString, nGen.Attributes["alternativeConnectionString"]);
                XmlHelper.ReadAttribute(out _alternativeConnectionStringProviderName, nGen.Attributes["alternativeConnectionStringProviderName"]);
                String useConnectionPoolGuard;
                // An empty result falls back to the default below. Any other text is parsed as an
                // enum name or number, ignoring case, and an unknown name makes Enum.Parse throw
                // an ArgumentException out of the constructor.
                XmlHelper.ReadAttribute(out useConnectionPoolGuard, nGen.Attributes["useConnectionPoolGuard"], DefaultUseConnectionPoolGuard.ToString());

                if (String.IsNullOrEmpty(useConnectionPoolGuard))
                {
                    _useConnectionPoolGuard = DefaultUseConnectionPoolGuard;
                }
                else
                {
                    _useConnectionPoolGuard = (ConnectionPoolGuardUsage)Enum.Parse(typeof(ConnectionPoolGuardUsage), useConnectionPoolGuard, true);
                }

                IsValid = true;
            }
        }

        /// <summary>
        /// Builds the nested layout from scratch by appending a new root element, so it needs an
        /// empty document.
        /// </summary>
        private void storeToXml(XmlDocument document)
        {
            XmlElement documentNode = document.CreateElement("norvoFen");
            document.AppendChild(documentNode);

            XmlElement pNode = document.CreateElement("webProject");
            documentNode.AppendChild(pNode);

            XmlElement csNode = document.CreateElement("configuration");
            pNode.AppendChild(csNode);

            csNode.SetAttribute("version", _version);
            csNode.SetAttribute("alternativeTitle", _alternativeTitle);
            csNode.SetAttribute("alternativeConnectionString", _alternativeConnectionString);
            csNode.SetAttribute("alternativeConnectionStringProviderName", _alternativeConnectionStringProviderName);
            csNode.SetAttribute("useConnectionPoolGuard", _useConnectionPoolGuard.ToString());
        }

        /// <summary>
        /// Points the configuration file at another database and saves it.
        /// </summary>
        public static void SetAlternativeConnectionString(string configFilePath, SmartConnectionString connectionString)
        {
            // The existing file is loaded first, so the other attributes are written back
            // unchanged. A null connectionString clears both the string and its provider name. If
            // the file is missing, it is created with all other values at their field defaults.
            new WebProjectSettingsConfigurationFile(configFilePath)
            {
                RawAlternativeConnectionString = connectionString?.ConnectionString,
                AlternativeConnectionStringProviderName = connectionString?.ProviderName
            }.Store();
        }

        /// <summary>
        /// Serializes the current values into a new document and saves it to ConfigFilePath,
        /// overwriting any existing file.
        /// </summary>
        public void Store()
        {
            XmlDocument doc = XmlHelper.CreateDocument(Encoding.UTF8);
            storeToXml(doc);
            doc.Save(ConfigFilePath);
        }
    }
}
