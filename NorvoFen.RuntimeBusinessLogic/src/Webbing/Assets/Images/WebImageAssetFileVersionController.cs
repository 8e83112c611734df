/*
 * Creates the scaled "content copy" of an image asset from its working copy, once for each output
 * flavour, and keeps the asset's size records in step. For every flavour it checks whether the
 * destination file is missing, older than the source, or of the wrong width. It then scales,
 * copies the raw file, or only records the existing size ("pseudo-create"). The Output flavour
 * also remembers the width it produced, tagged with the calling article's ID, so that a later call
 * from another article does not shrink an image that article needs wider. Each decision is
 * appended to a reason string, which is logged and returned.
 */
using NorvoFen.BaseImaging;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Ralvenor.VoyagerLibrary.Tools.Imaging;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images
{
    public static class WebImageAssetFileVersionController
    {
        /// <summary>
        /// This is a snapshot of a file's state used to detect real changes. When the file does not
        /// exist, Size and LastWriteTime keep their default values.
        /// </summary>
        private sealed class FileCollectInfo
        {
            public bool Exists { get; set; }
            public long Size { get; set; }
            public DateTime LastWriteTime { get; set; }
        }

        /// <summary>
        /// Returns true when any flavour ran the create branch while the change flag was set, or
        /// when any flavour was pseudo-created. maxWidthInPixel is raised in place and carries over
        /// into later flavours, so maxWidthInPixelDesired keeps the requested value for the final
        /// log.
        /// </summary>
        public static bool CreateContentCopy(WebImageAsset imageAsset, Layout layout, int articleID, int maxWidthInPixel, StoreInformation storeInformation, out string reason)
        {
            int maxWidthInPixelDesired = maxWidthInPixel;
            LogAndTraceHelper.LogInfo($"[CreateContentCopy] Create content copy für Asset ID {imageAsset.ID}, max. Breite {maxWidthInPixel}. " +
                $"Vorlage „{layout.BaseFolderPath}“, Output „{storeInformation?.OutputFlavor}“.");

            reason = string.Empty;
            string sourceFilePath = imageAsset.GetFilePath(ImageFileVersion.WorkingCopy);
            FileInfo workingCopyFileInfo = new FileInfo(sourceFilePath);
            // This is true for every WebP path, animated or not. Only sources whose info cannot be
            // read, or which are animated, take the special raw-copy handling.
            bool animatedWebPSourceFile = ProducerImageHelper.IsWebPImageFilePath(sourceFilePath);
            ProducerImageHelper.WebPImageInfo webPImageInfo = ProducerImageHelper.WebPImageInfo.Empty;
            bool animatedWebPSourceFileInfoAvailable = animatedWebPSourceFile && ProducerImageHelper.TryGetWebPImageInfo(sourceFilePath, out webPImageInfo);
            bool animatedWebPSourceFileNeedsSpecialHandling = animatedWebPSourceFile && (!animatedWebPSourceFileInfoAvailable || webPImageInfo.IsAnimated);
            // The WebP's logical size is empty when its info could not be read. Later steps check
            // IsEmpty before using it.
            Size animatedWebPContentCopySize = animatedWebPSourceFileInfoAvailable ? webPImageInfo.Size : Size.Empty;
            // When no WebP info is available, the source encoding is assumed to be lossless when
            // resolving the compression.
            ImageCompressionType contentCopyCompression = ImageAssetHelper.ResolveContentCopyCompression(
                imageAsset.Compression,
                animatedWebPSourceFileInfoAvailable ? webPImageInfo.Encoding : ProducerImageHelper.WebPEncodingType.Lossless);
            bool didSomethingCreate = false;
            bool didSomethingPseudoCreate = false;
            if (workingCopyFileInfo.Exists)
            {
                ImageAssetReader.CheckNotEmpty(imageAsset.ID, imageAsset.Name, sourceFilePath, articleID);
                addReason(ref reason, $"source file „{workingCopyFileInfo.Name}“ exists.");

                // This flag is declared outside the loop. Once an Output flavour sets it true, it
                // stays true for later flavours that skip creation, so those flavours also run the
                // change check and count as created.
                bool deleteContentCopyIfNotNeeded = false;
                addReason(ref reason, $"{storeInformation?.OutputFlavorStoreInformationArray.Count()} output flavour(s).");
                // A null storeInformation means every output flavour is processed.
                foreach (StoreInformation singleStoreInformation in
                            storeInformation == null ?
                                StoreInformation.All.OutputFlavorStoreInformationArray :
                                storeInformation.OutputFlavorStoreInformationArray)
                {
                    addReason(ref reason, $"output flavour {singleStoreInformation.OutputFlavor}.");

                    // previously used max. content copy
                    WebImageAssetBase.PreviouslyUsedMaxContentCopyWidthInfo previouslyUsedMaxHeightCreated = imageAsset.GetPreviouslyUsedMaxContentCopyWidth(singleStoreInformation.OutputFlavor);
                    // old info is rubbish if it is an entry from this article id.
                    if (previouslyUsedMaxHeightCreated.ArticleID == articleID)
                    {
                        // only if previous info is from a different article than 
                        // it is possible that the other article added the undesired
                        // size
                        // in order not to trash too many projects, we set to 0x0
                        previouslyUsedMaxHeightCreated.Width = 0;
                        previouslyUsedMaxHeightCreated.ArticleID = 0;
                        // The reset record is written back at once, so an article can shrink an
                        // image that only it had widened.
                        imageAsset.SetPreviouslyUsedMaxContentCopyWidth(singleStoreInformation.OutputFlavor, previouslyUsedMaxHeightCreated);
                        addReason(ref reason, $"settings previously used max content copy width to 0 pixels, because it was created by this article ID „{articleID}“.");
                    }
                    // Widens the requested width to the recorded one when there is no article (ID
                    // 0) or the recording article still exists. Example: 1200 px recorded by an
                    // existing article and 800 px requested now gives 1200. If that article was
                    // deleted, the request stays at 800.
                    if (articleID == 0 || existsArticle(imageAsset.WebProject, previouslyUsedMaxHeightCreated.ArticleID))
                    {
                        maxWidthInPixel = Math.Max(previouslyUsedMaxHeightCreated.Width, maxWidthInPixel);
                        addReason(ref reason, $"calculated max content copy width to be „{maxWidthInPixel}“ pixels.");
                    }

                    // Resolving the path can assign a content-copy output name to the asset as a
                    // side effect.
                    FileInfo destinationFilePath = getImageAssetContentCopyOutputFilePath(imageAsset, singleStoreInformation);
                    // This snapshot is taken before anything is written, and is compared with a
                    // second snapshot after the create branch.
                    FileCollectInfo destinationFileInfoBefore = collectFileInfo(destinationFilePath);

                    bool needCreateContentCopy;
                    FileInfo workingCopyFileInfoAfter = new FileInfo(sourceFilePath);
                    // Refresh makes Exists and LastWriteTime reflect the disk, not the cached
                    // state of the FileInfo.
                    destinationFilePath.Refresh();
                    if (destinationFilePath.Exists)
                    {

                        needCreateContentCopy = ProducerFileHelper.IsSourceFileNewerThanDestinationFile(workingCopyFileInfoAfter, destinationFilePath);
                        if (needCreateContentCopy)
                            addReason(ref reason, $"need = yes, because source „{workingCopyFileInfo.Name}“ ({workingCopyFileInfo.LastWriteTime}) is newer than dst „{destinationFilePath.Name}“ ({destinationFilePath.LastWriteTime}).");
                        else
                            addReason(ref reason, $"need = no, because source „{workingCopyFileInfo.Name}“ ({workingCopyFileInfo.LastWriteTime}) is older or equal age than dst „{destinationFilePath.Name}“ ({destinationFilePath.LastWriteTime}).");
                    }
                    else
                    {
                        needCreateContentCopy = true;
                        addReason(ref reason, $"dst „{destinationFilePath.Name}“ does not exist.");
                    }

                    Image image = null;
                    Size? imageSize = null;
                    bool pseudoCreate = false;
                    if (!needCreateContentCopy && !animatedWebPSourceFileNeedsSpecialHandling)
                    {
                        // Load image
                        image = ImageAssetReader.Read(imageAsset.ID, imageAsset.Name, destinationFilePath.FullName, () => new ZetaImagingLoaderSaver().LoadImage(destinationFilePath, imageAsset.WebProject.SettingsImages.LoadImagesWithColorProfile), articleID);

                        // Checking the existing destination's width decides whether it can be
                        // kept.
                        imageSize = image.Size;

                        // Calculate new image size
                        ZetaImagingScaler zetaImagingScaler = new ZetaImagingScaler();
                        // Check if we need to resize
                        if (image.Width < maxWidthInPixel)
                        {
                            // then we must resize the image
                            needCreateContentCopy = true;
                            // Example: a destination that is 800 px wide with 1200 px requested is
                            // rebuilt from the working copy, so it can come out wider.
                            addReason(ref reason, $"need create because width of {image.Width} pixels is smaller than requested {maxWidthInPixel} pixels. Image loaded from „{destinationFilePath}“.");
                        }
                        // otherwise, just don't take any further care.
                        else if (zetaImagingScaler.NeedReduceSizeProportionallyX(image, maxWidthInPixel, ZetaImagingFuncUsageInformation.Default))
                        {
                            // we do need to resize the image.
                            needCreateContentCopy = true;
                            addReason(ref reason, $"width of {image.Width} pixels must be reduced to match {maxWidthInPixel} pixels. Image loaded from „{destinationFilePath}“.");
                        }
                        else
                        {
                            addReason(ref reason, $"width of {image.Width} pixels need not be reduced to match {maxWidthInPixel} pixels. Image loaded from „{destinationFilePath}“.");
                            // The existing copy is fine, but its size still has to be recorded
                            // below, and the call reports true.
                            pseudoCreate = true;
                        }
                    }
                    else if (!needCreateContentCopy && animatedWebPSourceFile && !animatedWebPContentCopySize.IsEmpty)
                    {
                        // Animated WebP sources use the raw file fast path below. We still
                        // need the logical size for asset-state propagation, especially in
                        // Preview mode where no actual content copy is written.
                        imageSize = animatedWebPContentCopySize;
                        // No raw file is written in this branch; only the logical size is
                        // recorded.
                        pseudoCreate = true;
                    }

                    // Do need create content copy?
                    if (needCreateContentCopy)
                    {
                        addReason(ref reason, "need create.");
                        // For Preview, or for special WebP sources, no scaling happens: the file
                        // is copied raw, and the recorded size and width fall back to empty or 0.
                        bool loadNew = (singleStoreInformation.OutputFlavor == OutputFlavor.Preview || animatedWebPSourceFileNeedsSpecialHandling);

                        // Get rid of last image an reload new one.
                        image?.Dispose();
                        // Special WebP sources are never loaded as an Image, so image stays null
                        // and the copy path below is taken.
                        if (!animatedWebPSourceFileNeedsSpecialHandling)
                        {
                            // Load image
                            image = ImageAssetReader.Read(imageAsset.ID, imageAsset.Name, sourceFilePath, () => new ZetaImagingLoaderSaver().LoadImage(new FileInfo(sourceFilePath), imageAsset.WebProject.SettingsImages.LoadImagesWithColorProfile), articleID);
                            imageSize = image.Size;
                        }
                        else if (!animatedWebPContentCopySize.IsEmpty)
                        {
                            // If we have the exact logical size from WebP info, prefer it
                            imageSize = animatedWebPContentCopySize;
                        }

                        // Create Content Copy?
                        if (!loadNew && image != null && new ZetaImagingScaler().NeedReduceSizeProportionallyX(image, maxWidthInPixel, ZetaImagingFuncUsageInformation.Default))
                        {
                            // Example: a 2000 px source with 1200 px requested is scaled, and
                            // imageSize takes the scaled size.
                            addReason(ref reason, $"actually sizing to „{maxWidthInPixel}“.");
                            Image img = new ZetaImagingScaler().ReduceSizeProportionallyX(image, maxWidthInPixel, ZetaImagingFuncUsageInformation.Default, imageAsset.WebProject.SettingsImages.LoadImagesWithColorProfile);
                            // The unscaled source image is released once the scaled image exists.
                            // The destination is refreshed and touched only if the save actually
                            // left a file there.
                            image.Dispose();
                            imageSize = img.Size;
                            ImageAssetHelper.CheckSaveImage(imageAsset.WebProject, img, destinationFilePath, contentCopyCompression, workingCopyFileInfoAfter);
                            destinationFilePath.Refresh();
                            if (destinationFilePath.Exists)
                                destinationFilePath.Touch();
                            img.Dispose();
                        }
                        else
                        {
                            // Preview flavours, special WebP sources, and images already within
                            // the width are copied byte for byte from the working copy.
                            addReason(ref reason, "not sizing, just copying.");
                            // Get rid of last image.
                            image?.Dispose();
                            ProducerFileHelper.CopyFile(workingCopyFileInfoAfter, destinationFilePath);
                            destinationFilePath.Refresh();
                            if (destinationFilePath.Exists)
                                destinationFilePath.Touch();
                        }

                        // The thumbnail path is stored relative to the flavour's base output
                        // folder, not as an absolute path.
                        string thumbnailImageFilePath = ZspPathHelper.GetRelativePath(new FlavorManager(imageAsset.WebProject).GetOutputOrPreviewBaseFolderPath(singleStoreInformation).FullName, destinationFilePath.FullName);

                        if (singleStoreInformation.OutputFlavor == OutputFlavor.Output)
                        {
                            // In the Output flavour, loadNew is only true for special WebP
                            // sources, so the recorded size is then the WebP info size, which is
                            // empty when unreadable. Otherwise it is the loaded or scaled size.
                            Size imageSizeOut = loadNew && animatedWebPSourceFile ? animatedWebPContentCopySize : loadNew ? Size.Empty : imageSize.GetValueOrDefault();
                            addReason(ref reason, $"remembering content copy size of {imageSizeOut.Width}×{imageSizeOut.Height} pixels because output flavor is Output.");
                            imageAsset.SetContentCopyImageSizeInPixel(
                                singleStoreInformation.OutputFlavor,
                                imageSizeOut,
                                "Innerhalb von [CreateContentCopy] (1). Reason: " + reason);
                        }
                        imageAsset.AddThumbnailImageFileName(thumbnailImageFilePath);

                        if (singleStoreInformation.OutputFlavor == OutputFlavor.Output)
                        {
                            // Recording 0 for raw copies means a later call does not raise its
                            // width from them.
                            int newMaxValue = loadNew ? 0 : imageSize.GetValueOrDefault().Width;
                            imageAsset.SetPreviouslyUsedMaxContentCopyWidth(singleStoreInformation.OutputFlavor, new WebImageAssetBase.PreviouslyUsedMaxContentCopyWidthInfo() { Width = newMaxValue, ArticleID = articleID });
                            addReason(ref reason, $"remembering previously used max content copy width {newMaxValue} pixels because output flavor is Output.");
                        }

                        // The asset is stored after each flavour, with dependency checks turned
                        // off.
                        imageAsset.Store(singleStoreInformation.SetMustCheckDependencies(false));

                        // FileVersions are known
                        deleteContentCopyIfNotNeeded = singleStoreInformation.OutputFlavor == OutputFlavor.Output;
                        if (!deleteContentCopyIfNotNeeded)
                            addReason(ref reason, $"no Output output flavor (is: „{singleStoreInformation.OutputFlavor}“), nothing actually created.");
                    }
                    else
                    {
                        addReason(ref reason, "need not create.");
                        // Get rid of last image.
                        image?.Dispose();
                        // When nothing is created, a null imageSize is recorded as 0×0. This
                        // happens for a special WebP source whose info cannot be read.
                        if (singleStoreInformation.OutputFlavor == OutputFlavor.Output)
                        {
                            Size imageSizeOut = imageSize.GetValueOrDefault();
                            addReason(ref reason, $"remembering content copy size of {imageSizeOut.Width}×{imageSizeOut.Height} pixels because it is Output output flavor.");
                            imageAsset.SetContentCopyImageSizeInPixel(
                                singleStoreInformation.OutputFlavor,
                                imageSizeOut,
                                "Innerhalb von [CreateContentCopy] (2). Reason: " + reason);
                        }
                    }
                    if (deleteContentCopyIfNotNeeded)
                    {
                        FileCollectInfo destinationFileInfoAfter = collectFileInfo(destinationFilePath);
                        // The dependency manager is notified only when size, existence or
                        // timestamp really changed, not merely because the create branch ran.
                        if (isDifferentTo(destinationFileInfoBefore, destinationFileInfoAfter))
                            imageAsset.WebProject.DependencyManager.NotifyFileCreated(destinationFilePath, singleStoreInformation, contentCopyCompression);
                    }

                    // Some file has likely been created! And remember, some other output flavor might already have created the file before.
                    didSomethingCreate |= deleteContentCopyIfNotNeeded;
                    // Something is different than before?
                    didSomethingPseudoCreate |= pseudoCreate;
                }
            }
            else
            {
                addReason(ref reason, $"source file „{workingCopyFileInfo.Name}“ does NOT exists.");
            }

            // The summary is appended to reason, which is both logged and returned to the caller.
            if (didSomethingCreate)
                addReason(ref reason, $"something created.");
            else
                addReason(ref reason, $"nothing created.");

            if (didSomethingPseudoCreate)
                addReason(ref reason, $"something pseudo-created.");
            else
                addReason(ref reason, $"nothing pseudo-created.");

            LogAndTraceHelper.LogInfo($"[CreateContentCopy] Finished creating content copy für Asset ID {imageAsset.ID}, max. Breite {maxWidthInPixelDesired}. " +
                $"Vorlage „{layout.BaseFolderPath}“, Output „{storeInformation?.OutputFlavor}“. " +
                $"Anything created: „{didSomethingCreate}“. Anything pseudo-created: „{didSomethingPseudoCreate}“. " +
                $"Reasons während des Vorgangs: {reason}.");

            // A pseudo-create counts as success, so callers also see true when an existing copy
            // was only confirmed.
            return didSomethingCreate || didSomethingPseudoCreate;
        }

        /// <summary>
        /// Two nulls count as equal, and exactly one null counts as different. Otherwise the
        /// snapshots differ when existence or size changed, or when the before timestamp is more
        /// than 20 s later than the after timestamp.
        /// </summary>
        private static bool isDifferentTo(FileCollectInfo before, FileCollectInfo after)
        {
            if (before == null && after == null)
                return false;

            if (before == null || after == null)
                return true;

            return
                before.Exists != after.Exists ||
                before.Size != after.Size ||
                isBeforeNewerThanAfter(before.LastWriteTime, after.LastWriteTime);
        }

        private static bool isBeforeNewerThanAfter(DateTime before, DateTime after)
        {
            // The age is positive only when before is later. Example: before 25 s after the after
            // timestamp means different. A newer after timestamp alone gives a negative age and
            // does not count.
            TimeSpan age = before - after;
            return age.TotalSeconds > 20;
        }

        /// <summary>
        /// The FileInfo is refreshed before reading it. Both SafeExists and Exists must report true
        /// before Length and LastWriteTime are read.
        /// </summary>
        private static FileCollectInfo collectFileInfo(FileInfo filePath)
        {
            return ZspSimpleFileAccessProtector.Protect(() =>
            {
                FileCollectInfo result = new FileCollectInfo();
                filePath.Refresh();
                if (filePath.SafeExists() && filePath.Exists)
                {
                    result.Exists = true;
                    result.Size = filePath.Length;
                    result.LastWriteTime = filePath.LastWriteTime;
                }
                else
                {
                    result.Exists = false;
                }
                return result;
            });
        }

        /// <summary>
        /// Blank entries are ignored. Each entry is trimmed, and entries are joined with " → ", so
        /// the string reads as a chain of steps.
        /// </summary>
        private static void addReason(ref string reason, string s)
        {
            if (string.IsNullOrWhiteSpace(s))
                return;

            if (string.IsNullOrWhiteSpace(reason))
                reason = s.Trim();
            else
                reason = reason + " → " + s.Trim();
        }

        private static bool existsArticle(WebProject webProject, int articleID)
        {
            return webProject.ArticleManager.ExistsArticle(articleID);
        }

        /// <summary>
        /// If the asset has no content-copy name yet, one is reserved from its working-copy name
        /// without prefix and set on the asset, though not stored here. The result is &lt;flavour
        /// base&gt;\media\images\&lt;name&gt;. Any forward slashes in the name become backslashes,
        /// so they act as subfolders.
        /// </summary>
        private static FileInfo getImageAssetContentCopyOutputFilePath(WebImageAsset imageAsset, StoreInformation storeInformation)
        {
            WebProject webProject = imageAsset.WebProject;
            if (String.IsNullOrEmpty(imageAsset.GetVisualOutputFileNameWithoutPrefix(ImageFileVersion.ContentCopy)))
            {
                imageAsset.SetVisualOutputFileName(
                    ImageFileVersion.ContentCopy,
                        WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(imageAsset,
                            imageAsset.GetVisualOutputFileNameWithoutPrefix(ImageFileVersion.WorkingCopy)));
            }

            string relativeContentCopyFolder = @"media\images";
            string subPart = imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy);
            relativeContentCopyFolder = ZspPathHelper.Combine(relativeContentCopyFolder, subPart);
            relativeContentCopyFolder = ZspPathHelper.ConvertForwardSlashsToBackSlashs(relativeContentCopyFolder);
            relativeContentCopyFolder = ZspPathHelper.Combine(new FlavorManager(webProject).GetOutputOrPreviewBaseFolderPath(storeInformation).FullName, relativeContentCopyFolder);
            return new FileInfo(relativeContentCopyFolder);
        }
    }
}
