/*
 * Decides whether a web project folder needs upgrading, runs that upgrade through an external
 * converter program, and then reloads the upgraded project. CheckUpdate asks
 * WebProjectUpgrader.CheckNeedConvert and copies its answer into a WebProjectUpgradeCheckResult.
 * PerformUpgradeThroughExternalUpgradeProcessInDynamicModule receives the flags from such a check
 * in its info object, then releases database connections and hands the folder to
 * WebProjectUpgrader.CheckPerformConvert. It maps the converter's answer into a
 * WebProjectUpgradePerformResult using the make* helpers. When that result has no errors, it loads
 * the project from the path chosen by decide and reopens it, and the layout and widget downloaders
 * may raise the rebuild suggestion. A MustUpdateProgramException from either converter call
 * reaches the caller as UpdateProgramRequiredException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using MoreLinq;
using NorvoFen.RuntimeBase.App;
using NorvoFen.Upgrading.ClientLibrary.Converter.Core;
using NorvoFen.Upgrading.ClientLibrary.Converter.Information;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.DynamicModules;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Downloading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.WebProject
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
    /// <summary>
    /// Input for CheckUpdate, which reads only WebProjectBaseFolderPath and GetOnlineCommandUrl
    /// from it; Progress, the three downloaders and Force are not used by that method.
    /// </summary>
    public class WebProjectUpgradeCheckInformation
    {
        public string WebProjectBaseFolderPath { get; set; }

        public Cancelable Progress { get; set; }

        public ILayoutDownloadProcessImplementer LayoutDownloader { get; set; }

        public IWidgetDownloadProcessImplementer WidgetDownloader { get; set; }

        public IDynamicModuleDownloadProcessImplementer DynamicModuleDownloader { get; set; }
        
        public bool Force { get; set; }

        /// <summary>
        /// Passed unchanged to the converter as its GetOnlineCommandUrl callback.
        /// </summary>
        public Func<string, string> GetOnlineCommandUrl { get; set; }
    }

    /// <summary>
    /// Filled by CheckUpdate. When the update check is switched off in configuration, only
    /// NeedUpgrade is set (to false), and every other flag keeps its default value.
    /// </summary>
    public class WebProjectUpgradeCheckResult
    {
        public bool NeedUpgrade { get; set; }

        public bool AllowUpgrade { get; set; }


        public bool IsMajorVersionUpgrade { get; set; }


        /// <summary>
        /// CheckUpdate sets this to true whenever it actually asks the converter.
        /// </summary>
        public bool ShouldAskConfirm { get; set; }

        public int MajorUpgradeFromVersion { get; set; }

        /// <summary>
        /// if true, old project is present and can be picked up with legacy converter
        /// </summary>
        public bool NeedLegacyConverter { get; set; }
    }

    /// <summary>
    /// Has no fields of its own, so every call reads configuration and its info argument afresh.
    /// </summary>
    public static class WebProjectUpgradeController
    {
        /// <summary>
        /// Read from appSettings on every access, so a changed setting takes effect on the next
        /// call. The value true is passed to ConvertHelper.ToBoolean as the fallback.
        /// </summary>
        private static bool updateCheckEnabled { get { return ConvertHelper.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["updateCheckEnabled"], true); } }

        /// <summary>
        /// Returns the converter's verdict when checking is enabled; otherwise it returns "no
        /// upgrade needed" without touching the project. Exceptions other than
        /// MustUpdateProgramException pass through unchanged.
        /// </summary>
        public static WebProjectUpgradeCheckResult CheckUpdate(WebProjectUpgradeCheckInformation info)
        {
            if (updateCheckEnabled)
            {
                try
                {
                    // The running program's entry assembly version is passed as MainVersion.
                    // 32-bit Access checking is switched off and no reader-module callback is
                    // supplied.
                    var converterResult = WebProjectUpgrader.CheckNeedConvert(new NeedConvertInputParameter()
                    {

                        MainVersion = ProducerAssemblyInformation.EntryAssemblyVersion,

                        ProjectBaseFolderPath = info.WebProjectBaseFolderPath,

                        GetOnlineCommandUrl = info.GetOnlineCommandUrl,


                        LogAction = text =>
                        {
                            // The prefix marks checker messages in both the application log and
                            // the trace output; the perform path uses a different prefix.
                            string t = "[Upgrade checker extern] " + text;
                            LogAndTraceHelper.LogInfo(t);
                            Trace.TraceInformation(t);
                        },

                        CheckNeedDownload32BitMdbVersionReaderModule = null,

                        No32BitAccessChecking = true,
                    });

                    // AllowUpgrade simply mirrors NeedConvert, so a project that needs converting
                    // is always allowed to convert.
                    return new WebProjectUpgradeCheckResult()
                    {

                        NeedUpgrade = converterResult.NeedConvert,

                        AllowUpgrade = converterResult.NeedConvert,

                        IsMajorVersionUpgrade = converterResult.IsMajorVersionUpgrade,

                        ShouldAskConfirm = true,
                    
                        NeedLegacyConverter = converterResult.NeedLegacyConverter,

                        MajorUpgradeFromVersion = converterResult.MajorUpgradeFromVersion,
                    };
                }

                catch (MustUpdateProgramException m)
                {
                    // Wrapped so that callers see the program's own exception type, while the
                    // converter's exception stays available as InnerException.
                    throw new UpdateProgramRequiredException(m.Message, m);
                }
            }

            return new WebProjectUpgradeCheckResult()
            {
                NeedUpgrade = false,
            };
        }


        #region Upgrading through Dynamic Module

        /// <summary>
        /// Führt in der Dynamic Module solch einen Upgrade-Prozess durch, ohne ein Projekt laden zu müssen!
        /// </summary>
        public static WebProjectUpgradePerformResult PerformUpgradeThroughExternalUpgradeProcessInDynamicModule(WebProjectUpgradePerformInformation info)
        {
            // The whole body sits in this try, so a MustUpdateProgramException from anywhere below
            // is rewrapped. All other exceptions are either turned into result entries by the
            // inner catch or propagate unchanged.
            try
            {
                // Herausfinden wo wir die "UpgradeWebProjectConsole.exe" auf der Festplatte haben können...
                var pgmFilePath = info.UpgradeModuleDownloader?.Invoke();
                
                // Captured once; it is the folder handed to the converter and also the last
                // fallback candidate for decide.
                var projectFilePath = info.WebProjectBaseFolderPath;

                // The cache scavenger is stopped and both connection pools are closed before the
                // converter process starts, so this process holds no pooled connections while the
                // project is converted.
                info.CachingEnvironment?.SqlCacheManager?.StopScavenge();

                ConnectionPoolGuardingSqlCeConnection.CloseAll();
                ShopConnectionPoolGuard.CloseAll();
                
                // Starts as an empty result so the catch below has an object to record a failure
                // in when the converter call throws before the assignment further down.
                var result = new WebProjectUpgradePerformResult();

                try
                {
                    // A null, blank or missing program path throws here, inside the inner try. It
                    // therefore becomes an error entry in the result instead of escaping to the
                    // caller.
                    if (string.IsNullOrWhiteSpace(pgmFilePath) || !File.Exists(pgmFilePath))
                        throw new FileNotFoundException("Upgrader-Datei wurde nicht gefunden. Pfad: „" + (pgmFilePath ?? string.Empty) + "“.", pgmFilePath);

                    var extResult = WebProjectUpgrader.CheckPerformConvert(new PerformConvertInputParameter()
                    {

                        EntryAssemblyFilePath = pgmFilePath,

                        AlternativePackagingBaseFolderPath = info.BackupEnvironment?.FolderStorageManager.PackagingFolder?.FullName,

                        MainVersion = ProducerAssemblyInformation.EntryAssemblyVersion,

                        ParentProcessID = info.ParentProcessID,

                        ParentWindowHandle = info.ParentWindowHandle,

                        WebProjectFileOrFolderPath = projectFilePath,

                        Force = info.Force,

                        IsMajorVersionUpgrade = info.IsMajorUpgrade,

                        NeedLegacyConverter = info.NeedLegacyConverter,

                        KeepTemporaryProjectOnError = info.KeepTemporaryProjectOnError,

                        IgnoreValidationErrors = info.IgnoreValidationErrors,
                        
                        MajorUpgradeFromVersion = info.MajorUpgradeFromVersion,

                        ShowUI =info.ShowUI,
                    
                        RebuildAtTheEnd = info.RebuildAtTheEnd,

                        Validate = info.Validate,

                        ForceRealWebProjectBaseFolder = info.ForceRealWebProjectBaseFolder,

                        SkinName = info.SkinName,

                        DoNotCaptureStdio = info.DoNotCaptureStdio,

                        ProgressAction = info.Progress == null ? null : new Action<string>(text =>
                        {
                            // The wrapper is only built when Progress is set, so the converter
                            // receives null when there is no progress sink.
                            info.Progress.Invoke(text);
                        }),

                        RootInstallationFolderPath = info.BackupEnvironment?.FolderStorageManager.RootInstallationFolder?.FullName,

                        LogFolderLocation = getLogFolderLocation(info.LoggingInfos),

                        KeepTemporarySerializedFiles = info.KeepTemporaryProjectOnError || ConvertHelper.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["upgradeConverter.keepTemporarySerializedFiles"]),

                        LogAction = text =>
                        {
                            // The prefix differs from the check path's, so the log shows which
                            // phase a converter message came from.
                            string t = "[Converter extern] " + text;
                            LogAndTraceHelper.LogInfo(t);
                            Trace.TraceInformation(t);
                        },
                    });

                    // OriginalSourceProjectBasePath keeps the folder as it was given, while
                    // ProjectBasePath is where the converter reports the project now lives; decide
                    // prefers the latter below.
                    result = new WebProjectUpgradePerformResult()
                    {

                        ProjectBasePath = extResult.ProjectBasePath,

                        OriginalSourceProjectBasePath = projectFilePath,

                        IsMajorVersionUpgrade = info.IsMajorUpgrade,

                        NeedLegacyConverter = info.NeedLegacyConverter,
                  
                        Exceptions = makeExceptions(extResult),

                        IgnoredValidationExceptions = makeIgnoredValidationExceptions(extResult),

                        ErrorsAndWarnings = makeErrorsAndWarnings(extResult),

                        WebProjectUpgradeResultRebuildSuggestion = makeRebuildSuggestion(extResult),

                        Cancelled = extResult.Cancelled,

                        TemporaryProjectOnErrorFolderPath = extResult.TemporaryProjectOnErrorFolderPath,

                        AdditionalFilesToSendDuringProjectReporting = extResult.AdditionalFilesToSendDuringProjectReporting,

                        OriginalExtResult = extResult,

                        ExternalProcessInfos = new WebProjectUpgradePerformResultExternalProcessInfos()
                        {
                            ExternalProcessRemarks = "Erfolgreich ermittelt.",

                            ExternalProcessPath = extResult.ExternalProcessPath,
                            ExternalProcessArguments = extResult.ExternalProcessArguments,
                            ExternalProcessWorkingDirectory = extResult.ExternalProcessWorkingDirectory,
                            ExternalProcessExitCode = extResult.ExternalProcessExitCode,
                        },
                    };
                }
                catch (MustUpdateProgramException)
                {
                    // Rethrown so the general catch below does not turn it into an error entry;
                    // the outer catch then wraps it.
                    throw;
                }

                catch (Exception ex)
                {
                    // Any other failure is logged and recorded in the result rather than thrown,
                    // so the caller receives a result carrying the message and the exception.
                    LogAndTraceHelper.LogError(ex, "Error during upgrading.");
                    
                    // Only empty fields are filled, so existing remarks or paths are kept. The
                    // remark carries the exception message, and the path falls back to the program
                    // path found above.
                    result.ExternalProcessInfos ??= new WebProjectUpgradePerformResultExternalProcessInfos();                    
                    if (string.IsNullOrEmpty(result.ExternalProcessInfos.ExternalProcessRemarks)) result.ExternalProcessInfos.ExternalProcessRemarks = "Infos wurde noch nicht gesetzt, Exception: " + ex.Message;
                    if (string.IsNullOrEmpty(result.ExternalProcessInfos.ExternalProcessPath)) result.ExternalProcessInfos.ExternalProcessPath = pgmFilePath;
                    
                    result.ErrorsAndWarnings.Add(new WebProjectUpgradeErrorWarningInfo()
                    {
                        Type = WebProjectUpgradeResultEntryType.Error,
                        Text = ex.Message,
                        Error = ex,
                    });

                    // The failure is also added to Exceptions when that list exists, so it appears
                    // in both lists.
                    result.Exceptions?.Add(ex);
                }

                // The project is reloaded only when the result reports no errors. Failures from
                // here on, such as a null project, are outside the inner try and propagate to the
                // caller.
                if (!result.HasErrors)
                {
                    // Jetzt laden wir das WebProject erneut.
                    string projectPath = decide(new string[]
                    {result.ProjectBasePath,
                        info.WebProjectBaseFolderPath ,
                        projectFilePath,
                    });

                    // A missing QuickLoadWebProjectFunc and a null return value both lead to the
                    // exception below.
                    var project = info.QuickLoadWebProjectFunc?.Invoke(projectPath);
                    
                    if (project == null) throw new InvalidOperationException("Could not load the upgraded project from '" + projectPath + ".");

                    WebProjectCloseAndOpenController.QuickReopenWebProject(project, projectPath);

                    // The rebuild flag starts from the shared-layout download, and the project's
                    // own layout download can also raise it. Each of these checks runs only when a
                    // LayoutDownloader is given.
                    bool needShouldRebuild = false || (info.LayoutDownloader != null && info.LayoutDownloader.CheckDownloadSharedLayout(project, info.Progress));

                    var layout = project.GetLayout(allowNull: true);
                    // GetLayout may return null here; in that case only the shared layout has been
                    // checked.
                    if (layout != null && info.LayoutDownloader != null && info.LayoutDownloader.CheckDownloadLayout(project, layout, info.Progress))
                    {
                        needShouldRebuild = true;
                    }

                    // The widget check comes first in the condition, so it runs whenever a
                    // WidgetDownloader is given, even if a layout download already asked for a
                    // rebuild. A true answer from any downloader replaces the converter's Build or
                    // None suggestion with Rebuild.
                    if ((info.WidgetDownloader != null && info.WidgetDownloader.CheckDownloadWidgets(project, info.Progress)) || needShouldRebuild)
                    {
                        result.WebProjectUpgradeResultRebuildSuggestion = WebProjectUpgradeResultRebuildType.Rebuild;
                    }
                }

                // Returned whether or not errors were recorded, so the caller has to inspect
                // HasErrors and the lists.
                return result;
            }

            catch (MustUpdateProgramException m)
            {
                throw new UpdateProgramRequiredException(m.Message, m);
            }
        }

        /// <summary>
        /// Returns the configured log folder only when logging is active and the folder exists.
        /// Otherwise it returns an empty string, which the converter then receives as
        /// LogFolderLocation.
        /// </summary>
        public static string getLogFolderLocation(LoggingInfos information)
        {
            if (information == null || !information.IsActive || !ZspSafeFileOperations.SafeDirectoryExists(information.LogFolderBasePath))
            {
                return string.Empty;
            }

            return information.LogFolderBasePath;
        }

        /// <summary>
        /// Logs every candidate and returns the first that is neither null nor empty. For
        /// candidates null, "A", "A", the log shows entries 1 to 3 and "A" is returned. A null or
        /// empty array throws at once, and an array of only empty entries throws after logging.
        /// </summary>
        private static string decide(string[] paths)
        {
            if (paths == null || paths.Length <= 0) throw new ArgumentOutOfRangeException(nameof(paths), paths, null);


            LogAndTraceHelper.LogInfo($"Deciding after upgrading the project path to use from {paths.Length} paths:");
            // Index pairs each path with its zero-based position, hence the +1 in the logged
            // number.
            MoreLinq.Extensions.IndexExtension.Index(paths).ForEach(p =>
            {
                LogAndTraceHelper.LogInfo($"    {p.Key + 1}.: '{p.Value}'.");
            });

            // Der erste mit Inhalt
            foreach (string path in paths)
            {
                if (!string.IsNullOrEmpty(path)) return path;
            }

            throw new ArgumentOutOfRangeException(nameof(paths), paths, "Keinen passenden Projekt-Ordnerpfad gefunden.");
        }



        /// <summary>
        /// Build wins over Rebuild when the converter wants both; a null result or neither flag
        /// gives None.
        /// </summary>
        private static WebProjectUpgradeResultRebuildType makeRebuildSuggestion(PerformConvertResultParameter result)
        {
            if (result == null)
            {
                return WebProjectUpgradeResultRebuildType.None;
            }
            if (result.WantBuild)
            {
                return WebProjectUpgradeResultRebuildType.Build;
            }
            if (result.WantRebuild)
            {
                return WebProjectUpgradeResultRebuildType.Rebuild;
            }

            return WebProjectUpgradeResultRebuildType.None;
        }
        
        /// <summary>
        /// Always returns a new list, even when the converter supplied none, so the result's list
        /// can be added to afterwards.
        /// </summary>
        private static List<Exception> makeExceptions(PerformConvertResultParameter result)
        {
            var exceptions = new List<Exception>();

            if (result?.Exceptions != null)
            {
                exceptions.AddRange(result.Exceptions);
            }

            return exceptions;
        }

        private static List<Exception> makeIgnoredValidationExceptions(PerformConvertResultParameter result)
        {
            var exceptions = new List<Exception>();

            if (result?.IgnoredValidationExceptions != null)
            {
                exceptions.AddRange(result.IgnoredValidationExceptions);
            }

            return exceptions;
        }


        /// <summary>
        /// Entries come in a fixed order: converter exceptions first, then error texts, then
        /// warning texts. Only entries made from exceptions carry Error, and each exception is
        /// therefore reported both here and in Exceptions.
        /// </summary>
        private static List<WebProjectUpgradeErrorWarningInfo> makeErrorsAndWarnings(PerformConvertResultParameter result)
        {
            var list = new List<WebProjectUpgradeErrorWarningInfo>();

            if (result?.Exceptions != null)
            {
                list.AddRange(result.Exceptions.Select(exception => new WebProjectUpgradeErrorWarningInfo()
                {
                    Error = exception,
                    Text = exception.Message,
                    Type = WebProjectUpgradeResultEntryType.Error,
                }));
            }

            if (result?.Errors != null)
            {
                list.AddRange(result.Errors.Select(error => new WebProjectUpgradeErrorWarningInfo()
                {
                    Text = error,
                    Type = WebProjectUpgradeResultEntryType.Error,
                }));
            }


            if (result?.Warnings != null)
            {
                list.AddRange(result.Warnings.Select(warning => new WebProjectUpgradeErrorWarningInfo()
                {
                    Text = warning,
                    Type = WebProjectUpgradeResultEntryType.Warning,
                }));
            }

            return list;
        }

        #endregion


    #region FORCE MODE: Force DB version and perform unimportant or destructive upgrades

        /// <summary>
        /// A value of zero or less does nothing. Otherwise the DatabaseVersion row in Settings is
        /// overwritten, the querier's cached data is invalidated, and then the dynamic settings are
        /// reloaded, so the reload runs after the cache is cleared. Without a DataQuerier, only the
        /// reload happens.
        /// </summary>
        public static void ForceDbVersion(WebProject project, int forceDbVersion)
        {
            if (forceDbVersion > 0)
            {
                LogAndTraceHelper.LogInfo($"Forcing database version to {forceDbVersion}.");

                project.DataQuerier?.ExecuteNonQuery($"UPDATE [Settings] SET [Value] = {forceDbVersion} WHERE [Name] = 'DatabaseVersion'");
                project.DataQuerier?.CacheManager?.InvalidateData();
                project.SettingsDynamic.Reload();
            }


        }

    #endregion

    }

    /// <summary>
    /// One line of upgrade output. Error is set only on entries made from an exception, both in
    /// makeErrorsAndWarnings and in the perform catch.
    /// </summary>
    public sealed class WebProjectUpgradeErrorWarningInfo
    {
        public WebProjectUpgradeResultEntryType Type { get; set; }

        public string Text { get; set; }


        public Exception Error { get; set; }
    }
}
