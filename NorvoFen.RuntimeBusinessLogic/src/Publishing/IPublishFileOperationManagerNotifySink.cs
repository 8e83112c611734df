/*
 * Receives one callback per kind of file operation job. A multi-file copy arrives as its list of
 * files together with their total size.
 */
namespace NorvoFen.RuntimeBusinessLogic.Publishing;

public interface IPublishFileOperationManagerNotifySink
{
    void OnProcessDelete(PublishFileOperationJobInfo job);
    void OnProcessCopy(PublishFileOperationJobInfo job);
    void OnProcessCopyMultiple(IEnumerable<FileInfo> jobs, long totalSize);
    void OnProcessBackup(PublishFileOperationJobInfo job);
    void OnProcessModify(PublishFileOperationJobInfo job);
}
