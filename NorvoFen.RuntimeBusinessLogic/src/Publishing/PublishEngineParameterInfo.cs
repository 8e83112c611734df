/*
 * Gathers the parameters of a publish run: a project, a store information object, flags for which
 * kinds of jobs to process, and the sets of page and non-page jobs to publish. Subclasses fill
 * PageJobsToCopy and NonPageJobsToCopy through the protected setters. They can build those sets
 * with the four helper methods. Each helper opens a PublishFileOperationManager for the project
 * and a given store information, queries it, and disposes it before returning. The job sets are
 * hash sets, so a job equal to one already added is skipped and the first one added stays.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;

namespace NorvoFen.RuntimeBusinessLogic.Publishing;

/// <summary>
/// Only subclasses can create instances, because the sole constructor is protected.
/// </summary>
public class PublishEngineParameterInfo
{
    /// <summary>
    /// The project handed to every PublishFileOperationManager that the helper methods open.
    /// </summary>
    private readonly WebProject _project;
    private bool _everSetNonPageJobsToCopy;
    private PublishFileOperationJobInfoCollection _pageJobsToCopy;
    private PublishFileOperationJobInfoCollection _nonPageJobsToCopy;
    /// <summary>
    /// Both flags start true; only subclasses can read or change WantProcessCopyJobs.
    /// </summary>
    public bool WantProcessNonCopyJobs { get; set; } = true;
    protected bool WantProcessCopyJobs { get; set; } = true;
    /// <summary>
    /// Stores the result of Clone on the given store information, or null when null is passed.
    /// </summary>
    protected PublishEngineParameterInfo(WebProject project, StoreInformation storeInformation)
    {
        _project = project;
        StoreInformation = storeInformation?.Clone();
    }

    public StoreInformation StoreInformation { get; }

    /// <summary>
    /// Created empty on first read, so the getter never returns null.
    /// </summary>
    public PublishFileOperationJobInfoCollection PageJobsToCopy
    {
        get
        {
            return _pageJobsToCopy ?? (_pageJobsToCopy = new PublishFileOperationJobInfoCollection());
        }
        // The setter copies the given jobs into a new set, so later changes to the caller's
        // collection are not seen here; passing null makes the HashSet constructor throw
        // ArgumentNullException.
        protected set
        {
            _pageJobsToCopy = new PublishFileOperationJobInfoCollection(value);
        }
    }

    public PublishFileOperationJobInfoCollection NonPageJobsToCopy
    {
        get
        {
            return _nonPageJobsToCopy ?? (_nonPageJobsToCopy = new PublishFileOperationJobInfoCollection());
        }
        // Copies the jobs the same way as PageJobsToCopy, and also records that this set was
        // assigned at least once.
        protected set
        {
            _everSetNonPageJobsToCopy = true;
            _nonPageJobsToCopy = new PublishFileOperationJobInfoCollection(value);
        }
    }

    /// <summary>
    /// Fixed to true; there is no setter.
    /// </summary>
    public bool TreatWarningsAsErrors => true;

    public Action<WebProject> PreAction { get; set; }
    /// <summary>
    /// Returns only pending copy jobs of pages. The
    /// manager is disposed when the method returns, so the jobs must not depend on it afterwards.
    /// </summary>
    protected PublishFileOperationJobInfoCollection GetPredefinedDirtyPageCopyJobs(StoreInformation versioningVersion)
    {
        using var publishFileOperationManager = new PublishFileOperationManager(_project, versioningVersion);
        return publishFileOperationManager.GetAllDirtyJobs(PublishFileOperationType.Copy,
            FileOperationOriginalType.Page);
    }

    /// <summary>
    /// Collects dirty Delete, DeleteFolder, Copy, Backup and Modify jobs, in that order, for plain
    /// file operations, file assets, image assets and templates. A job equal to one from an earlier
    /// query is not added again, so the earlier instance is the one kept.
    /// </summary>
    protected PublishFileOperationJobInfoCollection GetPredefinedDirtyNonPageCopyJobs(StoreInformation versioningVersion)
    {
        using var publishFileOperationManager = new PublishFileOperationManager(_project, versioningVersion);
        var publishFileOperationJobInfoCollection = new PublishFileOperationJobInfoCollection();
        publishFileOperationJobInfoCollection.UnionWith(publishFileOperationManager.GetAllDirtyJobs(
            PublishFileOperationType.Delete,
            FileOperationOriginalType.PlainFileOperation, FileOperationOriginalType.FileAsset,
            FileOperationOriginalType.ImageAsset, FileOperationOriginalType.Template));
        publishFileOperationJobInfoCollection.UnionWith(publishFileOperationManager.GetAllDirtyJobs(
            PublishFileOperationType.DeleteFolder, FileOperationOriginalType.PlainFileOperation,
            FileOperationOriginalType.FileAsset, FileOperationOriginalType.ImageAsset,
            FileOperationOriginalType.Template));
        publishFileOperationJobInfoCollection.UnionWith(publishFileOperationManager.GetAllDirtyJobs(
            PublishFileOperationType.Copy, FileOperationOriginalType.PlainFileOperation,
            FileOperationOriginalType.FileAsset, FileOperationOriginalType.ImageAsset,
            FileOperationOriginalType.Template));
        publishFileOperationJobInfoCollection.UnionWith(publishFileOperationManager.GetAllDirtyJobs(
            PublishFileOperationType.Backup, FileOperationOriginalType.PlainFileOperation,
            FileOperationOriginalType.FileAsset, FileOperationOriginalType.ImageAsset,
            FileOperationOriginalType.Template));
        publishFileOperationJobInfoCollection.UnionWith(publishFileOperationManager.GetAllDirtyJobs(
            PublishFileOperationType.Modify, FileOperationOriginalType.PlainFileOperation,
            FileOperationOriginalType.FileAsset, FileOperationOriginalType.ImageAsset,
            FileOperationOriginalType.Template));
        return publishFileOperationJobInfoCollection;
    }

    /// <summary>
    /// Puts the pending page copy jobs in first and then the copy-all jobs generated for pages, so
    /// when the two match, the dirty instance is the one kept.
    /// </summary>
    protected PublishFileOperationJobInfoCollection GetPredefinedAllPageCopyJobs(StoreInformation storeInformation)
    {
        using var publishFileOperationManager = new PublishFileOperationManager(_project, storeInformation);
        var publishFileOperationJobInfoCollection = new PublishFileOperationJobInfoCollection();
        publishFileOperationJobInfoCollection.UnionWith(publishFileOperationManager.GetAllDirtyJobs(
            PublishFileOperationType.Copy, FileOperationOriginalType.Page));
        publishFileOperationJobInfoCollection.UnionWith(
            publishFileOperationManager.GenerateTodoJobCopyAll(FileOperationOriginalType.Page));
        return publishFileOperationJobInfoCollection;
    }

    /// <summary>
    /// Builds the same set as GetPredefinedDirtyNonPageCopyJobs, but adds the generated copy-all
    /// jobs for the four non-page types right after the dirty Copy jobs. A generated job equal to
    /// an earlier dirty job is dropped, and so is any later Backup or Modify job that equals an
    /// entry already in the set.
    /// </summary>
    protected PublishFileOperationJobInfoCollection GetPredefinedAllNonPageCopyJobs(StoreInformation versioningVersion)
    {
        using var publishFileOperationManager = new PublishFileOperationManager(_project, versioningVersion);
        var publishFileOperationJobInfoCollection = new PublishFileOperationJobInfoCollection();
        publishFileOperationJobInfoCollection.UnionWith(publishFileOperationManager.GetAllDirtyJobs(
            PublishFileOperationType.Delete, FileOperationOriginalType.PlainFileOperation,
            FileOperationOriginalType.FileAsset, FileOperationOriginalType.ImageAsset,
            FileOperationOriginalType.Template));
        publishFileOperationJobInfoCollection.UnionWith(publishFileOperationManager.GetAllDirtyJobs(
            PublishFileOperationType.DeleteFolder, FileOperationOriginalType.PlainFileOperation,
            FileOperationOriginalType.FileAsset, FileOperationOriginalType.ImageAsset,
            FileOperationOriginalType.Template));
        publishFileOperationJobInfoCollection.UnionWith(publishFileOperationManager.GetAllDirtyJobs(
            PublishFileOperationType.Copy, FileOperationOriginalType.PlainFileOperation,
            FileOperationOriginalType.FileAsset, FileOperationOriginalType.ImageAsset,
            FileOperationOriginalType.Template));
        publishFileOperationJobInfoCollection.UnionWith(
            publishFileOperationManager.GenerateTodoJobCopyAll(FileOperationOriginalType.PlainFileOperation,
                FileOperationOriginalType.FileAsset, FileOperationOriginalType.ImageAsset,
                FileOperationOriginalType.Template));
        publishFileOperationJobInfoCollection.UnionWith(publishFileOperationManager.GetAllDirtyJobs(
            PublishFileOperationType.Backup, FileOperationOriginalType.PlainFileOperation,
            FileOperationOriginalType.FileAsset, FileOperationOriginalType.ImageAsset,
            FileOperationOriginalType.Template));
        publishFileOperationJobInfoCollection.UnionWith(publishFileOperationManager.GetAllDirtyJobs(
            PublishFileOperationType.Modify, FileOperationOriginalType.PlainFileOperation,
            FileOperationOriginalType.FileAsset, FileOperationOriginalType.ImageAsset,
            FileOperationOriginalType.Template));
        return publishFileOperationJobInfoCollection;
    }
}
