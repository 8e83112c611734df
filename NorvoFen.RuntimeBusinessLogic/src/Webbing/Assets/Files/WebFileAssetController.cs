/*
 * Works out names and paths for one web file asset and copies it into another project.
 * LookupUniqueDestinationFileName queries the project's Asset table for a visual output name that
 * no other asset uses, and the cross-project import relies on it after cloning the record. The
 * path methods share one rule: if there is no alternative output folder, the file goes under the
 * media files folder keyed by the category's source folder, otherwise under the alternative
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Ralvenor.VoyagerLibrary.Common.IO;

using Ralvenor.VoyagerLibrary.Data.Caching;

using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBase.Sys;

using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

using ZetaShortPaths;

#nullable enable

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files
{
	public class WebFileAssetController
	{
		WebFileAsset _fa;
		/// <summary>
		/// Taken from the asset at construction, and every database lookup and output setting goes
		/// through it. A controller built on a clone whose WebProject was reassigned therefore
		/// queries the clone's project.
		/// </summary>
		readonly WebProject _webProject;

		//----------------------------------------------------------------------
		public WebFileAssetController(WebFileAsset fileAsset)
		//----------------------------------------------------------------------
		{
			_fa = fileAsset;
			_webProject = _fa.WebProject;
		}

		//----------------------------------------------------------------------
		public string LookupUniqueDestinationFileName(string desiredFileName)
		//----------------------------------------------------------------------
		{
			// The name is first made valid for URLs, then any remaining invalid characters are
			// replaced with hyphens; the null guard turns a null result into an empty string.
			desiredFileName = ProducerStringHelper.MakeValidFileName(desiredFileName,
				new ValidFileOrFolderNameParameters()
					{
						ForUrl = true,
					});

			desiredFileName = Regex.Replace(desiredFileName ?? String.Empty, ProducerStringHelper.InvalidFileNameCharactersGroup, "-", RegexOptions.IgnoreCase);

			ZspSplittedPath? desiredFileNameInfo = ZspPathHelper.SplitPath(desiredFileName);
			string numeral = String.Empty;

			const int MaxTries = 10;
			for (int tries = 0; tries < MaxTries; tries++)
			{
				// Each try rebuilds the name as stem + numeral + extension; if the split result is
				// null, only the numeral remains.
				string newFileName = desiredFileNameInfo?.NameWithoutExtension + numeral + desiredFileNameInfo?.Extension;

				string newVirtualRelativeFilePath = ZspPathHelper.CombineVirtual(_fa.CalculateRelativeVirtualOutputFolderPath(), newFileName);

				// This counts other assets whose precalculated output path equals the candidate.
				// The asset's own ID is excluded, so it never collides with its own row. With no
				// data querier the call is skipped, Convert.ToInt32(null) gives 0, and the first
				// candidate wins.
				int cnt = Convert.ToInt32(_webProject.DataQuerier?.ExecuteValue(
					"SELECT COUNT(*)\r\n" +
					"                        FROM [Asset]\r\n" +
					"                        WHERE [PrecalculatedRelativeOutputPath]=@Path\r\n" +
					"                        AND [ID]<>@ID",
				_webProject.DataQuerier.CreateParameterCollection(
					new DbParameter[]
				{
					_webProject.DataQuerier.CreateParameter("Path", newVirtualRelativeFilePath),
					_webProject.DataQuerier.CreateParameter("ID", _fa.ID)
				}),
					new DataCacheInformation("Asset")));

				if (cnt <= 0)
				{
					return newFileName;
				}

				// For report.pdf the tries are report.pdf, report-01.pdf, up to report-09.pdf. The
				// -10 numeral set after the tenth failure is never checked.
				numeral = "-" + (tries + 1).ToString("00");
			}

			// When ten candidates are taken, a 32-hex-digit GUID suffix is added without another
			// query.
			return desiredFileNameInfo?.NameWithoutExtension + "-" + Guid.NewGuid().ToString("N") + desiredFileNameInfo?.Extension;
		}

		//----------------------------------------------------------------------
		[SuppressMessage("Design", "MA0051:Method is too long", Justification = "<Ausständig>")]
		public FileInfo GetFileAssetOutputFilePath(StoreInformation? storeInformation)
		//----------------------------------------------------------------------
		{
			// A null store falls back to StoreInformation.All in both branches. An alternative
			// folder is resolved from the output or preview base folder instead of the media files
			// folder.
			if (String.IsNullOrEmpty(_fa.AlternativeVirtualRelativeOutputFolder))
			{
				DirectoryInfo? sourceFolderAbsolute = _fa.Category?.SourceFolderAbsolute;
				return _webProject.SettingsOutput.GetOutputMediaFilesFolder(storeInformation ?? StoreInformation.All).
					CombineFile(		_webProject.AssetManager.GetFileAssetRelativeFolder(sourceFolderAbsolute), _fa.IntelliVisualOutputFileName);
			}
			else
			{
				return _webProject.SettingsOutput.GetOutputOrPreviewBaseFolder(storeInformation ?? StoreInformation.All)
					.CombineFile(_fa.AlternativeVirtualRelativeOutputFolder, _fa.IntelliVisualOutputFileName);
			}
		}

		//----------------------------------------------------------------------
		public string GetFileAssetRelativeVirtualFilePath(Layout layout, WebPage page)
		//----------------------------------------------------------------------
		{
			// The relative path runs from the page's output file to this asset. Backslashes become
			// slashes, and the result is URL-encoded as non-Unicode using the system default
			// encoding.
			string thisAssetAbsoluteVirtualFilePath = GetFileAssetAbsoluteVirtualFilePath();
			return ProducerPathHelper.UrlEncode(
				ZspPathHelper.ConvertBackSlashsToForwardSlashs(_webProject.PageManager.GetRelativePathFromTo(
				WebPageManager.GetVirtualRelativePageOutputFilePath(page, layout, true, false),
				thisAssetAbsoluteVirtualFilePath)), PathHelper.UrlEncoding.NonUnicode, Encoding.Default);
		}

		//----------------------------------------------------------------------
		public string GetFileAssetAbsoluteVirtualFilePath()
		//----------------------------------------------------------------------
		{
			string result;
			// Without an alternative folder the path is built from /media/files/, the category's
			// relative source folder (if any) and the output name. For example, docs and a.pdf are
			// combined under /media/files/.
			if (String.IsNullOrEmpty(_fa.AlternativeVirtualRelativeOutputFolder))
			{
				string relCategoryFilePath = String.Empty;
				if (!String.IsNullOrEmpty(_fa.Category?.SourceFolderRelative))
				{
					relCategoryFilePath = _fa.Category.SourceFolderRelative;
				}
				result = ZspPathHelper.CombineVirtual("/media/files/",
					relCategoryFilePath, _fa.IntelliVisualOutputFileName);
			}
			else
			{
				result = ZspPathHelper.CombineVirtual(_fa.AlternativeVirtualRelativeOutputFolder, _fa.IntelliVisualOutputFileName);
			}
			return result;
		}

		//----------------------------------------------------------------------
		public WebFileAsset ImportFileAssetToOtherWebProject(string? objectIDPrefix,
			WebProject destinationWebProject,
			IDictionary<int, int>? mapOldToNewCategoryID,
			StoreInformation? storeInformation)
		//----------------------------------------------------------------------
		{
			// first clon any registered database entries, so they would not overwrite the entries of destinationWebProject
			WebFileAsset destFileAssetTo = _fa.Clone(CloneOptions.NoPhysicalFile, storeInformation ?? StoreInformation.All, destinationWebProject);
			// This is set before the new controller below is created, so the name collision check
			// runs against the destination project.
			destFileAssetTo.WebProject = destinationWebProject;

			if (mapOldToNewCategoryID != null && mapOldToNewCategoryID.TryGetValue(_fa.CategoryID, out int assetCategoryID1))
			{
				destFileAssetTo.CategoryID = assetCategoryID1;
			}

			// For example, prefix imp and object ID logo give imp$logo. If that is already in use
			// in the destination, the clone gets a reset object ID instead.
			string objectID = String.IsNullOrEmpty(objectIDPrefix) ? _fa.ObjectID : objectIDPrefix + "$" + _fa.ObjectID;
			if (destinationWebProject.AssetManager.IsAssetObjectIDInUse(objectID))
			{
				destFileAssetTo.ResetObjectID();
			}
			else
			{
				destFileAssetTo.ObjectID = objectID;
			}

			// this might also modify the SourceFileName property, by either using the unique name if availabe or appending a unique suff8ix
			FileInfo dstFile = ProducerFileHelper.GenerateUniqueDstFilePath(_fa.SourceFilePath, destFileAssetTo.SourceFilePath?.Directory, FileUniqueMode.RealLookup);
			// The source file name is chosen against the clone's source folder, and the visual
			// output name against the destination's Asset table.
			destFileAssetTo.SourceFileName = dstFile.Name;
			destFileAssetTo.VisualOutputFileName = new WebFileAssetController(destFileAssetTo).LookupUniqueDestinationFileName(_fa.VisualOutputFileName);

			// The record is stored before the physical copy, so a missing source file leaves a
			// stored record with no copied file.
			destFileAssetTo.Store(storeInformation ?? StoreInformation.All);

			if (_fa.SourceFilePath?.Exists ?? false)
			{
				ProducerFileHelper.CopyFile(_fa.SourceFilePath, dstFile);
			}
			return destFileAssetTo;
		}
	}
}
