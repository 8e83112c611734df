/*
 * Gathers a project's server backend settings from three stores. The version.json files in the
 * global server backend folder are read once into a cached ServerBackendSettings. The project's
 * dynamic settings hold the publish flag and the API key. The non-synced local storage holds the
 * token, revision, file list and sync times. AutoPersist is forwarded to the local storage and
 * also decides whether dynamic-setting writes flush at once. With it off, Persist writes both
 * stores. Persisted global values override the server code folder and the API key.
 */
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
using System.IO;
using System.Text;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using Version = System.Version;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers;

public sealed class ServerBackendSettingsController : BaseServerBackendController
{
    private IGlobalFolderEnvironment _globalFolderEnvironment;
    /// <summary>
    /// Filled on the first GetSettings call and kept for this instance's lifetime, so later file
    /// changes are not seen.
    /// </summary>
    private ServerBackendSettings _settings;
    private readonly NonSyncedProjectLocalStorageController _localSettings;

    public ServerBackendSettingsController(WebProject context, IGlobalFolderEnvironment globalFolderEnvironment)
        : base(context)
    {
        _globalFolderEnvironment = globalFolderEnvironment;
        _localSettings = new NonSyncedProjectLocalStorageController(context.BaseFolderPath);
    }

    public bool AutoPersist
    {
        get => _localSettings.AutoPersist;
        set => _localSettings.AutoPersist = value;
    }

    public ServerBackendSettings GetSettings()
    {
        if (_settings == null)
        {
            _settings = new ServerBackendSettings();

            var fiVersionJson = _globalFolderEnvironment.FolderStorageManager.ServerBackendFilesFolder.CombineFile("content\\version.json");

            if (fiVersionJson.Exists)
            {
                var json = File.ReadAllText(fiVersionJson.FullName, Encoding.UTF8);

                JsonReadProtector.Protect(fiVersionJson, json, () =>
                {
                    var jo = JObject.Parse(json);
                    var projJo = jo["settings"];

                    if (projJo is not null)
                    {
                        // Version(string) needs a form such as "1.2.3"; a missing or malformed
                        // value throws inside the protected callback.
                        _settings.Version = new Version(projJo["version"].ValueLazy<string>());
                        _settings.ServerDataFolder = projJo["serverDataFolder"].ValueLazy<string>();

                        // A non-empty persisted "serverBackend.serverCodeFolder" wins over the
                        // file's value.
                        _settings.ServerCodeFolder = decide(PersistanceHelper.RestoreValue("serverBackend.serverCodeFolder")?.ToString(), projJo["serverCodeFolder"].ValueLazy<string>());

                        _settings.ServerConfigurationFileName = projJo["serverConfigurationFileName"].ValueLazy<string>();

                        _settings.ServerWebDatabaseName = projJo["serverWebDatabaseName"].ValueLazy<string>();
                    }
                });
            }

            var fiLegacyVersionJson = _globalFolderEnvironment.FolderStorageManager.ServerBackendFilesFolder.CombineFile("version.json");
            if (fiLegacyVersionJson.Exists)
            {
                var json = File.ReadAllText(fiLegacyVersionJson.FullName, Encoding.UTF8);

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
    /// Returns the first non-empty argument, e.g. decide("", "x") gives "x" and decide(null, null)
    /// gives null.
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
        get => Context.SettingsDynamic["DidEverSuccessfullyPublishFullServerBackend"].ToBoolean();
        set
        {
            // Stored in the project's dynamic settings, not in syncsettings.json.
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
    /// <summary>
    /// The token under which the server keeps this project; null until it was put on a server.
    /// </summary>
    public string MyProjectToken
    {
        get => (string)_localSettings[nameof(MyProjectToken)];
        set => _localSettings[nameof(MyProjectToken)] = value;
    }

    /// <summary>
    /// The server's revision of the last upload or download; 0 before the first.
    /// </summary>
    public int MyLastCommitRevision
    {
        // A missing value converts to null and reads as 0.
        get => (int?)_localSettings[nameof(MyLastCommitRevision)] ?? 0;
        set => _localSettings[nameof(MyLastCommitRevision)] = value;
    }

    /// <summary>
    /// The project's files as they were at the last sync; null before the first.
    /// </summary>
    public ServerBackendFileItemModel[] MyLastSyncedFileList
    {
        get => _localSettings[nameof(MyLastSyncedFileList)]?.ToObject<ServerBackendFileItemModel[]>();
        // Stored as a JSON array; assigning null clears it.
        set => _localSettings[nameof(MyLastSyncedFileList)] = value == null ? null : JArray.FromObject(value);
    }

    public DateTime? LastSyncedToServer
    {
        get => (DateTime?)_localSettings[nameof(LastSyncedToServer)];
        set => _localSettings[nameof(LastSyncedToServer)] = value;
    }

    public DateTime? LastSyncedFromServer
    {
        get => (DateTime?)_localSettings[nameof(LastSyncedFromServer)];
        set => _localSettings[nameof(LastSyncedFromServer)] = value;
    }

    /// <summary>
    /// The project syncs with a server backend once it has a project token there; false when the
    /// sync state can't be read.
    /// </summary>
    public bool SafeIsServerBackendMode
    {
        get
        {
            try
            {
                // Any failure while reading, such as a malformed syncsettings.json, is logged and
                // treated as not being in server backend mode.
                return !string.IsNullOrEmpty(MyProjectToken);
            }
            catch (Exception x)
            {
                x.LogWarn($"[{nameof(ServerBackendSettingsController)}] Sync state not readable.");
                return false;
            }
        }
    }

    /// <summary>
    /// Writes the sync state and the project's dynamic settings (needed where AutoPersist is off).
    /// </summary>
    public void Persist()
    {
        _localSettings.Persist();
        Context.SettingsDynamic.Flush();
    }

    public static string ClientToken => LicenseManager.Instance.CurrentHardwareID;

    /// <summary>
    /// The process ID, so each running instance has its own token.
    /// </summary>
    public static string InstanceToken => Environment.ProcessId.ToString();

    public string ServerApiKey
    {
        get
        {
            // A non-empty persisted override is returned and never written to the project.
            var ovrPublicValue = PersistanceHelper.RestoreValue("serverBackend.apiKey")?.ToString();
            if (!string.IsNullOrEmpty(ovrPublicValue))
            {
                return ovrPublicValue;
            }

            var currentValue = Context.SettingsDynamic["server-backend-api-key"]?.ToString();

            if (string.IsNullOrEmpty(currentValue))
            {
                // A missing key gets a new 32-character hex GUID, which is stored, flushed when
                // AutoPersist is on and marks the server backend dirty for all flavors.
                currentValue = Guid.NewGuid().ToString("N");

                if (Context?.SettingsDynamic != null)
                {
                    Context.SettingsDynamic["server-backend-api-key"] = currentValue;

                    if (AutoPersist)
                    {
                        Context.SettingsDynamic.Flush();
                    }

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

    public void GenerateNewServerApiKey()
    {
        // Clearing first makes the getter generate a fresh key. If the "serverBackend.apiKey"
        // override is set, the getter returns that value instead, and the override is what gets
        // stored.
        ServerApiKey = null;
        // Getter löst automatisch den Key.
        ServerApiKey = ServerApiKey;
    }
}
