/*
 * Holds the settings for one render engine run: which pages to render, which file copy jobs to
 * run, and flags for non-copy jobs, RSS, render cache and warnings. Static helpers build page ID
 * lists and copy job lists from the current host's web project, and each job helper opens and
 * disposes its own RenderFileOperationManager for the given versioning version. An instance keeps
 * its versioning version fixed from construction, creates its page and job collections on first
 * read, and builds a new collection from any collection assigned to it. GenerateRssIfApplicable
 * follows WantProcessNonCopyJobs until it is set explicitly.
 */
using System.Collections.Generic;

using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core
{    
    public class RenderEngineParameterInfo
    {
        private IntCollection _pageIDs;
        private RenderFileOperationJobInfoCollection _jobsToCopy;
        /// <summary>
        /// Becomes true on the first assignment to JobsToCopy and is never reset. This lets callers
        /// tell an explicitly given job list, even an empty one, from the empty list created on
        /// first read.
        /// </summary>
        private bool _everSetJobsToCopy;

        private readonly VersioningVersion _versioningVersion;
        /// <summary>
        /// Null means not set explicitly, so GenerateRssIfApplicable falls back to
        /// WantProcessNonCopyJobs.
        /// </summary>
        private bool? _generateRssIfApplicable;

        /// <summary>
        /// Returns the IDs of active pages that are marked dirty.
        /// </summary>
        public static IntCollection GetPredefinedDirtyPageIDs()
        {
            IntCollection dirtyPages
                = Host.Current.WebProject.PageManager.GetAllPageIDs(
                    PageRetrieveActiveMode.OnlyActive,
                    PageRetrieveDirtyMode.OnlyDirty);
            return dirtyPages;
        }

        /// <summary>
        /// Returns the IDs of all active pages, dirty or clean.
        /// </summary>
        public static IntCollection GetPredefinedAllPageIDs()
        {
            IntCollection allPages
                = Host.Current.WebProject.PageManager.GetAllPageIDs(
                    PageRetrieveActiveMode.OnlyActive,
                    PageRetrieveDirtyMode.DirtyAndClean);
            return allPages;
        }

        /// <summary>
        /// Asks the manager for dirty copy jobs, passing an empty array of original types.
        /// </summary>
        public static RenderFileOperationJobInfoCollection GetPredefinedDirtyCopyJobs(
            VersioningVersion versioningVersion)
        {
            using (RenderFileOperationManager fileOperationUiManager
                = new RenderFileOperationManager(
                    Host.Current.WebProject,
                    versioningVersion))
            {
                RenderFileOperationJobInfoCollection foundJobs
                    = fileOperationUiManager.GetAllDirtyJobs(
                        RenderFileOperationType.Copy,
                        new FileOperationOriginalType[] { });
                return foundJobs;
            }
        }

        /// <summary>
        /// Generates copy jobs for four kinds of originals: file, folder and image assets, and
        /// templates.
        /// </summary>
        public static RenderFileOperationJobInfoCollection GetPredefinedAllCopyJobs(
            VersioningVersion versioningVersion)
        {
            using (RenderFileOperationManager fileOperationUiManager
                = new RenderFileOperationManager(
                    Host.Current.WebProject,
                    versioningVersion))
            {
                RenderFileOperationJobInfoCollection foundJobs
                    = fileOperationUiManager.GenerateTodoJobCopyAll(
                        new FileOperationOriginalType[4]
                            {
                                FileOperationOriginalType.FileAsset,
                                FileOperationOriginalType.FolderAsset,
                                FileOperationOriginalType.ImageAsset,
                                FileOperationOriginalType.Template
                            });
                return foundJobs;
            }
        }

        /// <summary>
        /// Builds copy jobs for every distinct asset the page or its items refer to. The jobs for
        /// each asset are appended in turn, so the result is empty when nothing is referenced.
        /// </summary>
        public static RenderFileOperationJobInfoCollection GetReferredAssetJobs
            (
            WebPage page,
            VersioningVersion versioningVersion)
        {
            using (RenderFileOperationManager fileOperationUiManager
                = new RenderFileOperationManager(
                    Host.Current.WebProject,
                    versioningVersion))
            {
                WebAssetCollection featuredAssets
                    = getReferedAssets(
                        page,
                        versioningVersion);

                RenderFileOperationJobInfoCollection jobs
                    = new RenderFileOperationJobInfoCollection();
                if (featuredAssets != null)
                {
                    foreach (WebAsset featuredAsset in featuredAssets)
                    {
                        RenderFileOperationJobInfoCollection theseJobs
                            = fileOperationUiManager.GenerateTodoJobCopyAsset(
                                featuredAsset);
                        jobs.AddRange(theseJobs);
                    }
                }

                return jobs;

            }
        }

        public RenderEngineParameterInfo(
            VersioningVersion versioningVersion)
        {
            _versioningVersion = versioningVersion;
        }

        /// <summary>
        /// Gathers the assets the page refers to directly and those referred to by each of its
        /// active items, released or not. It keys them by asset ID so that an asset reached several
        /// times appears once, and then returns them as a new collection.
        /// </summary>
        private static WebAssetCollection getReferedAssets(
            WebPage page,
            VersioningVersion versioningVersion)
        {
            Dictionary<int, WebAsset> uniqueAssets
                = new Dictionary<int, WebAsset>();

            WebAssetCollection assets
                = page.GetReferedAssets(
                    versioningVersion);
            foreach (WebAsset asset in assets)
            {
                // Indexer assignment, unlike Add, does not throw on a repeated ID. The object seen
                // last replaces the earlier one.
                uniqueAssets[asset.ID] = asset;
            }

            WebPageItemCollection pageItems
                = page.GetPageItems(
                    PageRetrieveActiveMode.OnlyActive,
                    PageItemRetrieveReleaseMode.ReleasedAndUnreleased,
                    versioningVersion);
            foreach (WebPageItem pageItem in pageItems)
            {
                WebAssetCollection moreAssets
                    = pageItem.GetReferredAssets(
                        versioningVersion);

                foreach (WebAsset asset in moreAssets)
                {
                    uniqueAssets[asset.ID] = asset;
                }
            }

            WebAssetCollection rs = new WebAssetCollection();
            // ReSharper disable PossibleNullReferenceException
            foreach (var p in uniqueAssets)
            // ReSharper restore PossibleNullReferenceException
            {
                rs.Add(p.Value);
            }

            return rs;
        }

        /// <summary>
        /// Shorthand for the first entry of PageIDs. Reading PageIDs creates the list if needed, so
        /// neither accessor meets a null list. For example, the getter returns 0 for an empty list,
        /// and setting 9 on {5, 7} gives {9, 7}.
        /// </summary>
        public int PageID
        {
            get
            {
                if (PageIDs.Count > 0)
                {
                    return PageIDs[0];
                }

                return 0;
            }
            set
            {
                if (PageIDs.Count > 0)
                {
                    PageIDs[0] = value;
                    return;
                }

                // An empty list gets the value as its only entry.
                PageIDs.Add(value);
            }
        }

        public IntCollection PageIDs
        {
            get
            {
                if (_pageIDs == null)
                {
                    _pageIDs = new IntCollection();
                }

                return _pageIDs;
            }
            // Null clears the stored list, and the next read creates a fresh empty one. Any other
            // value is wrapped in a new IntCollection, not stored as the caller's instance.
            set 
            {
                if (value == null)
                {
                    _pageIDs = null;
                    return;
                }

                _pageIDs = new IntCollection(value);
            }
            
        }

        public RenderFileOperationJobInfoCollection JobsToCopy
        {
            get
            {
                if (_jobsToCopy == null)
                {
                    _jobsToCopy = new RenderFileOperationJobInfoCollection();
                }

                return _jobsToCopy;
            }
            // Any assignment, even of an empty collection, marks the job list as explicitly set.
            set
            {
                _everSetJobsToCopy = true;

                _jobsToCopy = new RenderFileOperationJobInfoCollection(value);
            }
        }

        public bool EverSetJobsToCopy
        {
            get { return _everSetJobsToCopy; }
        }

        public bool WantProcessNonCopyJobs
        {
            get;
            set;
        }

        /// <summary>
        /// For example, while unset and with WantProcessNonCopyJobs true, this returns true. After
        /// it is set to false, it stays false whatever WantProcessNonCopyJobs becomes.
        /// </summary>
        public bool GenerateRssIfApplicable
        {
            get
            {
                return _generateRssIfApplicable.HasValue
                           ? _generateRssIfApplicable.Value
                           : WantProcessNonCopyJobs;
            }
            set
            {
                _generateRssIfApplicable = value;
            }
        }

        public bool WantClearRenderCache
        {
            get;
            set;
        }

        public bool WantProcessCopyJobs
        {
            get;
            set;
        }

        public VersioningVersion VersioningVersion
        {
            get { return _versioningVersion; }
        }

        /// <summary>
        /// Defaults to true, so warnings count as errors unless a caller turns this off.
        /// </summary>
        private bool _treatWarningsAsErrors = true;
        public bool TreatWarningsAsErrors
        {
            get { return _treatWarningsAsErrors; }
            set { _treatWarningsAsErrors = value; }
        }
        
    }
}
