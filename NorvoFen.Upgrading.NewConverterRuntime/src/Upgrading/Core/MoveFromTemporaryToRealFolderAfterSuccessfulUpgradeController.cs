/*
 * Moves an upgraded project from its temporary location into its real folder, then optionally
 * rebuilds its output. Move first prepares the real folder: for a major upgrade it picks a folder
 * under the projects folder and renames any existing one aside; otherwise it either renames old
 * database files or writes a zip backup of the project. It then deletes the real folder's
 * .zpproject files and waits for the shared thread pool to go idle. Next it closes the temporary
 * project and copies it in through TempFolderBackupTargetWriter. Last, it opens and closes the
 * real project once and may run a full rebuild, whose progress text MakeProgressActionText
 * formats.
 */
using System.ComponentModel;
using System.Configuration;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup.Targets;
using NorvoFen.RuntimeBusinessLogic.BuildPublish.Build;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Preview;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Helper;
using ZetaShortPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Core;

public static class MoveFromTemporaryToRealFolderAfterSuccessfulUpgradeController
{
    /// <summary>
    /// Read once from the application settings when the class is first used; while false,
    /// MakeProgressActionText returns an empty string for every report.
    /// </summary>
    private static readonly bool wantAdditionalProgressText = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["upgradeConverter.wantAdditionalProgressText"]);

    /// <summary>
    /// realWebProjectBaseFolder is passed by ref because a major upgrade can redirect it, so the
    /// caller gets back the folder the project really landed in.
    /// sqlServerDestinationConnectionString only matters for the zip backup on the minor-upgrade
    /// path, and upgradeResult is only handed on to the rebuild step.
    /// </summary>
    public static void Move(WebProjectContext context, IGlobalFolderEnvironment globalFolderEnvironment, IBackupEnvironment backupEnvironment,
        IPhpCheckEnvironment phpCheckEnvironment, WebProject temporaryWebProject, ref string realWebProjectBaseFolder, bool isMajorVersionUpgrade,
        bool reallyAnythingUpgraded, bool allowBuildOrRebuild, string realWebProjectTitle, SmartConnectionString sqlServerDestinationConnectionString,
        bool forceRealWebProjectBaseFolder, Action<string> additionalProgressInfoAction, bool needLegacyConverter, UpgradeResult upgradeResult = null)
    {
        // 1. If major version upgrade happened: the project goes to [ProjectsFolder]\[name of the real folder];
        // an existing folder of that name is renamed first.
        if (isMajorVersionUpgrade)
        {
            if (!forceRealWebProjectBaseFolder)
            {
                var shortFileName = ZspPathHelper.GetNameWithExtension(realWebProjectBaseFolder);
                // Only the last path segment is kept, so a real folder ...\Work\Shop becomes
                // [ProjectsFolder]\Shop; with forceRealWebProjectBaseFolder set, the given folder
                // is used as is.
                realWebProjectBaseFolder = ZspPathHelper.Combine(globalFolderEnvironment.FolderStorageManager.ProjectsFolder.FullName, shortFileName);
                if (Directory.Exists(realWebProjectBaseFolder))
                {
                    // The existing folder keeps its contents under a name like "Shop - Old -
                    // <date> # <time>", with hyphens in the time, which frees the target path for
                    // the copy step.
                    var newRenamedFolder = ZspPathHelper.SetBackSlashEnd(realWebProjectBaseFolder, false) + string.Format(" - Old - {0:yyyy-MM-dd} # {0:HH-mm-ss}", DateTime.Now);
                    try
                    {
                        Directory.Move(realWebProjectBaseFolder, newRenamedFolder);
                    }
                    catch (Exception e) when (e is Win32Exception or IOException or UnauthorizedAccessException)
                    {
                        LogAndTraceHelper.LogWarn(e, "Error while renaming project folder. Ignoring.");
                        // If the rename fails, the old folder stays where it is and the project
                        // goes to a new sibling path with an " - Upgraded - " timestamp suffix
                        // instead; the ref parameter carries this choice to the caller and to
                        // every later step.
                        realWebProjectBaseFolder = ZspPathHelper.SetBackSlashEnd(realWebProjectBaseFolder, false) + string.Format(" - Upgraded - {0:yyyy-MM-dd} # {0:HH-mm-ss}", DateTime.Now);
                    }
                }
            }
        }
        else
        {
            // 2. If minor version upgrade happened: make a backup of the project at the real folder.
            if (needLegacyConverter)
            {
                // No project conversion possible at all.
                // Rename the old database files to preserve previous data.
                var dbFolder = new DirectoryInfo(realWebProjectBaseFolder).CombineDirectory("content");
                // Only these file names directly inside the content subfolder are renamed; any
                // other file there is left alone.
                string[] filenames =
                [
                    "content.mdb",
                    "content.vdbx",
                    "content.vdb4",
                    "content.vdb5",
                    "content.vdb6"
                ];
                foreach (var filename in filenames)
                {
                    var dbRealFile = dbFolder.CombineFile(filename);
                    if (dbRealFile.Exists)
                    {
                        // Ticks are read per file, so content.mdb becomes old.<ticks>.content.mdb
                        // and the original name is free for later steps.
                        var newfilename = $"old.{DateTime.Now.Ticks}.{filename}";
                        var dbRealFileNew = dbFolder.CombineFile(newfilename);

                        dbRealFile.MoveTo(dbRealFileNew.FullName);
                    }
                }
            }
            else
            {
                // Zip backup of the project as it stands in its real folder: the whole root tree
                // plus layout, media and templates, with nothing published or downloaded.
                var backupInformationUpgrade = new CoreBackupInformation
                {
                    BackupDestinationFolderPath = globalFolderEnvironment.FolderStorageManager.BackupFolder,
                    CopyWholeProjectRootTree = true,
                    IncludeCurrentLayout = true,
                    IncludeMedia = true,
                    IncludeTemplates = true,
                    WantPublishToWebServer = false,
                    DownloadOnlineData = false,
                    WantBackupUserLayoutsAndWidgets = false
                };

                // A separate instance opened on the real folder is the source of the zip; the
                // finally block fully closes it whether or not the backup succeeds.
                var webProject = WebProjectInstanceCreator.NewWebProject(context, ReadOnlyMode.Writable);
                webProject.Events.CheckOpen.Add((_, e) =>
                {
                    // Force connection import
                    e.Success = true;
                });
                webProject.QuickLoad(new ZspFileOrDirectoryInfo(realWebProjectBaseFolder));
                // Holds the temporary settings copies made by FileProcessing, so the finally block
                // can delete them even when the backup throws.
                List<string> temporaryFilePaths = [];
                try
                {
                    // First step: If the user migrates his project to another location, we have to convert all database related settings files (.zpproject and .zpweb).
                    void FileProcessing(ref string path)
                    {
                        // The backup writer calls this for each file path and may swap the path
                        // for a rewritten temporary copy; without a destination connection string
                        // every path passes through unchanged.
                        if (sqlServerDestinationConnectionString != null)
                        {
                            if (path.EndsWithNoCase(".zpproject") || path.EndsWithNoCase(".zpweb"))
                            {
                                // The original file is never touched: a temporary copy gets the
                                // alternative connection string, and because path is reassigned by
                                // ref, the zip receives that copy in its place.
                                var newFilePath = ZspPathHelper.GetTempFilePath();
                                File.Copy(path, newFilePath, true);
                                WebProjectSettingsConfigurationFile.SetAlternativeConnectionString(newFilePath, sqlServerDestinationConnectionString);
                                path = newFilePath;
                                temporaryFilePaths.Add(path);
                            }
                        }
                    }

                    var backup = new CoreBackupController(webProject, backupEnvironment, context.CachingEnvironment, webProject.Context?.LayoutAndVariantLocator, new ZipFileBackupTargetWriter(globalFolderEnvironment, webProject, realWebProjectTitle)
                    {
                        ProcessFile = FileProcessing
                    });
                    backup.CreateBackup(backupInformationUpgrade);
                }
                finally
                {
                    foreach (var temporaryFilePath in temporaryFilePaths)
                    {
                        ZspSafeFileOperations.SafeDeleteFile(temporaryFilePath);
                    }
                    WebProjectCloseAndOpenController.FullyCloseWebProject(webProject, new WebProjectCloseAndOpenController.CloseInfo
                    {
                        CloseSimilarDBs = false
                    });
                }

            }
        }
        // Same content settings as the zip backup; the files really go to the real project folder
        // given to TempFolderBackupTargetWriter.
        var backupInformation = new CoreBackupInformation
        {
            BackupDestinationFolderPath = globalFolderEnvironment.FolderStorageManager.BackupFolder,
            CopyWholeProjectRootTree = true,
            IncludeCurrentLayout = true,
            IncludeMedia = true,
            IncludeTemplates = true,
            WantPublishToWebServer = false,
            DownloadOnlineData = false,
            WantBackupUserLayoutsAndWidgets = false
        };

        // Runs before the copy step, so .zpproject files left from the old real folder are gone
        // first; it does nothing when the folder does not exist, as after a successful rename
        // aside.
        checkRemoveConfigFiles(realWebProjectBaseFolder);

        // Warten, bis der Thread-Pool idle ist.
        LogAndTraceHelper.LogInfo("Warte bis Thread-Pool idle ist.");
        // Waits in two-second rounds, logging each round, with no overall limit; closing and
        // copying the temporary project starts only once the pool is idle.
        while (!ThreadPoolManager.Instance.IsIdle)
        {
            ThreadPoolManager.Instance.WaitForIdle(TimeSpan.FromSeconds(2.0));
            LogAndTraceHelper.LogInfo("Warte immer noch bis Thread-Pool idle ist.");
        }
        LogAndTraceHelper.LogInfo("Fertig mit Warten bis Thread-Pool idle ist.");

        WebProjectCloseAndOpenController.FullyCloseWebProject(temporaryWebProject, new WebProjectCloseAndOpenController.CloseInfo
        {
            CloseSimilarDBs = true
        });
        // Copies the closed temporary project's tree into realWebProjectBaseFolder; because a
        // folder is passed, the writer's Cleanup leaves the copied files in place.
        var backup2 = new CoreBackupController(temporaryWebProject, backupEnvironment, context.CachingEnvironment, temporaryWebProject.Context?.LayoutAndVariantLocator, new TempFolderBackupTargetWriter(temporaryWebProject, realWebProjectBaseFolder));
        backup2.CreateBackup(backupInformation);
        WebProjectCloseAndOpenController.FullyCloseWebProject(temporaryWebProject, new WebProjectCloseAndOpenController.CloseInfo
        {
            CloseSimilarDBs = false
        });

        // 3. Open the project at the real folder once and close it again, then rebuild the output if anything was upgraded.
        var webProjectBase = WebProjectInstanceCreator.NewWebProject(context, ReadOnlyMode.Writable);
        webProjectBase.Events.CheckOpen.Add((_, e) =>
        {
            // Force connection import
            e.Success = true;
        });
        webProjectBase.QuickLoad(new ZspFileOrDirectoryInfo(realWebProjectBaseFolder));
        WebProjectCloseAndOpenController.FullyCloseWebProject(webProjectBase, new WebProjectCloseAndOpenController.CloseInfo
        {
            CloseSimilarDBs = false
        });

        // Both flags must be set; otherwise the project is moved but its output is not rebuilt.
        if (reallyAnythingUpgraded && allowBuildOrRebuild)
        {
            // A lambda cannot capture a ref parameter in C#, so the final folder is copied into a
            // local first.
            var finalProjectPath = realWebProjectBaseFolder;
            UpgradeOutputPreparation.Run(() => rebuildAfterMoving(context, globalFolderEnvironment, finalProjectPath, additionalProgressInfoAction), upgradeResult);
        }
    }

    /// <summary>
    /// Opens the project in the real folder and runs a full rebuild of OutputFlavor.Output. The
    /// finally block always closes the project, even when the rebuild or a cancel check throws.
    /// Both cancel callbacks return CancelMode.None, so nothing here asks to cancel.
    /// </summary>
    private static void rebuildAfterMoving(WebProjectContext context, IGlobalFolderEnvironment globalFolderEnvironment, string realWebProjectBaseFolder, Action<string> additionalProgressInfoAction)
    {
        var webProject = WebProjectInstanceCreator.NewWebProject(context, ReadOnlyMode.Writable);
        webProject.Events.CheckOpen.Add((_, e) =>
        {
            // Force connection import
            e.Success = true;
        });
        webProject.QuickLoad(new ZspFileOrDirectoryInfo(realWebProjectBaseFolder));
        try
        {
            var renderGuiWrapper = new HelperRenderGuiWrapper(_ => CancelMode.None)
            {
                ProgressAction = info =>
                {
                    // Throws if the progress report carries a cancel request; otherwise the
                    // formatted text, possibly empty, goes to the caller's callback.
                    CancelHelper.CheckThrowCancel(info.Cancelable, null);
                    additionalProgressInfoAction?.Invoke(MakeProgressActionText(info));
                }
            };
            var guiServicesWrapper = new HelperGuiServicesWrapper(new HelperExceptionHandlerWrapper());
            var rebuildAll = new FullRebuildAllController(new RenderEngineContext
            {
                WebProject = webProject,
                CachingEnvironment = context.CachingEnvironment,
                GlobalFolderEnvironment = globalFolderEnvironment,
                Gui = renderGuiWrapper,
                GuiServices = guiServicesWrapper,
                LayoutAndVariantLocator = new DefaultLayoutAndVariantLocator(webProject),
                PreviewOutputWebServerEnvironment = context.PreviewOutputWebServerEnvironment
            },
            OutputFlavor.Output, false, null);
            rebuildAll.Run(_ => CancelMode.None);
        }
        finally
        {
            WebProjectCloseAndOpenController.FullyCloseWebProject(webProject, new WebProjectCloseAndOpenController.CloseInfo
            {
                CloseSimilarDBs = false
            });
        }
    }

    /// <summary>
    /// For example, ProgressText "Rendering:" with CurrentPage 0 and PageCount 10 gives "Rendering:
    /// 1 von 10", because pages below 1 count as 1, and ProgressText "Loading:" with PageCount 0
    /// gives "Loading". A current page above PageCount gives an empty string even when ProgressText
    /// is set.
    /// </summary>
    public static string MakeProgressActionText(HelperRenderGuiWrapperProgressInfo info)
    {
        if (!wantAdditionalProgressText)
        {
            return string.Empty;
        }

        string progressText;
        if (string.IsNullOrEmpty(info.ProgressText))
        {
            if (info.PageCount > 0)
            {
                var page = Math.Max(1, info.CurrentPage);
                progressText = page > info.PageCount ? string.Empty : $"{page} von {info.PageCount}";
            }
            else
            {
                progressText = string.Empty;
            }
        }
        else
        {
            if (info.PageCount > 0)
            {
                var page = Math.Max(1, info.CurrentPage);
                progressText = page > info.PageCount ? string.Empty : $"{info.ProgressText} {page} von {info.PageCount}";
            }
            else
            {
                progressText = info.ProgressText;
            }
        }

        return trimIntelli(progressText.Trim());
    }

    /// <summary>
    /// Strips whitespace and colons at both ends only; a colon inside stays, so "Step: 2:" becomes
    /// "Step: 2".
    /// </summary>
    private static string trimIntelli(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }
        return text.Trim().Trim(':').Trim();
    }

    /// <summary>
    /// Deletes every *.zpproject file that SafeGetFiles returns for the folder; a null, empty or
    /// missing folder is left alone.
    /// </summary>
    private static void checkRemoveConfigFiles(string realWebProjectBaseFolder)
    {
        if (string.IsNullOrEmpty(realWebProjectBaseFolder))
        {
            return;
        }

        if (!Directory.Exists(realWebProjectBaseFolder))
        {
            return;
        }

        var projectConfigs = ZspSafeFileOperations.SafeGetFiles(realWebProjectBaseFolder, "*.zpproject");
        foreach (var f in projectConfigs)
        {
            ZspSafeFileOperations.SafeDeleteFile(f.FullName);
        }
    }
}
