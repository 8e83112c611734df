/*
 * Works out where a file asset's rendered copy is written on disk and how pages link to it. It
 * also picks output file names that no other asset row already uses, and copies a file asset into
 * another web project. Each path method first checks whether the asset has an alternative output
 * folder. If it has none, the path is built from the template link's media files location and the
 * asset's category folder. Virtual paths are turned into forward-slash, URL-encoded strings before
 * they are returned.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using ZetaLongPaths;
using ZetaLongPaths.Native;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Files {
	public class WebFileAssetController {
		private readonly WebFileAsset _fileAsset;
		private readonly WebProject _webProject;

		public WebFileAssetController(WebFileAsset fileAsset) {
			_fileAsset = fileAsset;
			_webProject = fileAsset.WebProject;
		}

		/// <summary>
		/// Ermittelt auf Basis des gewünschten Dateinamens einen Dateinamen,
		/// der im Ausgabeordner noch nicht von einem anderen Asset benutzt wird.
		/// </summary>
		internal string LookupUniqueDestinationFileName(string desiredFileName) {
			// Zunächst ungewünschte Platzhalter ersetzen
			desiredFileName = Regex.Replace(desiredFileName, @"[^a-zA-Z_0-9%$\{\}\-\.\+!\\\(\),]", "-", RegexOptions.IgnoreCase);

			// Every character outside letters, digits and the listed symbols has already been
			// replaced by a hyphen, so "Preis liste.pdf" becomes "Preis-liste.pdf" before it is
			// split into name and extension.
			ZlpSplittedPath splittedPath = ZlpPathHelper.SplitPath(desiredFileName);
			String lurPostfix = "";
			// Tries at most ten names: the plain name first, then name-01 up to name-09. The
			// postfix is only set after a candidate clashes, so name-10 is never tried.
			for (int iter = 0; iter < 10; iter++) {
				string lur = splittedPath.NameWithoutExtension + lurPostfix + splittedPath.Extension;

				// Im gleichen Ordner darf es diese Datei nicht geben:
				String computeVirtualOutputPath = ZlpPathHelper.CombineVirtual(_fileAsset.CalculateRelativeVirtualOutputFolderPath(), lur);
				// Counts asset rows whose precalculated relative output path equals this asset's
				// relative output folder joined with the candidate. The asset's own row is
				// ignored, so keeping its current name is not a clash.
				int count = Convert.ToInt32(
					_webProject.DataQuerier.ExecuteValue(
						@"SELECT COUNT(*)
						FROM [Asset]
						WHERE [PrecalculatedRelativeOutputPath]=@Path
						AND [ID]<>@ID",
						_fileAsset.WebProject.DataQuerier.CreateParameterCollection(
							_fileAsset.WebProject.DataQuerier.CreateParameter("Path", computeVirtualOutputPath),
							_fileAsset.WebProject.DataQuerier.CreateParameter("ID", _fileAsset.ID)
						),
						new DataCacheInformation("Asset")
					)
				);
				if (count <= 0)
					return lur;

				lurPostfix = "-" + (iter + 1).ToString("00");
			}
			// When all ten candidates clash, a GUID in "N" format (32 hex digits) is appended to
			// the name, with no further database check.
			return splittedPath.NameWithoutExtension + "-" + Guid.NewGuid().ToString("N") + splittedPath.Extension;
		}

		/// <summary>
		/// Without an alternative folder, the path joins three parts: the link's media files
		/// folder, the asset manager's relative folder for the category source folder (null when
		/// there is no category) and the output file name. With one, it joins the link's output
		/// base folder, that folder and the file name.
		/// </summary>
		public ZlpFileInfo GetFileAssetOutputFilePath(WebSettingsTemplateLink templateLink, StoreInformation storeInformation) {
			String path;
			if (String.IsNullOrEmpty(_fileAsset.AlternativeVirtualRelativeOutputFolder)) {
				WebAssetCategory cat = _fileAsset.Category;
				ZlpDirectoryInfo assetSourceFolder = cat == null ? null : cat.SourceFolderAbsolute;
				if (_fileAsset.IsDynamicallyLinked) {
					path = ZlpPathHelper.Combine(templateLink.GetOutputMediaFilesFolder(storeInformation).FullName, _webProject.AssetManager.GetFileAssetRelativeFolder(assetSourceFolder), _fileAsset.IntelliVisualOutputFileName);
				} else {
					path = ZlpPathHelper.Combine(templateLink.GetOutputMediaFilesFolder(storeInformation).FullName, _webProject.AssetManager.GetFileAssetRelativeFolder(assetSourceFolder), _fileAsset.IntelliVisualOutputFileName);
				}
			} else {
				if (_fileAsset.IsDynamicallyLinked) {
					path = ZlpPathHelper.Combine(templateLink.GetOutputBaseFolder(storeInformation).FullName, _fileAsset.AlternativeVirtualRelativeOutputFolder, _fileAsset.IntelliVisualOutputFileName);
				} else {
					path = ZlpPathHelper.Combine(templateLink.GetOutputBaseFolder(storeInformation).FullName, _fileAsset.AlternativeVirtualRelativeOutputFolder, _fileAsset.IntelliVisualOutputFileName);
				}
			}
			return new ZlpFileInfo(path);
		}

		/// <summary>
		/// Builds a site-absolute path from "/", the link's raw output base folder, media/files/,
		/// the category's relative source folder (empty when there is none) and the output file
		/// name. An unknown template project throws NullReferenceException. A link using shared
		/// asset files is swapped for the primary template project's link.
		/// </summary>
		public string GetFileAssetAbsoluteVirtualFilePath(TemplateProject templateProject) {
			string virtualPath;
			if (String.IsNullOrEmpty(_fileAsset.AlternativeVirtualRelativeOutputFolder)) {
				string cat = String.IsNullOrEmpty(_fileAsset.Category?.SourceFolderRelative) ? String.Empty : _fileAsset.Category.SourceFolderRelative;
				WebSettingsTemplateLink templateLink = _webProject.SettingsTemplateLink.LookupTemplateLink(templateProject);
				if (templateLink == null) {
					throw new NullReferenceException();
				}
				if (templateLink.UseSharedAssetFiles) {
					templateLink = _webProject.SettingsTemplateLink.LookupTemplateLink(_webProject.SettingsTemplateLink.PrimaryTemplateProject);
					if (templateLink == null) {
						throw new NullReferenceException();
					}
				}
				virtualPath = ZlpPathHelper.CombineVirtual("/", templateLink.RawOutputBaseFolder, "media/files/", cat, _fileAsset.IntelliVisualOutputFileName);
			} else {
				// An alternative output folder replaces the whole prefix, including media/files/
				// and the category folder.
				virtualPath = ZlpPathHelper.CombineVirtual(_fileAsset.AlternativeVirtualRelativeOutputFolder, _fileAsset.IntelliVisualOutputFileName);
			}

			// Kodiere die vielleicht deutschen Sonderzeichen
			String shortenedAssetIntendedVirtualPath = virtualPath;
			shortenedAssetIntendedVirtualPath = ZlpPathHelper.ConvertBackSlashsToForwardSlashs(shortenedAssetIntendedVirtualPath);
			shortenedAssetIntendedVirtualPath = ProducerPathHelper.UrlEncode(shortenedAssetIntendedVirtualPath, PathHelper.UrlEncoding.Unicode, Encoding.Default);

			return shortenedAssetIntendedVirtualPath;
		}

		/// <summary>
		/// Builds the same virtual path as GetFileAssetAbsoluteVirtualFilePath, then turns it into
		/// a path relative to the given page's own virtual output file path.
		/// </summary>
		public string GetFileAssetRelativeVirtualFilePath(TemplateProject templateProject, WebPage page, StoreInformation storeInformation) {
			String virtualPath;
			if (String.IsNullOrEmpty(_fileAsset.AlternativeVirtualRelativeOutputFolder)) {
				String cat = String.Empty;
				if (!String.IsNullOrEmpty(_fileAsset.Category?.SourceFolderRelative)) {
					cat = _fileAsset.Category.SourceFolderRelative;
				}
				WebSettingsTemplateLink templateLink = _webProject.SettingsTemplateLink.LookupTemplateLink(templateProject);
				if (templateLink == null) {
					throw new NullReferenceException();
				}
				if (templateLink.UseSharedAssetFiles) {
					templateLink = _webProject.SettingsTemplateLink.LookupTemplateLink(_webProject.SettingsTemplateLink.PrimaryTemplateProject);
					if (templateLink == null) {
						throw new NullReferenceException();
					}
				}
				virtualPath = ZlpPathHelper.CombineVirtual("/", templateLink.RawOutputBaseFolder, "media/files/", cat, _fileAsset.IntelliVisualOutputFileName);
			} else {
				virtualPath = ZlpPathHelper.CombineVirtual(_fileAsset.AlternativeVirtualRelativeOutputFolder, _fileAsset.IntelliVisualOutputFileName);
			}

			// Datei ist bekannt, wir berechnen relativen Verweis von der Webseite aus:
			String localPath = _webProject.PageManager.GetVirtualRelativePageOutputFilePath(page, templateProject, true);
			String shortenedAssetIntendedVirtualPath = _webProject.PageManager.GetRelativePathFromTo(localPath, virtualPath);

			// Kodiere die vielleicht deutschen Sonderzeichen
			shortenedAssetIntendedVirtualPath = ZlpPathHelper.ConvertBackSlashsToForwardSlashs(shortenedAssetIntendedVirtualPath);
			shortenedAssetIntendedVirtualPath = ProducerPathHelper.UrlEncode(shortenedAssetIntendedVirtualPath, PathHelper.UrlEncoding.Unicode, Encoding.Default);

			return shortenedAssetIntendedVirtualPath;
		}

		/// <summary>
		/// Clones the asset without its physical file and moves the clone to the destination
		/// project. The category is mapped only when the old ID is a key in mapOldToNewCategoryID.
		/// </summary>
		public WebFileAsset ImportFileAssetToOtherWebProject(string objectIDPrefix, WebProject destinationWebProject, IDictionary<int, int> mapOldToNewCategoryID, StoreInformation storeInformation) {
			WebFileAsset fa = _fileAsset.Clone(CloneOptions.NoPhysicalFile, storeInformation);
			fa.WebProject = destinationWebProject;
			if (mapOldToNewCategoryID.ContainsKey(_fileAsset.CategoryID))
				fa.CategoryID = mapOldToNewCategoryID[_fileAsset.CategoryID];

			// The new object ID is prefix$oldObjectID; for example, "imp" and "logo" give
			// "imp$logo". If that ID is already taken in the destination, the clone gets a reset
			// ID instead.
			String destinationObjectID = String.Format("{0}${1}", objectIDPrefix, _fileAsset.ObjectID);
			if (destinationWebProject.AssetManager.IsAssetObjectIDInUse(destinationObjectID)) {
				fa.ResetObjectID();
			} else {
				fa.ObjectID = destinationObjectID;
			}

			// Only assets that are not dynamically linked get a new source file name, a visual
			// output name checked against the destination project (the new controller queries
			// fa.WebProject) and a Store call.
			if (!fa.IsDynamicallyLinked) {
				ZlpFileInfo dstFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(_fileAsset.SourceFilePath, fa.SourceFilePath.Directory, FileUniqueMode.RealLookup);
				fa.SourceFileName = dstFilePath.Name;
				fa.VisualOutputFileName = new WebFileAssetController(fa).LookupUniqueDestinationFileName(_fileAsset.VisualOutputFileName);
				fa.Store(storeInformation);
				// Copying happens after Store, and only when the original source file exists.
				if (_fileAsset.SourceFilePath.Exists) {
					ProducerFileHelper.CopyFile(_fileAsset.SourceFilePath, dstFilePath, null);
				}
			}

			return fa;
		}
	}
}
