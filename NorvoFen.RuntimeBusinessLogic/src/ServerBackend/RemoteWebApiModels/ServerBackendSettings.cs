/*
 * Server backend settings: version, server data and code folder names, configuration file name,
 * web database name and PHP requirements, read by the render job creation and copy processing.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendSettings
    {
        public Version Version { get; set; }
        public string ServerDataFolder { get; set; }
        public string ServerCodeFolder { get; set; }
        public string ServerConfigurationFileName { get; set; }
        public string ServerWebDatabaseName { get; set; }
        public PhpRequirementsModel PhpRequirements { get; set; }
    }
}
