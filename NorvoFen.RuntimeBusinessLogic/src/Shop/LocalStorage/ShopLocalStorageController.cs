/*
 * Locates the project's shop database file, opens raw SQLite connections, and hands out locks on
 * the project's pooled shop connection. The first GetDbConnection call for a loaded project runs
 * the schema and content upgraders. When either one reports a change, it marks templates, shop
 * pages and shop outputs dirty. Whether that check has run is kept in the project's lifetime
 * storage, so every controller for the same project shares the flag.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;

using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

/// <summary>
/// Schnittstelle zur globalen ShopLocalStorageController.
/// </summary>
public sealed class ShopLocalStorageController
{
    readonly ShopContext ayz;

    public ShopLocalStorageController(ShopContext context)
    {
        ayz = context;
    }

    /// <summary>
    /// Returns null when no project is loaded. Otherwise it returns the FileInfo for shop.db in the
    /// project's content folder, which need not exist yet.
    /// </summary>
    public FileInfo? GetDbFilePath()
    {
        var project = ayz.Project;

        if (project == null)
        {
            return null;
        }

        var fi = project.BaseFolderPath
            .CombineDirectory("content")
            .CheckCreate()
            .CombineFile("shop.db");

        return fi;
    }

    /// <summary>
    /// Create lets SQLite make the file when it is missing, FullMutex serializes use of the
    /// connection across threads, and DateTime values are stored as ticks. A null path throws
    /// instead of opening.
    /// </summary>
    internal static SQLiteConnectionWrapper CoreGetDbConnection(FileInfo dbFilePath)
    {
        if (dbFilePath == null)
        {
            throw new ZpRuntimeBusinessLogicException("Datenbank-Dateipfad zur Shop-Datenbank ist leer.");
        }

        var conn = new SQLite.SQLiteConnection(
            dbFilePath.FullName,
            SQLite.SQLiteOpenFlags.ReadWrite | SQLite.SQLiteOpenFlags.FullMutex | SQLite.SQLiteOpenFlags.Create,
            storeDateTimeAsTicks: true);

        // SQL tracing is switched on only when central logging is configured and trace output is
        // enabled.
        if (LogCentral.IsConfigured)
        {
            if (LogCentral.Current.IsLoggingEnabled(LogType.Trace))
            {
                conn.Trace = true;
            }
        }

        return new SQLiteConnectionWrapper(conn);
    }

    /// <summary>
    /// Kept in project storage rather than in a field, so it carries over between controller
    /// instances; without a project the setter does nothing.
    /// </summary>
    bool didCheckUpgrade
    {
        get => ConvertHelper.ToBoolean(ayz.Project?.LoadedLifetimeObjectStorage["shopLocalStorageController.didCheckUpgrade"]);
        set
        {
            var project = ayz.Project;

            if (project == null)
            {
                return;
            }

            project.LoadedLifetimeObjectStorage["shopLocalStorageController.didCheckUpgrade"] = value;
        }
    }

    internal SQLiteConnectionWrapperLock GetDbConnection()
    {
        SQLiteConnectionWrapperLock retVal;

        var didCheckUpgradeOld = didCheckUpgrade;

        var dbFilePath = GetDbFilePath();
        var dbExists = dbFilePath?.Exists ?? false;
        // Decided before the pooled connection is fetched, and true only on the first check, when
        // shop.db is missing or empty. For example, an existing 0-byte file counts as freshly
        // created.
        var dbWasFreshlyCreated = (!didCheckUpgradeOld) && ((!dbExists) || (dbFilePath!.Length <= 0));

        var project = ayz.Project;

        project?.EnsureShopConnectionPoolGuard();

        var dbConnWrapper = project?.ShopConnectionPoolGuard?.Conn;

        if (dbConnWrapper == null)
        {
            throw new ZpRuntimeBusinessLogicException("Shop-DB-Verbindungs-Wrapper ist leer.");
        }

        if (dbConnWrapper.Conn == null)
        {
            throw new ZpRuntimeBusinessLogicException("Shop-DB-Verbindung ist leer.");
        }

        if (!didCheckUpgradeOld)
        {
            // Set before the upgraders run, so an upgrade that throws is not attempted again
            // during this project's lifetime.
            didCheckUpgrade = true;

            var shopLocalStorageUpgrader = new ShopLocalStorageUpgrader(ayz, dbConnWrapper, dbWasFreshlyCreated, dbFilePath);

            var hasSchemaChanged = shopLocalStorageUpgrader.CheckCreateOrUpgrade();
            
            // The content upgrade runs even when the schema was unchanged, and a change in either
            // one triggers the dirty marking below.
            ShopContentUpgrader shopContentUpgrader = new ShopContentUpgrader(dbConnWrapper, ayz.Project?.Context?.GlobalFolderEnvironment?.FolderStorageManager.ShopFilesFolder); {
                var hasContentChanged = shopContentUpgrader.CheckUpgrade();
                hasSchemaChanged = hasContentChanged || hasSchemaChanged;
            }

            if (hasSchemaChanged)
            {
                LogAndTraceHelper.LogInfo("Setze Shop-Elemente dirty nach Shop-DB-Schema-Update bzw. -Inhalts-Update.");

                NorvoFen.RuntimeBusinessLogic.Layouts.Core.LayoutController.HighLevelForceAllTemplateAssetsCopied(project, false, false, "Nach Shop-DB-Schema-Update bzw. -Inhalts-Update.");

                if (project != null)
                {
                    Shop.Dependencies.DependencyManagerShopExtensions.SetAllPagesWithShopContentDirty(project.DependencyManager, "Nach Shop-DB-Schema-Update bzw. -Inhalts-Update.");
                }

                var dirtyController = new ShopDirtyController(ayz, true);

                dirtyController.SetDirty(NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring.OutputFlavor.All, true, ShopDirtyItem.LocalDatabase, "Nach Shop-DB-Schema-Update bzw. -Inhalts-Update.");
                dirtyController.SetDirty(NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring.OutputFlavor.All, true, ShopDirtyItem.ShopServerBackend, "Nach Shop-DB-Schema-Update bzw. -Inhalts-Update.");
            }
        }

        // Every call, first or later, returns a new lock around the same pooled wrapper.
        retVal = new SQLiteConnectionWrapperLock(dbConnWrapper);

        return retVal;
    }
}
