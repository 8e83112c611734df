/*
 * Copies layouts between folders, either cloning one into a new folder under the system temp path
 * or overwriting an existing layout's folder with another layout's contents. Both paths empty the
 * destination before copying and then call the recursive CopyFolderContent, which skips hidden and
 * system entries. After copying, each path resets protection and stores the layout configuration,
 * so the copy is saved unprotected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Sys;
using FileAttributes = ZetaLongPaths.Native.FileAttributes;
using NorvoFen.RuntimeBase.Caching;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts
{
    public static class LayoutCloneController
    {

        /// <summary>
        /// The target folder gets a new GUID name under the temp path. Its contents are deleted and
        /// the source is copied in, and a Layout over that folder is returned with its
        /// configuration saved.
        /// </summary>
        public static Layout CloneLayoutToTemporaryFolder(Layout layout)
        {
            var folderPath = new ZlpDirectoryInfo(
                ZlpPathHelper.Combine(
                    System.IO.Path.GetTempPath(),
                    Guid.NewGuid().ToString()));

            // Copying is skipped when source and destination are the same folder, since emptying
            // the destination first would also wipe the source.
            if (!ProducerPathHelper.AreSameFolders(layout.BaseFolderPath.FullName, folderPath.FullName))
            {
                ZlpSafeFileOperations.SafeDeleteDirectoryContents(folderPath.FullName);
                CopyFolderContent(layout.BaseFolderPath, folderPath);
            }

            // The nested initializer sets IsProtected on the existing Configuration object rather
            // than replacing it, and keeps the source's folder name as AlternativeFolderName.
            var result = new Layout(layout.Host, folderPath)
                                    {
                                        // protection is never cloned
                                        Configuration =
                                            {
                                                IsProtected = false,
                                            },
                                        AlternativeFolderName = layout.FolderNameIntelligent
                                    };

            result.Configuration.Store();

            return result;
        }

        /// <summary>
        /// The target keeps its own folder but receives the source's files, the source's XML file
        /// name and a new configuration ID. The layout manager cache is then cleared so later reads
        /// see the new contents.
        /// </summary>
        public static void CopyLayoutOverLayout(Layout layoutToCopyFrom, Layout layoutToOverwrite)
        {
            if (!ProducerPathHelper.AreSameFolders(layoutToCopyFrom.BaseFolderPath.FullName, 
                layoutToOverwrite.BaseFolderPath.FullName)
                )
            {
                ZlpSafeFileOperations.SafeDeleteDirectoryContents(layoutToOverwrite.BaseFolderPath.FullName);
                CopyFolderContent(layoutToCopyFrom.BaseFolderPath, layoutToOverwrite.BaseFolderPath);
            }

            // Only the file name is taken from the source: target C:\L\a.xml with source
            // D:\S\b.xml becomes C:\L\b.xml.
            if (layoutToOverwrite.XmlFilePath != null
                && layoutToCopyFrom.XmlFilePath != null)
            {
                layoutToOverwrite.XmlFilePath = ZlpPathHelper.Combine(
                    ZlpPathHelper.GetDirectoryPathNameFromFilePath(
                        layoutToOverwrite.XmlFilePath),
                        ZlpPathHelper.GetFileNameFromFilePath(layoutToCopyFrom.XmlFilePath));
            }

            // Clear runs before a new ID is generated, so the overwritten layout does not share
            // the source's ID.
            layoutToOverwrite.Clear();
            layoutToOverwrite.Configuration.GenerateNewID();

            // protection is never changed
            layoutToOverwrite.Configuration.IsProtected = false;
            
            // The configuration is written before the manager cache is cleared. The cast throws
            // InvalidCastException if the layout manager does not implement IActivatableCache.
            layoutToOverwrite.Configuration.Store();
            ((IActivatableCache)layoutToOverwrite.Host.LayoutManager).ClearCache();
        }

        /// <summary>
        /// A null source returns without touching the destination. Otherwise the destination is
        /// created even when the source is missing, hidden or a system folder, in which case
        /// nothing is copied. Files overwrite existing ones, and subfolders recurse with the same
        /// hidden and system filter.
        /// </summary>
        public static void CopyFolderContent(ZlpDirectoryInfo sourceFolderPath, 
                                               ZlpDirectoryInfo destinationFolderPath)
        {
            if (sourceFolderPath == null) return;

            // Refresh drops cached state so CheckCreate and the Exists and Attributes checks use
            // the current disk state.
            destinationFolderPath.Refresh();
            destinationFolderPath.CheckCreate();

            sourceFolderPath.Refresh();

            if (sourceFolderPath.Exists && 
                (sourceFolderPath.Attributes & FileAttributes.Hidden) == 0 &&
                (sourceFolderPath.Attributes & FileAttributes.System) == 0)
            {
                foreach (ZlpFileInfo filePath in sourceFolderPath.GetFiles())
                {
                    if ((filePath.Attributes & FileAttributes.Hidden) == 0 &&
                        (filePath.Attributes & FileAttributes.System) == 0)
                    {
                        string newName = ZlpPathHelper.Combine(destinationFolderPath.FullName, 
                                                               filePath.Name
                                                               );

                        filePath.CopyTo(
                            newName,
                            true);
                    }
                }

                foreach (ZlpDirectoryInfo folderPath in sourceFolderPath.GetDirectories())
                {
                    if ((folderPath.Attributes & FileAttributes.Hidden) == 0 &&
                        (folderPath.Attributes & FileAttributes.System) == 0)
                    {
                        var tmpDestinationFolderPath = new ZlpDirectoryInfo(
                            ZlpPathHelper.Combine(destinationFolderPath.FullName, folderPath.Name));

                        CopyFolderContent(folderPath,
                                                 tmpDestinationFolderPath);
                    }
                }
            }
        }

    }
}
