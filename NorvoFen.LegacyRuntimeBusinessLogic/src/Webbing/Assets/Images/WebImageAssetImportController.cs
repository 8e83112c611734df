/*
 * Builds the physical files and metadata of image assets in several ways: by copying an existing
 * asset, by copying a file from disk, by importing an asset into another web project, or by
 * importing or re-importing a file into an asset. Each path gets destination paths from
 * ProducerFileHelper.GenerateUniqueDstFilePath and copies or scales the image there. It then sets
 * the file names, the Foundation path and the visual output names returned by
 * WebImageAssetFileNameController.LookupUniqueVisualOutputFileName. Order matters: target folders
 * are read from the asset's current file paths before its file names are replaced, and the working
 * copy's visual name is derived from the content copy's name, which is set first. Some paths call
 * Store and others leave storing to the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using ZetaLongPaths;
using NorvoFen.ImageEditing.Core.ImageOperations;
using NorvoFen.ImageEditing.Core.Store;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Tools;
using ImageScaler = Ralvenor.EnterpriseLibrary.Tools.ImageScaler;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images
{
    public static class WebImageAssetImportController
    {

        #region Copy(...)

        public static WebImageAsset Copy(WebImageAsset sourceImageAsset)
        {
            // Eigentliche Kopie
            var destinationImageAsset = new WebImageAsset(sourceImageAsset.WebProject);
            // Passing -1 as the category ID keeps the CategoryID taken over from the source,
            // because only IDs above zero are assigned below.
            Copy(destinationImageAsset, sourceImageAsset, -1, true);

            return destinationImageAsset;
        }

        public static void Copy(WebImageAsset destinationImageAsset, WebImageAsset sourceImageAsset, int newAssetCategoryID, bool store = true)
        {
            // The destination's own files are deleted before any source data is taken over, so the
            // files it referred to before are not left behind.
            destinationImageAsset.DeleteAllFiles();
            // After copying, the ID, object ID and unique value are reset so the copy is saved as
            // a separate asset and not as the source.
            destinationImageAsset.CopyFrom(sourceImageAsset, StoreInformation.All);
            destinationImageAsset.ResetID();
            destinationImageAsset.ResetObjectID();
            destinationImageAsset.ResetUnique();

            // New file names in destination image asset
            var dstOriginalFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(new ZlpFileInfo(destinationImageAsset.GetFilePath(ImageFileVersion.Original)), destinationImageAsset.WebProject.SettingsGeneral.MediaOriginalImagesFolder);
            var dstWorkingCopyFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(new ZlpFileInfo(destinationImageAsset.GetFilePath(ImageFileVersion.WorkingCopy)), destinationImageAsset.WebProject.SettingsGeneral.MediaWorkingCopyImagesFolder);

            // Physical file copies
            new ZlpFileInfo(destinationImageAsset.GetFilePath(ImageFileVersion.Original)).CopyTo(dstOriginalFilePath.FullName, true);
            new ZlpFileInfo(destinationImageAsset.GetFilePath(ImageFileVersion.WorkingCopy)).CopyTo(dstWorkingCopyFilePath.FullName, true);
            destinationImageAsset.SetFileName(ImageFileVersion.Original, dstOriginalFilePath.Name);
            destinationImageAsset.SetFileName(ImageFileVersion.WorkingCopy, dstWorkingCopyFilePath.Name);

            // VisualOutputFileName
            destinationImageAsset.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(destinationImageAsset, destinationImageAsset.GetVisualOutputFileName(ImageFileVersion.WorkingCopy)));
            destinationImageAsset.SetVisualOutputFileName(ImageFileVersion.ContentCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(destinationImageAsset, destinationImageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy)));

            // Different name
            destinationImageAsset.Name = string.Format(Resources.SR_CopyOf, destinationImageAsset.Name);
            destinationImageAsset.CommitState = CommitState.Modified;

            // CategoryID
            if (newAssetCategoryID > 0)
            {
                // With the default of -1 from the single-argument Copy, this step is skipped.
                destinationImageAsset.CategoryID = newAssetCategoryID;
            }

            // Position
            destinationImageAsset.OrderPosition = destinationImageAsset.WebProject.AssetManager.GetHighestAssetOrderPosition(newAssetCategoryID) + 1;

            // Store (new asset)
            if (store)
            {
                // With store false, the caller has to call Store itself.
                destinationImageAsset.Store();
            }
        }

        /// <summary>
        /// Fills an asset from a file on disk without calling Store, so the caller has to store the
        /// asset afterwards.
        /// </summary>
        public static void Copy(WebImageAsset destinationImageAsset, ZlpFileInfo sourceFilePath)
        {
            destinationImageAsset.DeleteAllFiles();

            // New file names in destination image asset
            var dstOriginalFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(sourceFilePath, destinationImageAsset.WebProject.SettingsGeneral.MediaOriginalImagesFolder);
            var dstWorkingCopyFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(sourceFilePath, destinationImageAsset.WebProject.SettingsGeneral.MediaWorkingCopyImagesFolder);

            // Physical file copies
            WebImageAssetFileHelper.CopyAndScaleImage(sourceFilePath, dstOriginalFilePath, destinationImageAsset.WebProject.SettingsImages.MaxOriginalImageWidth);
            dstOriginalFilePath.CopyTo(dstWorkingCopyFilePath.FullName, true);

            // Foundation file = source file
            destinationImageAsset.SetFilePath(ImageFileVersion.Foundation, sourceFilePath.FullName);

            // File names
            destinationImageAsset.SetFileName(ImageFileVersion.Original, dstOriginalFilePath.Name);
            destinationImageAsset.SetFileName(ImageFileVersion.WorkingCopy, dstWorkingCopyFilePath.Name);

            // VisualOutputFileName
            destinationImageAsset.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(destinationImageAsset, sourceFilePath.Name));
            destinationImageAsset.SetVisualOutputFileName(ImageFileVersion.ContentCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(destinationImageAsset, sourceFilePath.Name));
        }

        public static WebImageAsset Import(WebImageAsset sourceImageAsset, string objectIDPrefix, WebProject destinationWebProject, IDictionary<int, int> mapOldToNewCategoryID, StoreInformation storeInformation)
        {
            // The clone gets no physical file. Its files are copied only at the end of this
            // method, after Store, once the final names are known.
            var res = sourceImageAsset.Clone(CloneOptions.NoPhysicalFile, storeInformation);
            res.WebProject = destinationWebProject;

            // CategoryID
            if (mapOldToNewCategoryID.ContainsKey(sourceImageAsset.CategoryID))
            {
                res.CategoryID = mapOldToNewCategoryID[sourceImageAsset.CategoryID];
            }

            // ObjectID
            var newObjectID = string.Format("{0}${1}", objectIDPrefix, sourceImageAsset.ObjectID);
            if (destinationWebProject.AssetManager.IsAssetObjectIDInUse(newObjectID))
            {
                res.ResetObjectID();
            }
            else
            {
                res.ObjectID = newObjectID;
            }

            // File Names
            res.SetFileName(ImageFileVersion.Original, string.Format("{0}_{1}", objectIDPrefix, sourceImageAsset.GetFileName(ImageFileVersion.Original)));
            res.SetFileName(ImageFileVersion.WorkingCopy, string.Format("{0}_{1}", objectIDPrefix, sourceImageAsset.GetFileName(ImageFileVersion.WorkingCopy)));
            // The prefixed name is then made unique in the target directory, which GetFilePath
            // finds from it.
            res.SetFileName(ImageFileVersion.Original, ProducerFileHelper.GenerateUniqueDstFilePath(new ZlpFileInfo(res.GetFilePath(ImageFileVersion.Original)), new ZlpFileInfo(res.GetFilePath(ImageFileVersion.Original)).Directory).Name);
            res.SetFileName(ImageFileVersion.WorkingCopy, ProducerFileHelper.GenerateUniqueDstFilePath(new ZlpFileInfo(res.GetFilePath(ImageFileVersion.WorkingCopy)), new ZlpFileInfo(res.GetFilePath(ImageFileVersion.WorkingCopy)).Directory).Name);

            // VisualOutputFileName
            res.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(res, sourceImageAsset.GetVisualOutputFileName(ImageFileVersion.WorkingCopy)));
            res.SetVisualOutputFileName(ImageFileVersion.ContentCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(res, sourceImageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy)));

            // Store
            res.Store(storeInformation);

            // Physical file copies
            if (sourceImageAsset.DoesFileExist(ImageFileVersion.Original))
            {
                ProducerFileHelper.CopyFile(new ZlpFileInfo(sourceImageAsset.GetFilePath(ImageFileVersion.Original)), new ZlpFileInfo(res.GetFilePath(ImageFileVersion.Original)), null);
            }
            if (sourceImageAsset.DoesFileExist(ImageFileVersion.WorkingCopy))
            {
                ProducerFileHelper.CopyFile(new ZlpFileInfo(sourceImageAsset.GetFilePath(ImageFileVersion.WorkingCopy)), new ZlpFileInfo(res.GetFilePath(ImageFileVersion.WorkingCopy)), null);
            }

            return res;
        }

        #endregion

        #region Import(...)

        /// <summary>
        /// Intended for an asset created just before; any asset that is not empty is rejected at
        /// once. The working copy file is copied unchanged, and the transformation XML passed in is
        /// stored as given.
        /// </summary>
        public static void ImportAfterZoomCrop(WebImageAsset importIntoImageAsset, ZlpFileInfo originalImportFromFilePath, ZlpFileInfo workingCopyImportFromFilePath, string suggestedFileName, string transformationXml, WebImageImportFormat importFormat, string name)
        {
            if (!importIntoImageAsset.IsEmpty)
            {
                throw new Exception("Diese Funktion darf nur für ein neu importiertes Bild-Asset aufgerufen werden.");
            }

            // WebImageImportAsset import file format
            suggestedFileName = importFormat.CalculateDestinationFileName(suggestedFileName);

            // (1) Physical file copies
            importIntoImageAsset.SetFileName(ImageFileVersion.Original, new ZlpFileInfo(ProducerFileHelper.GenerateUniqueDstFilePath(originalImportFromFilePath, new ZlpFileInfo(importIntoImageAsset.GetFilePath(ImageFileVersion.Original)).Directory).FullName).Name);
            var dstOriginalFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(originalImportFromFilePath, new ZlpFileInfo(importIntoImageAsset.GetFilePath(ImageFileVersion.Original)).Directory);
            WebImageAssetFileHelper.CopyAndScaleImage(originalImportFromFilePath, dstOriginalFilePath, importIntoImageAsset.WebProject.SettingsImages.MaxOriginalImageWidth);
            // The working copy goes to the project's working copy folder under the suggested name,
            // not under the source file's name.
            var dstWorkingCopyFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(workingCopyImportFromFilePath, importIntoImageAsset.WebProject.SettingsGeneral.MediaWorkingCopyImagesFolder, suggestedFileName);
            workingCopyImportFromFilePath.CopyTo(dstWorkingCopyFilePath.FullName, true);

            // ImportFormat
            importIntoImageAsset.ImportFormat = importFormat;

            // File names
            importIntoImageAsset.SetFileName(ImageFileVersion.Original, dstOriginalFilePath.Name);
            importIntoImageAsset.SetFileName(ImageFileVersion.WorkingCopy, dstWorkingCopyFilePath.Name);
            importIntoImageAsset.SetFilePath(ImageFileVersion.Foundation, originalImportFromFilePath.FullName);

            // Name
            importIntoImageAsset.SetVisualOutputFileName(ImageFileVersion.ContentCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, suggestedFileName));
            // The content copy name has to be set first because this line reads it, turns it into
            // a working copy name and makes that name unique.
            importIntoImageAsset.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, WebImageAssetFileNameController.FormatWorkingCopyOutputFileNameFromContentCopy(importIntoImageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy)))));
            importIntoImageAsset.Name = suggestedFileName;

            // TransformationsXml
            importIntoImageAsset.TransformationsXml = transformationXml;

            // ObjectID etc.
            setNameAndObjectID(importIntoImageAsset, name);
        }

        public static void Import(WebImageAsset importIntoImageAsset, ZlpFileInfo importFromFilePath, string suggestedFileName, WebImageImportFormat importFormat, bool wantSetNameAndObjectID, string name)
        {
            // On a re-import, the old Original and WorkingCopy paths are recorded here, before new
            // names are set, so those files can be deleted once the new files have been written.
            var orgOldCopyFilePath = new Dictionary<ImageFileVersion, string>();
            if (!importIntoImageAsset.IsEmpty && importIntoImageAsset.DoesFileExist(ImageFileVersion.Original))
            {
                orgOldCopyFilePath.Add(ImageFileVersion.Original, importIntoImageAsset.GetFilePath(ImageFileVersion.Original));
                orgOldCopyFilePath.Add(ImageFileVersion.WorkingCopy, importIntoImageAsset.GetFilePath(ImageFileVersion.WorkingCopy));
            }

            // WebImageImportAsset import file format
            suggestedFileName = importFormat.CalculateDestinationFileName(suggestedFileName);

            // (1) Physical file copies
            importIntoImageAsset.SetFileName(ImageFileVersion.Original, new ZlpFileInfo(ProducerFileHelper.GenerateUniqueDstFilePath(importFromFilePath, new ZlpFileInfo(importIntoImageAsset.GetFilePath(ImageFileVersion.Original)).Directory).FullName).Name);
            var dstOriginalFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(importFromFilePath, new ZlpFileInfo(importIntoImageAsset.GetFilePath(ImageFileVersion.Original)).Directory);
            WebImageAssetFileHelper.CopyAndScaleImage(importFromFilePath, dstOriginalFilePath, importIntoImageAsset.WebProject.SettingsImages.MaxOriginalImageWidth);
            ZlpFileInfo dstWorkingCopyFilePath;
            // If the format keeps the file type and sets no maximum size, the working copy is a
            // plain file copy and TransformationsXml stays untouched.
            if (importFormat.DstType == ImageImportDestinationFormat.LeaveIt && !importFormat.SetMaxHeight && !importFormat.SetMaxWidth)
            {
                dstWorkingCopyFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(importFromFilePath, importIntoImageAsset.WebProject.SettingsGeneral.MediaWorkingCopyImagesFolder, suggestedFileName);
                importFromFilePath.CopyTo(dstWorkingCopyFilePath.FullName, true);
            }
            else
            {
                using (var image = ImageHelper.LoadImage(importFromFilePath.FullName))
                {
                    Image newImage = null;
                    var imageShouldBeDisposed = true;

                    try
                    {
                        // Each limit is capped at the image's own size with Math.Min. For example,
                        // a 2000 x 1000 image with MaxWidth 800 and MaxHeight 600 gives the
                        // targets 800 and 600, while MaxWidth 2500 would give 2000. If no branch
                        // scales, newImage stays null.
                        if (importFormat.SetMaxHeight && importFormat.SetMaxWidth)
                        {
                            if (ImageScaler.NeedReduceSizeProportionally(image, Math.Min(importFormat.MaxWidth, image.Width), Math.Min(importFormat.MaxHeight, image.Height)))
                            {
                                newImage = ImageScaler.ReduceSizeProportionally(image, Math.Min(importFormat.MaxWidth, image.Width), Math.Min(importFormat.MaxHeight, image.Height));
                            }
                        }
                        else if (importFormat.SetMaxHeight && !importFormat.SetMaxWidth)
                        {
                            if (ImageScaler.NeedReduceSizeProportionallyY(image, Math.Min(importFormat.MaxHeight, image.Height)))
                            {
                                newImage = ImageScaler.ReduceSizeProportionallyY(image, Math.Min(importFormat.MaxHeight, image.Height));
                            }
                        }
                        else if (!importFormat.SetMaxHeight && importFormat.SetMaxWidth)
                        {
                            if (ImageScaler.NeedReduceSizeProportionallyX(image, Math.Min(importFormat.MaxWidth, image.Width)))
                            {
                                newImage = ImageScaler.ReduceSizeProportionallyX(image, Math.Min(importFormat.MaxWidth, image.Width));
                            }
                        }

                        // The destination extension comes from the format's DstType applied to the
                        // source file name.
                        var destinationExtension = WebImageImportFormat.CalculateDestinationFilePath(new ZlpFileInfo(importFromFilePath.Name), importFormat.DstType).Extension; // nicht: importFromFilePath.Name
                        dstWorkingCopyFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(new ZlpFileInfo(ZlpPathHelper.ChangeExtension(importFromFilePath.FullName, destinationExtension)), importIntoImageAsset.WebProject.SettingsGeneral.MediaWorkingCopyImagesFolder, suggestedFileName);

                        // If nothing was scaled but the extension changes, the loaded image itself
                        // is saved so it is converted. It must not be disposed in finally, because
                        // the using statement already disposes it.
                        if ((newImage == null) && !string.Equals(destinationExtension, importFromFilePath.Extension, StringComparison.OrdinalIgnoreCase)) // we want convert here
                        {
                            newImage = image;
                            imageShouldBeDisposed = false;
                        }

                        // save (or copy) new file:
                        ProducerFileHelper.CheckCreateFolder(dstWorkingCopyFilePath.Directory);

                        if (newImage != null)
                        {
                            ImageAssetHelper.CheckSaveImage(importIntoImageAsset.WebProject, newImage, dstWorkingCopyFilePath);
                        }
                        else
                        {
                            importFromFilePath.CopyTo(dstWorkingCopyFilePath.FullName, true);
                        }

                        // Transformations starting from image with old size
                        if (newImage != null)
                        {
                            var store = new StoreController();
                            var resizeOp = new ResizeImageOperation(store);
                            resizeOp.Resize(image, newImage.Width, newImage.Height, ImageOperationApplyStoreBehaviour.StoreAndApply, false);
                            importIntoImageAsset.TransformationsXml = store.GetAllStoredImageOperationsXml();
                        }
                    }
                    finally
                    {
                        // A scaled image is disposed here, while a reused loaded image is left to
                        // the using statement.
                        if (newImage != null)
                        {
                            if (imageShouldBeDisposed)
                            {
                                newImage.Dispose();
                            }
                        }
                    }
                }
            }

            importIntoImageAsset.ImportFormat = importFormat;

            importIntoImageAsset.SetFileName(ImageFileVersion.Original, dstOriginalFilePath.Name);
            importIntoImageAsset.SetFileName(ImageFileVersion.WorkingCopy, dstWorkingCopyFilePath.Name);
            importIntoImageAsset.SetFilePath(ImageFileVersion.Foundation, importFromFilePath.FullName);

            // A new, empty asset gets its visual output names and its Name from suggestedFileName.
            // A re-import keeps them unless the extension changes.
            if (importIntoImageAsset.IsEmpty)
            {
                // (3) VisualOutputFileName, Name
                importIntoImageAsset.SetVisualOutputFileName(ImageFileVersion.ContentCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, suggestedFileName));
                importIntoImageAsset.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, WebImageAssetFileNameController.FormatWorkingCopyOutputFileNameFromContentCopy(importIntoImageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy)))));
                importIntoImageAsset.Name = suggestedFileName;
            }
            else
            {
                // Some compatibility work
                if (string.IsNullOrEmpty(importIntoImageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy)))
                {
                    // A re-import requires the existing content copy name and object ID, and
                    // throws if either is missing.
                    throw new Exception("VisualOutputFileName must be non-empty.");
                }
                if (string.IsNullOrEmpty(importIntoImageAsset.ObjectID))
                {
                    throw new Exception("Object ID must be non-empty.");
                }

                // ReImport: Alte Dateien löschen:
                if (orgOldCopyFilePath.Count > 0)
                {
                    foreach (var orgOld in orgOldCopyFilePath)
                    {
                        ZlpSafeFileOperations.SafeDeleteFile(orgOld.Value);
                    }
                }
                // An asset without a working copy visual name gets one derived from its content
                // copy name.
                if (string.IsNullOrEmpty(importIntoImageAsset.GetVisualOutputFileName(ImageFileVersion.WorkingCopy)))
                {
                    importIntoImageAsset.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, WebImageAssetFileNameController.FormatWorkingCopyOutputFileNameFromContentCopy(importIntoImageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy)))));
                }

                // Extension of working copy corrected? (Only update if new visual input file extension differs from old visual input file name extension)
                if (string.Compare(ZlpPathHelper.GetExtension(importIntoImageAsset.GetVisualOutputFileName(ImageFileVersion.WorkingCopy)), ZlpPathHelper.GetExtension(suggestedFileName), StringComparison.OrdinalIgnoreCase) != 0)
                {
                    // Change of visual input file name
                    importIntoImageAsset.SetVisualOutputFileName(ImageFileVersion.ContentCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, suggestedFileName));
                    // The working copy name is rebuilt from the content copy name set on the line
                    // before. For example, an old working copy photo.png with a suggested name
                    // photo.jpg gives new names for both.
                    importIntoImageAsset.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, WebImageAssetFileNameController.FormatWorkingCopyOutputFileNameFromContentCopy(importIntoImageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy)))));
                }
            }

            // Wenn NICHT Multi-File-Import: Name und ObjectID setzen / validieren
            if (wantSetNameAndObjectID)
            {
                setNameAndObjectID(importIntoImageAsset, name);
            }
        }

        /// <summary>
        /// Re-imports a file into an asset that must already be filled, using the file's own name
        /// as the suggestion and the asset's stored ImportFormat. With wantSetNameAndObjectID
        /// false, Import neither renames nor stores the asset, so the caller must call Store.
        /// </summary>
        public static void ReImport(WebImageAsset importIntoImageAsset, ZlpFileInfo copyFromFilePath)
        {
            if (importIntoImageAsset.IsEmpty)
            {
                throw new Exception();
            }

            WebImageAssetImportController.Import(importIntoImageAsset, copyFromFilePath, copyFromFilePath.Name, importIntoImageAsset.ImportFormat, wantSetNameAndObjectID: false, name: null);
        }

        #endregion

        #region private Methods

        /// <summary>
        /// Setzt den Namen und die Object ID des Asset-Objektes in Abhängigkeit von Name, VisualOutputFileName (ContentCopy) für die Store()-Methode etc.
        /// </summary>
        /// <param name="imageAsset">Image-Asset</param>
        /// <param name="name">Wunsch-Name für das Asset Objekt bzw. null bzw. string.Empty, wenn das Asset Objekt selbst befragt werden soll.</param>
        private static void setNameAndObjectID(WebImageAssetBase imageAsset, string name = null)
        {
            // For example, with no name given and a content copy name of photo.jpg, the Name
            // becomes photo. MakeValidAssetObjectID then derives the object ID from that Name and
            // the asset's ID.
            imageAsset.Name = string.IsNullOrEmpty(name) ? ZlpPathHelper.GetFileNameWithoutExtension(imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy)) : name;
            imageAsset.ObjectID = imageAsset.WebProject.AssetManager.MakeValidAssetObjectID(imageAsset.Name, imageAsset.ID);

            // The object ID and ID are traced before and after Store, so the log shows whether
            // Store changed them.
            Trace.TraceInformation("Asset BEFORE: OID {0}, ID {1}.", imageAsset.ObjectID, imageAsset.ID);
            imageAsset.Store();
            Trace.TraceInformation("Asset AFTER : OID {0}, ID {1}.", imageAsset.ObjectID, imageAsset.ID);
        }

        #endregion

    }
}
