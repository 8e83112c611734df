/*
 * Collects the inputs for one render run. Static helpers build preset lists of page IDs and file
 * copy jobs from the current host's web project. An instance carries the chosen page IDs, copy
 * jobs and flags, plus the versioning version they belong to. Each copy-job helper opens a
 * RenderFileOperationManager for the given version and disposes it before returning.
 * GetReferedAssetJobs merges the assets referenced by a page and by its active page items, keyed
 * by asset ID, and asks the manager for each asset's copy jobs.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering
{
    public class RenderEngineParameterInfo
    {
        #region Setting
        /// <summary>
        /// Active pages that are flagged dirty; clean pages are left out.
        /// </summary>
        public static IntCollection GetPredefinedDirtyPageIDs() {
            IntCollection retVal = Host.Current.WebProject.PageManager.GetAllPageIDs(PageRetrieveActiveMode.OnlyActive, PageRetrieveDirtyMode.OnlyDirty);
            return retVal;
        }//GetPredefinedDirtyPageIDs
        /// <summary>
        /// All active pages, dirty or clean; inactive pages are still left out.
        /// </summary>
        public static IntCollection GetPredefinedAllPageIDs() {
            IntCollection retVal = Host.Current.WebProject.PageManager.GetAllPageIDs(PageRetrieveActiveMode.OnlyActive, PageRetrieveDirtyMode.DirtyAndClean);
            return retVal;
        }//GetPredefinedAllPageIDs
        public static RenderFileOperationJobInfoCollection GetPredefinedDirtyCopyJobs(VersioningVersion versioningVersion) {
            using (RenderFileOperationManager manager = new RenderFileOperationManager(Host.Current.WebProject, versioningVersion)) {
                // The empty original-type array is the filter handed to GetAllDirtyJobs.
                return manager.GetAllDirtyJobs(RenderFileOperationType.Copy, new FileOperationOriginalType[] { });
            }
        }//GetPredefinedDirtyCopyJobs
        public static RenderFileOperationJobInfoCollection GetPredefinedAllCopyJobs(VersioningVersion versioningVersion) {
            using (RenderFileOperationManager manager = new RenderFileOperationManager(Host.Current.WebProject, versioningVersion)) {
                // Unlike the dirty variant, this names four original types explicitly: file,
                // folder and image assets plus templates.
                return manager.GenerateTodoJobCopyAll(new FileOperationOriginalType[] { FileOperationOriginalType.FileAsset, FileOperationOriginalType.FolderAsset, FileOperationOriginalType.ImageAsset, FileOperationOriginalType.Template });
            }//using
        }//GetPredefinedAllCopyJobs
        public static RenderFileOperationJobInfoCollection GetReferedAssetJobs(WebPage page, VersioningVersion versioningVersion) {
            // The manager stays open for the whole asset loop, since every
            // GenerateTodoJobCopyAsset call goes through this one instance. It is disposed only
            // after the result is built.
            using (RenderFileOperationManager manager = new RenderFileOperationManager(Host.Current.WebProject, versioningVersion)) {
                WebAssetCollection assets = GetReferedAssets(page, versioningVersion);
                RenderFileOperationJobInfoCollection retVal = new RenderFileOperationJobInfoCollection();
                // A null asset collection leaves retVal empty, so the caller gets an empty
                // collection rather than null.
                if (assets != null)
                    foreach (WebAsset asset in assets) {
                        RenderFileOperationJobInfoCollection itemJobs = manager.GenerateTodoJobCopyAsset(asset);
                        retVal.AddRange(itemJobs);
                    }
                return retVal;
            }//using
        }//GetReferedAssetJobs

        private static WebAssetCollection GetReferedAssets(WebPage page, VersioningVersion versioningVersion) {
            // Keyed by asset ID, so an asset referenced by the page and by one or more items, or
            // by several items, is kept once. A later reference with the same ID replaces the
            // earlier entry.
            Dictionary<int, WebAsset> retVal = new Dictionary<int, WebAsset>();

            WebAssetCollection assets = page.GetReferedAssets(versioningVersion);
            foreach (WebAsset asset in assets) {
                retVal[asset.ID] = asset;
            }

            // Only active page items are read, but both released and unreleased ones, for the same
            // version as the page's own assets.
            WebPageItemCollection pageItems = page.GetPageItems(PageRetrieveActiveMode.OnlyActive, PageItemRetrieveReleaseMode.ReleasedAndUnreleased, versioningVersion);
            foreach (WebPageItem pageItem in pageItems) {
                WebAssetCollection itemAssets = pageItem.GetReferedAssets(versioningVersion);
                foreach (WebAsset asset in itemAssets) {
                    retVal[asset.ID] = asset;
                }//for
            }//for

            // Copies the deduplicated values into a WebAssetCollection, in the dictionary's
            // enumeration order.
            WebAssetCollection rv = new WebAssetCollection();
            foreach (WebAsset asset in retVal.Values) {
                rv.Add(asset);
            }//for

            return rv;
        }//GetReferedAssets
        #endregion

        /// <summary>
        /// Defaults to true, so warnings count as errors unless a caller clears
        /// TreatWarningsAsErrors.
        /// </summary>
        private bool _treatWarningsAsErrors = true;

        public RenderEngineParameterInfo(VersioningVersion versioningVersion) {
            _versioningVersion = versioningVersion;
        }//RenderEngineParameterInfo

        /// <summary>
        /// Shortcut onto the first entry of PageIDs. Reading an empty list gives 0. Setting
        /// replaces entry 0, or appends when the list is empty, so PageID = 5 on an empty list
        /// yields [5].
        /// </summary>
        public int PageID {
            get {
                if (this.PageIDs.Count > 0)
                    return this.PageIDs[0];
                return 0;
            }
            set {
                if (this.PageIDs.Count > 0) {
                    this.PageIDs[0] = value;
                } else {
                    this.PageIDs.Add(value);
                }//if
            }
        }//PageID

        /// <summary>
        /// Created lazily, so the getter never returns null. The setter stores a copy, so later
        /// changes to the caller's collection don't reach this object. Setting null clears it, and
        /// the next read starts a new empty list.
        /// </summary>
        public IntCollection PageIDs {
            get {
                if (_pageIDs == null) {
                    _pageIDs = new IntCollection();
                }//if
                return _pageIDs;
            }
            set {
                if (value == null) {
                    _pageIDs = null;
                } else {
                    _pageIDs = new IntCollection(value);
                }//if
            }
        }//PageIDs

        /// <summary>
        /// The getter creates an empty collection on first read without counting as a set. Only the
        /// setter raises EverSetJobsToCopy, and it stores a copy of the value.
        /// </summary>
        public RenderFileOperationJobInfoCollection JobsToCopy {
            get {
                if (_jobsToCopy == null) {
                    _jobsToCopy = new RenderFileOperationJobInfoCollection();
                }//if
                return _jobsToCopy;
            }
            set {
                _everSetJobsToCopy = true;
                _jobsToCopy = new RenderFileOperationJobInfoCollection(value);
            }
        }//JobsToCopy

        /// <summary>
        /// Lets callers tell an assigned but empty job list from one never assigned; once true it
        /// is never reset.
        /// </summary>
        public bool EverSetJobsToCopy {
            get { return _everSetJobsToCopy; }
        }//EverSetJobsToCopy

        public bool WantProcessNonCopyJobs {
            get;
            set;
        }

        public bool WantClearRenderCache {
            get;
            set;
        }

        public bool WantProcessCopyJobs {
            get;
            set;
        }

        private IntCollection _pageIDs;
        private RenderFileOperationJobInfoCollection _jobsToCopy;
        private bool _everSetJobsToCopy = false;
        private readonly VersioningVersion _versioningVersion;


        public VersioningVersion VersioningVersion {
            get { return _versioningVersion; }
        }//VersioningVersion

        public bool TreatWarningsAsErrors {
            get { return _treatWarningsAsErrors; }
            set { _treatWarningsAsErrors = value; }
        }//TreatWarningsAsErrors
    }//class
}//ns
