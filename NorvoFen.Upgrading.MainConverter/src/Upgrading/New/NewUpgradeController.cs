/*
 * Turns the caller's MainUpgradeInformation into an UpgradeInformation, runs
 * UpgradeController.UpgradeEverything once, and writes the outcome into the MainUpgradeResult
 * given to the constructor. Whether the result already holds a TemporaryFolderPath decides three
 * inputs together: the folder upgraded, the first step and the step count. A single MinimumNewHost
 * is created on first use and fills every environment role, both in the upgrade information and in
 * the web project context. Upgrade returns nothing; callers read the mutated result object
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Downloading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;
using NorvoFen.RuntimeBusinessLogic.Preview;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Upgrading.MainConverter.App;
using NorvoFen.Upgrading.MainConverter.Upgrading.Main;
using NorvoFen.Upgrading.MainConverter.WebAccess;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.MainConverter.Upgrading.New
{
    internal sealed class NewUpgradeController
    {
        private readonly MainUpgradeInformation _info;
        private readonly MainUpgradeResult _result;
        /// <summary>
        /// Null until getHost first runs, then reused for every host-typed role.
        /// </summary>
        private MinimumNewHost _host;

        /// <summary>
        /// The result's TemporaryFolderPath is read later by the step and folder helpers, so it
        /// must be set before Upgrade is called.
        /// </summary>
        public NewUpgradeController(MainUpgradeInformation info, MainUpgradeResult result)
        {
            _info = info;
            _result = result;
        }

        public void Upgrade()
        {
            var info = new UpgradeInformation
            {
                TotalSteps = getTotalSteps(),
                FirstStep = getFirstStep(),
                WebProjectContext = getWebProjectContext(),
                BackupEnvironment = getHost(),
                PhpCheckEnvironment = getHost(),
                LayoutDownloader = new LayoutDownloadController(),
                WidgetDownloader = new WidgetDownloadController(),
                Progress = _info.Progress,
                CurrentProjectBaseFolderPath = getCurrentProjectBaseFolderPath(),
                DestinationProjectBaseFolderPath = getDestinationProjectBaseFolderPath(_info.DestinationProjectBaseFolderPath),
                Force = _info.Force,
                UseTemplateAsLayoutIfNoLayout = _info.UseTemplateAsLayoutIfNoLayout,
                NoCreateOrDeleteVariantIfNotPresent = _info.NoCreateOrDeleteVariantIfNotPresent,
                ForceStartBackup = _info.ForceStartBackup,
                ForceRealWebProjectBaseFolder = _info.ForceRealWebProjectBaseFolder,
                CheckRenameLocalWidgetReferences = _info.CheckRenameLocalWidgetReferences,
                MajorUpgradeFromVersion = _info.MajorUpgradeFromVersion,
                IsMajorUpgrade = getIsMajorUpgrade(),
                LatestProgramVersion = _info.MainVersion,
                NoMoveBeforeAndAfterConverting = _info.NoMoveBeforeAndAfterConverting,
                DisableCheckForAllowedLayout = _info.DisableCheckForAllowedLayout,
                RebuildAtTheEnd = _info.RebuildAtTheEnd,
                Validate = _info.Validate,
                MainProgramRootInstallationFolderPath = _info.RootInstallationFolderPath,
                KeepTemporaryProjectOnError = _info.KeepTemporaryProjectOnError,
                IgnoreValidationErrors = _info.IgnoreValidationErrors,
                ExternalFunctionsProvider = _info.ExternalFunctionsProvider
            };
            // The result helpers below tolerate a null r or null collections and yield empty
            // arrays or false.
            var r = UpgradeController.UpgradeEverything(info);
            _result.Exceptions = getResultExceptions(r);
            // The three message arrays come from splitting the one ErrorsWarningsAndInfos list by
            // entry type.
            _result.Errors = getResultErrors(r);
            _result.Warnings = getResultWarnings(r);
            _result.Infos = getResultInfos(r);
            _result.WantBuild = getResultWantBuild(r);
            _result.WantRebuild = getResultWantRebuild(r);
            _result.TemporaryProjectOnErrorFolderPath = r.TemporaryProjectOnErrorFolderPath;
            // The log files come from MainHost, not from the upgrade result.
            _result.AdditionalFilesToSendDuringProjectReporting = MainHost.GetLogFiles();
            _result.ProjectBasePath = r.ProjectBasePath;
            // Called last because it merges into any ignored validation exceptions already on the
            // result rather than overwriting them.
            getResultIgnoredValidationExceptions(_result, r);
        }

        private bool getIsMajorUpgrade()
        {
            return _info.IsMajorVersionUpgrade;
        }

        private WebProjectContext getWebProjectContext()
        {
            // Every environment here is the same shared host instance; LayoutAndVariantLocator is
            // left null.
            var wpc = new WebProjectContext
            {
                CachingEnvironment = getHost(),
                GlobalFolderEnvironment = getHost(),
                PreviewOutputWebServerEnvironment = getHost(),
                WebEnvironment = getHost(),
                LayoutAndVariantLocator = null,
            };
            return wpc;
        }

        /// <summary>
        /// A null or empty alternative falls back to the EffectiveDirectory of
        /// WebProjectFileOrFolderPath; any other value is returned unchanged.
        /// </summary>
        private string getDestinationProjectBaseFolderPath(string alternative = null)
        {
            if (string.IsNullOrEmpty(alternative))
                return new ZlpFileOrDirectoryInfo(_info.WebProjectFileOrFolderPath).EffectiveDirectory.FullName;
            return alternative;
        }

        /// <summary>
        /// Prefers the temporary copy when one exists, so the upgrade works on that folder instead
        /// of the project path.
        /// </summary>
        private string getCurrentProjectBaseFolderPath()
        {
            if (!string.IsNullOrEmpty(_result.TemporaryFolderPath))
                return _result.TemporaryFolderPath;
            return _info.WebProjectFileOrFolderPath;
        }

        /// <summary>
        /// Pairs with getFirstStep: with a temporary folder the run covers steps 4 through 8,
        /// otherwise steps 1 through 5, five steps either way.
        /// </summary>
        private int getTotalSteps()
        {
            if (!string.IsNullOrEmpty(_result.TemporaryFolderPath))
                return 8;
            return 5;
        }

        private int getFirstStep()
        {
            if (!string.IsNullOrEmpty(_result.TemporaryFolderPath))
                return 4;
            return 1;
        }

        /// <summary>
        /// The host is created and initialized only on the first call; later calls return the same
        /// instance without calling Initialize again.
        /// </summary>
        private MinimumNewHost getHost()
        {
            if (_host == null)
            {
                _host = new MinimumNewHost(_info.RootInstallationFolderPath, _info.AlternativePackagingBaseFolderPath);
                _host.Initialize();
            }
            return _host;
        }

        /// <summary>
        /// Returns an empty array, never null, when ur or its Exceptions is null.
        /// </summary>
        private static Exception[] getResultExceptions(UpgradeResult ur)
        {
            var e = new List<Exception>();
            if (ur != null && ur.Exceptions != null)
            {
                e.AddRange(ur.Exceptions);
            }
            return e.ToArray();
        }

        /// <summary>
        /// The new result's ignored exceptions come first, then the existing ones; for example
        /// existing [A] and new [B] give [B, A]. A null existing array is simply replaced.
        /// </summary>
        private static void getResultIgnoredValidationExceptions(MainUpgradeResult mur, UpgradeResult ur)
        {
            var e = new List<Exception>();
            if (ur != null && ur.IgnoredValidationExceptions != null)
            {
                e.AddRange(ur.IgnoredValidationExceptions);
            }
            if (mur.IgnoredValidationExceptions == null)
            {
                mur.IgnoredValidationExceptions = e.ToArray();
            }
            else
            {
                e.AddRange(mur.IgnoredValidationExceptions);
                mur.IgnoredValidationExceptions = e.ToArray();
            }
        }

        /// <summary>
        /// Keeps only Error entries and returns their message text (Item2) in the original order;
        /// the warning and info helpers below work the same way for their own entry type.
        /// </summary>
        private static string[] getResultErrors(UpgradeResult ur)
        {
            var e = new List<string>();
            if (ur != null && ur.ErrorsWarningsAndInfos != null)
            {
                e.AddRange(ur.ErrorsWarningsAndInfos.Where(eaw => eaw.Item1 == UpgradeResult.EntryType.Error).Select(eaw => eaw.Item2));
            }
            return e.ToArray();
        }

        private static string[] getResultWarnings(UpgradeResult ur)
        {
            var e = new List<string>();
            if (ur != null && ur.ErrorsWarningsAndInfos != null)
            {
                e.AddRange(ur.ErrorsWarningsAndInfos.Where(eaw => eaw.Item1 == UpgradeResult.EntryType.Warning).Select(eaw => eaw.Item2));
            }
            return e.ToArray();
        }

        private static string[] getResultInfos(UpgradeResult ur)
        {
            var e = new List<string>();
            if (ur != null && ur.ErrorsWarningsAndInfos != null)
            {
                e.AddRange(ur.ErrorsWarningsAndInfos.Where(eaw => eaw.Item1 == UpgradeResult.EntryType.Info).Select(eaw => eaw.Item2));
            }
            return e.ToArray();
        }

        /// <summary>
        /// False when ur is null or the suggestion is anything other than Rebuild; together with
        /// getResultWantBuild at most one of the two flags is true.
        /// </summary>
        private static bool getResultWantRebuild(UpgradeResult ur)
        {
            return ur != null && ur.RebuildSuggestion == UpgradeResult.RebuildType.Rebuild;
        }

        private static bool getResultWantBuild(UpgradeResult ur)
        {
            return ur != null && ur.RebuildSuggestion == UpgradeResult.RebuildType.Build;
        }
    }
}
