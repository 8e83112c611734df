using System.Text;

using MoreLinq.Extensions;

using Newtonsoft.Json.Linq;

using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;

using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Rendering;

/// <summary>
/// Controller für den Dirty-Status eines Shops.
/// </summary>
public sealed class ShopDirtyController
{
    private readonly ShopContext _shopContext;
    private readonly bool _force;

    /// <summary>
    /// Initialisiert dieses Objekt.
    /// </summary>
    /// <param name="context">Shop-Kontext.</param>
    /// <param name="force">Kopierung erzwingen.</param>
    public ShopDirtyController(ShopContext context, bool force)
    {
        this._shopContext = context;
        this._force = force;
    }
    
    /// <summary>
    /// Gibt einen Wert zurück, der bestimmt, ob irgendetwas dirty ist.
    /// <para>Kopieren, falls dies liefert.</para>
    /// </summary>
    /// <param name="outputFlavor">Aktueller Output-Flavor; nur diesen prüfen.</param>
    /// <returns>Dirty-Status</returns>
    public bool IsAnythingDirty(OutputFlavor outputFlavor)
    {
        return new ShopSettingsController(this._shopContext).WantOnlineShop
            && (MustCopyLocalDatabase(outputFlavor) || MustCopyServerBackendFiles(outputFlavor));
    }

    /// <summary>
    /// Setzt den Dirty-Status eines Shops.
    /// </summary>
    /// <param name="outputFlavor">Output-Flavor, nur diesen setzen.</param>
    /// <param name="dirty">Neuer Status.</param>
    /// <param name="what">Art der Dirty-Kennzeichnung.</param>
    /// <param name="dirtyReason">Grund der Dirty-Kennzeichnung.</param>
    public void SetDirty(OutputFlavor outputFlavor, bool dirty, ShopDirtyItem what, string dirtyReason)
    {
        if (!new ShopSettingsController(this._shopContext).WantOnlineShop) return;
        if (this._shopContext.Project is null) return;

        // The format placeholders are numbered out of order on purpose: {2} is the dirty item and
        // {1} the new status.
        LogCentral.Current["WebDep"].Info("[WebDep] Setze Shop im Output-Flavor „{0}“ für Dirty-Item „{2}“ auf „{1}“ wegen „{3}“.", outputFlavor, dirty, what, dirtyReason);

        // A combined OutputFlavor is split into single flavors, and one key per flavor and item is
        // written, for example "ShopDirty.IsDirty.{flavor}.LocalDatabase".
        outputFlavor.AsArray()
                    .ForEach(of => this._shopContext.Project.SettingsDynamic[$"ShopDirty.IsDirty.{of}.{what}"] = dirty);

        // The flush writes the flags to storage right away, so the dirty state survives until the
        // next publish run.
        this._shopContext.Project
                   .SettingsDynamic
                   .Flush();
    }

    /// <summary>
    /// The flag counts as set if any single flavor of a combined OutputFlavor has it stored as
    /// true.
    /// </summary>
    private bool IsDirty(OutputFlavor outputFlavor, ShopDirtyItem what)
    {
        bool ret = outputFlavor.AsArray()
                               .Any(of => ConvertHelper.ToBoolean(this._shopContext.Project?.SettingsDynamic[$"ShopDirty.IsDirty.{of}.{what}"]));

        if (ret) LogCentral.Current["WebDep"].Info("[WebDep] Shop im Output-Flavor „{0}“ ist für Dirty-Item „{1}“ auf „true“ gesetzt.", outputFlavor, what);

        return ret;
    }

    /// <summary>
    /// Missing settings or a missing version yield an empty Version, 0.0, so the source never
    /// counts as newer in that case.
    /// </summary>
    private Version getShopServerBackendSourceVersion()
    {
        return new ShopBackendSettingsController(this._shopContext).GetSettings()?.Version ?? new();
    }

    private Version GetShopServerBackendDestinationVersion(OutputFlavor outputFlavor)
    {
        ShopBackendSettings? settings = new ShopBackendSettingsController(this._shopContext).GetSettings();

        // The destination version is read from version.json in the server code folder inside the
        // output or preview folder for this flavor; a missing settings file throws here.
        DirectoryInfo? codeFolder = this._shopContext.Project?.SettingsOutput
                                                    .GetOutputOrPreviewBaseFolder(new(outputFlavor))
                                                    .CombineDirectory(settings!.ServerCodeFolder!);

        return readVersionRaw(codeFolder!.CombineFile("version.json")!);
    }

    private static Version readVersionRaw(FileInfo jsonFilePath)
    {
        // A missing destination file gives 0.0, so any source version above 0.0 starts a copy.
        if (jsonFilePath is null || !jsonFilePath.Exists) return new();

        string jsonString = jsonFilePath.ReadAllText(Encoding.UTF8);
        Version version = new();

        JsonReadProtector
            .Protect(jsonFilePath,
                     jsonString,
                     () =>
                     {
                         JObject rootObject = JObject.Parse(jsonString);
                         JToken? settings = rootObject["settings"];

                         if (settings is not null)
                         {
                             string? ver = settings["version"].ValueLazy<string>();

                             // An empty version string maps to 0.0 instead of reaching the Version
                             // constructor.
                             version = string.IsNullOrEmpty(ver) ? new() : new(ver);
                         }
                     });

        return version;
    }

    /// <summary>
    /// Gibt einen Wert zurück, der bestimmt, ob befohlsweise die Backend-Dateien vom Shop auf den Server zu kopieren sind.
    /// </summary>
    /// <param name="outputFlavor">Aktueller Output-Flavor; nur diesen prüfen.</param>
    /// <returns>Wert, der bestimmt, ob die Backend-Dateien vom Shop auf den Server zu kopieren sind.</returns>
    public bool MustCopyServerBackendFiles(OutputFlavor outputFlavor)
    {
        if (!new ShopSettingsController(this._shopContext).WantOnlineShop) return false;
        // Force skips the version comparison completely, so the backend files are copied even when
        // both versions match.
        if (this._force) return true;

        // The dirty flag, set for example by a new API key, starts a copy as well; the copy job of
        // the server configuration file clears it.
        if (this.IsDirty(outputFlavor, ShopDirtyItem.ShopServerBackend)) return true;

        Version sourceVersion = this.getShopServerBackendSourceVersion();
        Version destinationVersion = this.GetShopServerBackendDestinationVersion(outputFlavor);

        // Otherwise only a strictly greater source version starts a copy; an equal or older
        // source, for example 2.1 against 2.1, does not.
        bool ret = sourceVersion > destinationVersion;

        if (ret)
            LogCentral.Current["WebDep"]
                .Info("[WebDep] Shop-Server-Backend-Dateien müssen kopiert werden, weil die Quellversion „{0}“ größer ist als die Zielversion „{1}“.",
                      sourceVersion, destinationVersion);
        
        return ret;
    }

    /// <summary>
    /// Gibt einen Wert zurück, der bestimmt, ob befohlsweise die lokale Datenbank vom Shop auf den Server zu kopieren ist.
    /// </summary>
    /// <param name="outputFlavor">Aktueller Output-Flavor; nur diesen prüfen.</param>
    /// <returns>Wert, der bestimmt, ob befohlsweise die lokale Shop-Datenbank zu kopieren ist.</returns>
    public bool MustCopyLocalDatabase(OutputFlavor outputFlavor)
    {
        if (!new ShopSettingsController(this._shopContext).WantOnlineShop) return false;

        if (this._force)
        {
            LogCentral.Current["WebDep"].Info("[WebDep] Lokale Shop-Datenbank muss kopiert werden, weil „force“ gesetzt ist.");
            
            return true;
        }

        // The dirty flag is checked before file times because it is cleared only after a copy has
        // finished.
        if (this.IsDirty(outputFlavor, ShopDirtyItem.LocalDatabase))
        {
            LogCentral.Current["WebDep"].Info("[WebDep] Lokale Shop-Datenbank muss kopiert werden, weil „LocalDatabase“-Dirty auf „true“ gesetzt ist.");

            return true;
        }

        FileInfo sourceDbFilePath = new ShopLocalStorageController(this._shopContext).GetDbFilePath();
        FileInfo destinationDbFilePath = ShopGenerator.GetLocalDestinationDbFilePath(this._shopContext, outputFlavor);

        // The copy depends on the file timestamps of the local shop database compared with the
        // database in the output folder.
        bool ret = NorvoFen.RuntimeBase.Files.ProducerFileHelper.IsSourceFileNewerThanDestinationFile
            (sourceDbFilePath,
             destinationDbFilePath,
             true);

        if (ret)
            LogCentral.Current["WebDep"].Info($"[WebDep] Lokale Shop-Datenbank muss kopiert werden, weil die Quellversion ('{sourceDbFilePath}') " +
                                              $"neuer ist als die Zielversion ('{destinationDbFilePath}').");

        return ret;
    }
}
