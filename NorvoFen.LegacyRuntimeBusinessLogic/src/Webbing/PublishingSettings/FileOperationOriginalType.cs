/*
 * Values are set explicitly, so reordering the members keeps each number; Other is -1.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings
{
	public enum FileOperationOriginalType
	{
		Other = -1,
		Page = 0,
		ImageAsset = 2,
		FileAsset = 3,
		FolderAsset = 4,
		Template = 5,
		PlainFileOperation = 6
	}
}
