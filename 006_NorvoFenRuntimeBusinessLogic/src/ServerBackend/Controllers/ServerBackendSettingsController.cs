using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Rendering;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;
using System;
using System.Text;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using Version = System.Version;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers;

/// <summary>
/// Reads backend version data from the global server backend folder and keeps per-project backend
/// settings such as the API key.
/// </summary>
public sealed class ServerBackendSettingsController : BaseServerBackendController
{
    private IGlobalFolderEnvironment _globalFolderEnvironment;
    private ServerBackendSettings _settings;
    private readonly NonSyncedProjectLocalStorageController _localSettings;

    public ServerBackendSettingsController(WebProject context, IGlobalFolderEnvironment globalFolderEnvironment)
        : base(context)
    {
        _globalFolderEnvironment = globalFolderEnvironment;
        _localSettings = new NonSyncedProjectLocalStorageController(context.BaseFolderPath);
    }

    private bool AutoPersist
    {
        get => _localSettings.AutoPersist;
        set => _localSettings.AutoPersist = value;
    }

    /// <summary>
    /// Settings are loaded lazily once and cached; later changes to the version files are not
    /// picked up by this instance.
    /// </summary>
    public ServerBackendSettings GetSettings()
    {
        if (_settings == null)
        {
            _settings = new ServerBackendSettings();

            var fiVersionJson = _globalFolderEnvironment.FolderStorageManager.ServerBackendFilesFolder.CombineFile("content\\version.json");

            // With no file present the settings keep their defaults, so callers must cope with
            // unset fields.
            if (fiVersionJson.Exists)
            {
                var json = fiVersionJson.ReadAllText(Encoding.UTF8);

                // Parsing runs inside the protector, so a malformed file is handled there rather
                // than crashing the load.
                JsonReadProtector.Protect(fiVersionJson, json, () =>
                {
                    var jo = JObject.Parse(json);
                    var projJo = jo["settings"];

                    if (projJo is not null)
                    {
                        // Requires a parseable version string such as "1.2.3"; a missing or
                        // malformed value makes the Version constructor throw.
                        _settings.Version = new Version(projJo["version"].ValueLazy<string>());
                        _settings.ServerDataFolder = projJo["serverDataFolder"].ValueLazy<string>();

                        // A persisted non-empty override wins over the folder named in the file.
                        _settings.ServerCodeFolder = decide(PersistanceHelper.RestoreValue("serverBackend.serverCodeFolder")?.ToString(), projJo["serverCodeFolder"].ValueLazy<string>());

                        _settings.ServerConfigurationFileName = projJo["serverConfigurationFileName"].ValueLazy<string>();

                        _settings.ServerWebDatabaseName = projJo["serverWebDatabaseName"].ValueLazy<string>();
                    }
                });
            }

            // The root-level file is read separately and supplies only the PHP requirements.
            var fiLegacyVersionJson = _globalFolderEnvironment.FolderStorageManager.ServerBackendFilesFolder.CombineFile("version.json");
            if (fiLegacyVersionJson.Exists)
            {
                var json = fiLegacyVersionJson.ReadAllText(Encoding.UTF8);

                JsonReadProtector.Protect(fiLegacyVersionJson, json, () =>
                {
                    var jo = JObject.Parse(json);

                    _settings.PhpRequirements = WebArticleStyle.DoReadPhpRequirements(jo["php"], "Server-Backend");
                });
            }
        }

        return _settings;
    }

    /// <summary>
    /// Returns s1 unless it is null or empty; for example ("", "api") gives "api".
    /// </summary>
    private string decide(string s1, string s2)
    {
        if (!string.IsNullOrEmpty(s1))
        {
            return s1;
        }

        return s2;
    } 

    public bool DidEverSuccessfullyPublishFullServerBackend
    {
        // Stored in the project's dynamic settings, so the flag is per project.
        get => Context.SettingsDynamic["DidEverSuccessfullyPublishFullServerBackend"].ToBoolean();
        set
        {
            Context.SettingsDynamic["DidEverSuccessfullyPublishFullServerBackend"] = value;

            if (AutoPersist)
            {
                Context.SettingsDynamic.Flush();
            }
        }
    }

    /// <summary>
    /// Identifies the client machine through the license hardware ID.
    /// </summary>
    public static string ClientToken => LicenseManager.Instance.CurrentHardwareID;

    /// <summary>
    /// Differs per running process, so two builder instances on one machine can be told apart.
    /// </summary>
    public static string InstanceToken => Environment.ProcessId.ToString();

    public string ServerApiKey
    {
        get
        {
            // A non-empty globally persisted key overrides the project key and is never written
            // back into the project.
            var ovrPublicValue = PersistanceHelper.RestoreValue("serverBackend.apiKey")?.ToString();
            if (!string.IsNullOrEmpty(ovrPublicValue))
            {
                return ovrPublicValue;
            }

            var currentValue = Context.SettingsDynamic["server-backend-api-key"]?.ToString();

            // A missing or empty key is created on first read, making this getter write to the
            // settings.
            if (string.IsNullOrEmpty(currentValue))
            {
                // Format "N" gives 32 hex digits without hyphens.
                currentValue = Guid.NewGuid().ToString("N");

                if (Context?.SettingsDynamic != null)
                {
                    Context.SettingsDynamic["server-backend-api-key"] = currentValue;

                    if (AutoPersist)
                    {
                        Context.SettingsDynamic.Flush();
                    }

                    // A new key means the published backend no longer matches, so the backend is
                    // marked dirty for all flavors.
                    new ServerBackendDirtyController(Context, false)
                        .SetDirty(OutputFlavor.All, true, ServerBackendDirtyItem.ServerBackend,
                            "Setze neuen Server-Backend-API-Key.");
                }
            }

            return currentValue;
        }
        private set
        {
            Context.SettingsDynamic["server-backend-api-key"] = value;

            if (AutoPersist)
            {
                Context.SettingsDynamic.Flush();
            }
        }
    }

    /// <summary>
    /// Clearing first forces the getter to create a fresh key, which is then stored back; with a
    /// global override set, the override is stored instead.
    /// </summary>
    public void GenerateNewServerApiKey()
    {
        ServerApiKey = null;
        // Getter löst automatisch den Key.
        ServerApiKey = ServerApiKey;
    }
}
