using System.IO;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering;

/// <summary>
/// Finds the bundles whose layout source files changed since their bundle file was written, and stores a bundle job
/// for each, so that the next file operation run writes them again.
/// </summary>
public sealed class BundleRenderFileOperationenManager
{
    private readonly FolderScopeSearchContext _searchContext;
    private readonly StoreInformation _storeInformation;

    public BundleRenderFileOperationenManager(FolderScopeSearchContext searchContext, StoreInformation storeInformation)
    {
        _searchContext = searchContext;
        _storeInformation = storeInformation;
    }

    public void DetectAndMarkModifiedTemplateAssets()
    {
        var jobs = new BundleRenderJobCreationController(_searchContext).GenerateJobs(null, _storeInformation);
        foreach (var job in jobs.Where(j => j.OperationType == RenderFileOperationType.Bundle && isModified(j)))
        {
            job.Store();
        }
    }

    /// <summary>A bundle is modified when its file is missing or older than one of its sources.</summary>
    private static bool isModified(RenderFileOperationJobInfo job)
    {
        var bundleFile = new FileInfo(job.AbsolutePath2);
        return !bundleFile.Exists || (job.AbsolutePaths1 ?? []).Any(s => File.GetLastWriteTimeUtc(s) > bundleFile.LastWriteTimeUtc);
    }
}
