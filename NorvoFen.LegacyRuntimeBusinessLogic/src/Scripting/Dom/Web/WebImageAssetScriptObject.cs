/*
 * Exposes one image asset to scripts: file details per version, pixel sizes, virtual paths,
 * thumbnails and content copies. Version arguments arrive as strings. makeEnumString maps short
 * aliases to full names, and ConvertHelper.ToEnum turns the result into an ImageFileVersion. The
 * template project, store, current page and output are all read from RealScriptContext at call
 * time. Every thumbnail method builds a new WebImageAssetThumbnailController for the asset. Widths
 * and heights are cached per version in _sizes for the life of this wrapper.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web {
    [ComVisible(true)]
    public class WebImageAssetScriptObject : WebAssetScriptObject {
        private readonly WebImageAsset _associatedObject;

        /// <summary>
        /// Creates nothing itself: for each output-flavor store of the current store, it tells the
        /// page engine that a content copy of this asset exists for the template project.
        /// CreateContentCopy calls it after a successful copy; calling it directly sends the same
        /// notifications without making a copy.
        /// </summary>
        public void SkipContentCopyCreation() {
            TemplateProject templateProject = RealScriptContext.ContextTemplateLink.GetTemplateProject();
            StoreInformation store = RealScriptContext.ContextStoreInformation;
            foreach (StoreInformation outputStore in store.OutputFlavorStoreInformationArray) {
                RealScriptContext.ContextRenderDispatcher.Page.Engine.NotifyImageAssetContentCopyCreated(
                    _associatedObject, templateProject, outputStore);
            }
        }

        /// <summary>
        /// Delegates to WebImageAssetFileVersionController with the width limit and the current
        /// store. The engine is notified only when that call returns true; on false, nothing is
        /// sent.
        /// </summary>
        public void CreateContentCopy(int maxWidthInPixel) {
            TemplateProject templateProject = RealScriptContext.ContextTemplateLink.GetTemplateProject();
            StoreInformation store = RealScriptContext.ContextStoreInformation;

            bool createdCopy = WebImageAssetFileVersionController.CreateContentCopy(_associatedObject, templateProject, maxWidthInPixel, store);

            if (createdCopy) {
                // notify engine if page depends on images
                SkipContentCopyCreation();
            }
        }

        /// <summary>
        /// Bounding-box form: passes both width and height. The relative path also takes the
        /// context page, while the absolute form below does not.
        /// </summary>
        public string GetThumbnailVirtualPathRelativeBoundingBox(int thumbnailWidth, int thumbnailHeight) {
            WebImageAssetThumbnailController thumbnailController = new WebImageAssetThumbnailController(_associatedObject);

            return thumbnailController.GetImageAssetThumbnailRelativeVirtualFilePath(
                RealScriptContext.ContextTemplateLink.GetTemplateProject(),
                RealScriptContext.ContextPage,
                thumbnailWidth,
                thumbnailHeight);
        }

        public string GetThumbnailVirtualPathAbsoluteBoundingBox(int thumbnailWidth, int thumbnailHeight) {
            WebImageAssetThumbnailController thumbnailController = new WebImageAssetThumbnailController(_associatedObject);

            return thumbnailController.GetImageAssetThumbnailAbsoluteVirtualFilePath(
                RealScriptContext.ContextTemplateLink.GetTemplateProject(),
                thumbnailWidth,
                thumbnailHeight);
        }

        /// <summary>
        /// Returns only WasThumbnailCreated from the controller's ThumbnailInfo. It passes both
        /// dimensions and false as the last argument.
        /// </summary>
        public bool CheckCreateThumbnailBoundingBox(int thumbnailWidth, int thumbnailHeight) {
            WebImageAssetThumbnailController thumbnailController = new WebImageAssetThumbnailController(_associatedObject);

            ThumbnailInfo thumbnailInfo = thumbnailController.CheckCreateImageAssetThumbnail(
                RealScriptContext.ContextTemplateLink.GetTemplateProject(),
                RealScriptContext.ContextStoreInformation,
                RealScriptContext.CurrentlyRenderedOutput,
                thumbnailWidth,
                thumbnailHeight,
                false);

            return thumbnailInfo.WasThumbnailCreated;
        }

        /// <summary>
        /// The width-only forms pass 0 as the height to the same controller methods the
        /// bounding-box forms use. For example, GetThumbnailVirtualPathRelative(200) calls the
        /// controller with 200 and 0.
        /// </summary>
        public string GetThumbnailVirtualPathRelative(int thumbnailWidth) {
            WebImageAssetThumbnailController thumbnailController = new WebImageAssetThumbnailController(_associatedObject);

            return thumbnailController.GetImageAssetThumbnailRelativeVirtualFilePath(
                RealScriptContext.ContextTemplateLink.GetTemplateProject(),
                RealScriptContext.ContextPage,
                thumbnailWidth,
                0);
        }

        public string GetThumbnailVirtualPathAbsolute(int thumbnailWidth) {
            WebImageAssetThumbnailController thumbnailController = new WebImageAssetThumbnailController(_associatedObject);

            return thumbnailController.GetImageAssetThumbnailAbsoluteVirtualFilePath(
                RealScriptContext.ContextTemplateLink.GetTemplateProject(),
                thumbnailWidth,
                0);
        }

        public bool CheckCreateThumbnail(int thumbnailWidth) {
            WebImageAssetThumbnailController thumbnailController = new WebImageAssetThumbnailController(_associatedObject);

            ThumbnailInfo thumbnailInfo = thumbnailController.CheckCreateImageAssetThumbnail(
                RealScriptContext.ContextTemplateLink.GetTemplateProject(),
                RealScriptContext.ContextStoreInformation,
                RealScriptContext.CurrentlyRenderedOutput,
                thumbnailWidth,
                0,
                false);

            return thumbnailInfo.WasThumbnailCreated;
        }

        /// <summary>
        /// Same controller call as CheckCreateThumbnail, except that the last argument is true. The
        /// result is copied into a WebImageAssetThumbnailInfo, so scripts get the created flag plus
        /// the reported width and height.
        /// </summary>
        public WebImageAssetThumbnailInfo CheckCreateThumbnailReturnInfo(int thumbnailWidth) {
            WebImageAssetThumbnailController thumbnailController = new WebImageAssetThumbnailController(_associatedObject);

            var ti = thumbnailController.CheckCreateImageAssetThumbnail(
                RealScriptContext.ContextTemplateLink.GetTemplateProject(),
                RealScriptContext.ContextStoreInformation,
                RealScriptContext.CurrentlyRenderedOutput,
                thumbnailWidth,
                0,
                true);

            return new WebImageAssetThumbnailInfo() {
                WasThumbnailCreated = ti.WasThumbnailCreated,
                ThumbnailWidth = ti.ThumbnailWidth,
                ThumbnailHeight = ti.ThumbnailHeight,
            };

        }

        /// <summary>
        /// Cache of pixel sizes keyed by file version, filled by checkReadSize; it belongs to this
        /// instance, so a new wrapper reads the sizes again.
        /// </summary>
        private readonly Dictionary<ImageFileVersion, Size> _sizes = new Dictionary<ImageFileVersion, Size>();

        public WebImageAssetScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebImageAsset associatedObject)
            : base(host, scriptContext, associatedObject) {
            _associatedObject = associatedObject;
        }

        public override string NameForScript {
            get { return string.Empty; }
        }

        /// <param name="imageFileVersion">use ImageFileVersion</param>
        public string GetFileName(string imageFileVersion) {
            // Every file method converts the version string the same way: first makeEnumString,
            // then ConvertHelper.ToEnum. For example, "wc" becomes "workingcopy" before the
            // conversion.
            return _associatedObject.GetFileName(ConvertHelper.ToEnum<ImageFileVersion>(makeEnumString(imageFileVersion)));
        }

        public string GetFilePath(string imageFileVersion) {
            return _associatedObject.GetFilePath(ConvertHelper.ToEnum<ImageFileVersion>(makeEnumString(imageFileVersion)));
        }

        public string GetVisualOutputFileName(string imageFileVersion) {
            return _associatedObject.GetVisualOutputFileName(ConvertHelper.ToEnum<ImageFileVersion>(makeEnumString(imageFileVersion)));
        }

        /// <summary>
        /// Returns relative virtual file name.
        /// </summary>
        public string GetVirtualPathRelative(string imageFileVersion) {
            return WebImageAssetFileNameController.GetImageAssetRelativeVirtualFilePath(
                _associatedObject,
                RealScriptContext.ContextTemplateLink.GetTemplateProject(),
                ConvertHelper.ToEnum<ImageFileVersion>(makeEnumString(imageFileVersion)),
                RealScriptContext.ContextPage);
        }

        /// <summary>
        /// Returns absolute virtual file name.
        /// </summary>
        public string GetVirtualPathAbsolute(string imageFileVersion) {
            return WebImageAssetFileNameController.GetImageAssetAbsoluteVirtualFilePath(
                _associatedObject,
                RealScriptContext.ContextTemplateLink.GetTemplateProject(),
                ConvertHelper.ToEnum<ImageFileVersion>(makeEnumString(imageFileVersion)));
        }

        public int GetFileSize(string imageFileVersion) {
            // The asset's file size is cast to int before it is returned.
            return (int) _associatedObject.GetFileSize(ConvertHelper.ToEnum<ImageFileVersion>(makeEnumString(imageFileVersion)));
        }

        public System.DateTime GetFileChangeDate(string imageFileVersion) {
            return _associatedObject.GetFileChangeDate(ConvertHelper.ToEnum<ImageFileVersion>(makeEnumString(imageFileVersion)));
        }

        public bool DoesFileExist(string imageFileVersion) {
            return _associatedObject.DoesFileExist(ConvertHelper.ToEnum<ImageFileVersion>(makeEnumString(imageFileVersion)));
        }

        public string GetFileExtension(string imageFileVersion) {
            return _associatedObject.GetFileExtension(ConvertHelper.ToEnum<ImageFileVersion>(makeEnumString(imageFileVersion)));
        }

        /// <summary>
        /// Width and height share checkReadSize, so reading both for one version asks the asset
        /// only once.
        /// </summary>
        public int GetWidth(string imageFileVersion) {
            ImageFileVersion fv = ConvertHelper.ToEnum<ImageFileVersion>(makeEnumString(imageFileVersion));

            return checkReadSize(fv).Width;
        }

        public int GetHeight(string imageFileVersion) {
            ImageFileVersion fv = ConvertHelper.ToEnum<ImageFileVersion>(makeEnumString(imageFileVersion));

            return checkReadSize(fv).Height;
        }

        /// <summary>
        /// Returns the cached size for fv if there is one. Otherwise it asks the asset for its size
        /// in pixels, stores the result and returns it. Later calls for the same version return the
        /// stored value without asking the asset again.
        /// </summary>
        private Size checkReadSize(ImageFileVersion fv) {
            Size size;

            if (_sizes.TryGetValue(fv, out size)) {
                return size;
            }

            size = _associatedObject.GetImageSizeInPixel(fv);
            _sizes[fv] = size;

            return size;
        }

        /// <summary>
        /// Null, empty or whitespace input is returned unchanged. Otherwise the trimmed,
        /// lower-cased value is matched: "w", "wc" and "working" map to "workingcopy", and "c",
        /// "cc" and "content" map to "contentcopy". Any other value is returned untrimmed and in
        /// its original case. So " Working " becomes "workingcopy", but " ContentCopy " is passed
        /// on with its spaces.
        /// </summary>
        private static string makeEnumString(string imageFileVersion) {
            if (string.IsNullOrWhiteSpace(imageFileVersion)) {
                return imageFileVersion;
            }

            switch (imageFileVersion.ToLowerInvariant().Trim()) {
                case "w":
                case "wc":
                case "working":
                    return "workingcopy";
                case "c":
                case "cc":
                case "content":
                    return "contentcopy";
                default:
                    return imageFileVersion;
            }
        }
    }

    /// <summary>
    /// Holds the result of CheckCreateThumbnailReturnInfo; the setters are internal, so scripts can
    /// read the values but only this assembly fills them.
    /// </summary>
    [ComVisible(true)]
    public class WebImageAssetThumbnailInfo {
        public bool WasThumbnailCreated { get; internal set; }
        public int ThumbnailWidth { get; internal set; }
        public int ThumbnailHeight { get; internal set; }
    }
}
