/*
 * Carries out publish operations on files. Copy and delete take a single file, FTP commands are
 * passed as a raw string, and a flag reports whether assets should be published.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Publishing {
    using System.IO;
    using NorvoFen.RuntimeBusinessLogic.Code.Rendering.FileOperations;

    public interface IPublishFileOperationImplementation {

        void DoCopyFile(FileInfo filePath);
        void DoDeleteFile(FileInfo filePath);
        void DoExecuteFtpCommand(string ftpCommand);

        bool WantPublishAssets { get; }

    }
}
