/*
 * Creates and locates resized thumbnails of a web image asset for one output flavor.
 * CheckCreateImageAssetThumbnail writes a thumbnail under media\images\thumbnails only when the
 * asset's working copy is newer than the existing file. It then registers the file with the
 * project's dependency manager and records its relative path on the asset, which
 * GetImageAssetThumbnailImageOutputFilePaths later reads back. Thumbnail names come from the
 * asset's content-copy output name plus a size suffix, and the virtual-path method builds the same
 * name so page links match the written file.
 */
#region Using Directives

using System.Collections.Generic;
using System.Drawing;
using System.IO;

using ZetaShortPaths;

using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Imaging;

using NorvoFen.CommonInterfaces;
using NorvoFen.BaseImaging;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using ImageHelper = Ralvenor.VoyagerLibrary.Tools.Imaging.ImageHelper;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images
{
    public sealed class WebImageAssetThumbnailController
    {
        #region Constructor

        /// <summary>
        /// Caches the asset's WebProject once; it can be null, in which case
        /// GetImageAssetThumbnailImageOutputFilePaths returns an empty array.
        /// </summary>
        public WebImageAssetThumbnailController(WebImageAsset imageAsset)
        {
            this._imageAsset = imageAsset;

            this._webProject = this._imageAsset.WebProject;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Resolves each thumbnail name recorded on the asset against the output or preview base
        /// folder for the store and keeps only files that exist on disk. Recorded names whose file
        /// is gone are dropped, and there is no result when there is no project or no recorded
        /// name.
        /// </summary>
        public IEnumerable<FileInfo> GetImageAssetThumbnailImageOutputFilePaths(StoreInformation storeInformation)
        {
            List<FileInfo> ret = new List<FileInfo>();

            if (_webProject != null)
            {
                string[] thumbnailImageFileNames = _imageAsset.ThumbnailImageFileNames;
                if (thumbnailImageFileNames != null && thumbnailImageFileNames.Length > 0)
                {
                    foreach (string fileName in thumbnailImageFileNames)
                    {
                        string absoluteFilePath = ZspPathHelper.Combine(new FlavorManager(_webProject).GetOutputOrPreviewBaseFolderPath(storeInformation)?.FullName, fileName);
                        if (absoluteFilePath != null)
                        {
                            FileInfo fi = new FileInfo(absoluteFilePath);
                            if (fi.Exists)
                            {
                                ret.Add(fi);
                            }
                        }
                    }
                }
            }

            return ret.ToArray();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the absolute disk path of a thumbnail under media\images\thumbnails\ in the
        /// store's output or preview base folder. For a content copy named photo.jpg, width 200 and
        /// height 150 give photo-200x150.jpg, while height 0 gives photo-200.jpg. The naming must
        /// stay in step with GetImageAssetThumbnailRelativeVirtualFilePath, or page links miss the
        /// file.
        /// </summary>
        private FileInfo getImageAssetThumbnailOutputFilePath(StoreInformation storeInformation, int thumbnailWidth, int thumbnailHeight)
        {
            string ret = @"media\images\thumbnails\";
            FileInfo fiVisualContentCopy = new FileInfo(_imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy));

            string fileName = $"{ZspPathHelper.GetFileNameWithoutExtension(fiVisualContentCopy.FullName)}-{(thumbnailHeight > 0 ? $"{thumbnailWidth}x{thumbnailHeight}" : thumbnailWidth)}{fiVisualContentCopy.Extension}";
            ret = ZspPathHelper.Combine(ret, fileName);
            ret = ZspPathHelper.ConvertForwardSlashsToBackSlashs(ret);
            ret = ZspPathHelper.Combine(new FlavorManager(_webProject).GetOutputOrPreviewBaseFolderPath(storeInformation).FullName, ret);

            return new FileInfo(ret);
        }

        /// <summary>
        /// Returns the link a page uses for the thumbnail, made relative from the page's virtual
        /// output path for the layout. It uses the same size-suffix rule under
        /// /media/images/thumbnails/, switches to forward slashes and URL-encodes the result as a
        /// path with the system default encoding.
        /// </summary>
        public string GetImageAssetThumbnailRelativeVirtualFilePath(Layout layout, WebPage page, int thumbnailWidth, int thumbnailHeight)
        {
            string ret = "/media/images/thumbnails/";
            string visualContentCopyFileName = _imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy);

            string fileName = $"{ZspPathHelper.GetFileNameWithoutExtension(visualContentCopyFileName)}-{(thumbnailHeight > 0 ? $"{thumbnailWidth}x{thumbnailHeight}" : thumbnailWidth)}{ZspPathHelper.GetExtension(visualContentCopyFileName)}";
            ret = ZspPathHelper.CombineVirtual(ret, fileName);

            return ProducerPathHelper.UrlEncode(ZspPathHelper.ConvertBackSlashsToForwardSlashs(_webProject?.PageManager.GetRelativePathFromTo(WebPageManager.GetVirtualRelativePageOutputFilePath(page, layout), ret)), PathHelper.UrlEncoding.Path, System.Text.Encoding.Default);
        }

        /// <summary>
        /// Ensures the thumbnail of the requested size exists and is current for the flavor being
        /// rendered, and reports whether it was written. A height above zero asks the scaler for a
        /// box of width x height; zero or less limits only the width. If the scaler says no
        /// reduction is needed, the source file is copied unchanged. With returnFullInfo the result
        /// also carries the pixel size, read from the saved file when it was not measured while
        /// scaling.
        /// </summary>
        public ThumbnailInfo CheckCreateImageAssetThumbnail(OutputFlavor currentlyRenderedOutputFlavor, bool isRebuild, int thumbnailWidth, int thumbnailHeight, bool returnFullInfo)
        {
            LogAndTraceHelper.LogInfo("Entering WebImageAssetThumbnailController.CheckCreateImageAssetThumbnail(" +
                                      $"output flavor: „{currentlyRenderedOutputFlavor}“, " +
                                      $"is rebuild: „{isRebuild}“, " +
                                      $"thumbnail width: „{thumbnailWidth}“, " +
                                      $"thumbnail height: „{thumbnailHeight}“, " +
                                      $"return full info: „{returnFullInfo}“).");

            string filePath = this._imageAsset.GetFilePath(ImageFileVersion.WorkingCopy);
            bool isWebPImageFilePath = ProducerImageHelper.IsWebPImageFilePath(filePath);
            // True for a WebP working copy the WebP helper cannot process; such a file is copied
            // as the thumbnail without being decoded or resized.
            bool webPIsMissingLicense = isWebPImageFilePath && !ProducerImageHelper.CanProcessWebPImageFilePath(filePath);

            ThumbnailInfo result = new ThumbnailInfo
            {
                WasThumbnailCreated = false,
            };
            if (File.Exists(filePath))
            {
                StoreInformation si = new StoreInformation(currentlyRenderedOutputFlavor);

                FileInfo destinationThumbnailFilePath = this.getImageAssetThumbnailOutputFilePath(si, thumbnailWidth, thumbnailHeight);
                FileInfo sourceFilePath = new FileInfo(filePath);
                // Only a working copy newer than the existing thumbnail causes work, so repeated
                // renders reuse the file on disk.
                bool needCreateThumbnail = ProducerFileHelper.IsSourceFileNewerThanDestinationFile(sourceFilePath, destinationThumbnailFilePath, false);
                if (needCreateThumbnail && webPIsMissingLicense)
                {
                    ProducerFileHelper.CopyFile(sourceFilePath, destinationThumbnailFilePath, null, true, false, null, true);
                    // Each branch touches the destination after writing it; this is the same file
                    // whose timestamp the freshness check above compares.
                    if (destinationThumbnailFilePath.Exists) destinationThumbnailFilePath.Touch();

                    // The bookkeeping follows every write: register the file for this store, add
                    // its path relative to the base folder to the asset's thumbnail list, and
                    // store the asset. The stored list is what
                    // GetImageAssetThumbnailImageOutputFilePaths reads later.
                    this._webProject.DependencyManager.NotifyFileCreated(destinationThumbnailFilePath, si, this._imageAsset.Compression);
                    string relThumbnailPath = ZspPathHelper.GetRelativePath(new FlavorManager(_webProject).GetOutputOrPreviewBaseFolderPath(si).FullName, destinationThumbnailFilePath.FullName);
                    this._imageAsset.AddThumbnailImageFileName(relThumbnailPath);
                    this._imageAsset.Store(si);

                    result.WasThumbnailCreated = true;
                }
                else if (needCreateThumbnail)
                {
                    using Image loadedBitmap = new ZetaImagingLoaderSaver().LoadImage(new FileInfo(filePath), this._imageAsset.WebProject.SettingsImages.LoadImagesWithColorProfile);
                    // bitmap starts as an alias of the loaded image and is replaced only when a
                    // scaled copy is made; the using statement releases the loaded image.
                    Image bitmap = loadedBitmap;
                    if (thumbnailHeight > 0)
                    {
                        ZetaImagingScaler scaler = new ZetaImagingScaler();
                        // The scaler's answer chooses between scaling and saving, or copying the
                        // original file without re-encoding it.
                        bool shouldScaleProportionally = scaler.NeedReduceSizeProportionally(bitmap, thumbnailWidth, thumbnailHeight, ZetaImagingFuncUsageInformation.Default);
                        if (shouldScaleProportionally)
                        {
                            bitmap = ProducerImageScaler.ScaleAndCropImageBoundingBox(bitmap, thumbnailWidth, thumbnailHeight, false, this._imageAsset.WebProject.SettingsImages.LoadImagesWithColorProfile);
                            ImageAssetHelper.CheckSaveImage(_webProject, bitmap, destinationThumbnailFilePath, this._imageAsset.Compression, sourceFilePath);
                            if (destinationThumbnailFilePath.Exists) destinationThumbnailFilePath.Touch();
                            // The size is taken from the scaled bitmap here; copied files get
                            // their size from disk further down.
                            if (returnFullInfo)
                            {
                                result.ThumbnailWidth = bitmap.Width;
                                result.ThumbnailHeight = bitmap.Height;
                            }
                        }
                        else
                        {
                            ProducerFileHelper.CopyFile(sourceFilePath, destinationThumbnailFilePath, null, true, false, null, true);
                            if (destinationThumbnailFilePath.Exists) destinationThumbnailFilePath.Touch();
                        }
                    }
                    else
                    {
                        ZetaImagingScaler scaler = new ZetaImagingScaler();
                        // With no height, only the width limit is passed to the scaler, and its
                        // answer again chooses between reducing and copying.
                        bool shouldScaleProportionally = scaler.NeedReduceSizeProportionallyX(bitmap, thumbnailWidth, ZetaImagingFuncUsageInformation.Default);
                        if (shouldScaleProportionally)
                        {
                            bitmap = scaler.ReduceSizeProportionallyX(bitmap, thumbnailWidth, ZetaImagingFuncUsageInformation.Default, this._imageAsset.WebProject.SettingsImages.LoadImagesWithColorProfile);
                            ImageAssetHelper.CheckSaveImage(_webProject, bitmap, destinationThumbnailFilePath, this._imageAsset.Compression, sourceFilePath);
                            if (destinationThumbnailFilePath.Exists) destinationThumbnailFilePath.Touch();
                            if (returnFullInfo)
                            {
                                result.ThumbnailWidth = bitmap.Width;
                                result.ThumbnailHeight = bitmap.Height;
                            }
                        }
                        else
                        {
                            ProducerFileHelper.CopyFile(sourceFilePath, destinationThumbnailFilePath, null, true, false, null, true);
                            if (destinationThumbnailFilePath.Exists) destinationThumbnailFilePath.Touch();
                        }
                    }
                    bitmap.Dispose();

                    this._webProject.DependencyManager.NotifyFileCreated(destinationThumbnailFilePath, si, this._imageAsset.Compression);
                    string relThumbnailPath = ZspPathHelper.GetRelativePath(new FlavorManager(_webProject).GetOutputOrPreviewBaseFolderPath(si).FullName, destinationThumbnailFilePath.FullName);
                    this._imageAsset.AddThumbnailImageFileName(relThumbnailPath);
                    this._imageAsset.Store(si);
                }
                else if (isRebuild)
                {
                    // During a rebuild, an up-to-date thumbnail is registered again for this store
                    // without being rewritten or re-added to the asset.
                    this._webProject.DependencyManager.NotifyFileCreated(destinationThumbnailFilePath, si, this._imageAsset.Compression);
                }

                // Any size not measured while scaling is read from the destination file, which
                // also covers copied and already current thumbnails. WebP files use their own
                // reader and keep a zero size if it fails; other formats use the generic image
                // helper.
                if (isWebPImageFilePath && returnFullInfo)
                {
                    if (result.ThumbnailWidth <= 0 || result.ThumbnailHeight <= 0)
                    {
                        if (ProducerImageHelper.TryGetWebPImageDimensions(destinationThumbnailFilePath, out Size size))
                        {
                            result.ThumbnailWidth = size.Width;
                            result.ThumbnailHeight = size.Height;
                        }
                    }
                }
                if (!isWebPImageFilePath && returnFullInfo)
                {
                    if (result.ThumbnailWidth <= 0 || result.ThumbnailHeight <= 0)
                    {
                        Size size = ImageHelper.GetImageDimensions(destinationThumbnailFilePath.FullName);
                        result.ThumbnailWidth = size.Width;
                        result.ThumbnailHeight = size.Height;
                    }
                }

                // Covers every path that wrote the file, including the copy-only WebP branch that
                // already set the flag.
                if (needCreateThumbnail)
                {
                    result.WasThumbnailCreated = true;
                }
            }
            else
            {
                // With no working copy, nothing is written or registered, and the result reports
                // no thumbnail and a zero size.
                result = new ThumbnailInfo
                {
                    WasThumbnailCreated = false,
                };
            }

            LogAndTraceHelper.LogInfo($"Leaving WebImageAssetThumbnailController.CheckCreateImageAssetThumbnail() => " +
                                      $"was thumbnail created: „{result.WasThumbnailCreated}“, " +
                                      $"thumbnail width: „{result.ThumbnailWidth}“, " +
                                      $"thumbnail height: „{result.ThumbnailHeight}“).");

            return result;
        }

        #endregion

        #region Fields

        private WebImageAsset _imageAsset;

        /// <summary>
        /// Taken from the asset in the constructor and not refreshed afterwards.
        /// </summary>
        private readonly WebProject _webProject;
        #endregion
    }
}
