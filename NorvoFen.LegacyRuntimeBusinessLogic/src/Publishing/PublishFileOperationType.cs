/*
 * Publish operation kinds, with Unknown as the zero default.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing
{
    public enum PublishFileOperationType
    {
        Unknown = 0,
        Copy,
        Delete,
        Command, 
        Backup,
        Modify
    }
}
