/*
 * Decides for one output flavor whether the online shop has to be regenerated, and queues the file
 * jobs that publish it. The constructor binds the generator to a single flavor through store
 * information cloned for that flavor. CheckGenerate asks ShopDirtyController what is dirty; that
 * controller is forced when the render is a rebuild. It then renders article and category files
 * and appends server configuration jobs and a local database job to the render parameters. The
 * database job carries ShopGeneratorBeforeAndAfterCopyProcessor, which prepares the database
 * before the copy and clears dirty flags after it.
 */
using System.Collections.Generic;

using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering.Articles;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering.Categories;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.All;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;

using Ralvenor.VoyagerLibrary.Common.IO;

using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Rendering;

/// <summary>
/// Shoprenderer.
/// </summary>
public sealed class ShopGenerator
{
    private readonly IRenderingCentral _central;
    private readonly RenderEngineParameterInfo _parameterInfo;
    private readonly ShopContext _context;
    private readonly StoreInformation _storeInformation;
    /// <summary>
    /// This comes from the GUI and is null when no GUI is attached.
    /// </summary>
    private readonly Cancelable _cancelable;

    /// <summary>
    /// Initialisiert dieses Objekt.
    /// </summary>
    /// <param name="central">Rendering-Zentrale.</param>
    /// <param name="outputFlavor">Output-Flavor.</param>
    /// <param name="parameterInfo">Render-Parameter.</param>
    public ShopGenerator(IRenderingCentral central, OutputFlavor outputFlavor, RenderEngineParameterInfo parameterInfo)
    {
        // Only a single flavor is accepted, because the store information and destination paths
        // below are built for that one flavor.
        outputFlavor.AssertSingle();

        this._context = central.RenderEngineContext.ShopContext;
        this._central = central;
        this._parameterInfo = parameterInfo;
        this._storeInformation = central.StoreInformation.CloneAsOutputFlavor(outputFlavor);

        this._cancelable = central.RenderEngineContext.Gui?.Cancelable;
    }

    /// <summary>
    /// Überprüft die Shopdateien und erzeugt sie ggf.
    /// </summary>
    /// <param name="wantDelete">Erzwingt das Löschen der Shopdateien.</param>
    public void CheckGenerate(bool wantDelete = false)
    {
        this._cancelable.CheckThrowCancel();

        // With wantDelete the online-shop setting is ignored, so delete jobs are queued even when
        // the online shop is switched off.
        if (!wantDelete && !new ShopSettingsController(this._context).WantOnlineShop) return;
        
        // A rebuild is passed on as force, so both copy checks report true whenever the online
        // shop is wanted.
        ShopDirtyController dirtyController = new(this._context, this._parameterInfo.IsRebuild);
        
        // Nothing is rendered or queued unless deletion is requested or something is dirty. An
        // example of dirty is backend source version 2.1 against 2.0 in the destination.
        if (wantDelete || dirtyController.IsAnythingDirty(this._storeInformation.OutputFlavor))
         {
            // Artikeldateien vorbereiten.
            new AllShopArticlesRenderer(this._central,
                                        this._storeInformation.OutputFlavor, this._context).Render();

            // Kategoriedateien vorbereiten.
            new AllShopCategoriesRenderer(this._central,
                                          this._storeInformation.OutputFlavor, this._context).Render();

            if (wantDelete || dirtyController.MustCopyServerBackendFiles(this._storeInformation.OutputFlavor))
            {
                // Serverkonfiguration kopieren.
                List<RenderFileOperationJobInfo> serverConfigurationJobs
                    = new ShopRenderJobCreationController(this._context).GenerateJobs(this._cancelable, this._storeInformation, wantDelete);

                this._parameterInfo.WantProcessCopyJobs = true;
                // The jobs are appended to JobsToCopy rather than replacing it, so jobs queued
                // earlier in the render stay in the list.
                this._parameterInfo.JobsToCopy.AddRange(serverConfigurationJobs);
            }

            if (wantDelete || dirtyController.MustCopyLocalDatabase(this._storeInformation.OutputFlavor))
            {
                // A cancel requested during the renderers or the job creation above stops the run
                // before the database job is built.
                this._cancelable.CheckThrowCancel();

                FileInfo localSourceDbFilePath = new ShopLocalStorageController(this._context).GetDbFilePath();
                // The source is the project's local shop database. The destination lies under this
                // flavor's output or preview folder, computed exactly as ShopDirtyController does
                // for its timestamp comparison.
                FileInfo localDestinationDbFilePath = GetLocalDestinationDbFilePath(this._context, this._storeInformation.OutputFlavor);

                // Lokale Shop-Datenbank kopieren.
                RenderFileOperationJobInfo localShopDbJob = new(this._context.Project,
                                                                FileOperationOriginalType.PlainFileOperation)
                {
                    OperationType = wantDelete ? RenderFileOperationType.Delete : RenderFileOperationType.Copy,
                    StoreInformation = this._storeInformation,
                    AbsolutePath1 = wantDelete ? localDestinationDbFilePath.FullName : localSourceDbFilePath.FullName,
                    AbsolutePath2 = wantDelete ? null : localDestinationDbFilePath.FullName,
                    BeforeAndAfterCopyProcessor = new ShopGeneratorBeforeAndAfterCopyProcessor(),
                    GarbageCollectBeforeCopy = true,
                    IsSqliteShopDB = true,
                };

                // For a delete, the destination database becomes AbsolutePath1 and AbsolutePath2
                // stays null. For a copy, the source goes to the destination, and afterwards the
                // attached processor clears the LocalDatabase dirty flag.
                this._parameterInfo.WantProcessCopyJobs = true;
                this._parameterInfo.JobsToCopy.Add(localShopDbJob);
            }
        }
    }

    /// <summary>
    /// Gibt den Pfad der lokalen Ziel-Shopdatenbank zurück.
    /// </summary>
    /// <param name="context">Shop-Kontext.</param>
    /// <param name="outputFlavor">Output-Flavor.</param>
    /// <returns>Ziel-Shopdatenbank.</returns>
    internal static FileInfo GetLocalDestinationDbFilePath(ShopContext context, OutputFlavor outputFlavor)
    {
        // The server API key becomes a folder level in the path, so each key gets its own database
        // location.
        string serverApiKey = new ShopSettingsController(context).ServerApiKey;
        ShopBackendSettings plainShopSettings = new ShopBackendSettingsController(context).GetSettings()!;

        // The path joins the flavor's output or preview base folder with ServerDataFolder, the API
        // key and ServerLocalDatabaseName, in that order. For example, base, "data", "K1" and
        // "local.db" give base\data\K1\local.db.
        return context.Project.SettingsOutput
                              .GetOutputOrPreviewBaseFolder(new(outputFlavor))
                              .CombineFile(plainShopSettings.ServerDataFolder!,
                                           serverApiKey,
                                           plainShopSettings.ServerLocalDatabaseName!);
    }
}
