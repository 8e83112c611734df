/*
 * Kinds of render file operation: copy, delete, bundle, folder delete.
 */
namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations
{
    public enum RenderFileOperationType
    {
        Copy,

        Delete,

        Bundle,

        DeleteFolder,
    }
}
