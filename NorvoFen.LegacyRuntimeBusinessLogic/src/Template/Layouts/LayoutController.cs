/*
 * Switches a web project to a layout and keeps its linked template folders in step with it. The
 * layout folder name is read from the project settings and resolved through the host's layout
 * manager. Then, inside a cache scavenging pause, the new folder name is stored and the layout's
 * user items are recalculated. Every template link folder outside the layout folder is refilled
 * with a filtered copy of the layout tree, each linked template project gets a database upgrade
 * check, and all pages are marked dirty. Two private sink classes filter what the copy and clear
 * steps touch, and further methods pick a default layout by license level and choose between plain
 * and variant application.
 */
using System;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Helper;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Configuration;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.HeaderInformation;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Import;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts
{
    public class LayoutController
    {
        #region private class LayoutCopyFolderTreeHelper
        /// <summary>
        /// Filter handed to CopyFolderTree when a layout tree is copied into a template link
        /// folder. Each callback answers true for a source entry that is taken along and false for
        /// one that is skipped.
        /// </summary>
        private class LayoutCopyFolderTreeHelper : ICopyFileEventsSink2
        {
            #region ICopyFileEventsSink2 Members

            public bool OnProgressFolder(ZlpDirectoryInfo sourceFolderPath, ZlpDirectoryInfo destinationFolderPath)
            {
                if ((sourceFolderPath.Attributes & ZetaLongPaths.Native.FileAttributes.Hidden)
                    == ZetaLongPaths.Native.FileAttributes.Hidden)
                {
                    return false;
                }

                // Folder names are compared ignoring case, so a folder called "Meta" or "VARIANTS"
                // is rejected just like its lowercase form.
                if (string.Compare(sourceFolderPath.Name, "meta", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return false;
                }

                if (string.Compare(sourceFolderPath.Name, "variants", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return false;
                }

                if (string.Compare(sourceFolderPath.Name, "preview", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return false;
                }

                ZetaLongPaths.Native.FileAttributes sourceAttributes = sourceFolderPath.Attributes;

                // A folder that passed the name checks is accepted only when it is neither hidden
                // nor system. For example, a plain "images" folder returns true, while the same
                // folder flagged System returns false.
                return ((sourceAttributes & ZetaLongPaths.Native.FileAttributes.Hidden)
                       != ZetaLongPaths.Native.FileAttributes.Hidden)
                       && ((sourceAttributes & ZetaLongPaths.Native.FileAttributes.System)
                           != ZetaLongPaths.Native.FileAttributes.System);
            }

            public bool OnProgressFile(ZlpFileInfo sourceFilePath, ZlpFileInfo destinationFilePath)
            {
                ZetaLongPaths.Native.FileAttributes sourceAttributes = sourceFilePath.Attributes;

                if ((sourceAttributes & ZetaLongPaths.Native.FileAttributes.Hidden)
                    == ZetaLongPaths.Native.FileAttributes.Hidden)
                {
                    return false;
                }

                if ((sourceAttributes & ZetaLongPaths.Native.FileAttributes.System)
                    == ZetaLongPaths.Native.FileAttributes.System)
                {
                    return false;
                }

                // Files matching template-*.xml in any letter case are kept out of the copy.
                // "Template-Main.XML" returns false, while "template-notes.txt" or "main.xml"
                // return true.
                if (sourceFilePath.Name.StartsWith("template-", StringComparison.InvariantCultureIgnoreCase)
                    && (sourceFilePath.Name.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase)))
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Byte progress reports are ignored.
            /// </summary>
            public void OnProgress(string sourcePath, int totalBytes)
            {
            }

            #endregion
        }
        #endregion
        #region private class LayoutDeleteDirectoryContentsHelper
        /// <summary>
        /// Filter handed to SafeDeleteDirectoryContents when the link and media folders are
        /// cleared. Both callbacks answer false for any entry flagged hidden or system and true for
        /// everything else, with no name-based exceptions as in the copy filter.
        /// </summary>
        private class LayoutDeleteDirectoryContentsHelper : IDeleteDirectoryContentsEventsSink
        {
            #region IDeleteDirectoryContentsEventsSink Members

            public bool OnProgressFolder(ZlpDirectoryInfo sourceFolderPath)
            {
                ZetaLongPaths.Native.FileAttributes sourceAttributes = sourceFolderPath.Attributes;
                return ((sourceAttributes & ZetaLongPaths.Native.FileAttributes.Hidden)
                        != ZetaLongPaths.Native.FileAttributes.Hidden)
                       && ((sourceAttributes & ZetaLongPaths.Native.FileAttributes.System)
                           != ZetaLongPaths.Native.FileAttributes.System);
            }

            public bool OnProgressFile(ZlpFileInfo sourceFilePath)
            {
                ZetaLongPaths.Native.FileAttributes sourceAttributes = sourceFilePath.Attributes;
                return ((sourceAttributes & ZetaLongPaths.Native.FileAttributes.Hidden)
                        != ZetaLongPaths.Native.FileAttributes.Hidden)
                       && ((sourceAttributes & ZetaLongPaths.Native.FileAttributes.System)
                           != ZetaLongPaths.Native.FileAttributes.System);
            }

            #endregion
        }
        #endregion
        #region public Layout GetLayoutOfWebProject
        /// <summary>
        /// Resolves the layout a web project uses from a file or folder path. The path is first
        /// normalized to the web project location, then a fresh project instance is quick-loaded
        /// from it and its layout settings are read. A path that does not exist after normalization
        /// raises an exception naming the normalized full path.
        /// </summary>
        public Layout GetLayoutOfWebProject(
            IRuntimeBusinessLogicHost host,
            ZlpFileOrDirectoryInfo path)
        {
            // Sicherstellen, daß es sich auch wirklich um ein Webprojekt handelt.
            var normalizedPath = new ZlpFileOrDirectoryInfo(
                new Webbing.Projects.WebProjectHelper().NormalizeWebProjectPath(host, path));

            if (normalizedPath.Exists)
            {
                WebProject wp = host.ManufactureNewWebProject(true);
                wp.QuickLoad(normalizedPath);
                return wp.SettingsLayout.Layout;
            }

            throw new Exception(string.Format(WebProjectImportResources.LayoutController_GetLayoutOfWebProject_NotFound, normalizedPath.FullName));
        }
        #endregion
        #region public void ApplyLayoutToWebProject
        /// <summary>
        /// Looks up the layout named by the project's own layout settings and forwards it to the
        /// overload that takes a Layout. Both arguments are checked first, so a null project or
        /// manager fails before any lookup.
        /// </summary>
        public void ApplyLayoutToWebProject(
            IRuntimeBusinessLogicHost host,
            WebProject webProject,
            TemplateProjectsManager templateProjectsManager,
            OverrideAllowApplyLayout overrideAllow = OverrideAllowApplyLayout.DoNotAllow)
        {
            if (webProject == null)
            {
                throw new ArgumentNullException("webProject");
            }

            if (templateProjectsManager == null)
            {
                throw new ArgumentNullException("templateProjectsManager");
            }

            // The layout is looked up through the webProject argument.
            string layoutFolderName = webProject.SettingsLayout.LayoutFolderName;

            Layout layout;

            try
            {
                layout = host.LayoutManager.GetLayoutByFolderName(layoutFolderName, null, true);
            }
            catch (LayoutNotFoundException ex)
            {
                // A not-found error is rethrown wrapped, with the web project attached, so
                // handlers can tell which project pointed at the missing layout folder.
                throw new LayoutNotFoundException(ex)
                          {
                              WebProject = webProject
                          };
            }
            // When the manager returns null instead of throwing, nothing is applied and the call
            // returns quietly.
            if (layout != null)
            {
                ApplyLayoutToWebProject(
                    host,
                    layout,
                    webProject,
                    templateProjectsManager,
                    overrideAllow
                    );
            }
        }

        /// <summary>
        /// Applies the given layout to the web project and rewrites its linked template folders.
        /// Layout, webProject and templateProjectsManager must be non-null, and the project must
        /// allow layout changes unless ForceAllow is passed.
        /// </summary>
        public void ApplyLayoutToWebProject(
            IRuntimeBusinessLogicHost host,
            Layout layout,
            WebProject webProject,
            TemplateProjectsManager templateProjectsManager,
            OverrideAllowApplyLayout overrideAllow = OverrideAllowApplyLayout.DoNotAllow)
        {
            if (layout == null)
            {
                throw new ArgumentNullException("layout");
            }

            if (webProject == null)
            {
                throw new ArgumentNullException("webProject");
            }

            if (templateProjectsManager == null)
            {
                throw new ArgumentNullException("templateProjectsManager");
            }

            // Permission comes from the project's AllowChangingOfLayout setting or from
            // ForceAllow. Example with the setting off: DoNotAllow throws, ForceAllow proceeds,
            // and any other override value returns without changing anything.
            bool allow = webProject.SettingsGeneral.AllowChangingOfLayout || (overrideAllow == OverrideAllowApplyLayout.ForceAllow);

            switch (allow)
            {
                case false:
                    switch (overrideAllow)
                    {
                        case OverrideAllowApplyLayout.DoNotAllow:
                            throw new InvalidOperationException(Properties.Resources.LayoutController_ApplyLayoutToWebProject_Forbidden);

                        default:
                            break;
                    }
                    break;

                default:
                    {
                        // All writes below run inside one DBCacheScavengingPauser scope, which the
                        // using block disposes when it ends, also on exceptions.
                        using (DBCacheScavengingPauser pauser = new DBCacheScavengingPauser(true, host, host.SqlCacheManager, webProject, false))
                        {
                            // The new folder name is persisted here, before any template folder is
                            // touched. The same assignment and store are repeated after the loop.
                            webProject.SettingsLayout.LayoutFolderName = layout.FolderNameIntelligent;
                            webProject.SettingsLayout.Store();

                            // The application cache is cleared right after the switch so later
                            // reads are not served entries built for the previous layout.
                            host.AppCacheManager.ClearAll();

                            // User item definitions are updated from the layout and their formulas
                            // recalculated before storing, so the stored values carry computed
                            // formula results.
                            layout.ApplyChangesToUserItemDefinitions();
                            layout.CalculateFormulas();
                            layout.UserItemDefinitions.Store();

                            foreach (var link in webProject.SettingsTemplateLink.TemplateLinks)
                            {
                                ZlpDirectoryInfo layoutBaseFolderPath = layout.BaseFolderPath;

                                // Links whose template folder is the layout's own base folder are
                                // skipped. Clearing such a folder would delete the very files that
                                // are about to be copied from it.
                                if (!ProducerPathHelper.AreSameFolders(layoutBaseFolderPath.FullName,
                                                                       link.TemplateFolder.FullName))
                                {
                                    // The template project is opened only to record its settings
                                    // base folder, then closed before its folder is cleared and
                                    // refilled. The recorded path is used to reload it at the end
                                    // of this iteration.
                                    TemplateProject tp = link.GetTemplateProject();
                                    string linkedSettingsBaseFolderOriginal =
                                        tp.Settings.BaseFolder.FullName;
                                    tp.Close();

                                    // Nur wenn das Layout aus einem anderen Ordner kommt,
                                    //zB aus dem normalen Layout-Ordner, ...

                                    // Jetzt den Ordner (noch dazu auch das Template selber) bereinigen

                                    ProducerFileHelper.SafeDeleteDirectoryContents(link.TemplateFolder,
                                        new LayoutDeleteDirectoryContentsHelper());

                                    // The link's preview and output media folders are cleared with
                                    // the same hidden/system filter, so media from the old layout
                                    // do not stay behind.
                                    ProducerFileHelper.SafeDeleteDirectoryContents(
                                        link.GetOutputTemplateMediaFolder(new StoreInformation(OutputFlavor.PreviewFlavor)),
                                        new LayoutDeleteDirectoryContentsHelper());

                                    ProducerFileHelper.SafeDeleteDirectoryContents(
                                        link.GetOutputTemplateMediaFolder(new StoreInformation(OutputFlavor.OutputFlavor)),
                                        new LayoutDeleteDirectoryContentsHelper());

                                    // The layout tree is copied into the emptied template folder.
                                    // Meta, variants and preview folders, hidden or system entries
                                    // and template-*.xml files are left out.
                                    ProducerFileHelper.CopyFolderTree(
                                        layoutBaseFolderPath,
                                        link.TemplateFolder,
                                        new LayoutCopyFolderTreeHelper()
                                        );

                                    // restore settings link folder to the one BEFORE layout change
                                    tp.Load(new ZlpFileOrDirectoryInfo(linkedSettingsBaseFolderOriginal));
                                }
                            }

                            webProject.SettingsLayout.LayoutFolderName = layout.FolderNameIntelligent;
                            webProject.SettingsLayout.Store();
                            // After the folders are rewritten, each linked template project is
                            // checked for a database upgrade. All pages are then marked dirty and
                            // the build state set to modified before the general settings are
                            // stored.
                            updateAllTemplateProjects(host, webProject, templateProjectsManager);
                            webProject.DependencyManager.SetAllPagesDirty();
                            webProject.BuildStateModified = true;
                            webProject.SettingsGeneral.Store();

                            // Cleared a second time because template folders, template projects
                            // and page states changed after the first clear.
                            host.AppCacheManager.ClearAll();
                        }
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Loads a template project from a database or XML file. If the upgrade converter reports
        /// an outdated database, the database is upgraded and the project stored; force is handed
        /// to the converter unchanged. The project is closed on success and disposed in any case,
        /// and a null webProject raises NullReferenceException before anything is loaded.
        /// </summary>
        public static void ConvertTemplateProject(
            IRuntimeBusinessLogicHost host,
            WebProject webProject,
            TemplateProjectsManager templateProjectsManager,
            ZlpFileInfo templateDatabaseOrXmlFilePath,
            bool force)
        {
            if (webProject == null)
            {
                throw new NullReferenceException();
            }
            using (TemplateProject tp = new TemplateProject(host, templateProjectsManager))
            {
                tp.Load(new ZlpFileOrDirectoryInfo(templateDatabaseOrXmlFilePath));
                using (TemplateProjectUpgradeConverter loader = new TemplateProjectUpgradeConverter(null, host, tp, force, null))
                {
                    if (loader.NeedUpgradeDatabase)
                    {
                        loader.UpgradeDatabase();
                        tp.Store();
                    }
                }
                tp.Close();
            }
        }

        /// <summary>
        /// Runs ConvertTemplateProject without force for the XML file of every template link, one
        /// link at a time in link order. A null project raises NullReferenceException.
        /// </summary>
        private static void updateAllTemplateProjects(IRuntimeBusinessLogicHost host, WebProject webProject, TemplateProjectsManager templateProjectsManager)
        {
            if(webProject == null)
            {
                throw new NullReferenceException();
            }

            foreach (var link in webProject.SettingsTemplateLink.TemplateLinks)
            {
                ConvertTemplateProject(host, webProject, templateProjectsManager, new ZlpFileInfo(link.GetTemplateProject().XmlFilePath), false);
            }
        }

        /// <summary>
        /// Returns the first layout, in the order GetAllLayoutHeaders delivers them, whose license
        /// level the host may use. Example: headers ordered [Level2, Level0] on a host without the
        /// Level2 feature yield the second layout. If none qualifies, an exception is thrown.
        /// </summary>
        public Layout GetDefaultLayout(IRuntimeBusinessLogicHost host)
        {
            LayoutHeaderInformationCollection layouts =
                new LayoutHeaderInformationController(host).GetAllLayoutHeaders(null);

            foreach(var layout in layouts)
            {
                if (canSelectLayout(host, layout))
                    return new Layout(host, new ZlpDirectoryInfo(layout.BaseFolderPath));
            }

            throw new Exception(Properties.Resources.LayoutController_GetDefaultLayout_NoDefaultLayoutFound);
        }

        /// <summary>
        /// Maps a layout's minimum license to a yes or no. Level0 is always selectable, Level1 and
        /// Level2 need the matching license feature, and any other value throws.
        /// </summary>
        private static bool canSelectLayout(IRuntimeBusinessLogicHost host, LayoutHeaderInformation layout)
        {
            switch (layout.MinLic)
            {
                case MinimumLayoutLicense.Level0:
                    return true;

                case MinimumLayoutLicense.Level1:
                    return host.LicenseManager.HasFeature(LicensingV12.FeatureTypes.Level1);

                case MinimumLayoutLicense.Level2:
                    return host.LicenseManager.HasFeature(LicensingV12.FeatureTypes.Level2);

                default:
                    throw new Exception("mll");
            }
        }

        /// <summary>
        /// Reapplies the project's current layout. With no variant file name, or with a name whose
        /// Variant is null, the plain layout is applied; otherwise layout and variant are applied
        /// together through LayoutSnapshotManager. A project whose layout does not exist, or is
        /// null, is left untouched, and the project's own TemplateProjectsManager is used in each
        /// case.
        /// </summary>
        public void HighLevelApplyTemplateModificationsToWebProject(
            IRuntimeBusinessLogicHost host,
            WebProject webProject,
            OverrideAllowApplyLayout overrideAllowApplyLayout =
                OverrideAllowApplyLayout.DoNotAllow)
        {
            if (webProject.SettingsLayout.ExistsLayout)
            {
                Layout layout = webProject.SettingsLayout.Layout;

                if (layout != null)
                {
                    if (string.IsNullOrEmpty(webProject.SettingsLayout.VariantFileName))
                    {
                        new LayoutController().ApplyLayoutToWebProject(
                            host,
                            layout,
                            webProject,
                            webProject.TemplateProjectsManager,
                            overrideAllowApplyLayout
                            );
                    }
                    else
                    {
                        LayoutSnapshot variant = webProject.SettingsLayout.Variant;
                        if (variant == null)
                        {
                            new LayoutController().ApplyLayoutToWebProject(
                                host,
                                layout,
                                webProject,
                                webProject.TemplateProjectsManager,
                                overrideAllowApplyLayout);
                        }
                        else
                        {
                            LayoutSnapshotManager.ApplyLayoutAndVariantToWebProject(
                                host,
                                layout,
                                variant,
                                webProject,
                                webProject.TemplateProjectsManager,
                                null,
                                false,
                                overrideAllowApplyLayout
                                );
                        }
                    }
                }
            }
        }
    }
}
