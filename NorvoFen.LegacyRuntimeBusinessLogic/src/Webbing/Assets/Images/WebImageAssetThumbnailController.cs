/*
 * Works out where the thumbnails of one web image asset live (as files per output store, as
 * site-absolute URLs and as page-relative URLs) and creates or refreshes those files from the
 * asset's working-copy image. Every path is built the same way: the template link's raw output
 * base folder, a media/images/thumbnails subfolder, and the content-copy file name with a size
 * suffix. When the link uses shared asset files, the primary template project's link is used
 * instead. CheckCreateImageAssetThumbnail writes each thumbnail, records its relative name on the
 * asset and stores the asset. GetImageAssetThumbnailImageOutputFilePaths later lists those
 * recorded names that still exist.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Imaging;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using ImageScaler = Ralvenor.EnterpriseLibrary.Tools.ImageScaler;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images
{
	public sealed class WebImageAssetThumbnailController
	{
		/// <summary>
		/// The asset whose thumbnails are handled; its project is cached alongside it for template
		/// links, paths and dependency tracking.
		/// </summary>
		private readonly WebImageAsset _imageAsset;
		private readonly WebProject _webProject;

		public WebImageAssetThumbnailController(WebImageAsset imageAsset)
		{
			_imageAsset = imageAsset;
			_webProject = imageAsset.WebProject;
		}

		/// <summary>
		/// Resolves each recorded thumbnail name against the output base folder of the given store
		/// and returns only files that exist; a null or empty name list gives an empty array.
		/// </summary>
		public IEnumerable<ZlpFileInfo> GetImageAssetThumbnailImageOutputFilePaths(
			StoreInformation storeInformation)
		{
			List<ZlpFileInfo> result = new List<ZlpFileInfo>();
			string[] imageThumbnailFileNames = _imageAsset.ThumbnailImageFileNames;

			if (imageThumbnailFileNames != null && imageThumbnailFileNames.Length > 0)
			{
				foreach (string imageFileName in imageThumbnailFileNames)
				{
					// Recorded names are relative to the output base folder, the form
					// CheckCreateImageAssetThumbnail stores.
					string imageFilePath = ZlpPathHelper.Combine(
						new FlavorManager(_webProject).GetOutputBaseFolderPath(storeInformation).FullName,
						imageFileName);

					ZlpFileInfo imageFile = new ZlpFileInfo(imageFilePath);

					// this will in some cases not exist!...
					if (imageFile.Exists)
					{
						result.Add(imageFile);
					}
				}
			}

			return result.ToArray();
		}

		#region Get Thumbnail Files

		/// <summary>
		/// Builds the physical thumbnail path for one store: flavor output base folder, then raw
		/// output base folder, then media\images\thumbnails\, then the suffixed file name.
		/// </summary>
		private ZlpFileInfo getImageAssetThumbnailOutputFilePath(
			TemplateProject templateProject,
			StoreInformation storeInformation,
			int thumbnailWidth, int thumbnailHeight)
		{
			var templateLink = _webProject.SettingsTemplateLink.LookupTemplateLink(templateProject);
			// With shared asset files, thumbnails go under the primary template project's folder
			// so every template links to one copy.
			if (templateLink.UseSharedAssetFiles)
			{
				templateLink = _webProject.SettingsTemplateLink.LookupTemplateLink(
					_webProject.SettingsTemplateLink.PrimaryTemplateProject);
			}

			string resultBaseFolderPath = templateLink.RawOutputBaseFolder;

			resultBaseFolderPath = ZlpPathHelper.Combine(
				resultBaseFolderPath,
				"media\\images\\thumbnails\\");

			ZlpFileInfo imageFile = new ZlpFileInfo(
				_imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy));

			// Size suffix, e.g. photo.jpg at 120 by 80 gives photo-120x80.jpg; with height 0 it
			// gives photo-120.jpg.
			string thumbnailImageFile = string.Format("{0}-{1}{2}",
				ZlpPathHelper.GetFileNameWithoutExtension(imageFile.FullName),
				thumbnailHeight > 0 ? string.Format("{0}x{1}", thumbnailWidth, thumbnailHeight) : thumbnailWidth,
				imageFile.Extension);

			resultBaseFolderPath = ZlpPathHelper.Combine(resultBaseFolderPath, thumbnailImageFile);
			// Backslashes make the relative part a file system path before it is put under the
			// store's output folder.
			resultBaseFolderPath = ZlpPathHelper.ConvertForwardSlashsToBackSlashs(resultBaseFolderPath);

			resultBaseFolderPath = ZlpPathHelper.Combine(
				new FlavorManager(_webProject).GetOutputBaseFolderPath(storeInformation).FullName,
				resultBaseFolderPath);

			return new ZlpFileInfo(resultBaseFolderPath);
		}

		/// <summary>
		/// Returns the thumbnail URL rooted at "/", with forward slashes and URL-encoded; throws
		/// NullReferenceException when the template link, or the primary project's link it is
		/// swapped for, is not found.
		/// </summary>
		public string GetImageAssetThumbnailAbsoluteVirtualFilePath(
			TemplateProject templateProject,
			int thumbnailWidth, int thumbnailHeight)
		{
			var templateLink = _webProject.SettingsTemplateLink.LookupTemplateLink(templateProject);

			if (templateLink == null)
			{
				throw new NullReferenceException();
			}

			if (templateLink.UseSharedAssetFiles)
			{
				templateLink = _webProject.SettingsTemplateLink.LookupTemplateLink(
					_webProject.SettingsTemplateLink.PrimaryTemplateProject);

				if (templateLink == null)
				{
					throw new NullReferenceException();
				}
			}

			string resultBaseFolderPath = ZlpPathHelper.CombineVirtual("/",
				templateLink.RawOutputBaseFolder, "media/images/thumbnails/");

			string imageFileName = _imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy);
			string thumbnailImageFile = string.Format("{0}-{1}{2}",
				ZlpPathHelper.GetFileNameWithoutExtension(imageFileName),
				thumbnailHeight > 0 ? string.Format("{0}x{1}", thumbnailWidth, thumbnailHeight) : thumbnailWidth,
				ZlpPathHelper.GetExtension(imageFileName));

			resultBaseFolderPath = ZlpPathHelper.CombineVirtual(resultBaseFolderPath, thumbnailImageFile);
			resultBaseFolderPath = ZlpPathHelper.ConvertBackSlashsToForwardSlashs(resultBaseFolderPath);

			resultBaseFolderPath = ProducerPathHelper.UrlEncode(resultBaseFolderPath,
				PathHelper.UrlEncoding.Unicode, Encoding.Default);

			return resultBaseFolderPath;
		}

		/// <summary>
		/// Builds the same rooted thumbnail path as the absolute variant, then expresses it
		/// relative to the page's virtual output path, so the URL depends on where the page sits.
		/// </summary>
		public string GetImageAssetThumbnailRelativeVirtualFilePath(
			TemplateProject templateProject,
			WebPage page,
			int thumbnailWidth, int thumbnailHeight)
		{
			var templateLink = _webProject.SettingsTemplateLink.LookupTemplateLink(templateProject);

			if (templateLink == null)
			{
				throw new NullReferenceException();
			}

			if (templateLink.UseSharedAssetFiles)
			{
				templateLink = _webProject.SettingsTemplateLink.LookupTemplateLink(
					_webProject.SettingsTemplateLink.PrimaryTemplateProject);

				if (templateLink == null)
				{
					throw new NullReferenceException();
				}
			}

			string resultBaseFolderPath = ZlpPathHelper.CombineVirtual("/",
				templateLink.RawOutputBaseFolder, "media/images/thumbnails/");

			string imageFileName = _imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy);
			string thumbnailImageFile = string.Format("{0}-{1}{2}",
				ZlpPathHelper.GetFileNameWithoutExtension(imageFileName),
				thumbnailHeight > 0 ? string.Format("{0}x{1}", thumbnailWidth, thumbnailHeight) : thumbnailWidth,
				ZlpPathHelper.GetExtension(imageFileName));

			resultBaseFolderPath = ZlpPathHelper.CombineVirtual(resultBaseFolderPath, thumbnailImageFile);

			string result = _webProject.PageManager.GetRelativePathFromTo(
				_webProject.PageManager.GetVirtualRelativePageOutputFilePath(page, templateProject, true),
				resultBaseFolderPath);

			// Slashes are normalized after the relative path is computed and before encoding.
			result = ZlpPathHelper.ConvertBackSlashsToForwardSlashs(result);

			result = ProducerPathHelper.UrlEncode(result,
				PathHelper.UrlEncoding.Unicode, Encoding.Default);

			return result;
		}

		#endregion

		#region Thumbnail Image Operations

		/// <summary>
		/// Regenerates the thumbnail in every output sub-store where it is missing or older than
		/// the working copy; when the working copy is missing, nothing is written and
		/// WasThumbnailCreated is false.
		/// </summary>
		public ThumbnailInfo CheckCreateImageAssetThumbnail(
			TemplateProject templateProject,
			StoreInformation storeInformation,
			OutputFlavor currentlyRenderedOutput,
			int thumbnailWidth, int thumbnailHeight,
			bool returnFullInfo)
		{
			string sourceImageFilePath = _imageAsset.GetFilePath(ImageFileVersion.WorkingCopy);

			if (ZlpIOHelper.FileExists(sourceImageFilePath))
			{
				// One result is shared by all sub-stores, so dimensions set for one carry over to
				// the rest.
				var result = new ThumbnailInfo { WasThumbnailCreated = false };

				foreach (var subStoreInfo in storeInformation.OutputFlavorStoreInformationArray)
				{
					ZlpFileInfo outputFile = getImageAssetThumbnailOutputFilePath(
						templateProject,
						subStoreInfo,
						thumbnailWidth, thumbnailHeight);

					bool hasToRecreate;

					if (outputFile.Exists)
					{
						// An existing thumbnail is rebuilt only when the source file is newer.
						hasToRecreate = ProducerFileHelper.IsFileOneNewerThanFileTwo(
							new ZlpFileInfo(sourceImageFilePath), outputFile);
					}
					else
					{
						hasToRecreate = true;
					}

					if (hasToRecreate)
					{
						using Image loadedImg = ImageHelper.LoadImage(sourceImageFilePath);
						// A scaler call may replace img; img.Dispose below handles that image,
						// while the using declaration disposes the loaded one.
						Image img = loadedImg;

						// A positive height means scale and crop into the width by height box;
						// otherwise only the width is reduced, keeping proportions.
						if (thumbnailHeight > 0)
						{
							// An image that already fits is copied unchanged, so its size is not
							// set here and is read from the file further down.
							if (ImageScaler.NeedReduceSizeProportionally(
								img, thumbnailWidth, thumbnailHeight))
							{
								img = ProducerImageScaler.ScaleAndCropImageBoundingBox(
									img, thumbnailWidth, thumbnailHeight, false);

								ImageAssetHelper.CheckSaveImage(
									_webProject, img, outputFile);

								if (returnFullInfo)
								{
									result.ThumbnailWidth = img.Width;
									result.ThumbnailHeight = img.Height;
								}
							}
							else
							{
								// just copy file
								ProducerFileHelper.CopyFile(new ZlpFileInfo(sourceImageFilePath),
									outputFile, null);
							}
						}
						else
						{
							if (ImageScaler.NeedReduceSizeProportionallyX(img, thumbnailWidth))
							{
								img = ImageScaler.ReduceSizeProportionallyX(
									img, thumbnailWidth);

								ImageAssetHelper.CheckSaveImage(
									_webProject, img, outputFile);

								if (returnFullInfo)
								{
									result.ThumbnailWidth = img.Width;
									result.ThumbnailHeight = img.Height;
								}
							}
							else
							{
								// just copy file
								ProducerFileHelper.CopyFile(new ZlpFileInfo(sourceImageFilePath),
									outputFile, null);
							}
						}
						img.Dispose();

						// Reported in both branches so the thumbnail counts as an output file of
						// this sub-store even when it was not rebuilt.
						_webProject.DependencyManager.NotifyFileCreated(outputFile, subStoreInfo);

						// Stored relative to the output base folder, the form
						// GetImageAssetThumbnailImageOutputFilePaths resolves again.
						string thumbnailRelativePath = ZlpPathHelper.GetRelativePath(
							new FlavorManager(_webProject).GetOutputBaseFolderPath(subStoreInfo).FullName,
							outputFile.FullName);

						_imageAsset.AddThumbnailImageFileName(thumbnailRelativePath);
						_imageAsset.Store(subStoreInfo);
					}
					else
					{
						_webProject.DependencyManager.NotifyFileCreated(outputFile, subStoreInfo);
					}

					if (returnFullInfo)
					{
						// Fills dimensions from the written file when scaling did not set them,
						// e.g. after a plain copy or when nothing was rebuilt.
						if (result.ThumbnailWidth <= 0 || result.ThumbnailHeight <= 0)
						{
							var dim = ProducerImageHelper.GetImageDimensions(outputFile.FullName);
							result.ThumbnailWidth = dim.Width;
							result.ThumbnailHeight = dim.Height;
						}
					}

					// Becomes true only when a rebuild happened for the sub-store of the currently
					// rendered flavor, and stays true afterwards.
					if (hasToRecreate && (result.WasThumbnailCreated == false))
					{
						result.WasThumbnailCreated = (currentlyRenderedOutput == subStoreInfo.OutputFlavor);
					}
				}

				return result;
			}
			else
			{
				return new ThumbnailInfo { WasThumbnailCreated = false };
			}
		}

		#endregion
	}
}
