/*
 * One callback for each publish operation kind; the command callback receives only the command
 * text, and the others receive the job info.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing
{
    public interface IPublishFileOperationManagerNotifySink
    {
        void OnProcessDelete(PublishFileOperationJobInfo job);
        void OnProcessCopy(PublishFileOperationJobInfo job);
        void OnProcessExecuteCommand(string command);
        void OnProcessBackup(PublishFileOperationJobInfo job);
        void OnProcessModify(PublishFileOperationJobInfo job);
    }
}
