using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
    /// <summary>
    /// Raises the configuration file's version to "&lt;host major&gt;.0" when the version is
    /// missing, cannot be parsed, or has a lower major number.
    /// </summary>
    internal sealed class ConfigurationFileVersionUpdater
    {
        #region methods

        public void Update()
        {
            // only web projects
            if (this._project.IsWidgetWebProject) return;
            

            WebProjectSettingsConfigurationFile configFile = this._project.SettingsConfigFile;
            if (configFile != null)
            {
                int appBuildVersionMajor = this._host.ApplicationBuildVersion.Major;
                // For example, build 14.2.7 gives "14.0".
                string ourVersion = string.Format("{0}.0",appBuildVersionMajor);

                Version projectVersion;
                // Version.TryParse needs at least two parts, so a value like "12" counts as
                // unparsable and is overwritten.
                if (string.IsNullOrEmpty(configFile.Version) || !Version.TryParse(configFile.Version, out projectVersion))
                {
                    configFile.Version = ourVersion;
                    configFile.Store();
                }
                else
                {
                    // NOTE: where our Major build version is higher than the project define, we will change it
                    if (projectVersion.Major<appBuildVersionMajor)
                    {
                        configFile.Version = ourVersion;
                        configFile.Store();
                    }
                }
            }
        }

        #endregion

        #region constructor

        public ConfigurationFileVersionUpdater(IRuntimeBusinessLogicHost host, WebProject project)
        {
            this._host = host;
            this._project = project;
        }

        #endregion

        #region fields & consts

        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebProject _project;

        #endregion
    }
}
