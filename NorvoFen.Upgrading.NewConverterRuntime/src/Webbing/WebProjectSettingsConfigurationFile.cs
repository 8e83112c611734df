/*
 * Loads a web project's configuration XML and exposes its version, alternative title and
 * alternative connection string. Static helpers find the current .zpproject file and the older
 * .zpweb and web.producer files in a project folder. A missing file still gives an instance that
 * keeps the path, with null values and IsValid false. The factory and the querier controller use
 * this class to find settings files and to choose between file databases and a connection-string
 * database.
 */
using System;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Webbing
{
    public class WebProjectSettingsConfigurationFile
    {
        public const string LegacyV10FixConfigurationFileName = "web.producer";
        public const string LegacyV11FixConfigurationFileExtension = ".zpweb";
        public const string FixConfigurationFileExtension = ".zpproject";

        /// <summary>
        /// The path is stored in both branches, but only an existing file is parsed. Errors from
        /// loading the XML propagate to the caller.
        /// </summary>
        public WebProjectSettingsConfigurationFile(string configFilePath)
        {
            if (ZlpIOHelper.FileExists(configFilePath))
            {
                var doc = XmlHelper.LoadXmlDocumentFromFile(configFilePath);
                ConfigFilePath = configFilePath;
                readFromXml(doc);
            }
            else
            {
                ConfigFilePath = configFilePath;
            }
        }

        public string ConfigFilePath { get; }

        /// <summary>
        /// This is true once a configuration element with an attribute collection was found, even
        /// if none of the attributes read here are present.
        /// </summary>
        public bool IsValid { get; private set; }

        private string _alternativeTitle;
        public string AlternativeTitle
        {
            get { return _alternativeTitle; }
            internal set { _alternativeTitle = value; }
        }

        private string _alternativeConnectionString;
        private string _alternativeConnectionStringProviderName;

        /// <summary>
        /// Builds a new SmartConnectionString on every read. Null or empty raw text yields null,
        /// which the description classes treat as having no alternative connection. For example,
        /// alternativeConnectionString="" in the file gives null, so detection falls back to the
        /// database files.
        /// </summary>
        public SmartConnectionString AlternativeConnectionString
        {
            get
            {
                if (string.IsNullOrEmpty(_alternativeConnectionString)) return null;
                return new SmartConnectionString(_alternativeConnectionString, _alternativeConnectionStringProviderName);
            }
        }

        /// <summary>
        /// A write-only setter that bypasses the file. The value goes through the same
        /// null-or-empty test when read.
        /// </summary>
        public string RawAlternativeConnectionString
        {
            set { _alternativeConnectionString = value; }
        }

        internal string AlternativeConnectionStringProviderName
        {
            set { _alternativeConnectionStringProviderName = value; }
        }

        private string _version;
        public string Version
        {
            get { return _version; }
            internal set { _version = value; }
        }

        #region Static

        /// <summary>
        /// Returns the first matching name in the folder listing, or an empty string when there is
        /// none. Callers combine the result into paths, so the empty string stands for "no file".
        /// </summary>
        public static string GetFixConfigurationFileName(ZlpDirectoryInfo projectFolderPath)
        {
            var files = projectFolderPath.GetFiles("*" + FixConfigurationFileExtension);
            if (files.Length > 0)
            {
                return files[0].Name;
            }
            return string.Empty;
        }

        public static string GetLegacyV11FixConfigurationFileName(ZlpDirectoryInfo projectFolderPath)
        {
            var files = projectFolderPath.GetFiles("*" + LegacyV11FixConfigurationFileExtension);
            if (files.Length > 0)
            {
                return files[0].Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// Matches the exact web.producer name rather than an extension pattern, and returns an
        /// empty string when it is absent.
        /// </summary>
        internal static string GetLegacyV10FixConfigurationFileName(ZlpDirectoryInfo projectFolderPath)
        {
            var files = projectFolderPath.GetFiles(LegacyV10FixConfigurationFileName);
            if (files.Length == 0)
            {
                return string.Empty;
            }
            return files[0].Name;
        }

        /// <summary>
        /// Parses the whole file just for its connection string. A missing file gives null.
        /// </summary>
        public static SmartConnectionString GetAlternativeConnectionString(string configFilePath)
        {
            var configFileSettings = new WebProjectSettingsConfigurationFile(configFilePath);
            return configFileSettings.AlternativeConnectionString;
        }

        #endregion

        #region Read

        /// <summary>
        /// The configuration element under webProject is tried before the one directly under the
        /// root. Each attribute is read into its backing field through the shared XML helper.
        /// </summary>
        private void readFromXml(XmlNode doc)
        {
            var sections = doc.SelectSingleNode("/norvoFen/webProject/configuration")
                ?? doc.SelectSingleNode("/norvoFen/configuration");

            if (sections?.Attributes != null)
            {
                XmlHelper.ReadAttribute(out _version, sections.Attributes["version"]);
                XmlHelper.ReadAttribute(out _alternativeTitle, sections.Attributes["alternativeTitle"]);
                XmlHelper.ReadAttribute(out _alternativeConnectionString, sections.Attributes["alternativeConnectionString"]);
                XmlHelper.ReadAttribute(out _alternativeConnectionStringProviderName, sections.Attributes["alternativeConnectionStringProviderName"]);
                IsValid = true;
            }
        }

        #endregion
    }
}
