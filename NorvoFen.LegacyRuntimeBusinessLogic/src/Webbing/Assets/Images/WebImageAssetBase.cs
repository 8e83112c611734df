/*
 * Holds the stored state of an image asset and turns it into file names and paths for its
 * foundation, original, working-copy and content-copy versions; the thumbnail list lives in
 * DynamicSettings rather than in row columns. WebImageAssetFileVersionController.CreateContentCopy
 * drives the content-copy step. For each output flavor it resolves a target path, decides from
 * file dates and the optimizing cache whether to rebuild, then scales or copies the working copy.
 * Afterwards it records the size, thumbnail name and cache entry on the asset. The cache
 * controller keeps (working copy, content copy, width) rows in the project's dynamic settings and
 * writes them back when the project closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using ImageScaler = Ralvenor.EnterpriseLibrary.Tools.ImageScaler;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images
{
	public abstract class WebImageAssetBase : WebAsset
	{
		#region -- Felder --

		/// <summary>
		/// Keys in DynamicSettings: the count entry holds how many thumbnails exist, and each name
		/// is stored under the filename key with its index appended, e.g.
		/// "ThumbnailImageFileNames.Filename0".
		/// </summary>
		private const string ThumbnailKeyCount = "ThumbnailImageFileNames.Count";
		private const string ThumbnailKeyFilename = "ThumbnailImageFileNames.Filename";

		/// <summary>
		/// Pixel size of the last content copy; (0,0) means unknown, and GetImageSizeInPixel then
		/// measures the working copy instead.
		/// </summary>
		private Size _contentCopySize;
		/// <summary>
		/// Full path of the foundation file, unlike the original and working copy, which hold only
		/// file names.
		/// </summary>
		private string _foundationFilePath;
		private string _originalFileName;
		private string _visualContentCopyOutputFileName;
		private string _visualOutputFileNamePrefix;
		private string _visualWorkingCopyOutputFileName;
		private string _workingCopyFileName;

		#endregion

		#region -- Eigenschaften --

		private string FoundationFilePath
		{
			get { return _foundationFilePath; }
			set { _foundationFilePath = value; }
		}

		private string OriginalFileName
		{
			get { return _originalFileName; }
			set { _originalFileName = value; }
		}

		private string OriginalFilePath
		{
			// The original is stored as a bare name and resolved against the project's
			// original-images media folder on each read.
			get { return ZlpPathHelper.Combine(WebProject.SettingsGeneral.MediaOriginalImagesFolder.FullName, _originalFileName); }
		}

		private string WorkingCopyFileName
		{
			get { return _workingCopyFileName; }
			set { _workingCopyFileName = value; }
		}

		private string WorkingCopyFilePath
		{
			// Same scheme as the original, but resolved against the working-copy media folder.
			get { return ZlpPathHelper.Combine(WebProject.SettingsGeneral.MediaWorkingCopyImagesFolder.FullName, _workingCopyFileName); }
		}

		private string VisualWorkingCopyOutputFileName
		{
			get { return _visualWorkingCopyOutputFileName; }
			set { _visualWorkingCopyOutputFileName = value; }
		}

		private string VisualContentCopyOutputFileName
		{
			get { return _visualContentCopyOutputFileName; }
			set { _visualContentCopyOutputFileName = value; }
		}

		public string VisualOutputFileNamePrefix
		{
			get { return _visualOutputFileNamePrefix; }
			set { _visualOutputFileNamePrefix = value; }
		}

		public string[] ThumbnailImageFileNames
		{
			get
			{
				var result = new List<string>();

				// A missing count key is read as zero thumbnails.
				int count = DynamicSettings.ContainsKey(ThumbnailKeyCount) ? ConvertHelper.ToInt32(DynamicSettings[ThumbnailKeyCount]) : 0;

				for(var i = 0; i < count; i++)
				{
					string key = string.Format("{0}{1}", ThumbnailKeyFilename, i);
					string value = DynamicSettings.ContainsKey(key) ? DynamicSettings[key] : string.Empty;

					// Empty or missing slots are dropped, so the returned array can be shorter
					// than the stored count.
					if (!string.IsNullOrEmpty(value))
						result.Add(value);
				}

				return result.ToArray();
			}
			private set
			{
				// First removes every indexed key under the old count, so no stale entries remain
				// when the new list is shorter.
				int count = DynamicSettings.ContainsKey(ThumbnailKeyCount) ? ConvertHelper.ToInt32(DynamicSettings[ThumbnailKeyCount]) : 0;

				for(var i = 0; i < count; i++)
				{
					string key = string.Format("{0}{1}", ThumbnailKeyFilename, i);

					if (DynamicSettings.ContainsKey(key))
						DynamicSettings.Remove(key);
				}

				// Assigning null only clears the old entries and leaves the old count value in
				// place.
				if (value != null)
				{
					DynamicSettings[ThumbnailKeyCount] = value.Length.ToString(CultureInfo.InvariantCulture);

					int j = 0;
					foreach (string v in value)
					{
						DynamicSettings[string.Format("{0}{1}", ThumbnailKeyFilename, j)] = v;
						j++;
					}
				}
			}
		}

		#endregion

		#region -- Konstruktion --

		/// <summary>
		/// Every asset derived from this base is registered with the image asset type.
		/// </summary>
		protected WebImageAssetBase(WebProject webProject)
			: base(AssetType.Image, webProject)
		{}

		#endregion

		#region -- Öffentliche Methoden --

		/// <summary>
		/// Reads the same columns that Store writes; width and height are combined into the
		/// content-copy size, so a row holding zeros gives an empty size.
		/// </summary>
		public override void Load(DataRow row)
		{
			base.Load(row);

			DBHelper.ReadField(out _foundationFilePath, row["FoundationFilePath"]);
			DBHelper.ReadField(out _originalFileName, row["OriginalFileName"]);
			DBHelper.ReadField(out _workingCopyFileName, row["WorkingCopyFileName"]);
			DBHelper.ReadField(out _visualOutputFileNamePrefix, row["VisualOutputFileNamePrefix"]);
			DBHelper.ReadField(out _visualWorkingCopyOutputFileName, row["VisualWorkingCopyOutputFileName"]);
			DBHelper.ReadField(out _visualContentCopyOutputFileName, row["VisualContentCopyOutputFileName"]);

			int width;
			DBHelper.ReadField(out width, row["ContentCopyWidth"]);
			int height;
			DBHelper.ReadField(out height, row["ContentCopyHeight"]);

			_contentCopySize = new Size(width, height);
		}

		#region - Store -

		protected override void Store(DataRow row, StoreInformation storeInformation)
		{
			base.Store(row, storeInformation);

			row["FoundationFilePath"] = DBHelper.WriteField(_foundationFilePath);
			row["OriginalFileName"] = DBHelper.WriteField(_originalFileName);
			row["WorkingCopyFileName"] = DBHelper.WriteField(_workingCopyFileName);
			row["VisualOutputFileNamePrefix"] = DBHelper.WriteField(_visualOutputFileNamePrefix);
			row["VisualWorkingCopyOutputFileName"] = DBHelper.WriteField(_visualWorkingCopyOutputFileName);
			row["VisualContentCopyOutputFileName"] = DBHelper.WriteField(_visualContentCopyOutputFileName);
			row["ContentCopyWidth"] = DBHelper.WriteField(_contentCopySize.Width);
			row["ContentCopyHeight"] = DBHelper.WriteField(_contentCopySize.Height);
		}

		#endregion

		/// <summary>
		/// Foundation is stored as a full path, so only its file-name part is returned; Original
		/// and WorkingCopy return their stored names, and ContentCopy throws.
		/// </summary>
		public string GetFileName(ImageFileVersion imageFileVersion)
		{
			switch (imageFileVersion)
			{
				case ImageFileVersion.Foundation:
					return FoundationFilePath != null ? ZlpPathHelper.GetFileNameFromFilePath(FoundationFilePath) : null;

				case ImageFileVersion.Original:
					return OriginalFileName;

				case ImageFileVersion.WorkingCopy:
					return WorkingCopyFileName;

				default:
					throw new ArgumentOutOfRangeException("imageFileVersion");
			}
		}

		/// <summary>
		/// Only Original and WorkingCopy take bare names here; the foundation is set through
		/// SetFilePath.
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
					throw new ArgumentOutOfRangeException("imageFileVersion");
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
					throw new ArgumentOutOfRangeException("imageFileVersion");
			}
		}

		/// <summary>
		/// ContentCopy has no stored path here and throws; its location is computed by
		/// WebImageAssetFileVersionController.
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
					throw new ArgumentOutOfRangeException("imageFileVersion");
			}
		}

		#region - Dateiinfos -

		/// <summary>
		/// Prepends the prefix when one is set, e.g. prefix "p_" with "img.jpg" gives "p_img.jpg".
		/// </summary>
		public string GetVisualOutputFileName(ImageFileVersion imageFileVersion)
		{
			return checkAddOutputFileNamePrefix(GetVisualOutputFileNameWithoutPrefix(imageFileVersion));
		}

		/// <summary>
		/// The stored name is passed through MakeValidFileName again on read, with lower-casing
		/// turned off.
		/// </summary>
		public string GetVisualOutputFileNameWithoutPrefix(ImageFileVersion imageFileVersion)
		{
			switch (imageFileVersion)
			{
				case ImageFileVersion.WorkingCopy:
					return ProducerStringHelper.MakeValidFileName
						(VisualWorkingCopyOutputFileName, new ValidFileOrFolderNameParameters {ForceLowerCase = false});

				case ImageFileVersion.ContentCopy:
					return ProducerStringHelper.MakeValidFileName
						(VisualContentCopyOutputFileName, new ValidFileOrFolderNameParameters {ForceLowerCase = false});

				default:
					throw new ArgumentOutOfRangeException("imageFileVersion");
			}
		}

		private string checkAddOutputFileNamePrefix(string fileName)
		{
			if (!string.IsNullOrEmpty(_visualOutputFileNamePrefix))
			{
				return _visualOutputFileNamePrefix + fileName;
			}
			else
			{
				return fileName;
			}
		}

		public void SetVisualOutputFileName(ImageFileVersion imageFileVersion, string fileName)
		{
			switch (imageFileVersion)
			{
				case ImageFileVersion.WorkingCopy:
					// Names are sanitized before storage, so readers get a valid file name
					// whichever setter filled the field.
					VisualWorkingCopyOutputFileName = ProducerStringHelper.MakeValidFileName
						(fileName, new ValidFileOrFolderNameParameters {ForceLowerCase = false});
					break;

				case ImageFileVersion.ContentCopy:
					VisualContentCopyOutputFileName = ProducerStringHelper.MakeValidFileName
						(fileName, new ValidFileOrFolderNameParameters {ForceLowerCase = false});
					break;

				default:
					throw new ArgumentOutOfRangeException("imageFileVersion");
			}
		}

		/// <summary>
		/// Returns 0 when no path is known; a path that is set but points to a missing file goes to
		/// ZlpIOHelper.GetFileLength as is.
		/// </summary>
		public long GetFileSize(ImageFileVersion imageFileVersion)
		{
			string path = GetFilePath(imageFileVersion);
			if (!string.IsNullOrEmpty(path))
			{
				return ZlpIOHelper.GetFileLength(path);
			}

			return 0;
		}

		public string GetFileExtension(ImageFileVersion imageFileVersion)
		{
			string path = GetFilePath(imageFileVersion);
			// A null or empty path is passed back unchanged rather than turned into an empty
			// extension.
			return !string.IsNullOrEmpty(path) ? ZlpPathHelper.GetExtension(path) : path;
		}

		public DateTime GetFileChangeDate(ImageFileVersion imageFileVersion)
		{
			string path = GetFilePath(imageFileVersion);

			if (!string.IsNullOrEmpty(path))
			{
				return new ZlpFileInfo(path).LastWriteTime;
			}
			else
			{
				// DateTime.MinValue marks a version with no path.
				return DateTime.MinValue;
			}
		}

		public bool DoesFileExist(ImageFileVersion imageFileVersion)
		{
			string path = GetFilePath(imageFileVersion);

			return !string.IsNullOrEmpty(path) && ZlpIOHelper.FileExists(path);
		}

		/// <summary>
		/// Returns null when the file is missing; otherwise the caller owns the loaded image and
		/// must dispose it.
		/// </summary>
		public Image GetImage(ImageFileVersion imageFileVersion)
		{
			if (!DoesFileExist(imageFileVersion))
			{
				return null;
			}

			return ImageHelper.LoadImage(GetFilePath(imageFileVersion));
		}

		/// <summary>
		/// Physical versions are measured by loading the file. ContentCopy uses the stored size, or
		/// measures the working copy when none has been stored yet.
		/// </summary>
		public Size GetImageSizeInPixel(ImageFileVersion imageFileVersion)
		{
			switch (imageFileVersion)
			{
				case ImageFileVersion.Foundation:
				case ImageFileVersion.Original:
				case ImageFileVersion.WorkingCopy:
					return getImageSizeInPixel(GetImage(imageFileVersion));

				case ImageFileVersion.ContentCopy:
					if (_contentCopySize.IsEmpty)
						return getImageSizeInPixel(GetImage(ImageFileVersion.WorkingCopy));
					else
						return _contentCopySize;

				default:
					throw new ArgumentOutOfRangeException("imageFileVersion");
			}
		}

		/// <summary>
		/// Disposes the image it is given, so images passed in are not usable afterwards; null
		/// gives Size.Empty.
		/// </summary>
		private static Size getImageSizeInPixel(Image image)
		{
			if (image == null)
				return Size.Empty;

			using (image)
				return image.Size;
		}

		/// <summary>
		/// Only the content-copy size is stored; other versions are always measured from disk.
		/// </summary>
		public void SetImageSizeInPixel(Size size)
		{
			_contentCopySize = size;
		}

		#endregion

		#region - DeleteAllFiles -

		/// <summary>
		/// Deletes the original, the working copy and each thumbnail, resolving thumbnails against
		/// the output base folder. The foundation file is not touched, and the thumbnail list in
		/// DynamicSettings is left as it is.
		/// </summary>
		public void DeleteAllFiles()
		{
			ZlpSafeFileOperations.SafeDeleteFile(GetFilePath(ImageFileVersion.Original));
			ZlpSafeFileOperations.SafeDeleteFile(GetFilePath(ImageFileVersion.WorkingCopy));

			// Thumbnails löschen
			string[] tFiles = ThumbnailImageFileNames;
			foreach (string tFile in tFiles)
			{
				var fileInfo = new ZlpFileInfo(ZlpPathHelper.Combine(WebProject.SettingsOutput.GetOutputBaseFolder().FullName, tFile));
				ZlpSafeFileOperations.SafeDeleteFile(fileInfo.FullName);
			}
		}

		#endregion

		#region - CopyFrom -

		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom(source, storeInformation);

			// The cast throws InvalidCastException when the source is not an image asset.
			var wiaSource = (WebImageAssetBase)source;

			_foundationFilePath = wiaSource._foundationFilePath;
			_originalFileName = wiaSource._originalFileName;
			_workingCopyFileName = wiaSource._workingCopyFileName;
			_visualOutputFileNamePrefix = wiaSource._visualOutputFileNamePrefix;
			_visualWorkingCopyOutputFileName = wiaSource._visualWorkingCopyOutputFileName;
			_visualContentCopyOutputFileName = wiaSource._visualContentCopyOutputFileName;
			_contentCopySize = wiaSource._contentCopySize;
		}

		#endregion

		/// <summary>
		/// Rewrites the whole list with the new name appended; duplicates are not filtered out.
		/// </summary>
		public void AddThumbnailImageFileName(string relativeOutputFilePath)
		{
			var list = new List<string>(ThumbnailImageFileNames) { relativeOutputFilePath };
			ThumbnailImageFileNames = list.ToArray();
		}

		#endregion
	}

	/// <summary>
	/// Remembers which working copies have already been scaled into which content copies, and at
	/// what width, so unchanged images are not processed again. The cache is loaded lazily from the
	/// project's dynamic settings and held as a list.
	/// </summary>
	public class WebImageAssetContentCopyOptimizingCacheController : IActivatableCache
	{
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly WebProject _project;
		private List<CacheInfo> _cache;
		private bool _isCacheActive;

		/// <summary>
		/// Registers with the app cache manager and hooks project closing so pending entries reach
		/// the settings store.
		/// </summary>
		public WebImageAssetContentCopyOptimizingCacheController(NorvoFen.LegacyRuntimeBusinessLogic.AppHost.IRuntimeBusinessLogicHost host, WebProject project)
		{
			_host = host;
			_project = project;
			_isCacheActive = true;

			AppCacheManager.SafeRegisterCache(_host, this);

			_project.Events.Closing.Add((
			    s,
			    e) => flush());
		}

		~WebImageAssetContentCopyOptimizingCacheController()
		{
			AppCacheManager.SafeUnregisterCache(_host, this);
		}

		/// <summary>
		/// Returns true, meaning the image must be processed, unless a cached row matches both
		/// paths case-insensitively and has a width close enough to the requested maximum. When the
		/// project is not loaded, the cache stays null and the result is always true.
		/// </summary>
		public bool NeedProcessImage(int maxWidthInPixel, string workingCopyFilePath, string contentCopyFilePath)
		{
			checkLoad();

			CacheInfo cacheInfo = _cache == null
				? null
				: _cache.FirstOrDefault(c => string.Equals(c.ContentCopyFilePath, contentCopyFilePath, StringComparison.InvariantCultureIgnoreCase)
				                             && string.Equals(c.WorkingCopyFilePath, workingCopyFilePath, StringComparison.InvariantCultureIgnoreCase)
				                             && isCloseEnough(c.ImageWidthInPixel, maxWidthInPixel));

			if (cacheInfo == null)
			{
				LogCentral.Current.LogInfo(string.Format("NeedProcessImage: HAS to process image '{0}' to '{1}', max width: '{2}'.", workingCopyFilePath, contentCopyFilePath, maxWidthInPixel));
				return true;
			}

			LogCentral.Current.LogInfo(string.Format("NeedProcessImage: Does NOT need to process image '{0}' to '{1}', max width: '{2}'.", workingCopyFilePath, contentCopyFilePath, maxWidthInPixel));
			return false;
		}

		/// <summary>
		/// Accepts a width that is at least the target and no more than 20% above it. For a target
		/// of 500, 500 to 600 pass, while 400 and 601 fail.
		/// </summary>
		private static bool isCloseEnough(int isWidth, int shouldHaveWidth)
		{
			// reicht die ist Breite aus?
			if (isWidth < shouldHaveWidth)
				return false;

			// zusätzlich überprüfen, ob die abweichung nicht zu hoch ist
			// hierfür wählen wie ein Metrik der Seitenverhältnisse, hier also ist Breite/Soll-Breite
			return ((float) isWidth)/shouldHaveWidth <= 1.2;
		}

		/// <summary>
		/// Updates the row for the path pair or adds one, then serializes the list into the
		/// settings without flushing them to storage.
		/// </summary>
		public void MarkImageAsProcessed(int imageWidthInPixel, string workingCopyFilePath, string contentCopyFilePath)
		{
			checkLoad();
			if (_cache != null)
			{
				CacheInfo cacheInfo = _cache.FirstOrDefault(c =>
				                                            string.Equals(c.ContentCopyFilePath, contentCopyFilePath, StringComparison.InvariantCultureIgnoreCase)
				                                            && string.Equals(c.WorkingCopyFilePath, workingCopyFilePath, StringComparison.InvariantCultureIgnoreCase));
				if (cacheInfo == null)
				{
					cacheInfo = new CacheInfo();
					_cache.Add(cacheInfo);
				}

				cacheInfo.ImageWidthInPixel = imageWidthInPixel;
				cacheInfo.WorkingCopyFilePath = workingCopyFilePath;
				cacheInfo.ContentCopyFilePath = contentCopyFilePath;
			}

			writeBack();
		}

		/// <summary>
		/// Empties the list and flushes that empty state, then drops the list so the next access
		/// reloads it from settings.
		/// </summary>
		public void ClearCache()
		{
			LogCentral.Current.LogInfo("NeedProcessImage: Lösche Cache.");
			checkLoad();
			if (_cache != null)
			{
				_cache.Clear();
				flush();
				_cache = null;
			}
		}

		#region IActivatableCache

		bool IActivatableCache.IsCacheActive
		{
			get { return _isCacheActive; }
			// Turning the cache off clears it at once.
			set
			{
				_isCacheActive = value;
				if (!value)
				{
					ClearCache();
				}
			}
		}

		void IActivatableCache.ClearCache()
		{
			ClearCache();
		}

		#endregion

		#region private

		/// <summary>
		/// Loads only once and only while the project is loaded. Data is rows separated by
		/// Environment.NewLine with three tab-separated columns: working-copy path, content-copy
		/// path and width.
		/// </summary>
		private void checkLoad()
		{
			if (_cache == null && _project != null && _project.IsLoaded)
			{
				_cache = new List<CacheInfo>();
				string data = _project.SettingsDynamic["WebImageAssetContentCopyOptimizingCacheController.Data"] as string ?? string.Empty;
				if (!string.IsNullOrWhiteSpace(data))
				{
					string[] rows = data.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
					foreach (string row in rows)
					{
						string[] columns = row.Split(new[] {'\t'}, StringSplitOptions.RemoveEmptyEntries);
						// Rows with any other column count are skipped; since empty entries are
						// removed, a row with an empty path is skipped too.
						if (columns.Length == 3)
						{
							_cache.Add(new CacheInfo
							           {
							               WorkingCopyFilePath = columns[0],
							               ContentCopyFilePath = columns[1],
							               ImageWidthInPixel = ConvertHelper.ToInt32(columns[2])
							           });
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes the inverse of the checkLoad format; Trim removes the trailing newline left by
		/// the last AppendLine.
		/// </summary>
		private void writeBack()
		{
			if (_cache != null && _project != null && _project.IsLoaded)
			{
				var sb = new StringBuilder();
				foreach (CacheInfo row in _cache)
				{
					sb.AppendFormat("{0}\t{1}\t{2}", row.WorkingCopyFilePath, row.ContentCopyFilePath, row.ImageWidthInPixel);
					sb.AppendLine();
				}

				_project.SettingsDynamic["WebImageAssetContentCopyOptimizingCacheController.Data"] = sb.ToString().Trim();
			}
		}

		/// <summary>
		/// Unlike writeBack, this also persists the project's dynamic settings.
		/// </summary>
		private void flush()
		{
			if (_cache != null && _project != null && _project.IsLoaded)
			{
				writeBack();
				_project.SettingsDynamic.Flush();
			}
		}

		[DebuggerDisplay("WC = {WorkingCopyFilePath}, CC = {ContentCopyFilePath}, width = {ImageWidthInPixel}")]
		private class CacheInfo
		{
			public string WorkingCopyFilePath { get; set; }
			public string ContentCopyFilePath { get; set; }
			public int ImageWidthInPixel { get; set; }
		}

		#endregion
	}

	public static class WebImageAssetFileHelper
	{
		/// <summary>
		/// Creates the target folder. If the source is wider than maxWidthInPixel, it saves a
		/// proportionally reduced copy; otherwise it copies the file byte for byte, overwriting the
		/// target.
		/// </summary>
		public static void CopyAndScaleImage(ZlpFileInfo sourceFilePath, ZlpFileInfo destinationFilePath, int maxWidthInPixel)
		{
			destinationFilePath.Directory.Create();

			using (Image image = ImageHelper.LoadImage(sourceFilePath.FullName))
			{
				if (ImageScaler.NeedReduceSizeProportionallyX(image, maxWidthInPixel))
				{
					using (Image image2 = ImageScaler.ReduceSizeProportionallyX(image, maxWidthInPixel))
						ImageHelper.SaveImage(image2, destinationFilePath.FullName);

					return;
				}
			}

			// Reached after the using block has released the loaded image, so the source file can
			// be copied.
			sourceFilePath.CopyTo(destinationFilePath.FullName, true);
		}
	}

	public static class WebImageAssetFileVersionController
	{
		/// <summary>
		/// Returns true once a content copy was written for any flavor. Each flavor is rebuilt when
		/// its target is missing or older than the working copy. A non-preview flavor with an
		/// up-to-date target is rebuilt only when the cache has no match and the working copy is
		/// wider than the maximum.
		/// </summary>
		public static bool CreateContentCopy(WebImageAsset imageAsset, TemplateProject templateProject, int maxWidthInPixel, StoreInformation storeInformation)
		{
			LogCentral.Current.LogInfo(string.Format("Create content copy für Asset ID {0}, max. Breite {1}. Vorlage '{2}', Output '{3}'.",
			                       imageAsset.ID, maxWidthInPixel, templateProject.ProjectFolderPath, storeInformation.OutputFlavor));

			var controller = imageAsset.WebProject.ImageAssetContentCopyOptimizingCacheController;

			string workingCopyFilePath = imageAsset.GetFilePath(ImageFileVersion.WorkingCopy);
			bool createdContentCopy = false;

			// With no working copy on disk, nothing is done and the result is false.
			if (ZlpIOHelper.FileExists(workingCopyFilePath))
			{
				foreach (StoreInformation siFlavor in storeInformation.OutputFlavorStoreInformationArray)
				{
					ZlpFileInfo contentCopyOutputFilePath = getImageAssetContentCopyOutputFilePath(imageAsset, templateProject, siFlavor);

					bool recreateImage;
					if (contentCopyOutputFilePath.Exists)
						recreateImage = ProducerFileHelper.IsFileOneNewerThanFileTwo(new ZlpFileInfo(workingCopyFilePath), contentCopyOutputFilePath);
					else
						recreateImage = true;

					Image image = null;
					Size? imageSize = null;

					// Preview flavors skip the cache lookup; for them only the file-date check
					// decides.
					if (!recreateImage && siFlavor.OutputFlavor != OutputFlavor.PreviewFlavor)
					{
						if (controller.NeedProcessImage(maxWidthInPixel, workingCopyFilePath, contentCopyOutputFilePath.FullName))
						{
							image = ImageHelper.LoadImage(workingCopyFilePath);
							imageSize = image.Size;
							recreateImage = ImageScaler.NeedReduceSizeProportionallyX(image, maxWidthInPixel);
						}
					}

					if (recreateImage)
					{
						// Preview output is always a plain copy at full size, and its size is not
						// stored on the asset.
						bool copyAsIs = siFlavor.OutputFlavor == OutputFlavor.PreviewFlavor;

						// Reuses the image already loaded for the cache check, so the file is read
						// only once per flavor.
						image = image ?? ImageHelper.LoadImage(workingCopyFilePath);
						imageSize = imageSize ?? image.Size;

						if (!copyAsIs && ImageScaler.NeedReduceSizeProportionallyX(image, maxWidthInPixel))
						{
							Image resizedImage = ImageScaler.ReduceSizeProportionallyX(image, maxWidthInPixel);
							image.Dispose();
							// The recorded size is the scaled size, which feeds both the asset and
							// the cache width.
							imageSize = resizedImage.Size;
							ImageAssetHelper.CheckSaveImage(imageAsset.WebProject, resizedImage, contentCopyOutputFilePath);
							resizedImage.Dispose();
						}
						else
						{
							image.Dispose();
							ProducerFileHelper.CopyFile(new ZlpFileInfo(workingCopyFilePath), contentCopyOutputFilePath, null);
						}

						// The thumbnail name is stored relative to the flavor's output base
						// folder, matching how DeleteAllFiles resolves it.
						string fileName = ZlpPathHelper.GetRelativePath(new FlavorManager(imageAsset.WebProject).GetOutputBaseFolderPath(siFlavor).FullName,
						                                                contentCopyOutputFilePath.FullName);

						if (!copyAsIs)
							imageAsset.SetImageSizeInPixel(imageSize.Value);

						imageAsset.AddThumbnailImageFileName(fileName);
						// Stores with dependency checking turned off for this flavor.
						imageAsset.Store(siFlavor.SetMustCheckDependencies(false));

						// Preview flavors also record the full working-copy width here.
						controller.MarkImageAsProcessed(imageSize.Value.Width, workingCopyFilePath, contentCopyOutputFilePath.FullName);

						createdContentCopy = true;
					}
					else if (image != null)
					{
						image.Dispose();
					}

					// The flag is not reset per flavor, so once one flavor creates a copy, every
					// later flavor in the loop also reports its path as created.
					if (createdContentCopy)
						imageAsset.WebProject.DependencyManager.NotifyFileCreated(contentCopyOutputFilePath, siFlavor);
				}
			}

			return createdContentCopy;
		}

		/// <summary>
		/// Builds &lt;flavor output base&gt;\&lt;template raw output
		/// base&gt;\media\images\&lt;prefixed content-copy name&gt;. Templates that share asset
		/// files use the primary template's link, so all of them point at one set of images.
		/// </summary>
		private static ZlpFileInfo getImageAssetContentCopyOutputFilePath(WebImageAsset imageAsset, TemplateProject templateProject, StoreInformation storeInformation)
		{
			var project = imageAsset.WebProject;
			WebSettingsTemplateLink templateLink = project.SettingsTemplateLink.LookupTemplateLink(templateProject);

			#region fallback

			// es kann sein, dass noch der falsche Dateiname gespeichert ist (etwa, wenn importiert)
			if (String.IsNullOrEmpty(imageAsset.GetVisualOutputFileNameWithoutPrefix(ImageFileVersion.ContentCopy)))
				imageAsset.SetVisualOutputFileName(ImageFileVersion.ContentCopy, WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(imageAsset, imageAsset.GetVisualOutputFileNameWithoutPrefix(ImageFileVersion.WorkingCopy)));

			#endregion

			// The name fallback above runs before this switch, so a missing content-copy name is
			// filled even when shared files are used.
			if (templateLink.UseSharedAssetFiles)
				templateLink = project.SettingsTemplateLink.LookupTemplateLink(project.SettingsTemplateLink.PrimaryTemplateProject);

			string outputFilePath = templateLink.RawOutputBaseFolder;
			outputFilePath = ZlpPathHelper.Combine(outputFilePath, @"media\images");
			string imageFileName = imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy);
			outputFilePath = ZlpPathHelper.Combine(outputFilePath, imageFileName);
			outputFilePath = ZlpPathHelper.ConvertForwardSlashsToBackSlashs(outputFilePath);

			outputFilePath = ZlpPathHelper.Combine(new FlavorManager(project).GetOutputBaseFolderPath(storeInformation).FullName, outputFilePath);

			return new ZlpFileInfo(outputFilePath);
		}
	}
}
