/*
 * Hooks into render file jobs to adapt shop files around their copy. Before a copy, a source named
 * shop.db is filled by the shop preparation controllers for images, files, pages, articles, texts
 * and option values, and the job is marked as a SQLite shop database; other files return false.
 * After a copy, the destination name is matched against the backend settings. The local database
 * name clears the LocalDatabase dirty flag. The server configuration name clears the
 * ShopServerBackend flag and writes the server API key into the copied file. The synchronous and
 * asynchronous after-copy methods do the same work.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.All;

using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Rendering;

/// <summary>
/// Dateienverarbeiter.
/// </summary>
public class ShopGeneratorBeforeAndAfterCopyProcessor : IRenderFileBeforeAndAfterCopyProcessor
{
    bool IRenderFileBeforeAndAfterCopyProcessor.ProcessBeforeCopy(IRenderingCentral central, FileInfo sourceFilePath, FileInfo destinationFilePath,
                                                                  RenderEngineParameterInfo parameterInfo, RenderFileOperationJobInfo job)
    {
        // The file is matched by the fixed name shop.db, case-insensitively, and not by the
        // ServerLocalDatabaseName setting that the after-copy methods use.
        if (sourceFilePath.Name.EqualsNoCase("shop.db"))
        {
            central.RenderEngineContext.Gui?.Log("Shop-DB vorbereiten");

            $"Passe Shop-DB „{sourceFilePath}“ inhaltlich an.".LogInfo();

            // A new shop context is created from the job's project instead of being taken from the
            // central.
            ShopContext context = job.WebProject.CreateShopContext();

            // exemptDbFile is null when the source is the project's own local database path, and
            // the source file otherwise. Every preparation call below receives this value.
            FileInfo? exemptDbFile = sourceFilePath.EqualsNoCase(new ShopLocalStorageController(context).GetDbFilePath()) ? null : sourceFilePath;

            // The six preparation steps run in this order, and each receives the GUI's cancelable,
            // which is null without a GUI.
            new ShopPreparedImageController(context).PrepareAllImages(exemptDbFile, central.RenderEngineContext.Gui?.Cancelable);
            new ShopPreparedFileController(context).PrepareAllFiles(exemptDbFile, central.RenderEngineContext.Gui?.Cancelable);
            new ShopPreparedPageController(context).PrepareAllPages(exemptDbFile, central.RenderEngineContext.Gui?.Cancelable);
            new ShopPreparedArticleController(context).PrepareAllArticles(exemptDbFile, central.RenderEngineContext.Gui?.Cancelable);
            new ShopPreparedTextController(context).PrepareAllTexts(exemptDbFile, central.RenderEngineContext.Gui?.Cancelable);
            new ShopPreparedOptionValuesController(context, central).PrepareAllOptionValues(exemptDbFile, central.RenderEngineContext.Gui?.Cancelable);

            // The flag is set on the job here as well, so it holds even for jobs that were not
            // created with IsSqliteShopDB.
            job.IsSqliteShopDB = true;

            return true;
        }
        
        // Every file other than shop.db returns false with no preparation done.
        return false;
    }

    void IRenderFileBeforeAndAfterCopyProcessor.ProcessAfterCopy(IRenderingCentral central, FileInfo sourceFilePath, FileInfo destinationFilePath,
                                                                 RenderEngineParameterInfo parameterInfo, RenderFileOperationJobInfo job, bool copied)
    {
        // The settings are read anew for every processed file, through a new context and a new
        // controller.
        ShopContext context = job.WebProject.CreateShopContext();
        ShopBackendSettings plainShopSettings = new ShopBackendSettingsController(context).GetSettings()!;

        // Only the destination file name is compared, without its folder and case-insensitively.
        // If both setting names were equal, only this first branch would run.
        if (destinationFilePath.Name.EqualsNoCase(plainShopSettings.ServerLocalDatabaseName!))
        {
            // The flag is cleared even when copied is false. Without store information on the job,
            // the flag is cleared for every flavor.
            new ShopDirtyController(context, false).SetDirty(job.StoreInformation?.OutputFlavor ?? OutputFlavor.All,
                                                             false,
                                                             ShopDirtyItem.LocalDatabase,
                                                             "Shop-DB wurde kopiert.");
        }
        else if (destinationFilePath.Name.EqualsNoCase(plainShopSettings.ServerConfigurationFileName!))
        {
            new ShopDirtyController(context, false).SetDirty(job.StoreInformation?.OutputFlavor ?? OutputFlavor.All,
                                                             false,
                                                             ShopDirtyItem.ShopServerBackend,
                                                             "Shop-Server-Konfiguration wurde kopiert.");

            // The placeholder is replaced only in a file that was actually copied in this job.
            if (copied)
            {
                ("Passe Shop-PHP-Konfiguration „" + job.AbsolutePath2 + "“ inhaltlich an.").LogInfo();

                // The file is read and rewritten at the job's AbsolutePath2.
                FileInfo file = new(job.AbsolutePath2!);

                string s = file.ReadAllText();
                string t = s;
                string serverApiKey = new ShopSettingsController(context).ServerApiKey!;

                // Every occurrence of the {ZpsApiKey} placeholder is replaced with the server API
                // key.
                s = s.Replace("{ZpsApiKey}", serverApiKey);

                // The file is written only when a placeholder was found, so a file that was
                // already adapted is left untouched.
                if (t != s)
                {
                    file.WriteAllText(s);
                }
            }
        }
    }

    /// <summary>
    /// This is the asynchronous twin of ProcessAfterCopy, with the same branches and dirty-flag
    /// updates. It reads and writes the configuration through File with the cancellation token and
    /// ConfigureAwait(false).
    /// </summary>
    async Task IRenderFileBeforeAndAfterCopyProcessor.ProcessAfterCopyAsync(IRenderingCentral central, FileInfo sourceFilePath, FileInfo destinationFilePath,
                                                                            RenderEngineParameterInfo parameterInfo, RenderFileOperationJobInfo job, bool copied,
                                                                            CancellationToken cancellationToken)
    {
        // Cancellation is checked once up front. After that, the dirty flags are cleared without
        // further checks, and only the file read and write observe the token again.
        cancellationToken.ThrowIfCancellationRequested();

        ShopContext context = job.WebProject.CreateShopContext();
        ShopBackendSettings plainShopSettings = new ShopBackendSettingsController(context).GetSettings()!;

        if (destinationFilePath.Name.EqualsNoCase(plainShopSettings.ServerLocalDatabaseName!))
        {
            new ShopDirtyController(context, false).SetDirty(job.StoreInformation?.OutputFlavor ?? OutputFlavor.All,
                                                             false,
                                                             ShopDirtyItem.LocalDatabase,
                                                             "Shop-DB wurde kopiert.");
        }
        else if (destinationFilePath.Name.EqualsNoCase(plainShopSettings.ServerConfigurationFileName!))
        {
            new ShopDirtyController(context, false).SetDirty(job.StoreInformation?.OutputFlavor ?? OutputFlavor.All,
                                                             false,
                                                             ShopDirtyItem.ShopServerBackend,
                                                             "Shop-Server-Konfiguration wurde kopiert.");

            if (copied)
            {
                ("Passe Shop-PHP-Konfiguration „" + job.AbsolutePath2 + "“ inhaltlich an.").LogInfo();

                FileInfo file = new(job.AbsolutePath2!);

                // The text is read from the full path of AbsolutePath2, so relative job paths
                // resolve against the current directory.
                string s = await File.ReadAllTextAsync(file.FullName, cancellationToken).ConfigureAwait(false);
                string t = s;
                string serverApiKey = new ShopSettingsController(context).ServerApiKey!;

                s = s.Replace("{ZpsApiKey}", serverApiKey);

                // As in the synchronous method, the file is rewritten only if the replacement
                // changed the text.
                if (t != s)
                {
                    await File.WriteAllTextAsync(file.FullName, s, cancellationToken).ConfigureAwait(false);
                }
            }
        }
    }
}
