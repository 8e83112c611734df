/*
 * Reads the project settings XML and exposes the version, alternative title and alternative
 * connection string stored as attributes of its configuration element. Static helpers find the
 * settings file in a project folder under its current and legacy names. The constructor parses the
 * file only when it exists; otherwise the object holds just the path and every value stays null.
 * WebProjectDatabaseInformationFactory relies on AlternativeConnectionString being null to fall
 * back to probing for file-based databases.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;

using Ralvenor.VoyagerLibrary.Data;
using ZetaShortPaths;

namespace NorvoFen.Upgrading.ClientLibrary.Converter.Internal.DatabaseVersion.Helper;

internal class WebProjectSettingsConfigurationFile
{
    /// <summary>
    /// V10 settings use a fixed file name, while V11 and current settings are found by extension.
    /// </summary>
    public const string LegacyV10FixConfigurationFileName = "web.producer";
    public const string LegacyV11FixConfigurationFileExtension = ".zpweb";
    public const string FixConfigurationFileExtension = ".zpproject";

    private string? _alternativeConnectionString;
    private string? _alternativeConnectionStringProviderName;
    private string? _alternativeTitle;
    private string? _version;

    /// <summary>
    /// A missing file raises no exception here. The path is kept and all attribute fields stay
    /// null, so the factory later probes database files instead.
    /// </summary>
    public WebProjectSettingsConfigurationFile(string configFilePath)
    {
        if (File.Exists(configFilePath))
        {
            XmlDocument xmlDocument = XmlHelper.LoadXmlDocumentFromFile(configFilePath);

            this.ConfigFilePath = configFilePath;

            readFromXml(xmlDocument);
        }
        else
        {
            this.ConfigFilePath = configFilePath;
        }
    }

    public string ConfigFilePath { get; }
    public bool IsValid { get; private set; }

    public string? AlternativeTitle
    {
        get => _alternativeTitle;
        internal set => _alternativeTitle = value;
    }
    /// <summary>
    /// Null when the raw string is null or empty. Otherwise each read builds a new
    /// SmartConnectionString that pairs the raw string with the provider name.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public SmartConnectionString? AlternativeConnectionString
    {
        get
        {
            return string.IsNullOrEmpty(_alternativeConnectionString)
                ? null
                : new(_alternativeConnectionString, _alternativeConnectionStringProviderName);
        }
    }

    public string RawAlternativeConnectionString
    {
        set => _alternativeConnectionString = value;
    }

    internal string? AlternativeConnectionStringProviderName
    {
        set => _alternativeConnectionStringProviderName = value;
    }

    public string? Version
    {
        get => _version;
        internal set => _version = value;
    }

    /// <summary>
    /// Returns only the file name, not the full path, of the first match SafeGetFiles yields, or an
    /// empty string when there is none. With several matches, SafeGetFiles' order decides which one
    /// is used.
    /// </summary>
    public static string GetFixConfigurationFileName(DirectoryInfo projectFolderPath)
    {
        var files = ZspSafeFileExtensions.SafeGetFiles(projectFolderPath, "*"
                                                                          + FixConfigurationFileExtension);

        if (files.Length > 0)
        {
            return files[0].Name;
        }

        return string.Empty;
    }

    public static string GetLegacyV11FixConfigurationFileName(DirectoryInfo projectFolderPath)
    {
        var files = ZspSafeFileExtensions.SafeGetFiles(projectFolderPath, "*"
                                                                          + LegacyV11FixConfigurationFileExtension);

        if (files.Length > 0)
        {
            return files[0].Name;
        }

        return string.Empty;
    }

    /// <summary>
    /// Matches the exact name web.producer instead of an extension pattern.
    /// </summary>
    internal static string GetLegacyV10FixConfigurationFileName(DirectoryInfo projectFolderPath)
    {
        var files = ZspSafeFileExtensions.SafeGetFiles(projectFolderPath,
            LegacyV10FixConfigurationFileName);

        if (files.Length == 0)
        {
            return string.Empty;
        }
        return files[0].Name;
    }
    /// <summary>
    /// Builds a new instance, so the file is read and parsed again on every call.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static SmartConnectionString? GetAlternativeConnectionString(string configFilePath)
    {
        WebProjectSettingsConfigurationFile configFileSettings = new(configFilePath);
        return configFileSettings.AlternativeConnectionString;
    }

    /// <summary>
    /// Accepts both element layouts and prefers the one nested under webProject. If neither element
    /// exists, or the node has no attribute collection, nothing is read and the fields keep their
    /// prior values.
    /// </summary>
    private void readFromXml(XmlNode doc)
    {
        XmlNode? node = doc.SelectSingleNode("/norvoFen/webProject/configuration")
                        ?? doc.SelectSingleNode("/norvoFen/configuration");

        if (node?.Attributes != null)
        {
            XmlHelper.ReadAttribute(out _version, node.Attributes["version"]);
            XmlHelper.ReadAttribute(out _alternativeTitle, node.Attributes["alternativeTitle"]);
            XmlHelper.ReadAttribute(out _alternativeConnectionString,
                node.Attributes["alternativeConnectionString"]);
            XmlHelper.ReadAttribute(out _alternativeConnectionStringProviderName,
                node.Attributes["alternativeConnectionStringProviderName"]);
        }
    }
}
