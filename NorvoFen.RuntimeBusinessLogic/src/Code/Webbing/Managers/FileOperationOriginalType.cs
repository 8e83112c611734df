/*
 * Other is -1, so Page starts at 0 and PlainFileOperation ends at 6.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers
{
    public enum FileOperationOriginalType
    {
        Other = -1,
        Page,
        PageItem,
        ImageAsset,
        FileAsset,
        FolderAsset,
        Template,
        PlainFileOperation
    }
}
