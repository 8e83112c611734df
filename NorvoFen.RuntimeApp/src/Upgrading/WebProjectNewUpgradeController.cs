/*
 * Upgrades a web project in place through the linked converter runtime and turns the converter's
 * result into the app's own result type. The project is loaded read-only and fully closed, and
 * shared and project layouts are checked for downloads. Then one UpgradeInformation is built, with
 * the same source and destination folder, and passed to UpgradeController.UpgradeEverything. Its
 * result is mapped to exceptions, error and warning entries and a rebuild suggestion. The project
 * is then reopened at the path the converter reports, and layout or widget downloads may raise the
 * suggestion to Rebuild. The loaded project is closed again on every exit, and
 * MustUpdateProgramException is rethrown as UpdateProgramRequiredException.
 */
using System;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Upgrading.WebProject;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;

using IO = System.IO;
using System.Collections.Generic;

namespace NorvoFen.RuntimeApp.Upgrading
{
    using Upgrading = global::NorvoFen.Upgrading.NewConverterRuntime.Upgrading;

    public static class WebProjectNewUpgradeController
    {
        /// <summary>
        /// Returns a result even when the conversion itself throws or is cancelled. Exceptions from
        /// loading, closing, layout checks or the enum mappings pass through unchanged, except
        /// MustUpdateProgramException, which is wrapped. All three members of additionalInfo are
        /// used without null checks.
        /// </summary>
        public static WebProjectUpgradePerformResult PerformUpgradeWithLinkedNewConverterRuntime(WebProjectUpgradePerformInformation info, WebProjectNewUpgradeControllerAdditionalInformation additionalInfo)
        {
            try
            {
                // A null base path is passed to the loader as an empty string, but oldBasePath
                // below keeps the raw value.
                WebProject projectNoLoad = additionalInfo.QuickLoadWebProjectReadOnlyFunc(info.WebProjectBaseFolderPath ?? string.Empty);
                try
                {
                    doConversionPossibleChecks(info);

                    string oldBasePath = info.WebProjectBaseFolderPath;

                    // handling context in general:
                    WebProjectContext context = projectNoLoad.Context;

                    // The project and similar databases are closed before the converter works on
                    // the folder. Both project objects are reopened at the resulting path further
                    // down.
                    WebProjectCloseAndOpenController.FullyCloseWebProject(projectNoLoad, new WebProjectCloseAndOpenController.CloseInfo() { CloseSimilarDBs = true });

                    // This is null when no layout downloader is set, and null counts as false
                    // below.
                    bool? didDownloadSharedLayout = info.LayoutDownloader?.CheckDownloadSharedLayout(projectNoLoad, info.Progress);
                    RuntimeBusinessLogic.Layouts.Core.Layout? layout = projectNoLoad.GetLayout(allowNull: true);

                    var suggestedBehaviorOnLayout = WebProjectUpgradeResultRebuildType.None;
                    // && binds tighter than ||, so a shared-layout download alone is enough for
                    // Rebuild. For example, with layout null and didDownloadSharedLayout true, the
                    // suggestion becomes Rebuild.
                    if (layout != null && (info.LayoutDownloader?.CheckDownloadLayout(projectNoLoad, layout, info.Progress) ?? false) || (didDownloadSharedLayout ?? false))
                    {
                        suggestedBehaviorOnLayout = WebProjectUpgradeResultRebuildType.Rebuild;
                    }

                    // Validation adds a fourth step, so TotalSteps is 4 with Validate and 3
                    // without. Current and destination folders are both oldBasePath, which makes
                    // the upgrade in place.
                    Upgrading.UpgradeInformation upInfo = new Upgrading.UpgradeInformation
                    {
                        TotalSteps = info.Validate ? 4 : 3,
                        FirstStep = 1,
                        WebProjectContext = context,
                        BackupEnvironment = info.BackupEnvironment,
                        PhpCheckEnvironment = additionalInfo.PhpCheckEnvironment,
                        LayoutDownloader = info.LayoutDownloader,
                        WidgetDownloader = info.WidgetDownloader,
                        Progress = info.Progress,
                        CurrentProjectBaseFolderPath = oldBasePath,
                        DestinationProjectBaseFolderPath = oldBasePath,
                        Force = info.Force,
                        MajorUpgradeFromVersion = info.MajorUpgradeFromVersion,
                        IsMajorUpgrade = getIsMajorUpgrade(info),
                        LatestProgramVersion = RuntimeBase.App.ProducerAssemblyInformation.EntryAssemblyVersion,
                        NoMoveBeforeAndAfterConverting = false,
                        MainProgramRootInstallationFolderPath = additionalInfo.GlobalFolderEnvironment.FolderStorageManager.RootInstallationFolder?.FullName,
                        KeepTemporaryProjectOnError = info.KeepTemporaryProjectOnError,
                        IgnoreValidationErrors = info.IgnoreValidationErrors,
                        ForceRealWebProjectBaseFolder = info.ForceRealWebProjectBaseFolder,
                        RebuildAtTheEnd = info.RebuildAtTheEnd,
                        Validate = info.Validate,
                    };

                    // main conversion call:
                    Upgrading.UpgradeResult ur = new Upgrading.UpgradeResult { ProjectBasePath = oldBasePath };
                    // A cancellation is not an error: it only sets the flag and leaves the result
                    // empty but for the old path, so the project is still reopened below.
                    bool cancelled = false;
                    try
                    {
                        ur = Upgrading.UpgradeController.UpgradeEverything(upInfo);
                    }
                    catch (OperationCanceledException)
                    {
                        // OK
                        cancelled = true;
                    }
                    catch (Exception ex)
                    {
                        // The converter may put the folder of a kept temporary project into the
                        // exception's Data. It is recorded only if that folder still exists. On
                        // this path ur is still the instance created above, so ProjectBasePath
                        // stays oldBasePath.
                        string? iTFolder = ex.Data["TemporaryProjectOnErrorFolderPath"] as string;
                        if (iTFolder != null && IO.Directory.Exists(iTFolder))
                        {
                            ur.TemporaryProjectOnErrorFolderPath = iTFolder;
                        }

                        ur.Exceptions.Add(ex);
                    }

                    // The rebuild suggestion taken from the converter here may be replaced further
                    // down by the layout and widget checks.
                    var result = new WebProjectUpgradePerformResult
                    {
                        ProjectBasePath = ur.ProjectBasePath,
                        OriginalSourceProjectBasePath = oldBasePath,
                        IsMajorVersionUpgrade = info.IsMajorUpgrade,
                        NeedLegacyConverter = info.NeedLegacyConverter,
                        Exceptions = makeExceptions(ur),
                        ErrorsAndWarnings = makeErrorsAndWarnings(ur),
                        IgnoredValidationExceptions = getResultIgnoredValidationExceptions(ur),
                        WebProjectUpgradeResultRebuildSuggestion = makeRebuildSuggestion(ur),
                        TemporaryProjectOnErrorFolderPath = ur.TemporaryProjectOnErrorFolderPath,
                        AdditionalFilesToSendDuringProjectReporting = null,
                        Cancelled = cancelled,
                        EndUserInfos = ur.EndUserInfos,
                    };


                    // reload the project
                    WebProject? environmentProject = projectNoLoad.Context?.WebEnvironment?.Project;
                    // The environment's own project object is reopened first, then the one loaded
                    // here. Both use the converter's path, which may differ from oldBasePath.
                    if (environmentProject != null)
                    {
                        WebProjectCloseAndOpenController.QuickReopenWebProject(environmentProject, ur.ProjectBasePath);
                    }
                    WebProjectCloseAndOpenController.QuickReopenWebProject(projectNoLoad, ur.ProjectBasePath);

                    // The layout-based Rebuild replaces the converter's suggestion only when
                    // output preparation finished. Otherwise the converter's own suggestion stays.
                    if (suggestedBehaviorOnLayout != WebProjectUpgradeResultRebuildType.None && !ur.OutputPreparationIncomplete)
                    {
                        result.WebProjectUpgradeResultRebuildSuggestion = suggestedBehaviorOnLayout;
                    }

                    // The widget check runs on the reopened project even when output preparation
                    // is incomplete. In that case only the Rebuild suggestion is withheld.
                    if ((info.WidgetDownloader?.CheckDownloadWidgets(projectNoLoad, info.Progress) ?? false) || (didDownloadSharedLayout ?? false))
                    {
                        if (!ur.OutputPreparationIncomplete)
                        {
                            result.WebProjectUpgradeResultRebuildSuggestion = WebProjectUpgradeResultRebuildType.Rebuild;
                        }
                    }

                    return result;

                }
                finally
                {
                    // This runs on every exit, including the normal return, so the project
                    // reopened above is closed again here. The environment's project is left open.
                    projectNoLoad.Close(RuntimeBase.ThreadPooling.WaitFinishedInfo.None, false);
                }
            }
            catch (Upgrading.Helper.MustUpdateProgramException ex)
            {
                throw new UpdateProgramRequiredException(ex.Message, ex);
            }
        }

        private static void doConversionPossibleChecks(WebProjectUpgradePerformInformation e)
        {
        }

        /// <summary>
        /// Passes the caller's flag through unchanged.
        /// </summary>
        private static bool getIsMajorUpgrade(WebProjectUpgradePerformInformation info)
        {
            return info.IsMajorUpgrade;
        }

        /// <summary>
        /// Copies into a new list and returns an empty list for a null result or a null source
        /// list.
        /// </summary>
        private static List<Exception> getResultIgnoredValidationExceptions(Upgrading.UpgradeResult? ur)
        {
            var list = new List<Exception>();
            if (ur?.IgnoredValidationExceptions != null)
            {
                list.AddRange(ur.IgnoredValidationExceptions);
            }
            return list;
        }

        /// <summary>
        /// Maps the values one to one. Any other value throws, and because it is not caught, it
        /// leaves PerformUpgradeWithLinkedNewConverterRuntime after the finally block closes the
        /// project.
        /// </summary>
        private static WebProjectUpgradeResultRebuildType makeRebuildSuggestion(Upgrading.UpgradeResult result)
        {
            switch (result.RebuildSuggestion)
            {
                case Upgrading.UpgradeResult.RebuildType.None:
                    return WebProjectUpgradeResultRebuildType.None;
                case Upgrading.UpgradeResult.RebuildType.Build:
                    return WebProjectUpgradeResultRebuildType.Build;
                case Upgrading.UpgradeResult.RebuildType.Rebuild:
                    return WebProjectUpgradeResultRebuildType.Rebuild;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Copies the converter's exceptions into a new list, which is empty when there are none.
        /// </summary>
        private static List<Exception> makeExceptions(Upgrading.UpgradeResult result)
        {
            var list = new List<Exception>();
            if (result?.Exceptions != null)
            {
                list.AddRange(result.Exceptions);
            }
            return list;
        }

        /// <summary>
        /// Exceptions come first as Error entries carrying the exception, then the converter's
        /// (type, text) pairs without one. For example, one exception and two warnings give three
        /// entries with the exception first. Exceptions therefore appear both here and in
        /// Exceptions.
        /// </summary>
        private static List<WebProjectUpgradeErrorWarningInfo> makeErrorsAndWarnings(Upgrading.UpgradeResult result)
        {
            var list = new List<WebProjectUpgradeErrorWarningInfo>();
            if (result?.Exceptions != null)
            {
                list.AddRange(result.Exceptions.Select(exception => new WebProjectUpgradeErrorWarningInfo
                {
                    Error = exception,
                    Text = exception.Message,
                    Type = WebProjectUpgradeResultEntryType.Error,
                }));
            }
            if (result?.ErrorsWarningsAndInfos != null)
            {
                list.AddRange(result.ErrorsWarningsAndInfos.Select(error => new WebProjectUpgradeErrorWarningInfo
                {
                    Text = error.Item2,
                    Type = convert(error.Item1),
                }));
            }
            return list;
        }

        /// <summary>
        /// An unmapped entry type throws and stops building the whole list.
        /// </summary>
        private static WebProjectUpgradeResultEntryType convert(Upgrading.UpgradeResult.EntryType type)
        {
            switch (type)
            {
                case Upgrading.UpgradeResult.EntryType.Info:
                    return WebProjectUpgradeResultEntryType.Info;
                case Upgrading.UpgradeResult.EntryType.Warning:
                    return WebProjectUpgradeResultEntryType.Warning;
                case Upgrading.UpgradeResult.EntryType.Error:
                    return WebProjectUpgradeResultEntryType.Error;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }
    }

    /// <summary>
    /// Services the caller must supply. The loader receives the project base path, the PHP
    /// environment is passed to the converter, and the folder environment supplies the root
    /// installation folder.
    /// </summary>
    public sealed class WebProjectNewUpgradeControllerAdditionalInformation
    {
        public Func<string, WebProject> QuickLoadWebProjectReadOnlyFunc { get; set; }

        public IPhpCheckEnvironment PhpCheckEnvironment { get; set; }

        public IGlobalFolderEnvironment GlobalFolderEnvironment { get; set; }
    }

}
