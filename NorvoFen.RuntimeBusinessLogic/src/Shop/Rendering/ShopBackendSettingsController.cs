/*
 * Loads the shop backend settings from content\version.json under the shop files folder and caches
 * them on the controller instance. GetSettings parses the file only on the first call, and every
 * later call on the same instance returns the same object. Callers that create a new controller
 * therefore read the file again.
 */
using System.Text;

using Newtonsoft.Json.Linq;

using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;

using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Rendering;

/// <summary>
/// Controller für Shop-Einstellungssachen.
/// </summary>
public sealed class ShopBackendSettingsController
{
    private readonly ShopContext _shopContext;
    /// <summary>
    /// Cache for GetSettings. It stays null until the first call and is never reset afterwards.
    /// </summary>
    private ShopBackendSettings? _settings;

    /// <summary>
    /// Initialisiert dieses Objekt.
    /// </summary>
    /// <param name="context">Shop-Kontext.</param>
    public ShopBackendSettingsController(ShopContext context)
    {
        this._shopContext = context;
    }

    /// <summary>
    /// Gibt den Einstellungssatz zurück.
    /// </summary>
    /// <returns>Der Einstellungssatz oder <see langword="null" />, falls nichts verfügbar.</returns>
    public ShopBackendSettings? GetSettings()
    {
        if (this._settings is null)
        {
            // This is assigned before the file check, so a missing file still yields a settings
            // object with every property null, and the file is not looked up again on this
            // instance.
            this._settings = new();

            FileInfo file = this._shopContext.Project.Context.GlobalFolderEnvironment.FolderStorageManager.ShopFilesFolder
                                                                                       .CombineFile(@"content\version.json");

            if (file.Exists)
            {
                string jsonString = file.ReadAllText(Encoding.UTF8);

                // The file and its text are handed to JsonReadProtector together with the parse
                // callback, so parsing runs inside it.
                JsonReadProtector
                    .Protect(file,
                             jsonString,
                             () =>
                             {
                                 JObject rootObject = JObject.Parse(jsonString);
                                 // All values come from the "settings" object. If that object is
                                 // absent, settings is null and the null-conditional reads below
                                 // leave the folder and file name properties null.
                                 JToken? settings = rootObject["settings"];

                                 this._settings.Version = new Version(settings?["version"].ValueLazy<string>() ?? string.Empty);
                                 this._settings.ServerDataFolder = settings?["serverDataFolder"].ValueLazy<string>();
                                 this._settings.ServerCodeFolder = settings?["serverCodeFolder"].ValueLazy<string>();
                                 this._settings.ServerConfigurationFileName = settings?["serverConfigurationFileName"].ValueLazy<string>();
                                 this._settings.ServerLocalDatabaseName = settings?["serverLocalDatabaseName"].ValueLazy<string>();
                                 this._settings.ServerWebDatabaseName = settings?["serverWebDatabaseName"].ValueLazy<string>();
                             });
            }
        }

        // The result is the cached object, whether or not version.json existed.
        return this._settings;
    }
}
