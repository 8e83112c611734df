/*
 * Exposes one image asset to layout scripts: paths and existence checks for its source and output
 * file versions, pixel sizes, alt text, focus point, and operations that create content copies and
 * thumbnails. Pixel sizes are cached per file version and the focus point after its first read,
 * both inside the instance. A successful content copy clears the size cache so later reads measure
 * the new files. A successful copy and a skip for a symlinked article both end in
 * `skipContentCopy`, which notifies the rendering central once per output flavor.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.ImageEditing.Core.ImageOperations;
using NorvoFen.ImageEditing.Core.Store;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom {
  public class WebImageAssetScriptObject : WebAssetScriptObject {

    private readonly WebImageAsset _associatedObject;

    /// <summary>
    /// Keyed only by file version. Entries are removed only after a content copy is successfully
    /// created.
    /// </summary>
    private readonly Dictionary<ImageFileVersion, Size> _sizes = [];
    /// <summary>
    /// Null until `checkReadFocusPoint` stores the value it read from the transformations XML.
    /// </summary>
    private Point? _focusPoint;

    /// <summary>
    /// Returns a readable result string that is also logged. SVG is checked first, so an SVG image
    /// in a symlinked article is neither copied nor reported. A symlinked article is reported as
    /// copied without writing a file. Otherwise `size` is passed on as the maximum width for
    /// `createContentCopy`.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Ignore underscore in member name due to Scripting Host")]
    public string ensureContentCopy(WebArticleScriptObject article, int size) {
      LogAndTraceHelper.LogInfo($"Entering 'ensureContentCopy' for image {_associatedObject.ID}, article {article.id}, size {size}.");
      string result;
      if (isSvgImage) {
        result = "skipped (because it is a SVG image)";
      } else if (article.symlink) {
        // Notifies every output flavor that a content copy exists, although no file is written on
        // this path.
        skipContentCopy();
        result = "skipped (neither normal or entailed root article)";
      } else {
        result = createContentCopy(article.id, size);
      }
      LogAndTraceHelper.LogInfo($"Leaving 'ensureContentCopy' for image {_associatedObject.ID}, article {article.id}, size „{size}“, reason = {result}");
      return result;
    }

    public bool isAnimatedGif { get { return _associatedObject.IsAnimatedGif; } }

    public bool isSvgImage { get { return _associatedObject.IsSvgImage; } }

    /// <summary>
    /// Both checks look at output files built from the store information, not at the source files.
    /// `File.Exists` returns false for a null or invalid path.
    /// </summary>
    public bool workingCopyExists { get { return File.Exists(workingCopyOutputFullFilePath); } }
    public bool contentCopyExists { get { return File.Exists(contentCopyOutputFullFilePath); } }

    public bool foundationSourceFilePathExists { get { return File.Exists(foundationSourceFilePath); } }
    public bool originalSourceFilePathExists { get { return File.Exists(originalSourceFilePath); } }
    public bool workingCopySourceFilePathExists { get { return File.Exists(workingCopySourceFilePath); } }

    /// <summary>
    /// Source paths come straight from the asset for each file version. The output paths below are
    /// built by the file name controller from the store information, which is null when any link of
    /// the rendering context chain is missing.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Ignore underscore in member name due to Scripting Host")]
    public string foundationSourceFilePath { get { return _associatedObject.GetFilePath(ImageFileVersion.Foundation); } }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Ignore underscore in member name due to Scripting Host")]
    public string originalSourceFilePath { get { return _associatedObject.GetFilePath(ImageFileVersion.Original); } }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Ignore underscore in member name due to Scripting Host")]
    public string workingCopySourceFilePath { get { return _associatedObject.GetFilePath(ImageFileVersion.WorkingCopy); } }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Ignore underscore in member name due to Scripting Host")]
    public string workingCopyOutputFullFilePath { get { return WebImageAssetFileNameController.GetImageAssetOutputFilePath(_associatedObject, ImageFileVersion.WorkingCopy, RenderingContext?.Shared?.RenderingCentral?.StoreInformation).FullName; } }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Ignore underscore in member name due to Scripting Host")]
    public string contentCopyOutputFullFilePath { get { return WebImageAssetFileNameController.GetImageAssetOutputFilePath(_associatedObject, ImageFileVersion.ContentCopy, RenderingContext?.Shared?.RenderingCentral?.StoreInformation).FullName; } }

    /// <summary>
    /// Virtual paths are relative to the project's layout and the current page, so they can differ
    /// from page to page.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Ignore underscore in member name due to Scripting Host")]
    public string workingCopyPath { get { return WebImageAssetFileNameController.GetImageAssetRelativeVirtualFilePath(_associatedObject, _associatedObject.WebProject.GetLayout(), ImageFileVersion.WorkingCopy, RenderingContext?.Page); } }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Ignore underscore in member name due to Scripting Host")]
    public string contentCopyPath { get { return WebImageAssetFileNameController.GetImageAssetRelativeVirtualFilePath(_associatedObject, _associatedObject.WebProject.GetLayout(), ImageFileVersion.ContentCopy, RenderingContext?.Page); } }

    /// <summary>
    /// Width and height share one cached size per file version, so reading both measures the file
    /// only once. The size uses the output flavor in effect at the first read.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Ignore underscore in member name due to Scripting Host")]
    public int workingCopyWidth { get { return checkReadSize(ImageFileVersion.WorkingCopy).Width; } }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Ignore underscore in member name due to Scripting Host")]
    public int workingCopyHeight { get { return checkReadSize(ImageFileVersion.WorkingCopy).Height; } }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Ignore underscore in member name due to Scripting Host")]
    public int contentCopyWidth { get { return checkReadSize(ImageFileVersion.ContentCopy).Width; } }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Ignore underscore in member name due to Scripting Host")]
    public int contentCopyHeight { get { return checkReadSize(ImageFileVersion.ContentCopy).Height; } }

    /// <summary>
    /// Takes the dynamic alt text for the page's project folder, passes it through `doDispatch`,
    /// strips layout-editing placeholders and then inline-editing placeholders, and returns an
    /// empty string instead of null. When `IsLayoutEditor` is null, `GetValueOrDefault` gives
    /// false, so `true` is passed to the layout placeholder removal, the same as outside the layout
    /// editor.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Ignore underscore in member name due to Scripting Host")]
    public string altText {
      get {
        var isLayoutEditor = RenderingContext?.Shared?.RenderingCentral?.IsLayoutEditor;
        return PreviewManager.RemoveInlineEditingPlaceholders(LayoutPreviewManager.RemoveLayoutEditingPlaceholders(!isLayoutEditor.GetValueOrDefault(), doDispatch(_associatedObject.GetDynamicAltText(RenderingContext?.Page?.ProjectFolder)), false), false) ?? string.Empty;
      }
    }

    /// <summary>
    /// Both coordinates come from the same cached point and are 0 when no focus point is available.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Ignore underscore in member name due to Scripting Host")]
    public int focusPointX { get { return checkReadFocusPoint().X; } }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Ignore underscore in member name due to Scripting Host")]
    public int focusPointY { get { return checkReadFocusPoint().Y; } }

    internal WebImageAssetScriptObject(RenderingContext renderingContext, WebImageAsset associatedObject) : base(renderingContext, associatedObject) {
      _associatedObject = associatedObject;
    }

    /// <summary>
    /// On a cache miss the size is measured for the current output flavor, or for
    /// `OutputFlavor.None` without a context, and stored. Later reads log that they are using the
    /// cached value.
    /// </summary>
    private Size checkReadSize(ImageFileVersion fv) {
      if (_sizes.TryGetValue(fv, out var size)) {
        LogAndTraceHelper.LogInfo($"Returning cached image size for image with ID {_associatedObject.ID}, file version „{fv}“ of {size.Width}×{size.Height} pixels.");
        return size;
      }
      size = _associatedObject.GetImageSizeInPixel(RenderingContext?.CurrentlyRenderedOutputFlavor ?? OutputFlavor.None, fv);
      _sizes[fv] = size;
      LogAndTraceHelper.LogInfo($"Returning live-calculated image size for image with ID {_associatedObject.ID}, file version „{fv}“ of {size.Width}×{size.Height} pixels.");
      return size;
    }

    /// <summary>
    /// A null transformations XML is treated as an empty string. The deserialized operations are
    /// loaded into a new `StoreController`, and the `FocusPointImageOperation` entry is looked up
    /// and read from it.
    /// </summary>
    private Point checkReadFocusPoint() {
      if (!_focusPoint.HasValue) {
        ImageOperationStoreInformation[] bag = StoreController.DeserializeFromXml(_associatedObject.TransformationsXml ?? string.Empty, null);
        StoreController storeController = new();
        storeController.SetAllStoredImageOperations(bag);
        var fp = FocusPointImageOperation.ReadInMemoryFocusPointPercentage(storeController.FindInformation(typeof(FocusPointImageOperation)));
        _focusPoint = fp;
      }
      // Falls back to `Point.Empty`, that is (0, 0), when the stored value is null.
      return _focusPoint ?? Point.Empty;
    }

    /// <summary>
    /// Reports a content copy for this asset once for each output flavor listed in the store
    /// information. Nothing is reported when there is no shared context or no store information.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Ignore underscore in member name due to Scripting Host")]
    public void skipContentCopy() {
      LogAndTraceHelper.LogInfo($"Called 'skipContentCopy' scripting function with image ID = {_associatedObject.ID}.");
      StoreInformation storeInformation = RenderingContext.Shared?.RenderingCentral.StoreInformation;
      if (storeInformation != null) {
        foreach (var oneStoreInformation in storeInformation.OutputFlavorStoreInformationArray) {
          RenderingContext.Shared?.RenderingCentral.NotifyImageAssetContentCopyCreated(_associatedObject, oneStoreInformation);
        }
      }
    }

    /// <summary>
    /// Parameters are typed `object` to accept script values and are converted with `ToInt32`.
    /// Preview rendering never gets a copy, and neither does a project without a layout; both
    /// return a reason string.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Ignore underscore in member name due to Scripting Host")]
    private string createContentCopy(object articleID, object maxWidthInPixel) {
      LogAndTraceHelper.LogInfo($"Called 'createContentCopy' scripting function with article ID = {articleID}, image ID = {_associatedObject.ID}, maxWidthInPixel = {maxWidthInPixel}.");
      if (RenderingContext?.CurrentlyRenderedOutputFlavor == OutputFlavor.Preview) {
        LogAndTraceHelper.LogInfo("'createContentCopy': NO content copy created (Never create content copy for preview.).");
        return "not created (Never create content copy for preview.)";
      }
      var layout = _associatedObject.WebProject.GetLayout();
      if (layout == null) {
        LogAndTraceHelper.LogInfo("'createContentCopy': NO content copy created (No template project found.).");
        return "not created (No template project found.)";
      }
      StoreInformation rootStoreInformation = RenderingContext?.Shared?.RenderingCentral?.StoreInformation;
      // Passes the root store information converted by `CloneAsOutputFlavor` for the current
      // flavor, or null when there is no root store information. `resultInformation` is reported
      // in both outcomes.
      if (WebImageAssetFileVersionController.CreateContentCopy(_associatedObject, layout, articleID.ToInt32(), maxWidthInPixel.ToInt32(), rootStoreInformation?.CloneAsOutputFlavor(RenderingContext?.CurrentlyRenderedOutputFlavor ?? OutputFlavor.None), out string resultInformation)) {
        LogAndTraceHelper.LogInfo("'createContentCopy': Content copy WAS created (" + resultInformation + ").");
        // Clearing the cache makes the next width or height read measure the new files instead of
        // returning stale sizes.
        _sizes.Clear();
        // Notifies every flavor after a real copy as well, the same as for a symlinked article.
        skipContentCopy();
        return "created (" + resultInformation + ")";
      }
      LogAndTraceHelper.LogInfo("'createContentCopy': NO content copy created (" + resultInformation + ").");
      return "not created (" + resultInformation + ")";
    }

    /// <summary>
    /// Returns false for SVG images without asking the thumbnail controller. The rebuild flag is
    /// false when no rendering context is available. Differs from `createThumbWithInfo` only in the
    /// final argument and in returning just the created flag.
    /// </summary>
    public bool createThumb(object width, object height = null) {
      if (isSvgImage) {
        return false;
      }
      var ti = new WebImageAssetThumbnailController(_associatedObject).CheckCreateImageAssetThumbnail(RenderingContext?.CurrentlyRenderedOutputFlavor ?? OutputFlavor.None, RenderingContext?.Shared?.RenderingCentral?.IsRebuild ?? false, width.ToInt32(), height.ToInt32(), false);
      bool wasThumbnailCreated = ti.WasThumbnailCreated;
      return wasThumbnailCreated;
    }

    /// <summary>
    /// For SVG images this returns an info with `created` false and both dimensions 0.
    /// </summary>
    public WebImageAssetThumbnailInfo createThumbWithInfo(object width, object height = null) {
      if (isSvgImage) {
        return new WebImageAssetThumbnailInfo() { created = false };
      }
      var ti = new WebImageAssetThumbnailController(_associatedObject).CheckCreateImageAssetThumbnail(RenderingContext?.CurrentlyRenderedOutputFlavor ?? OutputFlavor.None, RenderingContext?.Shared?.RenderingCentral?.IsRebuild ?? false, width.ToInt32(), height.ToInt32(), true);
      return new WebImageAssetThumbnailInfo { created = ti.WasThumbnailCreated, width = ti.ThumbnailWidth, height = ti.ThumbnailHeight };
    }

    /// <summary>
    /// SVG images have no thumbnails, so this returns the working copy path instead. Otherwise it
    /// computes the thumbnail's virtual path for the requested size without creating the file.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Ignore underscore in member name due to Scripting Host")]
    public string thumbPath(object thumbnailWidth, object thumbnailHeight = null) {
      if (isSvgImage) {
        return workingCopyPath;
      }
      return new WebImageAssetThumbnailController(_associatedObject).GetImageAssetThumbnailRelativeVirtualFilePath(_associatedObject.WebProject.GetLayout(), RenderingContext?.Page, thumbnailWidth.ToInt32(), thumbnailHeight.ToInt32());
    }

  }

}
