/*
 * Creates or refills WebImageAsset records, either from another asset or from an image file on
 * disk, and writes their Original and WorkingCopy files. The Copy overloads duplicate an asset or
 * load a file into one. Import clones an asset from another project under a prefixed object ID and
 * prefixed file names. SafeImport and ReImport pass the file through ensureMaxWidth, which may
 * make a scaled temporary copy, and then through doImport, which writes both files and can record
 * a resize as transformation XML. On every path the file names and visual output names are set
 * only after the destination paths are known, and Store runs only where a method calls it itself,
 * mostly through setNameAndObjectID.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using NorvoFen.BaseImaging;
using NorvoFen.ImageEditing.Core;
using NorvoFen.ImageEditing.Core.ImageOperations;
using NorvoFen.ImageEditing.Core.Store;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Tools.Imaging;
using ZetaShortPaths;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images
{
    /// <summary>
    /// Every member is static and the class holds no fields, so each call works only on the assets,
    /// projects and files passed in.
    /// </summary>
    public static class WebImageAssetImportController
    {
        /// <summary>
        /// Binds a new asset to destinationProject and fills it through the full Copy with category
        /// ID -1. Because -1 is not positive, the copy keeps whatever CategoryID CopyFrom brought
        /// from the source, and it is stored because store defaults to true.
        /// </summary>
        public static WebImageAsset Copy(StoreInformation storeInformation, WebImageAsset sourceImageAsset, WebProject destinationProject)
        {
            WebImageAsset destinationImageAsset = new WebImageAsset(destinationProject);
            Copy(storeInformation, destinationImageAsset, sourceImageAsset, -1);
            return destinationImageAsset;
        }

        /// <summary>
        /// Makes destinationImageAsset a renamed duplicate of sourceImageAsset with its own copies
        /// of the Original and WorkingCopy files. DeleteAllFiles runs before CopyFrom, while the
        /// asset's file names still point to its own old files rather than to the source's. The
        /// three Reset calls clear the ID, object ID and unique value copied from the source, so
        /// the copy is not saved as the same asset.
        /// </summary>
        public static void Copy(StoreInformation storeInformation, WebImageAsset destinationImageAsset, WebImageAsset sourceImageAsset, int newAssetCategoryID, bool store = true)
        {
            destinationImageAsset.DeleteAllFiles();
            destinationImageAsset.CopyFrom(sourceImageAsset, storeInformation);
            destinationImageAsset.ResetID();
            destinationImageAsset.ResetObjectID();
            destinationImageAsset.ResetUnique();
            // Both destination paths start from the file names CopyFrom brought over, and they sit
            // in the destination project's media folders. The names that come back are written to
            // the asset further down, because they can differ from the source's names.
            FileInfo dstOriginalImagePath = ProducerFileHelper.GenerateUniqueDstFilePath(new FileInfo(destinationImageAsset.GetFilePath(ImageFileVersion.Original)), destinationImageAsset.WebProject.SettingsGeneral.MediaOriginalImagesFolder, FileUniqueMode.RealLookup);
            FileInfo dstWorkingCopyImagePath = ProducerFileHelper.GenerateUniqueDstFilePath(new FileInfo(destinationImageAsset.GetFilePath(ImageFileVersion.WorkingCopy)), destinationImageAsset.WebProject.SettingsGeneral.MediaWorkingCopyImagesFolder, FileUniqueMode.RealLookup);
            // The target folders are created before copying, since the destination project's media
            // folders may not exist yet.
            dstOriginalImagePath.Directory.CheckCreate();
            dstWorkingCopyImagePath.Directory.CheckCreate();
            // The sources are read through sourceImageAsset's paths, and the destination asset
            // only learns its file names after the copy. Both copies are called with true, so an
            // existing file at the destination is overwritten.
            new FileInfo(sourceImageAsset.GetFilePath(ImageFileVersion.Original)).CopyToExact(dstOriginalImagePath, true);
            new FileInfo(sourceImageAsset.GetFilePath(ImageFileVersion.WorkingCopy)).CopyToExact(dstWorkingCopyImagePath, true);
            destinationImageAsset.SetFileName(ImageFileVersion.Original, dstOriginalImagePath.Name);
            destinationImageAsset.SetFileName(ImageFileVersion.WorkingCopy, dstWorkingCopyImagePath.Name);
            // The visual output names are looked up against the destination asset, starting from
            // the names copied from the source, so the copy does not reuse the source's output
            // names as they stand.
            destinationImageAsset.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(destinationImageAsset, destinationImageAsset.GetVisualOutputFileName(ImageFileVersion.WorkingCopy)));
            destinationImageAsset.SetVisualOutputFileName(ImageFileVersion.ContentCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(destinationImageAsset, destinationImageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy)));
            // SR_CopyOf is a format string that takes the copied name as its argument, so the
            // duplicate gets a prefixed or suffixed display name.
            destinationImageAsset.Name = string.Format(Resources.SR_CopyOf, destinationImageAsset.Name);
            destinationImageAsset.CommitState = CommitState.Modified;
            // Only a positive category ID overrides the category. Both -1 from the first overload
            // and 0 keep the category that CopyFrom brought over.
            if (newAssetCategoryID > 0)
            {
                destinationImageAsset.CategoryID = newAssetCategoryID;
            }
            WebAssetManager destinationAssetManager = destinationImageAsset.WebProject.AssetManager;
            // The asset is placed after the last asset of that category. For example, a highest
            // order position of 7 gives the copy 8.
            destinationImageAsset.OrderPosition = destinationAssetManager.GetHighestAssetOrderPosition(newAssetCategoryID) + 1;
            // With store false the caller is left to persist the asset. The different-location
            // branch below still calls Store, whatever store is.
            if (store)
            {
                destinationImageAsset.Store(storeInformation);
            }
            // When the projects are at different locations, the source's category belongs to
            // another project. The method matches a destination category by Name, then by UIName,
            // and falls back to the auto-imported image category. It then stores again so the new
            // category is saved.
            if (destinationImageAsset.WebProject.IsSameLocation(sourceImageAsset.WebProject) == false)
            {
                WebAssetCategory sourceAssetParent = sourceImageAsset.Category;
                WebAssetCategory destinationAssetParent = destinationAssetManager.GetAssetCategoryByName(sourceAssetParent.Name, AssetType.Image) ??
                                                          destinationAssetManager.GetAssetCategoryByName(sourceAssetParent.UIName, AssetType.Image) ??
                                                          destinationAssetManager.GetImageAssetAutoImportedCategory(StoreInformation.All);
                destinationImageAsset.Category = destinationAssetParent;
                destinationImageAsset.Store(storeInformation);
            }
        }

        /// <summary>
        /// Loads an image file into an existing asset without storing it, so the caller has to call
        /// Store. Compression is resolved from the file before CopyAndScaleImage uses it. The
        /// Original is a scaled copy limited to MaxOriginalImageWidth, and the WorkingCopy is a
        /// byte copy of that scaled Original, not of the source file.
        /// </summary>
        public static void Copy(WebImageAsset destinationImageAsset, FileInfo sourceFilePath)
        {
            destinationImageAsset.DeleteAllFiles();
            destinationImageAsset.Compression = ImageAssetHelper.ResolveImportedImageCompression(destinationImageAsset.Compression, sourceFilePath);
            // Both paths come from the same source file name but go to different folders, the
            // Original folder and the WorkingCopy folder.
            FileInfo dstImagePathOriginal = ProducerFileHelper.GenerateUniqueDstFilePath(sourceFilePath, destinationImageAsset.WebProject.SettingsGeneral.MediaOriginalImagesFolder, FileUniqueMode.RealLookup);
            FileInfo dstImagePathWorkingCopy = ProducerFileHelper.GenerateUniqueDstFilePath(sourceFilePath, destinationImageAsset.WebProject.SettingsGeneral.MediaWorkingCopyImagesFolder, FileUniqueMode.RealLookup);
            WebImageAssetFileHelper.CopyAndScaleImage(sourceFilePath, dstImagePathOriginal,
                destinationImageAsset.WebProject.SettingsImages.MaxOriginalImageWidth,
                destinationImageAsset.WebProject.SettingsImages.LoadImagesWithColorProfile,
                destinationImageAsset.Compression);
            // Only the WorkingCopy folder is created here, right before the copy into it. The
            // Original is written by CopyAndScaleImage just above.
            dstImagePathWorkingCopy.Directory.CheckCreate();
            dstImagePathOriginal.CopyToExact(dstImagePathWorkingCopy, true);
            // Foundation keeps the full path of the file the user picked, while Original and
            // WorkingCopy hold only names inside the project folders.
            destinationImageAsset.SetFilePath(ImageFileVersion.Foundation, sourceFilePath.FullName);
            destinationImageAsset.SetFileName(ImageFileVersion.Original, dstImagePathOriginal.Name);
            destinationImageAsset.SetFileName(ImageFileVersion.WorkingCopy, dstImagePathWorkingCopy.Name);
            // Both visual output names start from the source file's name, and each is looked up
            // against this asset.
            destinationImageAsset.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(destinationImageAsset, sourceFilePath.Name));
            destinationImageAsset.SetVisualOutputFileName(ImageFileVersion.ContentCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(destinationImageAsset, sourceFilePath.Name));
        }

        /// <summary>
        /// Clones an asset into destinationWebProject without its physical files, then copies those
        /// files under new names. The clone is stored before any file is copied, so the record
        /// exists even if a copy fails. A category missing from mapOldToNewCategoryID keeps the
        /// source's category ID unchanged.
        /// </summary>
        public static WebImageAsset Import(WebImageAsset sourceImageAsset,
                                           string objectIDPrefix,
                                           WebProject destinationWebProject,
                                           IDictionary<int, int> mapOldToNewCategoryID,
                                           StoreInformation storeInformation)
        {
            // NoPhysicalFile is used because the files are copied below, once the prefixed names
            // are set.
            WebImageAsset destinationImageAsset = sourceImageAsset.Clone(CloneOptions.NoPhysicalFile, storeInformation);
            destinationImageAsset.WebProject = destinationWebProject;
            int newCategoryID;
            if (mapOldToNewCategoryID.TryGetValue(sourceImageAsset.CategoryID, out newCategoryID))
            {
                destinationImageAsset.CategoryID = newCategoryID;
            }
            string objectIDOld = sourceImageAsset.ObjectID;
            // For example, prefix "p1" and old object ID "logo" give "p1$logo". If that ID is
            // already taken in the destination project, ResetObjectID is used instead of the
            // prefixed one.
            string objectID = objectIDPrefix + "$" + objectIDOld;
            if (destinationWebProject.AssetManager.IsAssetObjectIDInUse(objectID) == false)
            {
                destinationImageAsset.ObjectID = objectID;
            }
            else
            {
                destinationImageAsset.ResetObjectID();
            }
            // The file names get the prefix and an underscore, so "photo.jpg" becomes
            // "p1_photo.jpg". Unlike the visual output names just below, no lookup is made for
            // these names.
            destinationImageAsset.SetFileName(ImageFileVersion.Original, objectIDPrefix + "_" + sourceImageAsset.GetFileName(ImageFileVersion.Original));
            destinationImageAsset.SetFileName(ImageFileVersion.WorkingCopy, objectIDPrefix + "_" + sourceImageAsset.GetFileName(ImageFileVersion.WorkingCopy));
            destinationImageAsset.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(destinationImageAsset, sourceImageAsset.GetVisualOutputFileName(ImageFileVersion.WorkingCopy)));
            destinationImageAsset.SetVisualOutputFileName(ImageFileVersion.ContentCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(destinationImageAsset, sourceImageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy)));
            // Store runs before the files are copied, so the stored record already names files
            // that the copies below create.
            destinationImageAsset.Store(storeInformation);
            // Each file is copied only if the source asset has it. A missing Original or
            // WorkingCopy is skipped silently and the record still names it.
            if (sourceImageAsset.DoesFileExist(ImageFileVersion.Original))
            {
                ProducerFileHelper.CopyFile(new FileInfo(sourceImageAsset.GetFilePath(ImageFileVersion.Original)), new FileInfo(destinationImageAsset.GetFilePath(ImageFileVersion.Original)), null, true, false, null, true);
                FileInfo tst = new FileInfo(destinationImageAsset.GetFilePath(ImageFileVersion.Original));
                // The result of CopyFile is not checked, so Touch runs only when a file is
                // actually there afterwards.
                if (tst.Exists)
                {
                    tst.Touch();
                }
            }
            if (sourceImageAsset.DoesFileExist(ImageFileVersion.WorkingCopy))
            {
                ProducerFileHelper.CopyFile(new FileInfo(sourceImageAsset.GetFilePath(ImageFileVersion.WorkingCopy)), new FileInfo(destinationImageAsset.GetFilePath(ImageFileVersion.WorkingCopy)), null, true, false, null, true);
                FileInfo tst = new FileInfo(destinationImageAsset.GetFilePath(ImageFileVersion.WorkingCopy));
                if (tst.Exists)
                {
                    tst.Touch();
                }
            }
            return destinationImageAsset;
        }

        /// <summary>
        /// Fills a freshly created asset from an original file plus a WorkingCopy that is already
        /// zoomed or cropped, and throws for any asset that is not empty. The Original is a scaled
        /// copy of importFromFilePathOriginal. The WorkingCopy is copied byte for byte, and
        /// transformationXml records the edit. setNameAndObjectID runs last, so the asset is named,
        /// given an object ID and stored.
        /// </summary>
        public static void ImportAfterZoomCrop(StoreInformation storeInformation,
                                               WebImageAsset importIntoImageAsset,
                                               FileInfo importFromFilePathOriginal,
                                               FileInfo workingCopyImportFromFilePath,
                                               string suggestedFileName,
                                               string transformationXml,
                                               WebImageImportFormat importFormat,
                                               string name)
        {
            if (importIntoImageAsset.IsEmpty == false)
            {
                throw new ZpRuntimeBusinessLogicException("Diese Funktion darf nur für ein neu importiertes Bild-Asset aufgerufen werden.");
            }
            // The import format can change the suggested name, for instance its extension, before
            // it is used for the WorkingCopy path and the visual output names.
            suggestedFileName = importFormat.CalculateDestinationFileName(suggestedFileName);
            importIntoImageAsset.Compression = ImageAssetHelper.ResolveImportedImageCompression(importIntoImageAsset.Compression, importFromFilePathOriginal);
            // The Original's folder comes from the asset's current Original path. The name set
            // here is replaced by dstImagePathOriginal.Name once the scaled copy has been written.
            FileInfo importOriginalDstFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(importFromFilePathOriginal, new FileInfo(importIntoImageAsset.GetFilePath(ImageFileVersion.Original)).Directory, FileUniqueMode.RealLookup);
            importIntoImageAsset.SetFileName(ImageFileVersion.Original, ZspPathHelper.GetNameWithExtension(importOriginalDstFilePath.FullName));
            FileInfo dstImagePathOriginal = ProducerFileHelper.GenerateUniqueDstFilePath(importFromFilePathOriginal, new FileInfo(importIntoImageAsset.GetFilePath(ImageFileVersion.Original)).Directory, FileUniqueMode.RealLookup);
            WebImageAssetFileHelper.CopyAndScaleImage(importFromFilePathOriginal,
                dstImagePathOriginal,
                importIntoImageAsset.WebProject.SettingsImages.MaxOriginalImageWidth,
                importIntoImageAsset.WebProject.SettingsImages.LoadImagesWithColorProfile,
                importIntoImageAsset.Compression);
            // Unlike the Original, the WorkingCopy is named after suggestedFileName, in the
            // project's WorkingCopy folder.
            FileInfo dstImagePathWorkingCopy = ProducerFileHelper.GenerateUniqueDstFilePath(workingCopyImportFromFilePath, importIntoImageAsset.WebProject.SettingsGeneral.MediaWorkingCopyImagesFolder, suggestedFileName, FileUniqueMode.RealLookup);
            dstImagePathWorkingCopy.Directory.CheckCreate();
            workingCopyImportFromFilePath.CopyToExact(dstImagePathWorkingCopy, true);
            importIntoImageAsset.ImportFormat = importFormat;
            importIntoImageAsset.SetFileName(ImageFileVersion.Original, dstImagePathOriginal.Name);
            importIntoImageAsset.SetFileName(ImageFileVersion.WorkingCopy, dstImagePathWorkingCopy.Name);
            importIntoImageAsset.SetFilePath(ImageFileVersion.Foundation, importFromFilePathOriginal.FullName);
            // The ContentCopy name has to be set first, because the WorkingCopy output name on the
            // next line is derived from it through FormatWorkingCopyOutputFileNameFromContentCopy.
            importIntoImageAsset.SetVisualOutputFileName(ImageFileVersion.ContentCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, suggestedFileName));
            importIntoImageAsset.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, WebImageAssetFileNameController.FormatWorkingCopyOutputFileNameFromContentCopy(importIntoImageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy)))));
            // setNameAndObjectID replaces this Name straight away with name, or with the
            // ContentCopy base name when name is empty.
            importIntoImageAsset.Name = suggestedFileName;
            importIntoImageAsset.TransformationsXml = transformationXml;
            setNameAndObjectID(storeInformation, importFromFilePathOriginal, importIntoImageAsset, name);
        }

        /// <summary>
        /// Imports a file into an asset and removes any temporary scaled copy afterwards, even when
        /// doImport throws. The width limit comes from the import format when it sets one,
        /// otherwise from the project. For example, SetMaxWidth with MaxWidth 800 gives 800.
        /// </summary>
        public static void SafeImport(StoreInformation storeInformation,
                                      WebImageAsset importIntoImageAsset,
                                      FileInfo importFromFilePath,
                                      string suggestedFileName,
                                      WebImageImportFormat importFormat,
                                      bool wantSetNameAndObjectID,
                                      string name)
        {
            int maxWidthPreferred = importFormat.SetMaxWidth ? importFormat.MaxWidth : importIntoImageAsset.WebProject.SettingsImages.MaxOriginalImageWidth;
            // Compression is resolved from the caller's file, not from the temporary scaled copy.
            importIntoImageAsset.Compression = ImageAssetHelper.ResolveImportedImageCompression(importIntoImageAsset.Compression, importFromFilePath);
            FileInfo tempFilePath = ensureMaxWidth(importFromFilePath, maxWidthPreferred, importIntoImageAsset.WebProject);
            try
            {
                doImport(storeInformation, importIntoImageAsset, tempFilePath, importFromFilePath, suggestedFileName, importFormat, wantSetNameAndObjectID, name);
            }
            finally
            {
                // When ensureMaxWidth handed back the source file itself, the two paths are equal
                // and nothing is deleted, since deleting would remove the folder holding the
                // user's file.
                if (importFromFilePath.EqualsNoCase(tempFilePath) == false)
                {
                    // The whole directory is deleted, which is the per-call folder created in
                    // ensureMaxWidth.
                    tempFilePath.Directory.SafeDelete();
                }
            }
        }

        /// <summary>
        /// Returns the source unchanged for SVG files, for WebP files that
        /// CanProcessWebPImageFilePath rejects, and for animated GIFs. Any other file is scaled to
        /// maxWidth into a new temporary folder under its own file name, and the caller deletes
        /// that folder.
        /// </summary>
        private static FileInfo ensureMaxWidth(FileInfo sourceFilePath, int maxWidth, WebProject project)
        {
            if (sourceFilePath.IsSvgImage())
            {
                return sourceFilePath;
            }
            var filePath = sourceFilePath?.FullName;
            if (ProducerImageHelper.IsWebPImageFilePath(filePath))
            {
                if (!ProducerImageHelper.CanProcessWebPImageFilePath(filePath)) return sourceFilePath;
            }
            if (sourceFilePath.IsAnimatedGif())
            {
                return sourceFilePath;
            }
            // Each call gets its own "zp-" folder with a GUID in "N" form (32 hex digits, no
            // hyphens). Two imports of files with the same name therefore do not collide, and the
            // folder can be deleted as a whole.
            FileInfo tempFileDir = ZspIOHelper.GetTempDirectory().CombineDirectory("zp-" + System.Guid.NewGuid().ToString("N")).CheckCreate().CombineFile(sourceFilePath.Name);
            new ZetaImagingScaler().CopyAndScaleImageFile(sourceFilePath.FullName, tempFileDir.FullName, maxWidth, ZetaImagingFuncUsageInformation.Default, project.SettingsImages.LoadImagesWithColorProfile, ZetaImagingWebPCompressionMode.DefaultLossy);
            return tempFileDir;
        }

        /// <summary>
        /// importFromFilePath is the file actually imported, which may be the scaled temporary
        /// copy. importFromFilePathOriginal is used only for the Foundation path. For an asset that
        /// already has files, the old Original and WorkingCopy are deleted only after the new ones
        /// are written and the checks further down pass.
        /// </summary>
        private static void doImport(StoreInformation storeInformation, WebImageAsset importIntoImageAsset,
                                     FileInfo importFromFilePath, FileInfo importFromFilePathOriginal, string suggestedFileName,
                                     WebImageImportFormat importFormat, bool wantSetNameAndObjectID, string name)
        {
            // The old paths must be captured now, because SetFileName below changes what
            // GetFilePath returns.
            var tempOldOriginalAndWorkingCopy = new Dictionary<ImageFileVersion, string>();
            if (importIntoImageAsset.IsEmpty == false)
            {
                if (importIntoImageAsset.DoesFileExist(ImageFileVersion.Original))
                {
                    tempOldOriginalAndWorkingCopy.Add(ImageFileVersion.Original, importIntoImageAsset.GetFilePath(ImageFileVersion.Original));
                }
                if (importIntoImageAsset.DoesFileExist(ImageFileVersion.WorkingCopy))
                {
                    tempOldOriginalAndWorkingCopy.Add(ImageFileVersion.WorkingCopy, importIntoImageAsset.GetFilePath(ImageFileVersion.WorkingCopy));
                }
            }
            bool isSvgSourcePath = importFromFilePath.IsSvgImage();
            var importFromFileFullName = importFromFilePath?.FullName;
            // A WebP file counts here only if it cannot be processed, and then it is copied as is.
            // A WebP file that can be processed goes through loading and resizing like any other
            // image.
            bool isWebPSourcePath = ProducerImageHelper.IsWebPImageFilePath(importFromFileFullName) && !ProducerImageHelper.CanProcessWebPImageFilePath(importFromFileFullName);
            bool isAnimatedGif = importFromFilePath.IsAnimatedGif();
            suggestedFileName = importFormat.CalculateDestinationFileName(suggestedFileName);
            // As in ImportAfterZoomCrop, the Original's folder comes from the asset's current
            // path, and the final file name is set after CopyAndScaleImage.
            importIntoImageAsset.SetFileName(ImageFileVersion.Original, ZspPathHelper.GetNameWithExtension(ProducerFileHelper.GenerateUniqueDstFilePath(importFromFilePath, new FileInfo(importIntoImageAsset.GetFilePath(ImageFileVersion.Original)).Directory, FileUniqueMode.RealLookup).FullName));
            FileInfo dstImagePathOriginal = ProducerFileHelper.GenerateUniqueDstFilePath(importFromFilePath, new FileInfo(importIntoImageAsset.GetFilePath(ImageFileVersion.Original)).Directory, FileUniqueMode.RealLookup);
            WebImageAssetFileHelper.CopyAndScaleImage(importFromFilePath,
                dstImagePathOriginal,
                importIntoImageAsset.WebProject.SettingsImages.MaxOriginalImageWidth,
                importIntoImageAsset.WebProject.SettingsImages.LoadImagesWithColorProfile,
                importIntoImageAsset.Compression);
            FileInfo dstImagePathWorkingCopy;
            // The file is copied untouched when it cannot go through image loading, or when the
            // format keeps the type and sets no max width or height.
            if (isSvgSourcePath || isWebPSourcePath || isAnimatedGif ||
                (importFormat.DstType == ImageImportDestinationFormat.LeaveIt && importFormat != null && !importFormat.SetMaxHeight && !importFormat.SetMaxWidth))
            {
                dstImagePathWorkingCopy = ProducerFileHelper.GenerateUniqueDstFilePath(importFromFilePath, importIntoImageAsset.WebProject.SettingsGeneral.MediaWorkingCopyImagesFolder, suggestedFileName, FileUniqueMode.RealLookup);
                dstImagePathWorkingCopy.Directory.CheckCreate();
                importFromFilePath.CopyToExact(dstImagePathWorkingCopy, true);
                if (dstImagePathWorkingCopy.Exists)
                {
                    dstImagePathWorkingCopy.Touch();
                }
            }
            else
            {
                // The full-size image is disposed by the using block. imageResized has its own
                // disposal in the finally below.
                using (Image imageWorkingCopyFullSize = new ZetaImagingLoaderSaver().LoadImage(importFromFilePath, importIntoImageAsset.WebProject.SettingsImages.LoadImagesWithColorProfile))
                {
                    Image imageResized = null;
                    // This turns false when imageResized is the full-size image itself, so the
                    // finally does not dispose an image that the using block disposes.
                    bool canDisposeImageResized = true;
                    try
                    {
                        // The limits are capped with Math.Min at the image's own size, so images
                        // are only ever shrunk. For example, with a 2000x1000 image, MaxWidth 800
                        // and MaxHeight 600, the limits 800 and 600 are passed. With MaxWidth
                        // 3000, the width limit becomes 2000.
                        if (importFormat.SetMaxHeight)
                        {
                            if (importFormat.SetMaxWidth)
                            {
                                if (new ZetaImagingScaler().NeedReduceSizeProportionally(imageWorkingCopyFullSize, Math.Min(importFormat.MaxWidth, imageWorkingCopyFullSize.Width), Math.Min(importFormat.MaxHeight, imageWorkingCopyFullSize.Height)))
                                {
                                    imageResized = new ZetaImagingScaler().ReduceSizeProportionally(imageWorkingCopyFullSize, 
                                        Math.Min(importFormat.MaxWidth, imageWorkingCopyFullSize.Width), 
                                        Math.Min(importFormat.MaxHeight, imageWorkingCopyFullSize.Height), 
                                        ZetaImagingFuncUsageInformation.Default,
                                        importIntoImageAsset.WebProject.SettingsImages.LoadImagesWithColorProfile);
                                }
                            }
                            else if (!importFormat.SetMaxWidth)
                            {
                                if (new ZetaImagingScaler().NeedReduceSizeProportionallyY(imageWorkingCopyFullSize, Math.Min(importFormat.MaxHeight, imageWorkingCopyFullSize.Height)))
                                {
                                    imageResized = new ZetaImagingScaler().ReduceSizeProportionallyY(imageWorkingCopyFullSize, Math.Min(importFormat.MaxHeight, imageWorkingCopyFullSize.Height),
                                        ZetaImagingFuncUsageInformation.Default,
                                        importIntoImageAsset.WebProject.SettingsImages.LoadImagesWithColorProfile);
                                }
                            }
                        }
                        else if (importFormat.SetMaxWidth)
                        {
                            if (new ZetaImagingScaler().NeedReduceSizeProportionallyX(imageWorkingCopyFullSize, Math.Min(importFormat.MaxWidth, imageWorkingCopyFullSize.Width)))
                            {
                                imageResized = new ZetaImagingScaler().ReduceSizeProportionallyX(imageWorkingCopyFullSize, Math.Min(importFormat.MaxWidth, imageWorkingCopyFullSize.Width),
                                    ZetaImagingFuncUsageInformation.Default,
                                    importIntoImageAsset.WebProject.SettingsImages.LoadImagesWithColorProfile);
                            }
                        }
                        // The target extension follows the format's destination type applied to
                        // the source file name. For example, a PNG imported into a JPEG format
                        // gets the JPEG extension.
                        string targetExtension = WebImageImportFormat.CalculateDestinationFilePath(new FileInfo(importFromFilePath.Name), importFormat.DstType).Extension;
                        dstImagePathWorkingCopy = ProducerFileHelper.GenerateUniqueDstFilePath(new FileInfo(ZspPathHelper.ChangeExtension(importFromFilePath.FullName, targetExtension)), importIntoImageAsset.WebProject.SettingsGeneral.MediaWorkingCopyImagesFolder, suggestedFileName, FileUniqueMode.RealLookup);
                        // When no resize happened but the extension changes, the file has to be
                        // re-encoded rather than copied. For example, a .png source with a .jpg
                        // target saves the full-size image as JPEG.
                        if (imageResized == null && importFromFilePath.Extension.EqualsNoCase(targetExtension) == false)
                        {
                            imageResized = imageWorkingCopyFullSize; // Be sure, we always save the picture for the WC
                            canDisposeImageResized = false;
                        }
                        dstImagePathWorkingCopy.Directory.CheckCreate();
                        // A saved image, whether resized or re-encoded, goes through
                        // CheckSaveImage with the asset's compression. Otherwise the same-format
                        // file is copied byte for byte.
                        if (imageResized != null)
                        {
                            ImageAssetHelper.CheckSaveImage(importIntoImageAsset.WebProject, imageResized, dstImagePathWorkingCopy, importIntoImageAsset.Compression, importFromFilePath);
                            if (dstImagePathWorkingCopy.Exists)
                            {
                                dstImagePathWorkingCopy.Touch();
                            }
                        }
                        else
                        {
                            ProducerFileHelper.CopyFile(importFromFilePath, dstImagePathWorkingCopy, null, true, false, null, true);
                            if (dstImagePathWorkingCopy.Exists)
                            {
                                dstImagePathWorkingCopy.Touch();
                            }
                        }
                        if (dstImagePathWorkingCopy.Exists)
                        {
                            dstImagePathWorkingCopy.Touch();
                        }
                        // A resize from the full-size image to the saved size is stored as
                        // transformation XML, so the WorkingCopy can be traced back to the
                        // Original. When the image was only re-encoded, the two sizes are the
                        // same.
                        if (imageResized != null)
                        {
                            StoreController storeController = new StoreController();
                            new ResizeImageOperation(storeController).Resize(imageWorkingCopyFullSize, imageResized.Width, imageResized.Height, ImageOperationApplyStoreBehaviour.RemoveAndStoreAll,
                                importIntoImageAsset.WebProject.SettingsImages.LoadImagesWithColorProfile
                                );
                            importIntoImageAsset.TransformationsXml = storeController.GetAllStoredImageOperationsXml();
                        }
                    }
                    finally
                    {
                        if (imageResized != null && canDisposeImageResized)
                        {
                            imageResized.Dispose();
                        }
                    }
                }
            }
            // Both branches have set dstImagePathWorkingCopy by this point, so the new file names
            // are written only after the files exist.
            importIntoImageAsset.ImportFormat = importFormat;
            importIntoImageAsset.SetFileName(ImageFileVersion.Original, dstImagePathOriginal.Name);
            importIntoImageAsset.SetFileName(ImageFileVersion.WorkingCopy, dstImagePathWorkingCopy.Name);
            // Foundation records the caller's file, not the temporary scaled copy.
            importIntoImageAsset.SetFilePath(ImageFileVersion.Foundation, importFromFilePathOriginal.FullName);
            // A new asset gets fresh visual output names and its Name from the suggested file
            // name. The WorkingCopy name is derived from the ContentCopy name.
            if (importIntoImageAsset.IsEmpty)
            {
                importIntoImageAsset.SetVisualOutputFileName(ImageFileVersion.ContentCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, suggestedFileName));
                importIntoImageAsset.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, WebImageAssetFileNameController.FormatWorkingCopyOutputFileNameFromContentCopy(importIntoImageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy)))));
                importIntoImageAsset.Name = suggestedFileName;
            }
            else
            {
                // An existing asset must already have a ContentCopy output name and an object ID.
                // Both checks run before the old files are deleted, so a failed check leaves them
                // in place.
                if (string.IsNullOrEmpty(importIntoImageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy)))
                {
                    throw new ZpRuntimeBusinessLogicException("VisualOutputFileName must be non-empty.");
                }
                if (string.IsNullOrEmpty(importIntoImageAsset.ObjectID))
                {
                    throw new ZpRuntimeBusinessLogicException("Object ID must be non-empty.");
                }
                if (tempOldOriginalAndWorkingCopy.Count > 0)
                {
                    foreach (KeyValuePair<ImageFileVersion, string> keyValuePair in tempOldOriginalAndWorkingCopy)
                    {
                        ZspSafeFileOperations.SafeDeleteFile(keyValuePair.Value);
                    }
                }
                // A missing WorkingCopy output name is derived from the ContentCopy name.
                if (string.IsNullOrEmpty(importIntoImageAsset.GetVisualOutputFileName(ImageFileVersion.WorkingCopy)))
                {
                    importIntoImageAsset.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, WebImageAssetFileNameController.FormatWorkingCopyOutputFileNameFromContentCopy(importIntoImageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy)))));
                }
                // If the format changed the file type, both output names are regenerated so their
                // extension matches. For example, "photo.png" with the suggested name "photo.jpg"
                // yields new names ending in .jpg.
                if (ZspPathHelper.GetExtension(importIntoImageAsset.GetVisualOutputFileName(ImageFileVersion.WorkingCopy)).EqualsNoCase(ZspPathHelper.GetExtension(suggestedFileName)) == false)
                {
                    importIntoImageAsset.SetVisualOutputFileName(ImageFileVersion.ContentCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, suggestedFileName));
                    importIntoImageAsset.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(importIntoImageAsset, WebImageAssetFileNameController.FormatWorkingCopyOutputFileNameFromContentCopy(importIntoImageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy)))));
                }
            }
            // Without this call, doImport stores nothing, and persisting the asset is left to the
            // caller.
            if (wantSetNameAndObjectID)
            {
                setNameAndObjectID(storeInformation, importFromFilePath, importIntoImageAsset, name);
            }
        }

        /// <summary>
        /// Re-imports a file into an asset that already has content, using its stored ImportFormat
        /// and the file's own name. With false for wantSetNameAndObjectID, the name and object ID
        /// are kept and nothing is stored here.
        /// </summary>
        public static void ReImport(StoreInformation storeInformation, WebImageAsset importIntoImageAsset, FileInfo copyFromFilePath)
        {
            if (importIntoImageAsset.IsEmpty)
            {
                throw new ZpRuntimeBusinessLogicException();
            }
            SafeImport(storeInformation, importIntoImageAsset, copyFromFilePath, copyFromFilePath.Name, importIntoImageAsset.ImportFormat, false, null);
        }

        /// <summary>
        /// Sets Name from name, or from the ContentCopy output name without its extension when name
        /// is empty. For example, "beach.jpg" gives "beach". The object ID is derived from that
        /// Name and the asset's ID, EXIF data is read from sourceFilePath, and the asset is stored.
        /// This must run after the visual output names are set.
        /// </summary>
        private static void setNameAndObjectID(StoreInformation storeInformation, FileInfo sourceFilePath, WebImageAsset imageAsset,
                                               string name = null)
        {
            imageAsset.Name = string.IsNullOrEmpty(name) ? ZspPathHelper.GetFileNameWithoutExtension(imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy)) : name;
            imageAsset.ObjectID = imageAsset.WebProject.AssetManager.MakeValidAssetObjectID(imageAsset.Name, imageAsset.ID);
            WebImageAssetExifHelper.CheckSetExifInfos(imageAsset, sourceFilePath);
            // The two traces log the object ID and ID before and after Store, so any change made
            // by storing shows up in the trace output.
            Trace.TraceInformation($"Asset BEFORE: OID {imageAsset.ObjectID}, ID {imageAsset.ID}.");
            imageAsset.Store(storeInformation);
            Trace.TraceInformation($"Asset AFTER : OID {imageAsset.ObjectID}, ID {imageAsset.ID}.");
        }
    }
}
