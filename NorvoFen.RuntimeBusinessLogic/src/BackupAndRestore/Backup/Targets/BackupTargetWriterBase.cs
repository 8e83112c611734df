/*
 * Base for the destinations a backup is written into, tied to one web project. Each step (start,
 * add file, remove file, finish) has an abstract synchronous method and a virtual async wrapper.
 * The wrapper checks the token, calls the synchronous method and returns an already completed
 * task. Derived writers therefore need only the synchronous methods but may override the async
 * ones, and Cleanup has no async counterpart.
 */
using System.Threading;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup.Targets;

public abstract class BackupTargetWriterBase
{
    protected BackupTargetWriterBase(WebProject webProject)
    {
        this.WebProject = webProject;
    }

    /// <summary>
    /// Excluded from Newtonsoft.Json serialization of writer instances.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    protected WebProject WebProject { get; }

    public abstract bool CanPublishToWebserver { get; }

    public virtual Task StartBackupAsync(string backupDestinationFolderPath, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        this.StartBackup(backupDestinationFolderPath);
        return Task.CompletedTask;
    }

    public virtual Task AddFileAsync(string filePath, string relativeFilePath, Cancelable progress, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        this.AddFile(filePath, relativeFilePath, progress);
        return Task.CompletedTask;
    }

    public virtual Task RemoveFileAsync(string relativeFilePath, Cancelable progress, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        this.RemoveFile(relativeFilePath, progress);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The token is checked only before Finish starts; cancelling it during the synchronous call
    /// does not interrupt that call.
    /// </summary>
    public virtual Task<string> FinishAsync(Cancelable progress, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        return Task.FromResult(this.Finish(progress));
    }

    public abstract void StartBackup(string backupDestinationFolderPath);

    public abstract void AddFile(string filePath, string relativeFilePath, Cancelable progress);

    public abstract void RemoveFile(string relativeFilePath, Cancelable progress);

    public abstract string Finish(Cancelable progress);

    public abstract void Cleanup();
}
