/*
 * Computes where a file asset is written on disk and under which URL it is referenced during web
 * project generation, and copies an asset into another web project. Disk and URL paths follow one
 * rule: an asset with an alternative virtual output folder is placed there, otherwise under the
 * template link's media files area plus the category's folder. In these path methods the file name
 * comes from the project's AssetManager, decorated for the given versioning version. URL results
 * are converted to forward slashes and URL-encoded, with spaces and dots encoded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.AppDeployment.Transport;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using System.Text;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets.Directors
{
	public class WebFileAssetDirector : WebAssetWithPhysicalFileDirector
	{
		private readonly WebProject _webProject;
		private readonly WebFileAsset _fileAsset;

		public WebFileAssetDirector(WebFileAsset fileAsset) :
			base(fileAsset)
		{
			_fileAsset = fileAsset;
			// The project is captured once here; the import method builds a new director for the
			// imported asset after switching its project.
			_webProject = fileAsset.WebProject;
		}

		public FileInfo GetFileAssetOutputFilePath(WebSettingsTemplateLink templateLink, VersioningVersion versioningVersion)
		{
			string resultPath;
			if (String.IsNullOrEmpty(_fileAsset.AlternativeVirtualRelativeOutputFolder))
			{
				// A null category passes a null folder to GetFileAssetRelativeFolder.
				DirectoryInfo categorySourceFolderRelative = _fileAsset.Category?.SourceFolderAbsolute;

				// The dynamically linked and the plain case combine the same parts here.
				if (_fileAsset.IsDynamicallyLinked)
				{
					resultPath = PathHelper.Combine(
						templateLink.OutputMediaFilesFolder.FullName,
						_webProject.AssetManager.GetFileAssetRelativeFolder(categorySourceFolderRelative),
						_webProject.AssetManager.DecorateAssetOutputFileName(
							_fileAsset,
							_fileAsset.IntelliVisualOutputFileName,
							versioningVersion));
				}
				else
				{
					resultPath = PathHelper.Combine(
						templateLink.OutputMediaFilesFolder.FullName,
						_webProject.AssetManager.GetFileAssetRelativeFolder(categorySourceFolderRelative),
						_webProject.AssetManager.DecorateAssetOutputFileName(
							_fileAsset,
							_fileAsset.IntelliVisualOutputFileName,
							versioningVersion));
				}
			}
			else
			{
				// With an alternative folder, the path is rooted at the template link's output
				// base folder instead of its media files folder.
				if (_fileAsset.IsDynamicallyLinked)
				{
					resultPath = PathHelper.Combine(
						templateLink.OutputBaseFolder.FullName,
						_fileAsset.AlternativeVirtualRelativeOutputFolder,
						_webProject.AssetManager.DecorateAssetOutputFileName(
							_fileAsset,
							_fileAsset.IntelliVisualOutputFileName,
							versioningVersion));

				}
				else
				{
					resultPath = PathHelper.Combine(
						templateLink.OutputBaseFolder.FullName,
						_fileAsset.AlternativeVirtualRelativeOutputFolder,
						_webProject.AssetManager.DecorateAssetOutputFileName(
							_fileAsset,
							_fileAsset.IntelliVisualOutputFileName,
							versioningVersion));
				}
			}
			return new FileInfo(resultPath);
		}

		public string GetFileAssetAbsoluteVirtualFilePath(TemplateProject templateProject, VersioningVersion versioningVersion)
		{
			string absoluteVirtualPath;
			if (String.IsNullOrEmpty(_fileAsset.AlternativeVirtualRelativeOutputFolder))
			{
				string assetCategoryRawRelativeFolder;
				// A missing category and an empty relative folder both give an empty category
				// segment.
				if (String.IsNullOrEmpty(_fileAsset.Category?.SourceFolderRelative))
				{
					assetCategoryRawRelativeFolder = String.Empty;
				}
				else
				{
					assetCategoryRawRelativeFolder = _fileAsset.Category.SourceFolderRelative;
				}

				WebSettingsTemplateLink templateLink = _webProject.Settings.LookupTemplateLink(templateProject, PageRetrieveActiveMode.OnlyActive);
				// Templates that share asset files resolve to the primary template project's link,
				// so each of them references the same media URL.
				if (templateLink.UseSharedAssetFiles)
				{
					templateLink = _webProject.Settings.LookupTemplateLink(_webProject.PrimaryTemplateProject, PageRetrieveActiveMode.OnlyActive);
				}
				absoluteVirtualPath = PathHelper.CombineVirtual("/",
					templateLink.RawOutputBaseFolder,
					"media/files/",
					assetCategoryRawRelativeFolder,
					_webProject.AssetManager.DecorateAssetOutputFileName(
						_fileAsset,
						_fileAsset.IntelliVisualOutputFileName,
						versioningVersion
					));
			}
			else
			{
				// The alternative folder is used as given, with no leading "/" added and no
				// template link consulted.
				absoluteVirtualPath = PathHelper.CombineVirtual(
					_fileAsset.AlternativeVirtualRelativeOutputFolder,
					_webProject.AssetManager.DecorateAssetOutputFileName(
						_fileAsset,
						_fileAsset.IntelliVisualOutputFileName,
						versioningVersion)
				);
			}

			string result = absoluteVirtualPath;
			result = PathHelper.ConvertBackSlashsToForwardSlashs(result);
			// Spaces and dots are URL-encoded, with Encoding.Default used for the character bytes.
			result = ProducerPathHelper.UrlEncode(result,
				PathHelper.UrlEncoding.EncodeSpace | PathHelper.UrlEncoding.EncodeDot, Encoding.Default);
			return result;
		}

		public string GetFileAssetRelativeVirtualFilePath(TemplateProject templateProject, WebPage page, VersioningVersion versioningVersion)
		{
			string absoluteVirtualPath;
			if (String.IsNullOrEmpty(_fileAsset.AlternativeVirtualRelativeOutputFolder))
			{
				string assetCategoryRawRelativeFolder = String.Empty;
				if (!String.IsNullOrEmpty(_fileAsset.Category?.SourceFolderRelative))
				{
					assetCategoryRawRelativeFolder = _fileAsset.Category.SourceFolderRelative;
				}

				WebSettingsTemplateLink templateLink = _webProject.Settings.LookupTemplateLink(templateProject, PageRetrieveActiveMode.OnlyActive);
				if (templateLink.UseSharedAssetFiles)
				{
					templateLink = _webProject.Settings.LookupTemplateLink(_webProject.PrimaryTemplateProject, PageRetrieveActiveMode.OnlyActive);
				}
				absoluteVirtualPath = PathHelper.CombineVirtual("/",
					templateLink.RawOutputBaseFolder,
					"media/files/",
					assetCategoryRawRelativeFolder,
					_webProject.AssetManager.DecorateAssetOutputFileName(
						_fileAsset,
						_fileAsset.IntelliVisualOutputFileName,
						versioningVersion
				));
			}
			else
			{
				absoluteVirtualPath = PathHelper.CombineVirtual(
					_fileAsset.AlternativeVirtualRelativeOutputFolder,
					_webProject.AssetManager.DecorateAssetOutputFileName(
						_fileAsset,
						_fileAsset.IntelliVisualOutputFileName,
						versioningVersion)
				);
			}

			// The asset's absolute virtual path is made relative to the page's own output path, so
			// the link resolves from where the page is written.
			string pageAbsoluteVirtualPath = _webProject.PageManager.GetVirtualRelativePageOutputFilePath(
				page, templateProject, versioningVersion);

			string result = _webProject.PageManager.GetRelativePathFromTo(
				pageAbsoluteVirtualPath,
				absoluteVirtualPath);
			result = PathHelper.ConvertBackSlashsToForwardSlashs(result);
			result = ProducerPathHelper.UrlEncode(result,
				PathHelper.UrlEncoding.EncodeSpace | PathHelper.UrlEncoding.EncodeDot, Encoding.Default);
			return result;
		}

		public WebFileAsset ImportFileAssetToOtherWebProject(string objectIDPrefix, WebProject destinationWebProject, IDictionary<int, int> mapOldToNewCategoryID)
		{
			// The clone carries no physical file and gets a fresh ID once it belongs to the
			// destination project.
			WebFileAsset resultFileAsset = _fileAsset.Clone(
				WebAssetWithPhysicalFile.CloneOptions.NoPhysicalFile);
			resultFileAsset.WebProject = destinationWebProject;
			resultFileAsset.ResetID();

			// Categories missing from the map keep their old ID unchanged.
			if (mapOldToNewCategoryID.ContainsKey(_fileAsset.CategoryID))
			{
				resultFileAsset.CategoryID = mapOldToNewCategoryID[_fileAsset.CategoryID];
			}

			// The preferred object ID is prefix, "$" and the old ID, so "imp" and "logo" give
			// "imp$logo"; if that is taken, ResetObjectID assigns another.
			string objectID = String.Format("{0}${1}", objectIDPrefix, _fileAsset.ObjectID);
			if (destinationWebProject.AssetManager.IsAssetObjectIDInUse(objectID))
			{
				resultFileAsset.ResetObjectID();
			}
			else
			{
				resultFileAsset.ObjectID = objectID;
			}

			if (!resultFileAsset.IsDynamicallyLinked)
			{
				// Only assets that are not dynamically linked get a copied file: a unique file
				// name is chosen in the folder of the clone's source path using Prefix mode, and
				// the visual output name is made unique too.
				FileInfo newFileInfo = ProducerFileHelper.GenerateUniqueDstFilePath(
					_fileAsset.SourceFilePath, resultFileAsset.SourceFilePath.Directory, FileUniqueMode.Prefix);

				resultFileAsset.SourceFileName = newFileInfo.Name;
				var fileAssetDirector = new WebFileAssetDirector(resultFileAsset);
				resultFileAsset.VisualOutputFileName = fileAssetDirector.LookupUniqueDestinationFileName(_fileAsset.VisualOutputFileName);
				// The asset is stored before the file is copied, and the copy is skipped when the
				// source file does not exist.
				resultFileAsset.Store();

				if (_fileAsset.SourceFilePath.Exists)
				{
					ProducerFileHelper.CopyFile(_fileAsset.SourceFilePath, newFileInfo);
				}
			}

			return resultFileAsset;
		}
	}
}
