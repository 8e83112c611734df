namespace NorvoFen.RuntimeBase.Files;

/// <summary>
/// What ProducerFileHelper.CopyFolderTree does per file and folder, and on errors. Unset actions copy everything and let errors through.
/// </summary>
public class CopyFolderTreeOptions
{
    public ProducerFileHelper.CopyFileDelegate FileAction { get; set; }
    public ProducerFileHelper.CopyFolderDelegate FolderAction { get; set; }
    public ProducerFileHelper.CopyFileErrorDelegate FileErrorAction { get; set; }
    public ProducerFileHelper.CopyFolderErrorDelegate FolderErrorAction { get; set; }
    public int MaxRetryCount { get; set; } = ProducerFileHelper.DefaultRetryCount;
    public int RetrySleepDelaySeconds { get; set; } = ProducerFileHelper.DefaultSleepDelaySeconds;
}
