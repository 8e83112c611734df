/*
 * Resolves the folders and the settings file that the runtime reads and writes, starting from base
 * folders supplied by the owner's host. Many folder properties first try an app-settings override,
 * which the host expands and which is used only if that folder exists. They then probe fixed
 * subfolders of the per-user and packaging folders and finally return a default, which some hand
 * to ProducerFileHelper.CheckCreateFolder. No folder path is cached, so each read recomputes it
 * from the host, the configuration and the disk. Derived folders such as the widget, fragment and
 * "New" folders build on StationaryFolder or ApplicationsFolder, so overriding those moves them
 * too.
 */
using System;
using System.Configuration;
using System.Reflection;


using ZetaLongPaths;

using NorvoFen.LegacyRuntimeBase.AppHost;
using NorvoFen.LegacyRuntimeBase.Sys;

namespace NorvoFen.LegacyRuntimeBusinessLogic.FolderStorages
{
    /// <summary>
    /// Holds no state beyond the owner and a first-start flag; every path comes from _owner.Host,
    /// the app settings or the environment.
    /// </summary>
    internal sealed class FolderStorageImplementation
    {
        /// <summary>
        /// The owner and its Host must be non-null, because nearly every property dereferences
        /// _owner.Host on each read.
        /// </summary>
        public FolderStorageImplementation(FolderStorageManager owner)
        {
            _owner = owner;
        }

        public ZlpDirectoryInfo RootInstallationFolder
        {
            get
            {
                return _owner.Host.GetRootInstallationFolder();
            }
        }

        /// <summary>
        /// Per-user storage resolves to the packaging folder, so every subfolder built from it
        /// lands under the host's packaging base path.
        /// </summary>
        public ZlpDirectoryInfo CurrentUserStorageBaseFolderPath
        {
            get
            {
                return PackagingFolder;
            }
        }

        /// <summary>
        /// Returns the same folder as CurrentUserStorageBaseFolderPath; the probing properties
        /// still check it as a separate step in their order.
        /// </summary>
        private ZlpDirectoryInfo classicCurrentUserStorageBaseFolderPath
        {
            get
            {
                return PackagingFolder;
            }
        }

        public ZlpDirectoryInfo LayoutsFolder
        {
            get
            {
                // The raw value, null when the key is absent, goes through the host's expansion
                // first; only a non-empty expanded result that names an existing directory is
                // used, otherwise the lookup falls through silently.
                string alternativeLayoutFolderPath = _owner.Host.ExpandCommonUrlParameters(ConfigurationManager.AppSettings["alternativeLayoutFolderPath"]);
                if (!string.IsNullOrEmpty(alternativeLayoutFolderPath))
                {
                    // GetFullPath resolves a relative override against the process's current
                    // directory, so the same setting can point somewhere else if the working
                    // directory changes.
                    var folder = new ZlpDirectoryInfo(ZlpPathHelper.GetFullPath(alternativeLayoutFolderPath));
                    if (folder.Exists)
                    {
                        return folder;
                    }
                }

                // Candidates are tried in a fixed order: per-user storage, then the classic
                // per-user path, then the packaging folder, each with a Layouts subfolder; with a
                // packaging base of D:\Pkg, the first hit would be D:\Pkg\Layouts.
                var folder2 =
                    new ZlpDirectoryInfo(
                        ZlpPathHelper.Combine(CurrentUserStorageBaseFolderPath.FullName, "Layouts"
                    ));
                if (folder2.Exists)
                {
                    return folder2;
                }

                var folder3 =
                    new ZlpDirectoryInfo(
                        ZlpPathHelper.Combine(classicCurrentUserStorageBaseFolderPath.FullName, "Layouts"
                    ));
                if (folder3.Exists)
                {
                    return folder3;
                }

                var folder4 =
                    new ZlpDirectoryInfo(
                        ZlpPathHelper.Combine(PackagingFolder.FullName, "Layouts"
                    ));
                if (folder4.Exists)
                {
                    return folder4;
                }

                // If none exists, the per-user candidate is passed to
                // ProducerFileHelper.CheckCreateFolder and its result is returned, so even an
                // empty install yields the Layouts path under per-user storage.
                return ProducerFileHelper.CheckCreateFolder(folder2);
            }
        }

        public ZlpDirectoryInfo BranchesFolder
        {
            get
            {
                // Same override-then-probe order as LayoutsFolder, keyed by
                // alternativeBranchFolderPath and ending with the Branches subfolder of per-user
                // storage.
                string alternativeBranchFolderPath = _owner.Host.ExpandCommonUrlParameters(ConfigurationManager.AppSettings["alternativeBranchFolderPath"]);
                if (!string.IsNullOrEmpty(alternativeBranchFolderPath))
                {
                    var folder = new ZlpDirectoryInfo(ZlpPathHelper.GetFullPath(alternativeBranchFolderPath));
                    if (folder.Exists)
                    {
                        return folder;
                    }
                }

                var folder2 =
                    new ZlpDirectoryInfo(
                        ZlpPathHelper.Combine(CurrentUserStorageBaseFolderPath.FullName, @"Branches"
                    ));
                if (folder2.Exists)
                {
                    return folder2;
                }

                var folder3 =
                    new ZlpDirectoryInfo(
                        ZlpPathHelper.Combine(classicCurrentUserStorageBaseFolderPath.FullName, @"Branches"
                    ));
                if (folder3.Exists)
                {
                    return folder3;
                }

                var folder4 =
                    new ZlpDirectoryInfo(
                        ZlpPathHelper.Combine(PackagingFolder.FullName, "Branches"
                    ));
                if (folder4.Exists)
                {
                    return folder4;
                }

                return ProducerFileHelper.CheckCreateFolder(folder2);
            }
        }

        public ZlpDirectoryInfo StationaryFolder
        {
            get
            {
                // Mirrors LayoutsFolder for the Stationary subfolder; the Widgets, HtmlFragments,
                // New and NewImport folders all derive from this result, so an override here moves
                // them too.
                string alternativeStationaryFolderPath = _owner.Host.ExpandCommonUrlParameters(ConfigurationManager.AppSettings["alternativeStationaryFolderPath"]);
                if (!string.IsNullOrEmpty(alternativeStationaryFolderPath))
                {
                    var folder = new ZlpDirectoryInfo(ZlpPathHelper.GetFullPath(alternativeStationaryFolderPath));
                    if (folder.Exists)
                    {
                        return folder;
                    }
                }

                var folder2 =
                    new ZlpDirectoryInfo(
                        ZlpPathHelper.Combine(CurrentUserStorageBaseFolderPath.FullName, @"Stationary"
                    ));
                if (folder2.Exists)
                {
                    return folder2;
                }

                var folder3 =
                    new ZlpDirectoryInfo(
                        ZlpPathHelper.Combine(classicCurrentUserStorageBaseFolderPath.FullName, @"Stationary"
                    ));
                if (folder3.Exists)
                {
                    return folder3;
                }

                var folder4 =
                    new ZlpDirectoryInfo(
                        ZlpPathHelper.Combine(PackagingFolder.FullName, "Stationary"
                    ));
                if (folder4.Exists)
                {
                    return folder4;
                }

                return ProducerFileHelper.CheckCreateFolder(folder2);
            }
        }

        public ZlpDirectoryInfo MiscSettingsFolderPath
        {
            get
            {
                // Unlike the probing properties, settings skip the classic and packaging
                // candidates: without a usable override they go straight to a Settings subfolder
                // of per-user storage through CheckCreateFolder.
                string alternativeSettingsFolderPath = _owner.Host.ExpandCommonUrlParameters(ConfigurationManager.AppSettings["alternativeSettingsFolderPath"]);
                if (!string.IsNullOrEmpty(alternativeSettingsFolderPath))
                {
                    var folder = new ZlpDirectoryInfo(ZlpPathHelper.GetFullPath(alternativeSettingsFolderPath));
                    if (folder.Exists)
                    {
                        return folder;
                    }
                }

                var folder2 =
                    new ZlpDirectoryInfo(
                        ZlpPathHelper.Combine(CurrentUserStorageBaseFolderPath.FullName, @"Settings"
                    ));
                return ProducerFileHelper.CheckCreateFolder(folder2);
            }
        }

        public ZlpDirectoryInfo BackupFolder
        {
            get
            {
                // Backup follows the same two-step rule as settings: an existing override folder,
                // otherwise Backup under per-user storage passed through CheckCreateFolder.
                string alternativeBackupFolderPath = _owner.Host.ExpandCommonUrlParameters(ConfigurationManager.AppSettings["alternativeBackupFolderPath"]);
                if (!string.IsNullOrEmpty(alternativeBackupFolderPath))
                {
                    var folder = new ZlpDirectoryInfo(ZlpPathHelper.GetFullPath(alternativeBackupFolderPath));
                    if (folder.Exists)
                    {
                        return folder;
                    }
                }

                var folder2 =
                    new ZlpDirectoryInfo(
                        ZlpPathHelper.Combine(CurrentUserStorageBaseFolderPath.FullName, @"Backup"
                    ));
                return ProducerFileHelper.CheckCreateFolder(folder2);
            }
        }

        public ZlpDirectoryInfo WidgetsFolder
        {
            get
            {
                // Built on StationaryFolder without an existence check or creation, so the Widgets
                // folder may not exist; reading it still runs the full stationary lookup, which
                // ends in CheckCreateFolder.
                var folder =
                            new ZlpDirectoryInfo(
                                ZlpPathHelper.Combine(StationaryFolder.FullName, "Widgets"
                            ));
                return (folder);
            }
        }

        public ZlpDirectoryInfo GlobalHtmlFragmentsFolder
        {
            get
            {
                // Global fragments live under the stationary folder, while UserHtmlFragmentsFolder
                // uses per-user storage; neither is checked for existence.
                var folder =
                            new ZlpDirectoryInfo(
                                ZlpPathHelper.Combine(StationaryFolder.FullName, "HtmlFragments"
                            ));
                return (folder);
            }
        }

        public ZlpDirectoryInfo UserHtmlFragmentsFolder
        {
            get
            {
                var folder =
                            new ZlpDirectoryInfo(
                                ZlpPathHelper.Combine(CurrentUserStorageBaseFolderPath.FullName, "HtmlFragments"
                            ));
                return (folder);
            }
        }

        public ZlpDirectoryInfo ApplicationResourcesFolder
        {
            get
            {
                // An existing override wins; otherwise Resources under the host's applications
                // folder is returned whether or not it exists.
                string alternativeResourcesFolderPath = _owner.Host.ExpandCommonUrlParameters(ConfigurationManager.AppSettings["alternativeResourcesFolderPath"]);
                if (!string.IsNullOrEmpty(alternativeResourcesFolderPath))
                {
                    var folder = new ZlpDirectoryInfo(ZlpPathHelper.GetFullPath(alternativeResourcesFolderPath));
                    if (folder.Exists)
                    {
                        return folder;
                    }
                }

                var folder2 =
                            new ZlpDirectoryInfo(
                                ZlpPathHelper.Combine(ApplicationsFolder.FullName, "Resources"
                            ));
                return (folder2);
            }
        }

        public ZlpDirectoryInfo ApplicationsFolder
        {
            get
            {
                return _owner.Host.GetApplicationsFolder();
            }
        }

        public ZlpDirectoryInfo PackagingFolder
        {
            get
            {
                // The host's packaging override is the root of per-user storage, of documentation
                // and of the probing fallbacks, so changing it moves most of the storage tree.
                return _owner.Host.OverridePackagingBaseFolderPath;
            }
        }

        public ZlpDirectoryInfo ApplicationPlugInsFolder
        {
            get
            {
                // Same pattern as ApplicationResourcesFolder, producing PlugIns under the
                // applications folder without an existence check.
                string alternativePlugInsFolderPath = _owner.Host.ExpandCommonUrlParameters(ConfigurationManager.AppSettings["alternativePlugInsFolderPath"]);
                if (!string.IsNullOrEmpty(alternativePlugInsFolderPath))
                {
                    var folder = new ZlpDirectoryInfo(ZlpPathHelper.GetFullPath(alternativePlugInsFolderPath));
                    if (folder.Exists)
                    {
                        return folder;
                    }
                }

                var folder2 =
                            new ZlpDirectoryInfo(
                                ZlpPathHelper.Combine(ApplicationsFolder.FullName, "PlugIns"
                            ));
                return (folder2);
            }
        }

        public ZlpDirectoryInfo TemplateEditorFolderPath
        {
            get
            {
                // Probes the override, then folders beside the applications folder, then the
                // 32-bit and regular Program Files locations, and returns the first that exists.
                string alternativeNewTemplateEditorFolderPath = _owner.Host.ExpandCommonUrlParameters(ConfigurationManager.AppSettings["alternativeNewTemplateEditorFolderPath"]);
                if (!string.IsNullOrEmpty(alternativeNewTemplateEditorFolderPath))
                {
                    var folder = new ZlpDirectoryInfo((ZlpPathHelper.GetFullPath(alternativeNewTemplateEditorFolderPath)));
                    if (folder.Exists)
                    {
                        return folder;
                    }
                }

                // GetFullPath resolves the .. segment: with an applications folder of C:\App\Bin,
                // this candidate becomes C:\App\Template Editor.
                var folder2 =
                    new ZlpDirectoryInfo((ZlpPathHelper.GetFullPath(ZlpPathHelper.Combine(ApplicationsFolder.FullName, @"..\Template Editor"
                    ))));
                if (folder2.Exists)
                {
                    return folder2;
                }

                var folder3 =
                    new ZlpDirectoryInfo((ZlpPathHelper.GetFullPath(ZlpPathHelper.Combine(
                                                                ApplicationsFolder.FullName,
                                                                @"..\NorvoFen Template Editor"
                                                                ))));
                if (folder3.Exists)
                {
                    return folder3;
                }

                // ProgramFiles(x86) is set only on 64-bit Windows, so the three x86 candidates are
                // skipped on other systems.
                var programFiles86Str = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                if (!string.IsNullOrEmpty(programFiles86Str))
                {
                    var folder3b =
                        new ZlpDirectoryInfo((ZlpPathHelper.GetFullPath(ZlpPathHelper.Combine(programFiles86Str, @"Template-Editor"
                        ))));
                    if (folder3b.Exists)
                    {
                        return folder3b;
                    }

                    var folder4c =
                        new ZlpDirectoryInfo((ZlpPathHelper.GetFullPath(ZlpPathHelper.Combine(programFiles86Str,
                                                                    @"Template Editor"
                        ))));
                    if (folder4c.Exists)
                    {
                        return folder4c;
                    }

                    var folder5d =
                        new ZlpDirectoryInfo((ZlpPathHelper.GetFullPath(ZlpPathHelper.Combine(programFiles86Str,
                                                @"NorvoFen Template Editor"
                        ))));
                    if (folder5d.Exists)
                    {
                        return folder5d;
                    }
                }

                // The ProgramFiles environment variable and, further down, the ProgramFiles
                // special folder are tried with the same folder names.
                var folder4 =
                    new ZlpDirectoryInfo((ZlpPathHelper.GetFullPath(ZlpPathHelper.Combine(
                                                                Environment.GetEnvironmentVariable("ProgramFiles"), @"Template-Editor"
                ))));
                if (folder4.Exists)
                {
                    return folder4;
                }

                var folder5 =
                    new ZlpDirectoryInfo((ZlpPathHelper.GetFullPath(ZlpPathHelper.Combine(
                                                                Environment.GetEnvironmentVariable("ProgramFiles"),
                                                                @"Template Editor"
                ))));
                if (folder5.Exists)
                {
                    return folder5;
                }

                var folder6 =
                    new ZlpDirectoryInfo((ZlpPathHelper.GetFullPath(ZlpPathHelper.Combine(
                                                                        Environment.GetEnvironmentVariable("ProgramFiles"),
                                                @"NorvoFen Template Editor"
                ))));
                if (folder6.Exists)
                {
                    return folder6;
                }

                var folder7 =
                    new ZlpDirectoryInfo((ZlpPathHelper.GetFullPath(ZlpPathHelper.Combine(
                                                                        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                                                                        @"Template-Editor"
                ))));
                if (folder7.Exists)
                {
                    return folder7;
                }

                var folder8 =
                    new ZlpDirectoryInfo((ZlpPathHelper.GetFullPath(ZlpPathHelper.Combine(
                                                                        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                                                @"NorvoFen Template Editor"
                ))));
                if (folder8.Exists)
                {
                    return folder8;
                }

                var folder9 =
                    new ZlpDirectoryInfo((ZlpPathHelper.GetFullPath(ZlpPathHelper.Combine(ApplicationsFolder.FullName,
                                                                @"..\NorvoFen Template Editor"
                ))));

                // When nothing exists, the sibling NorvoFen Template Editor path beside the
                // applications folder is returned unchecked, so callers must test Exists
                // themselves.
                return folder9;
            }
        }

        public ZlpDirectoryInfo ProjectsFolder
        {
            get
            {
                // Tries Projects under per-user storage, then under the classic path; unlike the
                // other probing properties, it never creates anything and returns the first
                // candidate when neither exists.
                var folder = new ZlpDirectoryInfo(
                    ZlpPathHelper.Combine(CurrentUserStorageBaseFolderPath.FullName, @"Projects"
                    ));
                if (folder.Exists)
                {
                    return folder;
                }

                var folder2 =
                    new ZlpDirectoryInfo(
                        ZlpPathHelper.Combine(classicCurrentUserStorageBaseFolderPath.FullName, @"Projects"
                        ));
                if (folder2.Exists)
                {
                    return folder2;
                }

                return folder;
            }
        }

        public ZlpDirectoryInfo DocumentationFolder
        {
            get
            {
                return PackagingFolder;
            }
        }

        public ZlpDirectoryInfo StationaryNewFolder
        {
            get
            {
                // New and NewImport are plain subfolders of the resolved stationary folder and are
                // neither checked nor created here.
                var folder =
                            new ZlpDirectoryInfo(
                                ZlpPathHelper.Combine(StationaryFolder.FullName, "New"
                            ));

                return (folder);
            }
        }

        public ZlpDirectoryInfo StationaryNewImportFolder
        {
            get
            {
                var folder =
                            new ZlpDirectoryInfo(
                                ZlpPathHelper.Combine(StationaryFolder.FullName, "NewImport"
                            ));

                return (folder);
            }
        }

        public ZlpDirectoryInfo LogFilesFolder
        {
            get
            {
                // Log files always go under per-user storage, with no override key, and the folder
                // goes through CheckCreateFolder on each read.
                var folder =
                            new ZlpDirectoryInfo(
                                ZlpPathHelper.Combine(CurrentUserStorageBaseFolderPath.FullName, "LogFiles"
                            ));
                return ProducerFileHelper.CheckCreateFolder(folder);
            }
        }

        public ZlpFileInfo ExternalConfigurationFilePath
        {
            get
            {
                // A configured file path is returned as given after expansion; it is not made
                // absolute and not checked for existence.
                string externalConfigurationFilePath = _owner.Host.ExpandCommonUrlParameters(ConfigurationManager.AppSettings["externalConfigurationFilePath"]);
                if (!string.IsNullOrEmpty(externalConfigurationFilePath))
                {
                    return new ZlpFileInfo(externalConfigurationFilePath);
                }
                else
                {
                    // GetEntryAssembly returns null when the process has no managed entry point,
                    // so the executing assembly's location supplies the name instead.
                    Assembly asm = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                    string asmLocation = asm.Location;


                    // The entry assembly's file name without its extension names the file: an
                    // entry point Studio.exe yields Studio.settings.config inside
                    // MiscSettingsFolderPath, which reading here may create.
                    var fPath = ZlpPathHelper.Combine(MiscSettingsFolderPath.FullName, ZlpPathHelper.GetFileNameWithoutExtension(asmLocation) + ".settings.config");

                    return new ZlpFileInfo(fPath);
                }
            }
        }

        public bool WantPerformFirstStartOperations
        {
            get
            {
                // Both conditions must hold: the statistics report a first start, overall or at a
                // new version, and the flag has not been cleared; setting the flag to true only
                // re-enables the check and never forces a first start.
                return (SeoReleatedStatistics.Instance.IsFirstStart || SeoReleatedStatistics.Instance.IsFirstStartAtNewVersion) &&
                    _want;
            }

            set
            {
                this._want = value;
            }
        }

        /// <summary>
        /// Starts true, so first-start work runs by default whenever the statistics report a first
        /// start.
        /// </summary>
        private bool _want = true;

        private readonly FolderStorageManager _owner;
    }

}
