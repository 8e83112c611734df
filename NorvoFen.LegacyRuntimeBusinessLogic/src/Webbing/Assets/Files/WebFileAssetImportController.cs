/*
 * Moves, imports and re-imports the file behind a WebFileAsset, keeping its category, source name
 * and visual output name consistent. Import either links to the external file dynamically or
 * copies it into the category's source folder. It then fills in names for a new asset, or removes
 * the superseded file of an existing one. ReImport repeats Import with the asset's current
 * category and linking mode.
 */
using System;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Import;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Files
{
    public static class WebFileAssetImportController
    {
        public static void PerformFileOperation_MoveFromCurrentFolderToOtherFolder(
            WebFileAsset fileAssetToMove, WebAssetCategory destinationAssetCategory)
        {
            // Dynamically linked assets have no file of their own to move, so only their category
            // changes. A file already at the destination path, compared without regard to case, is
            // not moved.
            if (!fileAssetToMove.IsDynamicallyLinked)
            {
                var npDestinationFilePath = new ZlpFileInfo(ZlpPathHelper.Combine(
                    destinationAssetCategory.SourceFolderAbsolute.FullName, fileAssetToMove.SourceFileName));

                if (string.Compare(fileAssetToMove.SourceFilePath.FullName, npDestinationFilePath.FullName, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    // Move
                    ProducerFileHelper.MoveFileTo(fileAssetToMove.SourceFilePath, npDestinationFilePath);
                }
            }

            // Assign new category
            fileAssetToMove.Category = destinationAssetCategory;
        }

        public static void PerformFileOperation_Import(WebFileAsset fileAssetToImportInto,
            ZlpFileInfo copyFromFilePath, WebAssetCategory destinationAssetCategory, bool linkDynamically)
        {
            // Captured before any field changes. The old copied file is remembered only when the
            // asset already has one on disk, so it can be deleted if the import gives it a
            // different name.
            var oldSourcePath = fileAssetToImportInto.IsEmpty || fileAssetToImportInto.IsDynamicallyLinked || !fileAssetToImportInto.FileExists
                ? null
                : fileAssetToImportInto.SourceFilePath;

            // Dynamic linking copies nothing and points the asset at the origin file.
            if (linkDynamically)
            {
                fileAssetToImportInto.LastImportedFilePath = copyFromFilePath;
                fileAssetToImportInto.IsDynamicallyLinked = true;
                fileAssetToImportInto.Category = destinationAssetCategory;
                fileAssetToImportInto.SourceFileName = copyFromFilePath.Name;
                fileAssetToImportInto.FullImportOriginFilePath = copyFromFilePath;
            }
            else
            {
                var destinationFolder = destinationAssetCategory.SourceFolderAbsolute;
                ProducerFileHelper.CheckCreateFolder(destinationFolder);

                // The destination path comes from GenerateUniqueDstFilePath, and the copy
                // overwrites whatever is at that path.
                var destinationFilePath =
                            ProducerFileHelper.GenerateUniqueDstFilePath(copyFromFilePath,
                                                                         destinationFolder,
                                                                         FileUniqueMode.RealLookup);
                copyFromFilePath.CopyTo(destinationFilePath.FullName, true);

                fileAssetToImportInto.LastImportedFilePath = copyFromFilePath;
                fileAssetToImportInto.IsDynamicallyLinked = false;
                fileAssetToImportInto.Category = destinationAssetCategory;
                fileAssetToImportInto.SourceFileName = destinationFilePath.Name;
            }

            // A new asset takes its visual output name, display name and object ID from the
            // imported file name. The ID is made valid through the asset manager.
            if (fileAssetToImportInto.IsEmpty)
            {
                //NOTE: For new asset, file should not exist, so don't call FileExists here!
                fileAssetToImportInto.VisualOutputFileName = new WebFileAssetController(fileAssetToImportInto)
                                                                .LookupUniqueDestinationFileName(copyFromFilePath.Name);
                fileAssetToImportInto.Name = copyFromFilePath.Name;
                fileAssetToImportInto.ObjectID = fileAssetToImportInto.WebProject.AssetManager.MakeValidAssetObjectID(
                    fileAssetToImportInto.Name, fileAssetToImportInto.ID);
            }
            else
            {
                // The old file is deleted only when the new source path differs, ignoring case, so
                // re-importing onto the same path keeps the just-copied file.
                if (oldSourcePath != null &&
                    string.Compare(oldSourcePath.FullName, fileAssetToImportInto.SourceFilePath.FullName,
                                   StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    //Delete old file (unless file has not changed)
                    ZlpSafeFileOperations.SafeDeleteFile(oldSourcePath);
                }

                //Ensure file integrity
                if (string.IsNullOrEmpty(fileAssetToImportInto.VisualOutputFileName))
                    throw new Exception("VisualOutputFileName must be non-empty.");
                if (string.IsNullOrEmpty(fileAssetToImportInto.ObjectID))
                    throw new Exception("Object ID must be non-empty.");

                //If extension changes, pick new visual name
                if (string.Compare(ZlpPathHelper.GetExtension(fileAssetToImportInto.VisualOutputFileName),
                                   copyFromFilePath.Extension, StringComparison.OrdinalIgnoreCase) != 0)
                    fileAssetToImportInto.VisualOutputFileName = new WebFileAssetController(fileAssetToImportInto)
                                                                    .LookupUniqueDestinationFileName(copyFromFilePath.Name);
            }
        }

        /// <summary>
        /// Requires a non-empty asset and reuses its current category and linking mode. A dynamic
        /// link therefore stays dynamic, and a copied file is copied again, replacing the old one
        /// if the new name differs.
        /// </summary>
        public static void PerformFileOperation_ReImport(WebFileAsset fileAssetToImportTo, ZlpFileInfo copyFromFilePath)
        {
            if (fileAssetToImportTo.IsEmpty)
                throw new Exception("File must not be empty when reimporting, but currently is.");
            PerformFileOperation_Import(fileAssetToImportTo, copyFromFilePath, fileAssetToImportTo.Category,
                                        fileAssetToImportTo.IsDynamicallyLinked);
        }
    }
}
