namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.FileOperations {
    using System.IO;

    /// <summary>
    /// File actions for rendering. Copying takes a source, a destination and a force flag and
    /// returns a bool, while deleting takes only the source.
    /// </summary>
    public interface IRenderFileOperationImplementation {
        bool DoCopyFile(FileInfo filePath, FileInfo destinationFilePath, bool force);

        void DoDeleteFile(FileInfo sourceFilePath);
    }
}
