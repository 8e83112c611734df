using System;
using System.Linq;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.AppHost;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.Database;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.HeaderInformation;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Snapshots
{
	/// <summary>
	/// Basic methods for working with snapshots.
	/// </summary>
	public class LayoutSnapshotManager
	{
        /// <summary>
        /// Find all snapshots (manual and automatic).
        /// </summary>
        public static LayoutSnapshotCollection GetAllSnapshots(
            WebProject webProject, Layout layout)
        {
            // Only layout is required; a null webProject skips the project folder and returns just
            // the layout's own variants.
            if (layout == null)
            {
                throw new ArgumentNullException("layout");
            }

            var returnValue = new LayoutSnapshotCollection();

            // Project snapshots live under LocalVariantsFolder in a subfolder named after
            // layout.FolderNameIntelligent, one xml file each.
            if (webProject != null)
            {
                ZlpDirectoryInfo projectVariantsFolder =
                    webProject.SettingsGeneral.LocalVariantsFolder;

                if (projectVariantsFolder.Exists)
                {
                    var specificProjectVariantsFolder = new ZlpDirectoryInfo(
                        ZlpPathHelper.Combine(
                            projectVariantsFolder.FullName, layout.FolderNameIntelligent));

                    if (specificProjectVariantsFolder.Exists)
                    {
                        ZlpFileInfo[] files = specificProjectVariantsFolder.GetFiles(
                            "*.xml");

                        returnValue.AddRange(
                            files.Select(file => new LayoutSnapshot(file)));
                    }
                }
            }

            // Get all variants from the core layout.
            LayoutSnapshotCollection layoutVariants = layout.GetAllVariants();


            // Project snapshots were added first, so on a name clash the project copy wins and the
            // layout's variant is skipped.
            foreach (LayoutSnapshot layoutVariant in layoutVariants)
            {
                // Find is a linear scan, so merging costs layout variants times project snapshots
                // comparisons.
                if (
                    returnValue.Find(x => equals(x, layoutVariant)) == null)
                {
                    returnValue.Add(layoutVariant);
                }
            }

            // The final order comes from LayoutSnapshot.CompareTo, not from disk order or the add
            // order above.
            returnValue.Sort(
                (x, y) =>
                {
                    return x.CompareTo(y);
                });

            return returnValue;
        }

        /// <summary>
        /// Find all snapshots (manual and automatic).
        /// </summary>
        public static LayoutSnapshotCollection GetAllSnapshots(
            WebProject webProject, LayoutHeaderInformation layout)
        {
            // Same merge as the Layout overload, but built from header information, so it can run
            // without a loaded Layout.
            if (layout == null)
            {
                throw new ArgumentNullException("layout");
            }

            var returnValue = new LayoutSnapshotCollection();

            if (webProject != null)
            {
                ZlpDirectoryInfo projectVariantsFolder =
                    webProject.SettingsGeneral.LocalVariantsFolder;

                if (projectVariantsFolder.Exists)
                {
                    var specificProjectVariantsFolder = new ZlpDirectoryInfo(
                        ZlpPathHelper.Combine(projectVariantsFolder.FullName, layout.FolderNameIntelligent));

                    if (specificProjectVariantsFolder.Exists)
                    {
                        ZlpFileInfo[] files = specificProjectVariantsFolder.GetFiles(
                            "*.xml");

                        returnValue.AddRange(
                            files.Select(file => new LayoutSnapshot(file)));
                    }
                }
            }

            // Get all variants from the core layout.
            LayoutSnapshotCollection layoutVariants = layout.GetAllVariants();


            // As in the other overload, a project snapshot hides a layout variant that equals()
            // matches.
            foreach (LayoutSnapshot layoutVariant in layoutVariants)
            {
                if (
                    returnValue.Find(x => equals(x, layoutVariant)) == null)
                {
                    returnValue.Add(layoutVariant);
                }
            }

            returnValue.Sort(
                (x, y) =>
                {
                    return x.CompareTo(y);
                });

            return returnValue;
        }

        /// <summary>
        /// Find snapshot (either automatic or manual) by its name.  
        /// Searches are done first in the file system for the xxx-ProducerEdition-IISDeployment 
        /// additional folder of the web project, then in the file system for
        /// variants of the web project, 
        /// then in the file system for variants of layout's core project.
        /// </summary>
        /// <param name="host">The host. If this is not specified, this series of searches is 
        /// not performed.</param>
        /// <param name="webProject">Web project that contains the layout. Layout
        /// can also be a stock layout.</param>
        /// <param name="layoutFolderName">Name of the layout folder.</param>
        /// <param name="snapshotFileName">Name of the snapshot.</param>
        /// <param name="additionalFoldersPath">Path to additional folders</param>
        /// <returns>
        /// Snapshot with the specified name or null in case no such snapshot was found.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// If <c>layoutFolderName</c> is null or what empty string.
        /// </exception>
        public static LayoutSnapshot GetSnapshotByName(
            IRuntimeBusinessLogicHost host, WebProject webProject,
            string layoutFolderName, string snapshotFileName,
            ZlpDirectoryInfo additionalFoldersPath)
        {
            // Unlike the other checks, a null host throws even though the summary describes the
            // host search as optional.
            if (host == null)
            {
                throw new ArgumentNullException("host");
            }

            if (
                string.IsNullOrEmpty(layoutFolderName))
            {
                throw new ArgumentNullException("layoutFolderName");
            }

            // An empty snapshot name means none was chosen, so this returns null rather than
            // throwing.
            if (string.IsNullOrEmpty(snapshotFileName))
            {
                return null;
            }
            
            // Names may come with or without the extension; "Blue" and "Blue.xml" both end up as
            // "Blue.xml".
            if (!snapshotFileName.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase))
            {
                snapshotFileName += ".xml";
            }


            // The first folder holding a matching file wins, so a deployment copy hides a project
            // variant, which hides a core one.
            LayoutSnapshot layoutSnapshot;

            // Search in the file system for the xxx-ProducerEdition-IISDeployment directory of web project.
            if (additionalFoldersPath != null && additionalFoldersPath.Exists)
            {
                string variantFilePath = ZlpPathHelper.Combine(
                        additionalFoldersPath.FullName, layoutFolderName);

                if (doGetSnapshotByName(snapshotFileName, variantFilePath, out layoutSnapshot))
                {
                    return layoutSnapshot;
                }
            }

            // Search in the file system for variants of web project layout.
            WebProject localWebProject = webProject;
            // A project that is not loaded is skipped here instead of reading settings that may
            // not be there.
            if (localWebProject != null && localWebProject.IsLoaded)
            {
                // The project's own copy of the layout keeps its variants in a "variants"
                // subfolder.
                string variantFilePath = ZlpPathHelper.Combine(
                    localWebProject.SettingsGeneral.LocalLayoutsFolder.FullName,
                    layoutFolderName, "variants");

                if (doGetSnapshotByName(snapshotFileName, variantFilePath, out layoutSnapshot))
                {
                    return layoutSnapshot;
                }
            }

            // Search in the file system for variants of layout's core project.
            if (host.LayoutsFolder.Exists)
            {
                // The core layouts folder is the last fallback, and the result is null if nothing
                // matches there either.
                string variantFilePath = ZlpPathHelper.Combine(
                        host.LayoutsFolder.FullName, layoutFolderName, "variants");

                if (doGetSnapshotByName(snapshotFileName, variantFilePath, out layoutSnapshot))
                {
                    return layoutSnapshot;
                }
            }

            return null;
        }
                
        private static bool doGetSnapshotByName(
            string snapshotFileName, string folderPath,
            out LayoutSnapshot layoutSnapshot)
        {
            // A missing folder is a normal miss, not an error, so the caller can go on to the next
            // location.
            if (ZlpIOHelper.DirectoryExists(folderPath))
            {
                foreach (ZlpFileInfo variantFile in
                    ZlpIOHelper.GetFiles(folderPath, "*.xml"))
                {
                    string fileName = ZlpPathHelper.GetFileNameFromFilePath(variantFile.FullName);

                    // The match is case-insensitive and on the whole file name including the
                    // extension, which is why the caller appends ".xml".
                    if (string.Compare(
                        fileName, snapshotFileName, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        layoutSnapshot = new LayoutSnapshot(variantFile);
                        return true;
                    }
                }
            }

            layoutSnapshot = null;

            return false;
        }
        /// <summary>
        /// Two snapshots match if either one's Name or order-stripped file name equals either of
        /// the other's, ignoring case.
        /// </summary>
        private static bool equals(LayoutSnapshot v1, LayoutSnapshot v2)
        {
            string v1VariantName = v1.Name;
            // StripOrderPrefix is applied so that files differing only in their order prefix still
            // count as the same variant.
            string v1VariantFileName = LayoutSnapshot.StripOrderPrefix(
                ZlpPathHelper.GetFileNameWithoutExtension(v1.VariantXmlFilePath.FullName));

            string v2VariantName = v2.Name;
            string v2VariantFileName = LayoutSnapshot.StripOrderPrefix(
                 ZlpPathHelper.GetFileNameWithoutExtension(v2.VariantXmlFilePath.FullName));

            // Matching a name against a file name lets a renamed display name still match the file
            // it came from.
            if (String.Compare(v1VariantName, v2VariantName, StringComparison.InvariantCultureIgnoreCase) == 0
                ||
                String.Compare(v1VariantFileName, v2VariantName, StringComparison.InvariantCultureIgnoreCase) == 0
                ||
                String.Compare(v1VariantName, v2VariantFileName, StringComparison.InvariantCultureIgnoreCase) == 0
                ||
                String.Compare(v1VariantFileName, v2VariantFileName, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Apply snapshot to a web project, that is, set the variant to the web project
        /// and make the layout suport all values saved in the snapshot.
        /// This also saves settings to config file SettingsLayout.xml that resides
        /// in the web project's folder.
        /// </summary>
        /// <param name="host">The host.</param>
        /// <param name="layout">The layout.</param>
        /// <param name="variant">The variant.</param>
        /// <param name="webProject">The web project.</param>
        /// <param name="templateProjectsManager">The template projects manager.</param>
        /// <param name="handler">Additional method to apply before values are 
        /// applied to the web project.</param>
        /// <param name="isAlreadyTemporaryLayout">if set to <c>true</c> [is already temporary layout].</param>
        public static void ApplyLayoutAndVariantToWebProject(
            IRuntimeBusinessLogicHost host,
            Layout layout, LayoutSnapshot variant,
            WebProject webProject,
            TemplateWebbingConnection.TemplateProjectsManager templateProjectsManager,
            ApplyLayoutAndVariantToWebProjectAdditionalMethodDelegate handler, 
            bool isAlreadyTemporaryLayout, 
            OverrideAllowApplyLayout overrideAllowApplyLayout=OverrideAllowApplyLayout.DoNotAllow)
        {
            if (layout == null)
            {
                throw new ArgumentNullException("layout");
            }

            if (variant == null)
            {
                throw new ArgumentNullException("variant");
            }

            if (webProject == null)
            {
                throw new ArgumentNullException("webProject");
            }
            
            if (templateProjectsManager == null)
            {
                throw new ArgumentNullException(
                    "templateProjectsManager");
            }

            // ForceAllow skips the project's AllowChangingOfLayout setting; any other value
            // respects it.
            if (webProject.SettingsGeneral.AllowChangingOfLayout || overrideAllowApplyLayout == OverrideAllowApplyLayout.ForceAllow)
            {
                // Cache scavenging stays paused until the using block ends, so the whole apply
                // runs against one cache state.
                using (
                    new DBCacheScavengingPauser(true, host.SqlCacheManager, webProject, false))
                {
                    // The variant file name is stored before anything is applied, so if a later
                    // step fails the setting already names the new variant.
                    webProject.SettingsLayout.VariantFileName =
                        variant.VariantFileName;
                    webProject.SettingsLayout.Store();

                    // Clear all caches because we are about to apply the layout and variant.
                    host.AppCacheManager.ClearAll();

                    Layout temporaryLayout;

                    // Clone core layout to temporary layout.
                    if (isAlreadyTemporaryLayout)
                    {
                        // When the caller passes a temporary layout, it is changed in place and
                        // the caller still owns it, so it is not deleted below.
                        temporaryLayout = layout;
                    }
                    else
                    {
                        // Otherwise work goes on a clone so the snapshot values and handler never
                        // change the core layout on disk.
                        temporaryLayout =
                            LayoutCloneController.CloneLayoutToTemporaryFolder(layout);
                    }

                    var layoutController =
                        new LayoutSnapshotController(temporaryLayout);

                    layoutController.OverwriteLayoutWithSnapShot(variant);
                    // Since OverwriteLayoutWithSnapShot implicitly saved variants,
                    // clear the cache again so that LoadVariantSnapShotValues
                    // has fresh cache of variants.
                    ((IActivatableCache) temporaryLayout.TemplateProject).ClearCache();

                    // This must come after the cache clear above; otherwise it would read the
                    // variants as they were before the overwrite.
                    layoutController.LoadVariantSnapShotValues(
                        variant.VariantXmlFilePath.FullName);

                    // Apply custom values to the layout working copy.
                    if (handler != null)
                    {
                        handler(temporaryLayout);
                    }

                    // Apply the layout with customized variant to the web project.
                    new LayoutController().ApplyLayoutToWebProject(
                        host, temporaryLayout, webProject, webProject.TemplateProjectsManager, overrideAllowApplyLayout);

                    // Call store layout name after every layout apply.
                    webProject.SettingsLayout.LayoutFolderName = layout.FolderNameIntelligent;
                    // The folder name comes from the original layout, not the temporary clone, so
                    // the setting points at the real layout.
                    webProject.SettingsLayout.Store();
                    
                    // If an earlier step throws, this delete is skipped and the clone stays in the
                    // temporary folder.
                    if (!isAlreadyTemporaryLayout)
                    {
                        temporaryLayout.Delete();
                    }
                }
            }
            else
            {
                // With AllowChangingOfLayout off and an override other than DoNotAllow or
                // ForceAllow, the call returns without doing anything.
                if (overrideAllowApplyLayout == OverrideAllowApplyLayout.DoNotAllow)
                {
                    throw new InvalidOperationException(Resources.LayoutController_ApplyLayoutToWebProject_Forbidden);
                }
            }
        }
        
		/// <summary>
		/// Take snapshot of current layout (meaning, values in the layout's perspective
		/// and admin variants) and save it as automatic snapshot.
		/// </summary>
		/// <param name="webProject">Web project.</param>
		/// <param name="layout">Layout whose snapshot is to be taken.</param>
		/// <param name="host">The host.</param>
		/// <returns>
		/// New snapshot.
		/// </returns>
        public static ZlpFileInfo TakeAutomaticSnapshot(
            IRuntimeBusinessLogicHost host,
            WebProject webProject, Layout layout)
        {
            // webProject and layout are not checked; a null for either throws a
            // NullReferenceException here.
            string localVariantsFolderForLayout =
                ZlpPathHelper.Combine(webProject.SettingsGeneral.LocalVariantsFolder.FullName,
                                      layout.FolderNameIntelligent);

            // Only automatic snapshots are removed, so at most one automatic snapshot per layout
            // remains and manual ones are kept.
            if (!ZlpIOHelper.DirectoryExists(localVariantsFolderForLayout))
            {
                ZlpIOHelper.CreateDirectory(localVariantsFolderForLayout);
            }
            else
            {
                // Delete all automatic snapshots of the same layout that were possibly
                // left out by other editions of VoyagerCMS.
                foreach (ZlpFileInfo file in
                    ZlpIOHelper.GetFiles(localVariantsFolderForLayout,
                                         "*.xml"))
                {
                    var snapshot = new LayoutSnapshot(file);

                    if (snapshot.IsAutomaticSnapshot)
                    {
                        snapshot.Delete();
                    }
                }
            }

            var layoutSnapshotController =
                new LayoutSnapshotController(layout);

            // The snapshot uses the fixed automatic color and the auto-save name from resources,
            // which is how it is marked automatic.
            ZlpFileInfo returnValue =
                layoutSnapshotController.CreateVariantSnapShot(
                    webProject,
                    Resources.LayoutSnapshotManager_TakeAutomaticSnapshot_AutoSaveVariantName,
                    layout.Configuration.GuiColor, LayoutSnapshot.AutomaticColor, 
                    layout.Configuration.PreviewLargeImageFilePath,
                    host.IsManufacturerInstallation, true);

            return returnValue;
        }

        /// <summary>
        /// Additional method that is applied to the temporary layout before
        /// it is applied to the web project.
        /// </summary>
        public delegate void ApplyLayoutAndVariantToWebProjectAdditionalMethodDelegate(Layout layout);
    }
}
