/*
 * Notify sink for the three processed publish operations: copy and delete pass their job info, and
 * FTP commands pass the command string.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Publishing {
    public interface IPublishFileOperationManagerNotifySink {
        void OnProcessDelete(PublishFileOperationJobInfo job);
        void OnProcessCopy(PublishFileOperationJobInfo job);
        void OnProcessExecuteFtpCommand(string ftpCommand);
    }
}
