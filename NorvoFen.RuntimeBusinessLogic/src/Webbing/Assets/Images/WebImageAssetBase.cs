/*
 * Base class for image assets. It tracks several versions of one image: an external foundation
 * path, original and working-copy files under the project's media folders, and sanitized output
 * names for the working and content copies. Load, Store and CopyFrom move these values between a
 * data row, another asset and this one. Every file query first resolves its version to a path,
 * then checks the file on disk before probing its format or size. Compression, thumbnail names and
 * previously used widths live in the inherited DynamicSettings dictionary, and the content-copy
 * pixel size is cached only for the Output flavor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.Tools.Imaging;
using ImageHelper = Ralvenor.VoyagerLibrary.Tools.Imaging.ImageHelper;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBase.Images.Exif;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.BaseImaging;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images
{
	public abstract class WebImageAssetBase : WebAsset
	{
		/// <summary>
		/// Holds a full path, unlike the original and working-copy fields, which hold bare file
		/// names joined to the project media folders on demand.
		/// </summary>
		private string _foundationFilePath;
		private string _originalFileName;
		/// <summary>
		/// Only loaded, stored and copied in this class; no other member reads it.
		/// </summary>
		private string _smallFileName;
		private string _workingCopyFileName;
		private string _visualOutputFileNamePrefix;
		private string _visualWorkingCopyOutputFileName;
		private string _visualContentCopyOutputFileName;
		/// <summary>
		/// Cached content-copy size for the Output flavor; Size.Empty (0x0) means nothing is
		/// cached, so size lookups fall back to reading the working-copy file.
		/// </summary>
		private Size _contentCopySize;
		/// <summary>
		/// DynamicSettings keys: the count key holds the number of thumbnails, and each name sits
		/// under the filename key with its index appended, e.g. ThumbnailImageFileNames.Filename0.
		/// </summary>
		public const string ThumbnailKeyCount = "ThumbnailImageFileNames.Count";
		public const string ThumbnailKeyFilename = "ThumbnailImageFileNames.Filename";


		/// <summary>
		/// Every image asset is registered as AssetType.Image; the project is handed on to the base
		/// asset.
		/// </summary>
		protected WebImageAssetBase(WebProject project)
			: base(AssetType.Image, project)
		{
		}


		public ImageCompressionType Compression
		{
			get
			{
				ImageCompressionType result;
				string compressionString = DynamicSettings["Compression"];

				// Parsing ignores case; a missing key or text that names no member falls back to
				// Lossless, so an unset asset reads as lossless.
				if (!Enum.TryParse(compressionString ?? string.Empty, true, out result))
				{
					return ImageCompressionType.Lossless;
				}

				return result;
			}

			set
			{
				DynamicSettings["Compression"] = value.ToString();
			}
		}



		private string FoundationFilePath
		{
			get
			{
				return _foundationFilePath;
			}
			set
			{
				_foundationFilePath = value;
			}
		}


		private string OriginalFileName
		{
			get
			{
				return _originalFileName;
			}
			set
			{
				_originalFileName = value;
			}
		}

		private string OriginalFilePath
		{
			get
			{
				// Resolves against the project's original-images folder; the null-conditional
				// steps hand a null folder to Combine when there is no project or no folder.
				return ZspPathHelper.Combine(WebProject?.SettingsGeneral.MediaOriginalImagesFolder?.FullName, _originalFileName);
			}
		}


		private string WorkingCopyFileName
		{
			get
			{
				return _workingCopyFileName;
			}
			set
			{
				_workingCopyFileName = value;
			}
		}

		private string WorkingCopyFilePath
		{
			get
			{
				return ZspPathHelper.Combine(WebProject?.SettingsGeneral.MediaWorkingCopyImagesFolder?.FullName, _workingCopyFileName);
			}
		}


		private string VisualWorkingCopyOutputFileName
		{
			get
			{
				return _visualWorkingCopyOutputFileName;
			}
			set
			{
				_visualWorkingCopyOutputFileName = value;
			}
		}


		private string VisualContentCopyOutputFileName
		{
			get
			{
				return _visualContentCopyOutputFileName;
			}
			set
			{
				_visualContentCopyOutputFileName = value;
			}
		}


		public string VisualOutputFileNamePrefix
		{
			get
			{
				return _visualOutputFileNamePrefix;
			}
			set
			{
				_visualOutputFileNamePrefix = value;
			}
		}
		
		
		public string[] ThumbnailImageFileNames
		{
			get
			{
				// Walks indexes 0 to count-1 and skips missing or empty entries, so gaps in the
				// indexed keys just shorten the result.
				var result = new List<string>();
				var count = DynamicSettings.ContainsKey(ThumbnailKeyCount) ? DynamicSettings[ThumbnailKeyCount].ToInt32() : 0;
				for (int no = 0; no < count; no++)
				{
					var thumnailKey = $"{ThumbnailKeyFilename}{no}";
					var imageUrl = DynamicSettings.ContainsKey(thumnailKey) ? DynamicSettings[thumnailKey] : string.Empty;
					if (!string.IsNullOrEmpty(imageUrl))
					{
						result.Add(imageUrl);
					}
				}

				// Names that differ only in case collapse to their first occurrence; e.g. a.jpg,
				// A.JPG, b.jpg yields a.jpg, b.jpg.
				return result
					.DistinctBy(x => x.ToLowerInvariant())
					.ToArray();
			}

			set
			{
				// Removes every indexed entry of the old count before writing, so a shorter list
				// leaves no stale keys; e.g. old count 3 and one new name removes Filename0 to
				// Filename2, then writes only Filename0.
				var oldCount = DynamicSettings.ContainsKey(ThumbnailKeyCount) ? DynamicSettings[ThumbnailKeyCount].ToInt32() : 0;
				for (int no = 0; no < oldCount; no++)
				{
					var thumnailKey = $"{ThumbnailKeyFilename}{no}";
					if (DynamicSettings.ContainsKey(thumnailKey))
					{
						DynamicSettings.Remove(thumnailKey);
					}
				}

				// With null, the entries are cleared but the count key is not rewritten; the
				// getter then finds no entries and returns an empty array.
				if (value != null)
				{
					var newImageIds = value
						.DistinctBy(x => x.ToLowerInvariant())
						.ToList();
					// The count is written after deduplication as invariant-culture text, so it
					// matches the number of indexed keys written below.
					DynamicSettings[ThumbnailKeyCount] = newImageIds.Count.ToString(CultureInfo.InvariantCulture);
					var index = 0;
					foreach (var newImageId in newImageIds)
					{
						DynamicSettings[$"{ThumbnailKeyFilename}{index}"] = newImageId;
						index++;
					}
				}
			}
		}


		public override void Load(DataRow row)
		{
			// Base fields load first; each image column is then read straight into its backing
			// field.
			base.Load(row);
			DBHelper.ReadField(out _foundationFilePath, row?["FoundationFilePath"]);
			DBHelper.ReadField(out _originalFileName, row?["OriginalFileName"]);
			DBHelper.ReadField(out _smallFileName, row?["SmallFileName"]);
			DBHelper.ReadField(out _workingCopyFileName, row?["WorkingCopyFileName"]);
			DBHelper.ReadField(out _visualOutputFileNamePrefix, row?["VisualOutputFileNamePrefix"]);
			DBHelper.ReadField(out _visualWorkingCopyOutputFileName, row?["VisualWorkingCopyOutputFileName"]);
			DBHelper.ReadField(out _visualContentCopyOutputFileName, row?["VisualContentCopyOutputFileName"]);
			// Width and height go through SetContentCopyImageSizeInPixel with the Output flavor so
			// the cache is set and logged; 0 and 0 leave it empty, forcing live reads later.
			DBHelper.ReadField(out int cache1WordNo, row?["ContentCopyWidth"]);
			DBHelper.ReadField(out int cache1SentenceNo, row?["ContentCopyHeight"]);
			SetContentCopyImageSizeInPixel(OutputFlavor.Output, new Size(cache1WordNo, cache1SentenceNo), "Laden von Bild-Asset.");
		}

		protected override void Store(DataRow row, StoreInformation storeInformation)
		{
			base.Store(row, storeInformation);
			// With a null row only the base store runs.
			if (row != null)
			{
				row["FoundationFilePath"] = _foundationFilePath.WriteField();
				row["OriginalFileName"] = _originalFileName.WriteField();
				row["SmallFileName"] = _smallFileName.WriteField();
				row["WorkingCopyFileName"] = _workingCopyFileName.WriteField();
				row["VisualOutputFileNamePrefix"] = _visualOutputFileNamePrefix.WriteField();
				row["VisualWorkingCopyOutputFileName"] = _visualWorkingCopyOutputFileName.WriteField();
				row["VisualContentCopyOutputFileName"] = _visualContentCopyOutputFileName.WriteField();
				// Only the Output-flavor cached size exists, so it is the one written back.
				row["ContentCopyWidth"] = _contentCopySize.Width.WriteField();
				row["ContentCopyHeight"] = _contentCopySize.Height.WriteField();
			}
		}


		/// <summary>
		/// Foundation holds a full path, so its name is cut from the path; Original and WorkingCopy
		/// return their stored names; ContentCopy and any other version throw.
		/// </summary>
		public string GetFileName(ImageFileVersion imageFileVersion)
		{
			switch (imageFileVersion)
			{
				case ImageFileVersion.Foundation:
					return FoundationFilePath == null ? null : ZspPathHelper.GetFileNameFromFilePath(FoundationFilePath);
				case ImageFileVersion.Original:
					return _originalFileName;
				case ImageFileVersion.WorkingCopy:
					return _workingCopyFileName;
				default:
					throw new ArgumentOutOfRangeException("imageFileVersion", imageFileVersion, null);
			}
		}

		/// <summary>
		/// Only Original and WorkingCopy names can be set here; Foundation takes a full path
		/// through SetFilePath.
		/// </summary>
		public void SetFileName(ImageFileVersion imageFileVersion, string fileName)
		{
			switch (imageFileVersion)
			{
				case ImageFileVersion.Original:
					OriginalFileName = fileName;
					break;
				case ImageFileVersion.WorkingCopy:
					WorkingCopyFileName = fileName;
					break;
				default:
					throw new ArgumentOutOfRangeException("imageFileVersion", imageFileVersion, null);
			}
		}

		public void SetFilePath(ImageFileVersion imageFileVersion, string filePath)
		{
			switch (imageFileVersion)
			{
				case ImageFileVersion.Foundation:
					FoundationFilePath = filePath;
					break;
				default:
					throw new ArgumentOutOfRangeException("imageFileVersion", imageFileVersion, null);
			}
		}

		/// <summary>
		/// Foundation returns the stored full path, while Original and WorkingCopy combine their
		/// file name with the matching project media folder.
		/// </summary>
		public string GetFilePath(ImageFileVersion imageFileVersion)
		{
			switch (imageFileVersion)
			{
				case ImageFileVersion.Foundation:
					return FoundationFilePath;
				case ImageFileVersion.Original:
					return OriginalFilePath;
				case ImageFileVersion.WorkingCopy:
					return WorkingCopyFilePath;
				default:
					throw new ArgumentOutOfRangeException("imageFileVersion", imageFileVersion, null);
			}
		}


		public string GetVisualOutputFileName(ImageFileVersion imageFileVersion)
		{
			return checkAddOutputFileNamePrefix(GetVisualOutputFileNameWithoutPrefix(imageFileVersion));
		}
		/// <summary>
		/// Names are passed through the sanitizer again on read, keeping case, so values that came
		/// through Load or CopyFrom get the same treatment; only WorkingCopy and ContentCopy are
		/// accepted.
		/// </summary>
		public string GetVisualOutputFileNameWithoutPrefix(ImageFileVersion imageFileVersion)
		{
			switch (imageFileVersion)
			{
				case ImageFileVersion.WorkingCopy:
					return ProducerStringHelper.MakeValidFileName(_visualWorkingCopyOutputFileName, new ValidFileOrFolderNameParameters() { ForceLowerCase = false });
				case ImageFileVersion.ContentCopy:
					return ProducerStringHelper.MakeValidFileName(_visualContentCopyOutputFileName, new ValidFileOrFolderNameParameters() { ForceLowerCase = false });
				default:
					throw new ArgumentOutOfRangeException("imageFileVersion", imageFileVersion, null);
			}
		}
		/// <summary>
		/// A null or empty prefix returns the name unchanged; otherwise prefix 'gal-' and
		/// 'sunset.jpg' give 'gal-sunset.jpg'.
		/// </summary>
		private string checkAddOutputFileNamePrefix(string fileName)
		{
			if (!string.IsNullOrEmpty(_visualOutputFileNamePrefix))
			{
				return _visualOutputFileNamePrefix + fileName;
			}

			return fileName;
		}
		
		
		/// <summary>
		/// Sanitizes before storing and keeps case; the prefix is never stored with the name and is
		/// added only on read.
		/// </summary>
		public void SetVisualOutputFileName(ImageFileVersion imageFileVersion, string fileName)
		{
			switch (imageFileVersion)
			{
				case ImageFileVersion.WorkingCopy:
					_visualWorkingCopyOutputFileName = ProducerStringHelper.MakeValidFileName(fileName, new ValidFileOrFolderNameParameters() { ForceLowerCase = false });
					break;
				case ImageFileVersion.ContentCopy:
					_visualContentCopyOutputFileName = ProducerStringHelper.MakeValidFileName(fileName, new ValidFileOrFolderNameParameters() { ForceLowerCase = false });
					break;
				default:
					throw new ArgumentOutOfRangeException("imageFileVersion", imageFileVersion, null);
			}
		}

		/// <summary>
		/// A null or empty resolved path gives 0 without touching the file system.
		/// </summary>
		public long GetFileSize(ImageFileVersion imageFileVersion)
		{
			string filePath = GetFilePath(imageFileVersion);
			if (!string.IsNullOrEmpty(filePath))
			{
				return ZspIOHelper.GetFileLength(filePath);
			}
			return 0;
		}

		/// <summary>
		/// Same guard as GetFileSize, with DateTime.MinValue as the result for an empty path.
		/// </summary>
		public DateTime GetFileChangeDate(ImageFileVersion imageFileVersion)
		{
			string filePath = GetFilePath(imageFileVersion);
			if (!string.IsNullOrEmpty(filePath))
			{
				return new FileInfo(filePath).LastWriteTime;
			}
			return DateTime.MinValue;
		}

		public bool DoesFileExist(ImageFileVersion imageFileVersion)
		{
			return ZspSafeFileOperations.SafeFileExists(GetFilePath(imageFileVersion));
		}

		/// <summary>
		/// Returns null when the file is missing or is a WebP file the helper reports it cannot
		/// process; otherwise loads it, passing the project's LoadImagesWithColorProfile setting.
		/// </summary>
		public Image GetImage(ImageFileVersion imageFileVersion)
		{
			if (DoesFileExist(imageFileVersion) && !CheckIsUnprocessableWebPImage(imageFileVersion))
			{
				return new ZetaImagingLoaderSaver().LoadImage(new FileInfo(GetFilePath(imageFileVersion) ?? string.Empty), WebProject.SettingsImages.LoadImagesWithColorProfile, null);
			}

			return null;
		}

		/// <summary>
		/// The GIF and SVG checks look only at the Original version, while the WebP properties
		/// below check both Original and WorkingCopy.
		/// </summary>
		public bool IsAnimatedGif
		{
			get
			{
				return CheckIsAnimatedGif(ImageFileVersion.Original);
			}
		}
		public bool CheckIsAnimatedGif(ImageFileVersion imageFileVersion)
		{
			string filePath = GetFilePath(imageFileVersion);
			return ZspSafeFileOperations.SafeFileExists(filePath) && GifHelper.IsAnimatedGif(filePath);
		}


		public bool IsSvgImage
		{
			get
			{
				return CheckIsSvgImage(ImageFileVersion.Original);
			}
		}
		public bool CheckIsSvgImage(ImageFileVersion imageFileVersion)
		{
			string filePath = GetFilePath(imageFileVersion);
			return ZspSafeFileOperations.SafeFileExists(filePath) && SvgHelper.IsSvgImage(filePath);
		}


		public bool IsWebPImage
		{
			get
			{
				return CheckIsWebPImage(ImageFileVersion.Original) || CheckIsWebPImage(ImageFileVersion.WorkingCopy);
			}
		}


		/// <summary>
		/// True for any non-WebP asset; for a WebP asset, true if either the original or the
		/// working copy can be processed.
		/// </summary>
		public bool CanProcessWebPImage
		{
			get
			{
				return !IsWebPImage || CheckCanProcessWebPImage(ImageFileVersion.Original) || CheckCanProcessWebPImage(ImageFileVersion.WorkingCopy);
			}
		}


		public bool IsAnimatedWebPImage
		{
			get
			{
				return CheckIsAnimatedWebPImage(ImageFileVersion.Original) || CheckIsAnimatedWebPImage(ImageFileVersion.WorkingCopy);
			}
		}
		/// <summary>
		/// Each check first requires the resolved file to exist, so a missing file reads as false
		/// rather than raising.
		/// </summary>
		public bool CheckIsWebPImage(ImageFileVersion imageFileVersion)
		{
			string filePath = GetFilePath(imageFileVersion);
			return ZspSafeFileOperations.SafeFileExists(filePath) && ProducerImageHelper.IsWebPImageFilePath(filePath);
		}
		public bool CheckCanProcessWebPImage(ImageFileVersion imageFileVersion)
		{
			string filePath = GetFilePath(imageFileVersion);
			return ZspSafeFileOperations.SafeFileExists(filePath) && ProducerImageHelper.CanProcessWebPImageFilePath(filePath);
		}
		public bool CheckIsAnimatedWebPImage(ImageFileVersion imageFileVersion)
		{
			string filePath = GetFilePath(imageFileVersion);
			return ZspSafeFileOperations.SafeFileExists(filePath) && ProducerImageHelper.IsAnimatedWebPImageFilePath(filePath);
		}


		/// <summary>
		/// True only for an existing WebP file that the helper reports as not processable; GetImage
		/// uses this to skip loading.
		/// </summary>
		public bool CheckIsUnprocessableWebPImage(ImageFileVersion imageFileVersion)
		{
			return CheckIsWebPImage(imageFileVersion) && !CheckCanProcessWebPImage(imageFileVersion);
		}


		/// <summary>
		/// Rejects any flavor value unless AsArray yields exactly one element, so combined flavors
		/// cannot be queried.
		/// </summary>
		public Size GetImageSizeInPixel(OutputFlavor outputFlavor, ImageFileVersion imageFileVersion)
		{
			if (outputFlavor.AsArray().Count() != 1)
			{
				throw new ArgumentOutOfRangeException("outputFlavor", outputFlavor, "Nur ein Output-Flavor zulässig.");
			}

			// Original, Foundation and WorkingCopy always read their own file. ContentCopy returns
			// the cached size for Output when it is non-empty, and otherwise the working copy's
			// size; e.g. a cached 800x600 is returned as is, while a cached 0x0 falls through to
			// the file.
			switch (imageFileVersion)
			{
				case ImageFileVersion.Original:
				case ImageFileVersion.Foundation:
				case ImageFileVersion.WorkingCopy:
				{
					var version = imageFileVersion;
					
					string filePath = this.GetFilePath(version);
					var size = this.getImageSizeInPixel(version);
					LogAndTraceHelper.LogInfo($"[GetImageSizeInPixel - A] getting image size {size.Width}x{size.Height} for {imageFileVersion} image „{filePath}“.");
					return size;
				}
				case ImageFileVersion.ContentCopy:
				{
					if (outputFlavor == OutputFlavor.Output)
					{
						if (_contentCopySize.IsEmpty)
						{
							string filePath = this.GetFilePath(ImageFileVersion.WorkingCopy);
							var size = this.getImageSizeInPixel(ImageFileVersion.WorkingCopy);
							LogAndTraceHelper.LogInfo($"[GetImageSizeInPixel - B] getting image size {size.Width}x{size.Height} for working copy image „{filePath}“.");
							return size;
						}
						else
						{
							LogAndTraceHelper.LogInfo($"[GetImageSizeInPixel - C] getting image size {_contentCopySize.Width}x{_contentCopySize.Height} for predefined content copy size (working copy image „{GetFilePath(ImageFileVersion.WorkingCopy)}“).");
							return _contentCopySize;
						}
					}
					else
					{
						string filePath = this.GetFilePath(ImageFileVersion.WorkingCopy);
						var size = this.getImageSizeInPixel(ImageFileVersion.WorkingCopy);
						LogAndTraceHelper.LogInfo($"[GetImageSizeInPixel - B2] getting image size {size.Width}x{size.Height} for working copy image „{filePath}“ live from file.");
						return size;
					}
				}
				default:
					throw new ArgumentOutOfRangeException("imageFileVersion", imageFileVersion, null);
			}
		}
		/// <summary>
		/// Returns Size.Empty for a missing file. WebP dimensions are tried first; other formats go
		/// to ImageAssetReader.Read with the asset's ID, name, path and a delegate that reads
		/// dimensions from the file.
		/// </summary>
		private Size getImageSizeInPixel(ImageFileVersion imageFileVersion)
		{
			var filePath = GetFilePath(imageFileVersion);
			if (!ZspSafeFileOperations.SafeFileExists(filePath))
			{
				LogAndTraceHelper.LogWarn($"Kann Bildgröße für Asset ID {ID}, Dateiversion '{imageFileVersion}' nicht ermitteln, " +
					$"weil die Bilddatei '{filePath}' fehlt.");
				return Size.Empty;
			}

			Size webPSize = default;
			if (ProducerImageHelper.TryGetWebPImageDimensions(filePath, out webPSize))
			{
				return webPSize;
			}

			try
			{
				return
					ImageAssetReader.Read(
						ID,
						Name,
						filePath ?? string.Empty,
						() => ImageHelper.GetImageDimensions(filePath ?? string.Empty));
			}
			catch (FileNotFoundException)
			{
				// A file or folder that vanishes between the existence check and the read is
				// logged and yields Size.Empty; other exceptions propagate.
				LogAndTraceHelper.LogWarn(
					$"Kann Bildgröße für Asset ID {ID}, Dateiversion '{imageFileVersion}' nicht ermitteln, " +
					$"weil die Bilddatei '{filePath}' während des Zugriffs verschwunden ist.");
				return Size.Empty;
			}
			catch (DirectoryNotFoundException)
			{
				LogAndTraceHelper.LogWarn(
					$"Kann Bildgröße für Asset ID {ID}, Dateiversion '{imageFileVersion}' nicht ermitteln, " +
					$"weil der Bildordner für '{filePath}' während des Zugriffs verschwunden ist.");
				return Size.Empty;
			}
		}
		/// <summary>
		/// Only the Output flavor updates the cache; any other single flavor is logged and ignored,
		/// matching GetImageSizeInPixel, which reads other flavors live. contextInfo only goes into
		/// the log line.
		/// </summary>
		public void SetContentCopyImageSizeInPixel(OutputFlavor outputFlavor, Size size, string contextInfo)
		{
			if (outputFlavor.AsArray().Count() != 1)
			{
				throw new ArgumentOutOfRangeException("outputFlavor", outputFlavor, "Nur ein Output-Flavor zulässig.");
			}

			if (outputFlavor == OutputFlavor.Output)
			{
				LogAndTraceHelper.LogInfo($"[SetContentCopyImageSizeInPixel] {size.Width} x {size.Height} pixels for output flavor „{outputFlavor}“. {contextInfo}");
				_contentCopySize = size;
			}
			else
			{
				LogAndTraceHelper.LogInfo($"[SetContentCopyImageSizeInPixel] NOT setting {size.Width} x {size.Height} pixels for output flavor „{outputFlavor}“. {contextInfo}");
			}
		}


		/// <summary>
		/// Width and ArticleID are kept in DynamicSettings under keys suffixed with the flavor's
		/// string form, so each flavor keeps its own pair.
		/// </summary>
		public PreviouslyUsedMaxContentCopyWidthInfo GetPreviouslyUsedMaxContentCopyWidth(OutputFlavor outputFlavor)
		{
			if (outputFlavor.AsArray().Count() != 1)
			{
				throw new ArgumentOutOfRangeException("outputFlavor", outputFlavor, "Nur ein Output-Flavor zulässig.");
			}

			var r =
				new PreviouslyUsedMaxContentCopyWidthInfo
				{
					Width = DynamicSettings[$"prevUsedMaxContentCopyWidth-{outputFlavor}"].ToInt32(),
					ArticleID = DynamicSettings[$"prevUsedMaxContentCopyWidthRefID-{outputFlavor}"].ToInt32(),
				};
			return r;
		}

		public void SetPreviouslyUsedMaxContentCopyWidth(OutputFlavor outputFlavor, PreviouslyUsedMaxContentCopyWidthInfo info)
		{
			if (outputFlavor.AsArray().Count() != 1)
			{
				throw new ArgumentOutOfRangeException("outputFlavor", outputFlavor, "Nur ein Output-Flavor zulässig.");
			}

			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			// Both values are written as invariant-culture integer text.
			DynamicSettings[$"prevUsedMaxContentCopyWidth-{outputFlavor}"] = info.Width.ToString(CultureInfo.InvariantCulture);
			DynamicSettings[$"prevUsedMaxContentCopyWidthRefID-{outputFlavor}"] = info.ArticleID.ToString(CultureInfo.InvariantCulture);
		}

		public sealed class PreviouslyUsedMaxContentCopyWidthInfo
		{
			public int Width { get; set; }
			public int ArticleID { get; set; }
		}


		/// <summary>
		/// Deletes the original and working-copy files and every recorded thumbnail; the foundation
		/// file stays in place, and the stored names and thumbnail list are not cleared.
		/// </summary>
		public void DeleteAllFiles()
		{
			ZspSafeFileOperations.SafeDeleteFile(this.GetFilePath(ImageFileVersion.Original));
			ZspSafeFileOperations.SafeDeleteFile(this.GetFilePath(ImageFileVersion.WorkingCopy));
			this.DeleteThumbnails();
		}

		public void DeleteThumbnails()
		{
			var thumbnailFileNames = this.ThumbnailImageFileNames;
			if (thumbnailFileNames == null)
			{
				return;
			}
			MoreLinq.MoreEnumerable.ForEach(thumbnailFileNames, thumnailFileName =>
			{
				this.deleteThumbnail(thumnailFileName);
			});
		}


		/// <summary>
		/// For both Output and Preview, deletes the thumbnail under that flavor's base folder at
		/// once and, when a project is present, also queues a delete job in a publish operation
		/// manager for that flavor.
		/// </summary>
		private void deleteThumbnail(string thumnailFileName)
		{
			var flavorManager = new FlavorManager(this.WebProject);
			foreach (var flavor in new[] { OutputFlavor.Output, OutputFlavor.Preview })
			{
				var storeInformation = new StoreInformation(flavor);
				var basePath = flavorManager.GetOutputOrPreviewBaseFolderPath(storeInformation);
				var fileToDelete = basePath.CombineFile(thumnailFileName);
				fileToDelete.SafeDelete();

				if (this.WebProject != null)
				{
					using (var publishFileOperationManager = new PublishFileOperationManager(this.WebProject, storeInformation))
					{
						{
							if (fileToDelete != null)
							{
								publishFileOperationManager.AddTodoJobDelete(fileToDelete);
							}
						}
					}
				}
			}
		}


		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom(source, storeInformation);

			// The hard cast throws InvalidCastException for a non-image source; a null source, if
			// it gets here, passes the cast and skips the field copy.
			var imageAssetSource = (WebImageAssetBase)source;
			if (imageAssetSource != null)
			{
				_foundationFilePath = imageAssetSource._foundationFilePath;
				_originalFileName = imageAssetSource._originalFileName;
				_smallFileName = imageAssetSource._smallFileName;
				_workingCopyFileName = imageAssetSource._workingCopyFileName;
				_visualOutputFileNamePrefix = imageAssetSource._visualOutputFileNamePrefix;
				_visualWorkingCopyOutputFileName = imageAssetSource._visualWorkingCopyOutputFileName;
				_visualContentCopyOutputFileName = imageAssetSource._visualContentCopyOutputFileName;
				// The cached size goes through the setter with the Output flavor, as Load does.
				this.SetContentCopyImageSizeInPixel(OutputFlavor.Output, imageAssetSource._contentCopySize, "Kopieren von Bild-Asset.");
			}
		}


		/// <summary>
		/// Appends the name, then reassigns the whole list, so the setter rewrites every indexed
		/// key and drops the new name if it matches an existing one in any case.
		/// </summary>
		public void AddThumbnailImageFileName(string relativeOutputFilePath)
		{
			var files = new List<string>(this.ThumbnailImageFileNames ?? Array.Empty<string>())
			{
				relativeOutputFilePath
			};

			this.ThumbnailImageFileNames = files.ToArray();
		}
	}
}
