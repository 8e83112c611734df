/*
 * Copies layouts on disk, either into a fresh temporary folder or over another layout. Both paths
 * empty the target, copy files and subfolders recursively while skipping hidden and system
 * entries, then mark the result unprotected and store its configuration. Copying over a layout
 * also gives it a new ID and clears the layout manager's cache.
 */
using System;
using System.IO;
using ZetaLongPaths;
using FileAttributes = ZetaLongPaths.Native.FileAttributes;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBase.Sys;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts {
  public static class LayoutCloneController {
    public static Layout CloneLayoutToTemporaryFolder(Layout layout) {
      // A new folder named by a GUID under the system temp path gives each clone its own target.
      ZlpDirectoryInfo tempFolder = new ZlpDirectoryInfo(ZlpPathHelper.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
      // The same-folder check keeps the delete from wiping the source when both paths resolve to
      // one folder.
      if (!ProducerPathHelper.AreSameFolders(layout.BaseFolderPath.FullName, tempFolder.FullName)) {
        ZlpSafeFileOperations.SafeDeleteDirectoryContents(tempFolder.FullName);
        CopyFolderContent(layout.BaseFolderPath, tempFolder);
      }

      Layout clone = new Layout(layout.Host, tempFolder);
      clone.Configuration.IsProtected = false;
      clone.AlternativeFolderName = layout.FolderNameIntelligent;
      clone.Configuration.Store();

      return clone;
    }

    public static void CopyLayoutOverLayout(Layout layoutToCopyFrom, Layout layoutToOverwrite) {
      if (!ProducerPathHelper.AreSameFolders(layoutToCopyFrom.BaseFolderPath.FullName, layoutToOverwrite.BaseFolderPath.FullName)) {
        ZlpSafeFileOperations.SafeDeleteDirectoryContents(layoutToOverwrite.BaseFolderPath.FullName);
        CopyFolderContent(layoutToCopyFrom.BaseFolderPath, layoutToOverwrite.BaseFolderPath);
      }

      if (layoutToOverwrite.XmlFilePath != null && layoutToCopyFrom.XmlFilePath != null) {
        // Only the folder of the target's XML path is kept, and the file name comes from the
        // source: a target of dir\a.xml and a source of b.xml give dir\b.xml.
        layoutToOverwrite.XmlFilePath = ZlpPathHelper.Combine(ZlpPathHelper.GetDirectoryPathNameFromFilePath(layoutToOverwrite.XmlFilePath), ZlpPathHelper.GetFileNameFromFilePath(layoutToCopyFrom.XmlFilePath));
      }

      layoutToOverwrite.Clear();
      layoutToOverwrite.Configuration.GenerateNewID();
      layoutToOverwrite.Configuration.IsProtected = false;
      layoutToOverwrite.Configuration.Store();
      ((IActivatableCache)layoutToOverwrite.Host.LayoutManager).ClearCache();
    }

    internal static void CopyFolderContent(ZlpDirectoryInfo sourceFolderPath, ZlpDirectoryInfo destinationFolderPath) {
      if (sourceFolderPath != null) {
        // The destination is created even when the source is missing, hidden or a system folder,
        // and Refresh makes Exists and Attributes reflect the disk as it is now.
        destinationFolderPath.Refresh();
        ProducerFileHelper.CheckCreateFolder(destinationFolderPath);

        sourceFolderPath.Refresh();
        if (sourceFolderPath.Exists && ((sourceFolderPath.Attributes & FileAttributes.Hidden) == 0) && ((sourceFolderPath.Attributes & FileAttributes.System) == 0)) {
          foreach (ZlpFileInfo file in sourceFolderPath.GetFiles()) {
            if ((file.Attributes & FileAttributes.Hidden) == 0 && (file.Attributes & FileAttributes.System) == 0) {
              // A file of the same name in the destination is overwritten.
              file.CopyTo(ZlpPathHelper.Combine(destinationFolderPath.FullName, file.Name), true);
            }
          }

          foreach (
            ZlpDirectoryInfo folder in sourceFolderPath.GetDirectories()) {
            if ((folder.Attributes & FileAttributes.Hidden) == 0 && (folder.Attributes & FileAttributes.System) == 0) {
              ZlpDirectoryInfo subdestinationFolder = new ZlpDirectoryInfo(ZlpPathHelper.Combine(destinationFolderPath.FullName, folder.Name));
              CopyFolderContent(folder, subdestinationFolder);
            }
          }
        }
      }
    }
  }
}
