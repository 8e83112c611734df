/*
 * Copies Exif metadata from a JPEG source file onto an image asset when the project enables it.
 * CheckSetExifInfos first asks wantExif, then reads the Exif data. Keywords go to the alt text,
 * the caption to the description and the title to the asset name, each only when present, and
 * every branch is logged.
 */
using System;
using System.IO;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Images.Exif;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images
{
	public static class WebImageAssetExifHelper
	{
		/// <summary>
		/// A null file or a false wantExif skips all Exif reading, and a null Exif result ends
		/// after logging. Existing values are overwritten only by non-empty Exif fields.
		/// </summary>
		public static void CheckSetExifInfos(WebImageAsset imageAsset, FileInfo sourceFilePath, WebProjectFolder projectFolder = null)
		{
			if (sourceFilePath != null
				&& wantExif(imageAsset.WebProject, sourceFilePath))
			{
				LogAndTraceHelper.LogInfo(
					$"About to set Exif information " +
					$"to image asset „{imageAsset}“ " +
					$"from image file „{sourceFilePath}“...");
				var exif = ExifController.GetExif(sourceFilePath.FullName);
				if (exif == null)
				{
					LogAndTraceHelper.LogInfo(
						$"NO Exif information returned " +
						$"for image file „{sourceFilePath}“. Finished.");
				}
				else
				{
					LogAndTraceHelper.LogInfo(
						$"Exif information WAS returned " +
						$"for image file „{sourceFilePath}“. Processing.");
					LogAndTraceHelper.LogInfo(
						$"Exif infos: " +
						exif.Dump());

					// Without a given folder, the first project folder is used, counting inactive
					// and hidden pages too.
					if (projectFolder == null)
					{
						projectFolder = imageAsset.WebProject.PageManager.GetFirstProjectFolder(
							PageActiveMode.All,
							PageVisibleMode.All);
					}

					// Keywords are joined with a comma and a space; e.g. sea and boat become 'sea,
					// boat'.
					if (exif.Keywords != null && exif.Keywords.Length > 0)
					{
						imageAsset.SetDynamicAltText(projectFolder, string.Join(", ", exif.Keywords));
					}

					if (!string.IsNullOrWhiteSpace(exif.Caption))
					{
						imageAsset.SetDynamicDescription(projectFolder, exif.Caption);
					}

					if (!string.IsNullOrWhiteSpace(exif.Title))
					{
						imageAsset.Name = exif.Title;
					}

					LogAndTraceHelper.LogInfo(
						$"Finished setting Exif information " +
						$"to image asset „{imageAsset}“ " +
						$"from image file „{sourceFilePath}“.");
				}
			}
			else
			{
				LogAndTraceHelper.LogInfo(
					$"NOT setting Exif information " +
					$"to image asset „{imageAsset}“ " +
					$"from image file „{sourceFilePath}“, " +
					$"because Exif applying is disabled or unsupported file type.");
			}
		}

		/// <summary>
		/// Requires a project, an existing file, the project attribute import_image_asset_exif read
		/// as true (false is the fallback passed to ToBoolean), and a .jpg, .jpeg or .jpe extension
		/// in any letter case.
		/// </summary>
		private static bool wantExif(WebProject project, FileInfo sourceFilePath)
		{
			if (project == null || sourceFilePath == null)
			{
				return false;
			}

			if (!sourceFilePath.Exists)
			{
				return false;
			}

			if (!project.AttributeManager.GetAttributeValueByName("import_image_asset_exif").ToBoolean(false))
			{
				return false;
			}

			var s = sourceFilePath.Extension.ToLowerInvariant();
			if (s == ".jpg" || s == ".jpeg" || s == ".jpe")
			{
				return true;
			}

			return false;
		}
	}
}
