/*
 * Finds, resolves and applies layout snapshots (variants) for a web project and a layout. Listing
 * merges the XML files in the project's local variants folder for the layout with the layout's own
 * variants, skips layout variants that match a snapshot already collected, and sorts the result.
 * Lookup by file name tries an extra folder, then the loaded project's local layouts folder, then
 * the host's layouts folder, and returns the first case-insensitive match. Applying a variant
 * stores its file name in the project's layout settings and clears the application cache. It then
 * overwrites a temporary copy of the layout with the snapshot, hands that copy to
 * LayoutController, and deletes the copy if this class made it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Helper;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.HeaderInformation;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Snapshots
{
    /// <summary>
    /// Every member is static, so callers never need an instance.
    /// </summary>
    public class LayoutSnapshotManager
    {
        /// <summary>
        /// Gets all Snapshots, both generic ones and specific ones of the Webproject.
        /// </summary>
        /// <param name="webProject">Webproject may be null</param>
        /// <param name="layout">Layout</param>
        public static LayoutSnapshotCollection GetAllSnapshots(WebProject webProject, Layout layout)
        {
            // The layout is always required because its folder name and variants feed the result,
            // while a null webProject only skips the local folder scan.
            if (layout == null) throw new ArgumentNullException("layout");
            LayoutSnapshotCollection result = new LayoutSnapshotCollection();
            if (webProject != null)
            {
                ZlpDirectoryInfo localVariantsFolderPath = webProject.SettingsGeneral.LocalVariantsFolder;
                if (localVariantsFolderPath.Exists)
                {
                    // Local snapshots live under <local variants folder>/<layout folder name>.
                    // When either folder is missing, the result holds only the layout's own
                    // variants.
                    ZlpDirectoryInfo localVariantsLayoutFolder = new ZlpDirectoryInfo(ZlpPathHelper.Combine(localVariantsFolderPath.FullName, layout.FolderNameIntelligent));
                    if (localVariantsLayoutFolder.Exists)
                    {
                        // Local files are added first and without any duplicate check, so they win
                        // over a layout variant that has the same name.
                        var files = localVariantsLayoutFolder.GetFiles("*.xml");
                        result.AddRange(
                            files.Select(file => new LayoutSnapshot(file)));
                    }
                }
            }
            LayoutSnapshotCollection globalVariants = layout.GetAllVariants();
            foreach (var layoutVariant in globalVariants)
            {
                LayoutSnapshotCollection r = result;
                // A layout variant is checked against everything already in the result, including
                // earlier layout variants, and is added only if equals matches none of them.
                if (r.Find(
                    x => equals(x, layoutVariant))
                    == null)
                {
                    result.Add(layoutVariant);
                }
            }
            // The order comes from LayoutSnapshot.CompareTo, so local and layout variants end up
            // interleaved rather than grouped by source.
            result.Sort((x, y) => x.CompareTo(y));
            return result;
        }

        /// <summary>
        /// Performs the same merge as the Layout overload, but takes the folder name and the
        /// variants from a LayoutHeaderInformation instead.
        /// </summary>
        public static LayoutSnapshotCollection GetAllSnapshots(WebProject webProject, LayoutHeaderInformation layout)
        {
            if (layout == null) throw new ArgumentNullException("layout");
            LayoutSnapshotCollection result = new LayoutSnapshotCollection();
            if (webProject != null)
            {
                ZlpDirectoryInfo localVariantsFolderPath = webProject.SettingsGeneral.LocalVariantsFolder;
                if (localVariantsFolderPath.Exists)
                {
                    ZlpDirectoryInfo localVariantsLayoutFolder = new ZlpDirectoryInfo(ZlpPathHelper.Combine(localVariantsFolderPath.FullName, layout.FolderNameIntelligent));
                    if (localVariantsLayoutFolder.Exists)
                    {
                        var files = localVariantsLayoutFolder.GetFiles("*.xml");
                        result.AddRange(
                            files.Select(file => new LayoutSnapshot(file)));
                    }
                }
            }
            LayoutSnapshotCollection globalVariants = layout.GetAllVariants();
            foreach (var layoutVariant in globalVariants)
            {
                LayoutSnapshotCollection r = result;
                if (r.Find(
                    x => equals(x, layoutVariant))
                    == null)
                {
                    result.Add(layoutVariant);
                }
            }
            result.Sort((x, y) => x.CompareTo(y));
            return result;
        }

        /// <summary>
        /// Searches up to three folders in a fixed order and returns the first snapshot whose file
        /// name matches. For example, "Blue" becomes "Blue.xml" and is looked for in
        /// additionalFoldersPath/&lt;layoutFolderName&gt;, then
        /// &lt;LocalLayoutsFolder&gt;/&lt;layoutFolderName&gt;/variants, then
        /// &lt;host.LayoutsFolder&gt;/&lt;layoutFolderName&gt;/variants. Returns null if none of
        /// them has it.
        /// </summary>
        public static LayoutSnapshot GetSnapshotByName(IRuntimeBusinessLogicHost host, WebProject webProject, String layoutFolderName, String snapshotFileName, ZlpDirectoryInfo additionalFoldersPath)
        {
            if (host == null) throw new ArgumentNullException("host");
            // An empty layout folder name throws, whereas an empty snapshot name just returns null
            // on the next line.
            if (String.IsNullOrEmpty(layoutFolderName)) throw new ArgumentNullException("layoutFolderName");
            if (String.IsNullOrEmpty(snapshotFileName))
                return null;
            // doGetSnapshotByName compares full file names, so the extension is appended here. A
            // name that already ends in ".xml", in any case, is left as it is.
            if (!snapshotFileName.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase))
                snapshotFileName += ".xml";
            {
                //from fat file system
                if (additionalFoldersPath != null && additionalFoldersPath.Exists)
                {
                    String loadPath = ZlpPathHelper.Combine(additionalFoldersPath.FullName, layoutFolderName);
                    LayoutSnapshot layoutSnapshot = null;
                    if (doGetSnapshotByName(snapshotFileName, loadPath, out layoutSnapshot))
                        return layoutSnapshot;
                }
            }
            WebProject wp = webProject;
            // The project folder is used only when the project is loaded; otherwise it is skipped
            // without error and the host folder is tried next.
            if (wp != null && wp.IsLoaded)
            {
                String filePath = ZlpPathHelper.Combine(wp.SettingsGeneral.LocalLayoutsFolder.FullName,
                    layoutFolderName,
                    "variants");

                LayoutSnapshot layoutSnapshot = null;
                if (doGetSnapshotByName(snapshotFileName, filePath, out layoutSnapshot))
                    return layoutSnapshot;
            }
            {
                //additionally from the layout and library folder

                if (host.LayoutsFolder.Exists)
                {
                    // This is the last place searched, after both the additional folder and the
                    // project folder.
                    String filePath = ZlpPathHelper.Combine(host.LayoutsFolder.FullName, layoutFolderName,
                        "variants");
                    LayoutSnapshot layoutSnapshot = null;
                    if (doGetSnapshotByName(snapshotFileName, filePath, out layoutSnapshot))
                        return layoutSnapshot;
                }
            }
            // Reached only when none of the searched folders had a matching file.
            return null;
        }

        /// <returns>true if snapshot has been found</returns>
        private static bool doGetSnapshotByName(string snapshotFileName, string folderPath,
            out LayoutSnapshot layoutSnapshot)
        {
            // A missing folder counts as not found. The scan stops at the first *.xml whose name
            // equals snapshotFileName ignoring case, and the out value is null whenever the method
            // returns false.
            if (ZlpIOHelper.DirectoryExists(folderPath))
            {
                foreach (var snapShotfilePath in ZlpIOHelper.GetFiles(folderPath,
                    "*.xml"))
                {
                    String fileName = ZlpPathHelper.GetFileNameFromFilePath(snapShotfilePath.FullName);
                    if (String.Compare(fileName, snapshotFileName,
                        StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        layoutSnapshot = new LayoutSnapshot(snapShotfilePath);
                        return true;
                    }
                }
            }
            layoutSnapshot = null;
            return false;
        }

        /// <summary>
        /// Two snapshots count as equal when any pairing of display name and stripped file name
        /// (file name without extension, passed through LayoutSnapshot.StripOrderPrefix) matches
        /// ignoring case. For example, a snapshot named "Blue" equals one whose stripped file name
        /// is "blue", even if their display names differ.
        /// </summary>
        private static bool equals(LayoutSnapshot v1, LayoutSnapshot v2)
        {
            //strip of order prefix
            String name1 = v1.Name;
            String variantFileName1 = LayoutSnapshot.StripOrderPrefix(ZlpPathHelper.GetFileNameWithoutExtension(v1.VariantXmlFilePath.FullName));
            String name2 = v2.Name;
            String variantFileName2 = LayoutSnapshot.StripOrderPrefix(ZlpPathHelper.GetFileNameWithoutExtension(v2.VariantXmlFilePath.FullName));

            return String.Compare(name1, name2, StringComparison.InvariantCultureIgnoreCase) == 0
                   || String.Compare(variantFileName1, name2, StringComparison.InvariantCultureIgnoreCase) == 0
                   || String.Compare(name1, variantFileName2,
                       StringComparison.InvariantCultureIgnoreCase) == 0
                   || String.Compare(variantFileName1, variantFileName2,
                       StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        #region ApplyLayoutAndVariantToWebProject Method

        /// <summary>
        /// Applies a specified layout and a specified variant to a specified web project
        /// </summary>
        /// <param name="layout">Layout</param>
        /// <param name="variant">Variant</param>
        /// <param name="webProject">WebProject</param>
        /// <param name="templateProjectsManager">TemplateProjectsManager</param>
        /// <param name="handler">Method which shall be called for filling modified data to modified layout</param>
        public static void ApplyLayoutAndVariantToWebProject(IRuntimeBusinessLogicHost host, Layout layout,
            LayoutSnapshot variant, WebProject webProject, TemplateProjectsManager templateProjectsManager,
            ApplyLayoutAndVariantToWebProjectAdditionalMethodDelegate handler,
            bool isAlreadyTemporaryLayout,
            OverrideAllowApplyLayout overrideAllowApplyLayout = OverrideAllowApplyLayout.DoNotAllow)
        {
            if (layout == null) throw new ArgumentNullException("layout");
            if (variant == null) throw new ArgumentNullException("variant");
            if (webProject == null) throw new ArgumentNullException("webProject");
            if (templateProjectsManager == null) throw new ArgumentNullException("templateProjectsManager");

            // The method proceeds when the project allows changing its layout or the caller passes
            // ForceAllow. Otherwise it throws only for DoNotAllow, and any other value returns
            // without doing anything.
            if (webProject.SettingsGeneral.AllowChangingOfLayout || overrideAllowApplyLayout == OverrideAllowApplyLayout.ForceAllow)
            {
                // Cache scavenging stays paused for the whole apply and is resumed by Dispose,
                // even if a step throws.
                using (DBCacheScavengingPauser scavengingPauser = new DBCacheScavengingPauser(true, host, host.SqlCacheManager,
                    webProject, false))
                {
                    /*
                     * Important: These parts in this method must be equal to the two other apply layout
                     * implementations. So please also change in
                     * 
                     * (1) LayoutController.cs
                     * ApplyLayoutToWebProject
                     * 
                     * (2) LayoutSnapshotManager.cs
                     * ApplyLayoutAndVariantToWebProject
                     */

                    webProject.SettingsLayout.VariantFileName = variant.VariantFileName;
                    // The variant file name is persisted before any layout work, so it stays
                    // stored even if a later step fails.
                    webProject.SettingsLayout.Store();
                    host.AppCacheManager.ClearAll();

                    #region According Todos

                    // An existing layout is cloned so that the snapshot overwrites the copy and
                    // not the original. A layout the caller has already marked as temporary is
                    // used directly and is not deleted here.
                    Layout temporaryLayout = isAlreadyTemporaryLayout
                            ? layout
                            : LayoutCloneController.CloneLayoutToTemporaryFolder(layout);

                    var snapShotController = new LayoutSnapshotController(temporaryLayout);
                    snapShotController.OverwriteLayoutWithSnapShot(variant);

                    #endregion According Todos

                    ((IActivatableCache)temporaryLayout.TemplateProject).ClearCache();
                    // Runs after OverwriteLayoutWithSnapShot and the template project cache clear,
                    // and reads the values from the variant's XML file into the temporary layout.
                    snapShotController.LoadVariantSnapShotValues(variant.VariantXmlFilePath.FullName);

                    // run the optionally provided implementation for providing variant data 
                    if (handler != null)
                    {
                        // The handler sees the temporary layout after the variant values are
                        // loaded and before it is applied, so its changes go into what is applied.
                        handler(temporaryLayout);
                    }

                    // set the layout to the web project
                    var layoutController = new LayoutController();
                    layoutController.ApplyLayoutToWebProject(host, temporaryLayout, webProject,
                        webProject.TemplateProjectsManager, overrideAllowApplyLayout);

                    // Stores the original layout's folder name rather than the temporary copy's,
                    // so the project points at the real layout.
                    webProject.SettingsLayout.LayoutFolderName = layout.FolderNameIntelligent;
                    webProject.SettingsLayout.Store();

                    // Only a clone made by this method is deleted.
                    if (!isAlreadyTemporaryLayout)
                        // delete the FilteredLayoutSource 
                        temporaryLayout.Delete();
                }
            }
            else
            {
                // With any other override value the method ends silently.
                if (overrideAllowApplyLayout == OverrideAllowApplyLayout.DoNotAllow)
                    throw new InvalidOperationException(Resources.LayoutController_ApplyLayoutToWebProject_Forbidden);
            }
        }
        #endregion ApplyLayoutAndVariantToWebProject Method

        /// <summary>
        /// Creates the local variants folder for the layout if it is missing; otherwise it deletes
        /// every existing snapshot flagged as automatic. It then creates a new snapshot through
        /// LayoutSnapshotController and returns its file.
        /// </summary>
        public static ZlpFileInfo TakeAutomaticSnapshot(IRuntimeBusinessLogicHost host, WebProject webProject, Layout layout)
        {
            String variantFolder = ZlpPathHelper.Combine(webProject.SettingsGeneral.LocalVariantsFolder.FullName,
                    layout.FolderNameIntelligent);
            if (!ZlpIOHelper.DirectoryExists(variantFolder))
            {
                ZlpIOHelper.CreateDirectory(variantFolder);
            }
            else
            {
                foreach (var variantXmlFilePath in ZlpIOHelper.GetFiles(variantFolder, "*.xml"))
                {
                    var snapshot = new LayoutSnapshot(variantXmlFilePath);
                    if (snapshot.IsAutomaticSnapshot)
                        snapshot.Delete();
                }
            }
            var controller = new LayoutSnapshotController(layout);
            // Uses the auto-save resource name, the layout's GUI color and preview image, and
            // LayoutSnapshot.AutomaticColor as the snapshot's own color.
            return controller.CreateVariantSnapShot(webProject, Resources.LayoutSnapshotManager_TakeAutomaticSnapshot_AutoSaveVariantName,
                layout.Configuration.GuiColor, LayoutSnapshot.AutomaticColor,
                layout.Configuration.PreviewLargeImageFilePath,
                host.IsManufacturerInstallation,
                true);
        }

        /// <summary>
        /// This is the signature of the optional handler, which ApplyLayoutAndVariantToWebProject
        /// calls with the temporary layout.
        /// </summary>
        public delegate void ApplyLayoutAndVariantToWebProjectAdditionalMethodDelegate(Layout layout);
    }
}
