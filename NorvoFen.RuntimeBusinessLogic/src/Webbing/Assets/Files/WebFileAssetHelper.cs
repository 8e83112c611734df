using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files
{
	public static class WebFileAssetHelper
	{
		#region Public methods

		/// <summary>
		/// Only considers dynamically linked assets whose origin file still exists. Returns true
		/// after queuing a copy and saving the new origin date and size. The saved values change
		/// only in that case.
		/// </summary>
		public static bool CheckSetNeedPublishDynamicallyLinkedFile(WebFileAsset fileAsset)
		{
			if (!fileAsset.IsDynamicallyLinked) return false; // not dynamically linked asset

			if (!fileAsset.FullImportOriginFilePath.Exists) return false; // will refetch, so no needToPublish == true

			var fileLastWriteDate = fileAsset.FullImportOriginFilePath.LastWriteTime;
			var savedFileLastWriteDate = fileAsset.LastImportedDate;

			var fileSize = fileAsset.FullImportOriginFilePath.Length;
			var savedFileSize = fileAsset.LastImportedFileSize;

			// when the saved fileLastWriteDate is newer we assume the user restored the backup and the fileimport.xml has not been
			// updated (which usually live completely in backup).
			// In this case we DO NOT set NeedToPublish to true.
			if (savedFileLastWriteDate >= fileLastWriteDate && fileSize == savedFileSize) return false;

			// well, file is either newer now, or it's filesize changed.

			// ok! copy it!
			using (var todoManager = new RenderFileOperationManager(fileAsset.WebProject.Context.GlobalFolderEnvironment, fileAsset.WebProject, StoreInformation.All))
			{
				todoManager.AddTodoJobCopyFileAsset(fileAsset);
			}

			// store date and size
			fileAsset.LastImportedDate = fileLastWriteDate;
			fileAsset.LastImportedFileSize = fileSize;
			fileAsset.Store();
			return true;
		}

		#endregion
	}
}
