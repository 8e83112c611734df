/*
 * Lets scripts work with one image asset: file details per image version, thumbnail paths and
 * creation, and content-copy handling. Version arguments arrive as strings. makeEnumString maps
 * short aliases to enum names, and ConvertHelper.ToEnum then parses them into ImageFileVersion or
 * ImageFileVersionExtended. Width and height share one per-instance cache filled by checkReadSize.
 * Path and thumbnail members read the template project, store information, current page and
 * rendered output from RealScriptContext, so they depend on the context this object was created
 * in.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
    /// <summary>
    /// WebImageAsset
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [ComVisible(true)]
    public class WebImageAssetScriptObject : WebAssetScriptObject
    {
        /// <summary>
        /// Typed reference to the asset also passed to the base class, kept so members can call
        /// image-specific methods.
        /// </summary>
        private readonly WebImageAsset _associatedObject;
        /// <summary>
        /// Pixel sizes already read, keyed by file version. Entries are added on first request and
        /// never cleared, so they last as long as this wrapper.
        /// </summary>
        private readonly Dictionary<ImageFileVersion, Size> _sizes = new Dictionary<ImageFileVersion, Size>();

        /// <summary>
        /// Tells the render engine, once for each output flavor in the store information, that the
        /// content copy of this asset exists for the template project. Scripts can call it directly
        /// to send these notices without a copy being made.
        /// </summary>
        public void SkipContentCopyCreation()
        {
            var templateProject = RealScriptContext.ContextTemplateLink.GetTemplateProject();
            var storeInfo = RealScriptContext.ContextStoreInformation;
            foreach (var flavor in storeInfo.OutputFlavorStoreInformationArray)
            {
                RealScriptContext.ContextRenderDispatcher.Page.Engine.NotifyImageAssetContentCopyCreated(
                    _associatedObject, templateProject, flavor);
            }
        }

        /// <summary>
        /// The controller creates the copy with the given maximum width. The per-flavor notices are
        /// sent through SkipContentCopyCreation only when it reports true.
        /// </summary>
        public void CreateContentCopy(int maxWidthInPixel)
        {
            var templateProject = RealScriptContext.ContextTemplateLink.GetTemplateProject();
            var storeInfo = RealScriptContext.ContextStoreInformation;
            if (WebImageAssetFileVersionController.CreateContentCopy(_associatedObject, templateProject, maxWidthInPixel, storeInfo))
            {
                SkipContentCopyCreation();
            }
        }

        #region Thumbnail Bounding-Box

        /// <summary>
        /// Each thumbnail member builds a new WebImageAssetThumbnailController for this asset. This
        /// one passes the template project, the current page and both width and height, and gets a
        /// thumbnail path relative to that page.
        /// </summary>
        public string GetThumbnailVirtualPathRelativeBoundingBox(
            [SuppressMessage("SeldaNo.Reviewer.IntegerTooBig")] int thumbnailWidth,
            [SuppressMessage("SeldaNo.Reviewer.IntegerTooBig")] int thumbnailHeight)
        {
            var thumbnailController = new WebImageAssetThumbnailController(_associatedObject);
            return thumbnailController.GetImageAssetThumbnailRelativeVirtualFilePath(
                RealScriptContext.ContextTemplateLink.GetTemplateProject(), RealScriptContext.ContextPage, thumbnailWidth,
                thumbnailHeight);
        }

        /// <summary>
        /// Like the relative variant, but resolved against the template project alone, with no page
        /// argument.
        /// </summary>
        public string GetThumbnailVirtualPathAbsoluteBoundingBox(
            [SuppressMessage("SeldaNo.Reviewer.IntegerTooBig")] int thumbnailWidth,
            [SuppressMessage("SeldaNo.Reviewer.IntegerTooBig")] int thumbnailHeight)
        {
            var thumbnailController = new WebImageAssetThumbnailController(_associatedObject);
            return thumbnailController.GetImageAssetThumbnailAbsoluteVirtualFilePath(
                RealScriptContext.ContextTemplateLink.GetTemplateProject(), thumbnailWidth, thumbnailHeight);
        }

        /// <summary>
        /// Passes false as the last argument and reports only WasThumbnailCreated from the
        /// controller's result.
        /// </summary>
        public bool CheckCreateThumbnailBoundingBox(
            [SuppressMessage("SeldaNo.Reviewer.IntegerTooBig")] int thumbnailWidth,
            [SuppressMessage("SeldaNo.Reviewer.IntegerTooBig")] int thumbnailHeight)
        {
            var thumbnailController = new WebImageAssetThumbnailController(_associatedObject);
            return
                thumbnailController.CheckCreateImageAssetThumbnail(
                    RealScriptContext.ContextTemplateLink.GetTemplateProject(),
                    RealScriptContext.ContextStoreInformation, RealScriptContext.CurrentlyRenderedOutput,
                    thumbnailWidth, thumbnailHeight, false).WasThumbnailCreated;
        }

        #endregion

        #region Thumbnail width only

        /// <summary>
        /// Width-only form: the height is passed as 0 to the same controller method the
        /// bounding-box form uses. For example, width 200 calls it with 200 and 0.
        /// </summary>
        public string GetThumbnailVirtualPathRelative(
            [SuppressMessage("SeldaNo.Reviewer.IntegerTooBig")] int thumbnailWidth)
        {
            var thumbnailController = new WebImageAssetThumbnailController(_associatedObject);
            return thumbnailController.GetImageAssetThumbnailRelativeVirtualFilePath(
                RealScriptContext.ContextTemplateLink.GetTemplateProject(), RealScriptContext.ContextPage, thumbnailWidth,
                0);
        }

        public string GetThumbnailVirtualPathAbsolute(
            [SuppressMessage("SeldaNo.Reviewer.IntegerTooBig")] int thumbnailWidth)
        {
            var thumbnailController = new WebImageAssetThumbnailController(_associatedObject);
            return thumbnailController.GetImageAssetThumbnailAbsoluteVirtualFilePath(
                RealScriptContext.ContextTemplateLink.GetTemplateProject(), thumbnailWidth, 0);
        }

        public bool CheckCreateThumbnail(
            [SuppressMessage("SeldaNo.Reviewer.IntegerTooBig")] int thumbnailWidth)
        {
            var thumbnailController = new WebImageAssetThumbnailController(_associatedObject);
            return
                thumbnailController.CheckCreateImageAssetThumbnail(
                    RealScriptContext.ContextTemplateLink.GetTemplateProject(),
                    RealScriptContext.ContextStoreInformation, RealScriptContext.CurrentlyRenderedOutput,
                    thumbnailWidth, 0, false).WasThumbnailCreated;
        }

        /// <summary>
        /// Same call as CheckCreateThumbnail but with true as the last argument. The created flag
        /// and the thumbnail width and height are then copied into a new WebImageAssetThumbnailInfo
        /// for the script.
        /// </summary>
        public WebImageAssetThumbnailInfo CheckCreateThumbnailReturnInfo(
            [SuppressMessage("SeldaNo.Reviewer.IntegerTooBig")] int thumbnailWidth)
        {
            var thumbnailController = new WebImageAssetThumbnailController(_associatedObject);
            var ti =
                thumbnailController.CheckCreateImageAssetThumbnail(
                    RealScriptContext.ContextTemplateLink.GetTemplateProject(),
                    RealScriptContext.ContextStoreInformation, RealScriptContext.CurrentlyRenderedOutput,
                    thumbnailWidth, 0, true);
            var info = new WebImageAssetThumbnailInfo
                           {
                               WasThumbnailCreated = ti.WasThumbnailCreated, ThumbnailWidth = ti.ThumbnailWidth, ThumbnailHeight = ti.ThumbnailHeight
                           };
            return info;
        }

        #endregion

        public WebImageAssetScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebImageAsset associatedObject) : base(host, scriptContext, associatedObject)
        {
            _associatedObject = associatedObject;
        }

        public override string NameForScript
        {
            get { return string.Empty; }
        }

        #region File Properties

        /// <summary>
        /// Each file member maps the version string, parses it to an enum and forwards to the
        /// asset. GetFileName and GetFilePath use ImageFileVersion, while GetVisualOutputFileName
        /// uses ImageFileVersionExtended.
        /// </summary>
        public string GetFileName(string imageFileVersion)
        {
            return _associatedObject.GetFileName(
                Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToEnum<ImageFileVersion>(
                    makeEnumString(imageFileVersion)));
        }

        public string GetFilePath(string imageFileVersion)
        {
            return _associatedObject.GetFilePath(
                Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToEnum<ImageFileVersion>(
                    makeEnumString(imageFileVersion)));
        }

        public string GetVisualOutputFileName(string imageFileVersion)
        {
            return _associatedObject.GetVisualOutputFileName(
                Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToEnum<ImageFileVersionExtended>(
                    makeEnumString(imageFileVersion)));
        }

        /// <summary>
        /// The relative path is computed by the file-name controller against the template project
        /// and the current page, using the extended enum.
        /// </summary>
        public string GetVirtualPathRelative(string imageFileVersion)
        {
            return
                WebImageAssetFileNameController.GetImageAssetRelativeVirtualFilePath(
                    _associatedObject,
                    RealScriptContext.ContextTemplateLink.GetTemplateProject(),
                    Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToEnum<ImageFileVersionExtended>(
                        makeEnumString(imageFileVersion)), RealScriptContext.ContextPage);
        }

        public string GetVirtualPathAbsolute(string imageFileVersion)
        {
            return
                WebImageAssetFileNameController.GetImageAssetAbsoluteVirtualFilePath(
                    _associatedObject,
                    RealScriptContext.ContextTemplateLink.GetTemplateProject(),
                    Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToEnum<ImageFileVersionExtended>(
                        makeEnumString(imageFileVersion)));
        }

        /// <summary>
        /// The asset's file size is narrowed to int by an explicit cast before it reaches the
        /// script.
        /// </summary>
        [SuppressMessage("SeldaNo.Reviewer.Conversions.IntegerTooBig")]
        public int GetFileSize(string imageFileVersion)
        {
            return (int)_associatedObject.GetFileSize(
                Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToEnum<ImageFileVersion>(
                    makeEnumString(imageFileVersion)));
        }

        public DateTime GetFileChangeDate(string imageFileVersion)
        {
            return _associatedObject.GetFileChangeDate(
                Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToEnum<ImageFileVersion>(
                    makeEnumString(imageFileVersion)));
        }

        public bool DoesFileExist(string imageFileVersion)
        {
            return _associatedObject.DoesFileExist(
                Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToEnum<ImageFileVersion>(
                    makeEnumString(imageFileVersion)));
        }

        public string GetFileExtension(string imageFileVersion)
        {
            return _associatedObject.GetFileExtension(
                Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToEnum<ImageFileVersion>(
                    makeEnumString(imageFileVersion)));
        }

        [SuppressMessage("ZetaLongPaths.Validation.Reviewer.IntegerTooBig")]
        public int GetWidth(string imageFileVersion)
        {
            // GetWidth and GetHeight both go through checkReadSize, so asking for both for one
            // version reads the image size only once.
            var fv =
                Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToEnum<ImageFileVersion>(makeEnumString(imageFileVersion));
            return checkReadSize(fv).Width;
        }

        [SuppressMessage("ZetaLongPaths.Validation.Reviewer.IntegerTooBig")]
        public int GetHeight(string imageFileVersion)
        {
            var fv =
                Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToEnum<ImageFileVersion>(makeEnumString(imageFileVersion));
            return checkReadSize(fv).Height;
        }

        /// <summary>
        /// Returns the cached size for fv if one is present; otherwise it reads the size from the
        /// asset, stores it and returns it. Later reads of the same version get the cached value
        /// even if the file has changed since.
        /// </summary>
        private Size checkReadSize(ImageFileVersion fv)
        {
            Size result;
            if (_sizes.TryGetValue(fv, out result))
            {
                return result;
            }
            result = _associatedObject.GetImageSizeInPixel(fv);
            _sizes[fv] = result;
            return result;
        }

        /// <summary>
        /// Maps loose version names onto enum names before parsing, and returns null or whitespace
        /// input unchanged. The match lowercases and trims first, so "WC " and "working" both give
        /// "workingcopy", and "C" or "content" gives "contentcopy". Any other text is returned
        /// exactly as given, untrimmed and in its own case.
        /// </summary>
        private static string makeEnumString(string imageFileVersion)
        {
            if (string.IsNullOrWhiteSpace(imageFileVersion))
            {
                return imageFileVersion;
            }
            switch (imageFileVersion.ToLowerInvariant().Trim())
            {
                case "w":
                case "wc":
                case "working":
                    return "workingcopy";
                case "c":
                case "cc":
                case "content":
                    return "contentcopy";
            }
            return imageFileVersion;
        }

        #endregion
    }
}
