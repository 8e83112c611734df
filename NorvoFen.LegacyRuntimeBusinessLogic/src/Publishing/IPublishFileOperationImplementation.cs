/*
 * Carries out publish operations: copying and deleting a file, running a command, backing up a
 * remote file by its relative path and applying a modification. A flag says whether assets are
 * published.
 */
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.ModifyingInformation;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing
{
    public interface IPublishFileOperationImplementation
    {
        bool WantPublishAssets { get; }

        void DoCopyFile (ZlpFileInfo filePath);

        void DoDeleteFile(ZlpFileInfo filePath);

        void DoExecuteCommand(string command);

        void DoBackupFile(string relativeRemoteFilePath );

        void DoModify(ModifyServerFileInformationBase modifyInfo);
    }
}
