using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
/// <remarks>
/// This class combines is made for combining all parameters in one combined
/// object instead of many scattered variables. So this is a function parameter 
/// object. This encapsulates the jobs plus excluion things plus several 
/// things like the target directory
/// </remarks>
public class RenderEngineParameterInfo
{
    #region Code
    /// <summary>
    /// These are three-state flags: null means "not set explicitly", and the getter then falls back
    /// to WantProcessNonCopyJobs.
    /// </summary>
    private bool? _generateRobotsTxtIfApplicable;
    private bool? _generateFaviconsEtAlIfApplicable;
    private bool? _generateRssIfApplicable;
    private bool? _generateShopFilesIfApplicable;
    private bool? _generateWebFontFilesIfApplicable;
    private bool? _generateServerBackendFilesIfApplicable;
    private bool? _generateSitemapIfApplicable;
    private bool? _generateUrlRewriteIfApplicable;

    private UniqueIntCollection? _pageIDs;
    private WebPageCollection? _pages;

    /// <summary>
    /// This stays null until it is first read or set. The getters create it lazily, so callers
    /// never see null.
    /// </summary>
    [AllowNull, MaybeNull]
    private List<RenderFileOperationJobInfo> _jobsToCopy;
    [AllowNull, MaybeNull]
    private List<RenderFileOperationJobInfo> _jobsToDelete;


    public RenderEngineParameterInfo(WebProject webProject, StoreInformation? storeInformation,
        bool isRebuild,
        IRenderingInputOutputContexts? renderingInputOutputContexts = null)
    {
        // Warnings are treated as errors, state is written back, and on-demand bundles are allowed
        // by default. Callers opt out afterwards.
        WebProject = webProject;
        TreatWarningsAsErrors = true;
        WriteStateBackToDatabase = true;
        AllowOnDemandBundleCreation = true; // Is enabled by default per whole application fun at least for now
        IsRebuild = isRebuild;
        // StoreInformation is cloned, so later changes to the caller's instance don't affect this
        // run.
        StoreInformation = storeInformation?.Clone();
        // With no contexts given, normal contexts for this project are used, so the property is
        // never null.
        RenderingInputOutputContexts = renderingInputOutputContexts ?? new NormalRenderingInputOutputContexts(WebProject);
    }

    /// <summary>
    /// If this  implementation is a rebuild or a real output. Settings this
    /// to true is similar to an output and ignores some temp paths
    /// </summary>
    public bool IsRebuild { get; protected set; }

    /// <summary>
    /// A write-only shortcut that replaces the whole ID list with the single value. For example,
    /// setting 7 on a list of {3, 5} leaves {7}.
    /// </summary>
    public int PageID
    {
        set
        {
            PageIDs ??= new();
            PageIDs.Clear();
            _ = PageIDs.Add(value);
        }
    }

    /// <summary>
    /// You may provide a list of pageids which are to be rendered. If you provide 
    /// pages then you must not set this list.
    /// </summary>
    public UniqueIntCollection PageIDs
    {
        get
        {
            // A non-empty Pages list takes priority: the IDs are rebuilt from it on every read.
            // Changes to the returned list are then lost, and any stored _pageIDs is ignored.
            if (_pages is not null && _pages.Count > 0)
            {
                UniqueIntCollection list = [];
                list.AddRange(_pages.Select((WebPage page) => page.ID));
                return list;
            }
            // Creates and stores an empty list, so that additions made through the getter persist
            // when Pages is empty.
            return _pageIDs ??= [];
        }
        // The incoming collection is copied, so the caller's instance is not aliased. Null resets
        // the list to lazily empty.
        set => _pageIDs = value is null ? null : new UniqueIntCollection(value);
    }

    /// <summary>
    /// You may provide a list of page which are to be rendered. if you provide
    /// Paage instances please check that store information is assigned to those
    /// pages, because else the page might not have a name.
    /// 
    /// If you provide pages then you must not set the PageIDs pages.
    /// </summary>
    public WebPageCollection Pages => _pages ??= [];

    public IRenderingInputOutputContexts RenderingInputOutputContexts { get; }

    /// <summary>
    /// Gets and or sets the list of pre defined copy jobs which belong to the 
    /// "publishing" or "copy" jobs.
    /// </summary>
    public List<RenderFileOperationJobInfo> JobsToCopy
    {
        // Reading never marks EverSetJobsToCopy. Only the setter does, so an empty list created by
        // the getter still counts as "never set".
        get => _jobsToCopy ??= [];
        set
        {
            EverSetJobsToCopy = true;
            // A copy of the given list is stored. Later changes to the caller's list are not seen.
            _jobsToCopy = [.. value];
        }
    }

    /// <summary>Gets and or sets the list of pre defined delete jobs.</summary>
    public List<RenderFileOperationJobInfo> JobsToDelete
    {
        get => _jobsToDelete ??= [];
        set
        {
            EverSetJobsToDelete = true;
            // Copied in the same way as JobsToCopy, and likewise flags EverSetJobsToDelete.
            _jobsToDelete = [.. value];
        }
    }


    /// <summary>
    /// Returns if ever SetJobsToCopy was called. This is important because else
    /// we would not know if an empty jobs collection for copy type jobs is OK.
    /// </summary>
    public bool EverSetJobsToCopy { get; private set; }

    /// <summary>
    /// Returns if ever SetJobsToDelete was called. This is important because else
    /// we would not know if an empty jobs collection for delete type jobs is OK.
    /// </summary>
    public bool EverSetJobsToDelete { get; private set; }

    /// <summary>
    /// If true, non-copy-modofy publishiing jobs are processsed. For example if
    /// you generate rss and you do not add a publishihg no-copy job to 
    /// GetPublishTasks() then the rss would not be written normally, unless
    /// you set this to true. It is a not-copy pubnlish job, which are jobs
    /// which do not copy a file into an output file, but instead do modifying
    /// operations to that files.
    /// </summary>
    public bool WantProcessNonCopyJobs { get; set; }

    /// <summary>Returns if web fonts files should be generated if applicable</summary>
    public bool GenerateWebFontFilesIfApplicable
    {
        // An explicit value wins. Otherwise it follows WantProcessNonCopyJobs, so turning that on
        // enables every unset Generate flag at once.
        get => _generateWebFontFilesIfApplicable ?? WantProcessNonCopyJobs;
        set => _generateWebFontFilesIfApplicable = value;
    }

    /// <summary>Returns if shop files should be generated if applicable</summary>
    public bool GenerateShopFilesIfApplicable
    {
        get => _generateShopFilesIfApplicable ?? WantProcessNonCopyJobs;
        set => _generateShopFilesIfApplicable = value;
    }

    /// <summary>Returns if sever backend files should be generated if applicable</summary>
    public bool GenerateServerBackendFilesIfApplicable
    {
        get => _generateServerBackendFilesIfApplicable ?? WantProcessNonCopyJobs;
        set => _generateServerBackendFilesIfApplicable = value;
    }

    /// <summary>Returns if ATOM and/or RSS feeds should be generated if applicable</summary>
    public bool GenerateRssIfApplicable
    {
        get => _generateRssIfApplicable ?? WantProcessNonCopyJobs;
        set => _generateRssIfApplicable = value;
    }

    /// <summary>Returns if local server sitemap should be generated if applicable</summary>
    public bool GenerateSitemapIfApplicable
    {
        get => _generateSitemapIfApplicable ?? WantProcessNonCopyJobs;
        set => _generateSitemapIfApplicable = value;
    }

    /// <summary>Returns if robots.txt files should be generated if applicable</summary>
    public bool GenerateRobotsTxtIfApplicable
    {
        get => _generateRobotsTxtIfApplicable ?? WantProcessNonCopyJobs;
        set => _generateRobotsTxtIfApplicable = value;
    }

    /// <summary>Returns if favicons et al should be generated if applicable</summary>
    public bool GenerateFaviconsEtAlIfApplicable
    {
        get => _generateFaviconsEtAlIfApplicable ?? WantProcessNonCopyJobs;
        set => _generateFaviconsEtAlIfApplicable = value;
    }


    /// <summary>Returns if a url rewrite configuration should be generated.</summary>
    public bool GenerateUrlRewriteIfApplicable => _generateUrlRewriteIfApplicable ?? WantProcessNonCopyJobs;

    /// <summary>Returns if rss should always be generated no matter what is selected in the project settings</summary>
    public bool ForceRssGeneration { get; set; }

    /// <summary>Returns if sitemap should always be generated no matter what is selected in the project settings</summary>
    public bool ForceSitemapGeneration { get; protected internal set; }

    /// <summary>Returns if robots.txt should always be generated no matter what is selected in the project settings</summary>
    public bool ForceRobotsTxtGeneration { get; protected internal set; }

    /// <summary>Returns if favicons should always be generated no matter what is selected in the project settings</summary>
    public bool ForceFaviconsEtAlGeneration { get; protected internal set; }

    /// <summary>Gets and or sets if .htaccess should always be used no matter what is selected in the project settings</summary>
    public bool ForceUrlRewriteGeneration { get; protected internal set; }

    /// <summary>Allows on demand bundle creation, which means that if a script
    /// is requested which is not already created, then it is create by request.
    /// This will be allow by every variation of a graphical using program.</summary>
    public bool AllowOnDemandBundleCreation { get; set; }

    /// <summary>Allows that web fonts is created on the fly per request. Although
    /// this might not immeadeately be nice for being a web server, it helps small
    /// website owners which cannot directly use local and/or custom webfonts</summary>
    public bool ForceWebFontsGeneration { get; set; }

    /// <summary>Forces that bundles are generated</summary>
    public bool ForceBundleGeneration { get; set; }

    /// <summary>Clears compilation and other caches before rendering, so that all
    /// elements will be complied or modified</summary>
    public bool WantClearRenderCache { get; set; }

    /// <summary>
    /// If true, no default copy job is generated. This is obviously only usefull is you 
    /// add them with AddJob() by your own. This is normally done in the file manager.
    /// </summary>
    public bool WantProcessCopyJobs { get; set; }

    /// <summary>
    /// specifies if warnings during reneredering should be seen as warnings, so 
    /// that they are only treated like warnings or if real runtime errrors 
    /// occur. Normally true.
    /// </summary>
    public bool TreatWarningsAsErrors { get; set; }

    /// <summary>
    /// Speciefies if to write back content after rendering. This should in general be true,
    /// because else the output would "shadow" next run output so that only the skeleton
    /// content would be used.
    /// </summary>
    public bool WriteStateBackToDatabase { get; set; }

    /// <summary>
    /// Contains further information about what to write
    /// </summary>
    /// <remarks>
    /// This currently allows flavoring what should be written.
    /// </remarks>
    public StoreInformation? StoreInformation { get; }

    /// <summary>
    /// Contains further information about what to generate, if webproject
    /// </summary>
    /// <remarks>
    /// This currently allows flavoring what should be written.
    /// </remarks>
    [JsonIgnore]
    public WebProject WebProject { get; }

    /// <summary>
    /// Is editor and an output directory is appropriate
    /// </summary>
    public bool IsLayoutEditor { get; set; }

    /// <summary>
    /// Returns the predefined dirty pa eids as <see cref="UniqueIntCollection"/>
    /// </summary>
    public UniqueIntCollection GetPredefinedDirtyPageIDs()
    {
        // Only active pages that are dirty, filtered by this run's StoreInformation.
        return new UniqueIntCollection(WebProject.PageManager.GetAllPageIDs(PageActiveMode.Active, PageDirtyMode.Dirty, StoreInformation));
    }

    /// <summary>
    /// Returns the predefined all pa eids as <see cref="UniqueIntCollection"/>
    /// </summary>
    public UniqueIntCollection GetPredefinedAllPageIDs()
    {
        // All active pages, dirty or not, filtered by this run's StoreInformation.
        return new UniqueIntCollection(WebProject.PageManager.GetAllPageIDs(PageActiveMode.Active, PageDirtyMode.All, StoreInformation));
    }

    /// <summary>
    /// Returns the predefined dirty copy jobs for a certain type
    /// </summary>
    /// <remarks>
    /// If you specifiy length 0 speciefic filter then all jobs are geenrate.
    /// </remarks>
    public IEnumerable<RenderFileOperationJobInfo> GetPredefinedDirtyCopyJobs(IGlobalFolderEnvironment globalFolderEnvironment,
        StoreInformation? storeInformation, params FileOperationOriginalType[] originalTypes)
    {
        // The manager is disposed when the method returns, so both job lists are built before
        // returning.
        using var fileOperationManager = new RenderFileOperationManager(globalFolderEnvironment, WebProject, storeInformation);

        // A null or empty filter means no filter: every dirty copy job and bundle job is returned.
        if (originalTypes is null || originalTypes.Length <= 0)
        {
            return fileOperationManager.GetAllDirtyJobs(RenderFileOperationType.Copy)
                .AppendRange(fileOperationManager.GetAllDirtyJobs(RenderFileOperationType.Bundle));
        }
        else
        {
            return fileOperationManager.GetAllDirtyJobs(RenderFileOperationType.Copy, originalTypes)
                .AppendRange(fileOperationManager.GetAllDirtyJobs(RenderFileOperationType.Bundle, originalTypes));
        }
    }

    /// <summary>
    /// Returns the copy jobs for all files which ever fit
    /// </summary>
    /// <remarks>
    /// If no specific filter source is defined templates, image assets and files
    /// are asumed
    /// </remarks>
    public List<RenderFileOperationJobInfo> GetPredefinedAllCopyJobs(IGlobalFolderEnvironment globalFolderEnvironment,
        StoreInformation? storeInformation, params FileOperationOriginalType[] originalTypes)
    {
        using var fileOperationManager = new RenderFileOperationManager(globalFolderEnvironment, WebProject, storeInformation);

        // A null or empty filter falls back to file assets, image assets and templates. Unlike the
        // dirty variant, this is not "all types".
        if (originalTypes is null || originalTypes.Length <= 0)
        {
            return fileOperationManager.GenerateTodoJobCopyAll(
                FileOperationOriginalType.FileAsset,
                FileOperationOriginalType.ImageAsset,
                FileOperationOriginalType.Template);
        }
        else
        {
            return fileOperationManager.GenerateTodoJobCopyAll(originalTypes);
        }
    }

    /// <summary>
    /// Builds the copy jobs for every asset used by the page or by its active articles, each asset
    /// once.
    /// </summary>
    public IEnumerable<RenderFileOperationJobInfo> GetReferredAssetJobs(IGlobalFolderEnvironment globalFolderEnvironment,
        WebPage page, StoreInformation? storeInformation)
    {
        using var fileOperationManager = new RenderFileOperationManager(globalFolderEnvironment, WebProject, storeInformation);
        List<RenderFileOperationJobInfo> result = [];

        foreach (var item in getReferedAssets(page))
        {
            result.AddRange(fileOperationManager.GenerateTodoJobCopyAsset(item));
        }
        return result;
    }

    /// <summary>
    /// Duplicates are removed by asset ID, and a later occurrence overwrites an earlier one with
    /// the same ID. The page's own assets come first, then its articles' assets.
    /// </summary>
    static private IEnumerable<WebAsset> getReferedAssets(WebPage page)
    {
        Dictionary<int, WebAsset> set = [];
        foreach (var item in page.GetReferredAssets())
        {
            set[item.ID] = item;
        }
        foreach (var item in page.WebProject.PageManager.GetArticles(page, PageActiveMode.Active).SelectMany((WebArticle pi) => pi.GetReferredAssets()))
        {
            set[item.ID] = item;
        }
        var collection = new WebAssetCollection();
        collection.AddRange(set.Values);
        return collection;
    }

    #endregion
}
