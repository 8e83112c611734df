/*
 * Copies, clones, moves and imports the physical files behind web file assets. Copy delegates to
 * the asset controller's cross-project import. CloneInto copies an asset's data, clears its
 * identity, remaps the category across project locations and can optionally import the file.
 * PerformFileOperation_Import is the step shared by cloning and ReImport: it copies a file into a
 * category folder, rebinds the asset to it and settles its visual name and object ID.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

using NorvoFen.RuntimeBase.Files;

using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

using ZetaShortPaths;

#nullable enable

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files
{
	public static class WebFileAssetImportController
	{
		//----------------------------------------------------------------------
		public static WebFileAsset Copy(StoreInformation? storeInformation, WebFileAsset sourceFileAsset, WebProject destinationProject)
		//----------------------------------------------------------------------
		{
			var controller = new WebFileAssetController(sourceFileAsset);
			// With no prefix and no category map, the asset keeps its object ID unless that ID is
			// taken, and it keeps its category ID.
			return controller.ImportFileAssetToOtherWebProject(null, destinationProject, null, storeInformation);
		}

		//----------------------------------------------------------------------
		[SuppressMessage("Design", "MA0051:Method is too long", Justification = "<Pending>")]
		internal static void CloneInto(WebFileAsset destinationFileAsset, WebFileAsset sourceFileAsset, CloneOptions cloneOptions, StoreInformation? storeInformation)
		//----------------------------------------------------------------------
		{
			destinationFileAsset.CopyFrom(sourceFileAsset, storeInformation);

			// Identity is cleared after CopyFrom so the clone cannot be stored over the source
			// record.
			destinationFileAsset.ResetID();
			destinationFileAsset.ResetObjectID();
			destinationFileAsset.ResetUnique();

			if (!destinationFileAsset.WebProject.IsSameLocation(sourceFileAsset.WebProject))
			{
				WebAssetCategory srcCategory = sourceFileAsset.Category;
				WebProject? dstWebProject = destinationFileAsset.WebProject;

				// a similar object category with the same name should exist. otherwise go for the name of the uiname
				WebAssetManager dstWebProjectAssetManager = dstWebProject.AssetManager;
				// The destination category is matched by Name, then by UIName, and otherwise falls
				// back to the category whose relative source folder is empty.
				WebAssetCategory dstCategory =
					dstWebProjectAssetManager.GetAssetCategoryByName(srcCategory.Name, AssetType.File) ??
					dstWebProjectAssetManager.GetAssetCategoryByName(srcCategory.UIName, AssetType.File) ??
					dstWebProjectAssetManager.GetFileAssetCategoryBySourceFolderRelative(string.Empty);
				destinationFileAsset.Category = dstCategory;
			}
			// With NoPhysicalFile only the record is cloned; otherwise the file import also
			// replaces SourceFileName.
			if (cloneOptions != CloneOptions.NoPhysicalFile)
			{
				WebFileAssetImportController.PerformFileOperation_Import(
					destinationFileAsset,
					sourceFileAsset.SourceFilePath,
					destinationFileAsset.Category);
			}
		}

		//----------------------------------------------------------------------
		[SuppressMessage("Design", "MA0051:Method is too long", Justification = "<Pending>")]
		/// <summary>
		/// This methods physically moves a file to another web asset category folder.
		/// </summary>
		/// <param name="storeInformation"></param>
		/// <param name="fileAssetToMove"></param>
		/// <param name="destinationAssetCategory"></param>
		public static void PerformFileOperation_MoveFromCurrentFolderToOtherFolder(
			StoreInformation? storeInformation, WebFileAsset fileAssetToMove,
			WebAssetCategory destinationAssetCategory
			)
		//----------------------------------------------------------------------
		{
			FileInfo dstFilePath = destinationAssetCategory.SourceFolderAbsolute.CombineFile(fileAssetToMove.SourceFileName);
			// The comparison ignores case. When the paths are equal no move happens, but the
			// category is still set and the asset is still stored.
			if (!fileAssetToMove.SourceFilePath.FullName.EqualsNoCase(dstFilePath.FullName))
			{
				ProducerFileHelper.MoveFileTo(fileAssetToMove.SourceFilePath, dstFilePath);
			}

			fileAssetToMove.Category = destinationAssetCategory;
			fileAssetToMove.Store(storeInformation);
		}

		//----------------------------------------------------------------------
		[SuppressMessage("Design", "MA0051:Method is too long", Justification = "<Pending>")]
		public static void PerformFileOperation_Import(
			WebFileAsset? fileAssetToImportInto, //NULLABLE
			FileInfo? copyFromFilePath,
			WebAssetCategory destinationAssetCategory)
		//----------------------------------------------------------------------
		{
			// This is captured before the asset is rebound, so the old file can be deleted
			// afterwards. Assets that are empty or have no existing file have nothing to delete.
			FileInfo? originalDstFilePath = fileAssetToImportInto != null && !fileAssetToImportInto.IsEmpty && fileAssetToImportInto.FileExists
				? fileAssetToImportInto.SourceFilePath : null;

			DirectoryInfo destFolder = destinationAssetCategory.SourceFolderAbsolute;
			destFolder.CheckCreate(); // ensures the desination folder exists

			// The target path is picked inside the folder by a real lookup, and the copy then goes
			// to exactly that path.
			FileInfo dstFile = ProducerFileHelper.GenerateUniqueDstFilePath(copyFromFilePath, destFolder, FileUniqueMode.RealLookup);

			copyFromFilePath.CopyToExact(dstFile);
			if (dstFile.Exists)
			{
				// Touching the file gives the copy a fresh timestamp.
				dstFile.Touch();
			}

			fileAssetToImportInto.LastImportedFilePath = copyFromFilePath;
			fileAssetToImportInto.Category = destinationAssetCategory;

			fileAssetToImportInto.SourceFileName = dstFile.Name;
			if (fileAssetToImportInto.IsEmpty)
			{
				// A new asset takes its visual name from the imported file's name, made unique in
				// the Asset table. It also uses that name as its display name and derives its
				// object ID from the name and its ID.
				fileAssetToImportInto.VisualOutputFileName = new WebFileAssetController(fileAssetToImportInto).LookupUniqueDestinationFileName(copyFromFilePath.Name);
				fileAssetToImportInto.Name = fileAssetToImportInto.VisualOutputFileName;
				fileAssetToImportInto.ObjectID = fileAssetToImportInto.WebProject.AssetManager.MakeValidAssetObjectID(fileAssetToImportInto.Name, fileAssetToImportInto.ID);
			}
			else
			{
				// The old file is deleted only if the asset now points to a different path.
				if (originalDstFilePath != null && !originalDstFilePath.EqualsNoCase(fileAssetToImportInto.SourceFilePath))
				{
					originalDstFilePath.SafeDelete();
				}

				// These checks run after the copy and the deletion, so a throw leaves the new file
				// in place.
				if (String.IsNullOrEmpty(fileAssetToImportInto.VisualOutputFileName))
				{
					throw new ZpRuntimeBusinessLogicException("VisualOutputFileName must be non-empty.");
				}

				if (String.IsNullOrEmpty(fileAssetToImportInto.ObjectID))
				{
					throw new ZpRuntimeBusinessLogicException("Object ID must be non-empty.");
				}

				// For example, a visual name of logo.png with a new logo.svg gets a fresh name
				// derived from logo.svg. Another .png keeps logo.png and its public path.
				if (!ZspPathHelper.GetExtension(fileAssetToImportInto.VisualOutputFileName)!.EqualsNoCase(copyFromFilePath.Extension))
				{
					fileAssetToImportInto.VisualOutputFileName = new WebFileAssetController(fileAssetToImportInto).LookupUniqueDestinationFileName(copyFromFilePath.Name);
					fileAssetToImportInto.Name = fileAssetToImportInto.VisualOutputFileName;
				}
			}
		}

		//----------------------------------------------------------------------
		public static void PerformFileOperation_ReImport(WebFileAsset fileAssetToImportTo, FileInfo copyFromFilePath)
		//----------------------------------------------------------------------
		{
			// The asset stays in its own category, so the import's non-empty branch replaces its
			// file.
			if (fileAssetToImportTo.IsEmpty)
			{
				throw new ZpRuntimeBusinessLogicException("File must not be empty when reimporting, but currently is.");
			}
			WebFileAssetImportController.PerformFileOperation_Import(fileAssetToImportTo, copyFromFilePath, fileAssetToImportTo.Category);
		}
	}
}
