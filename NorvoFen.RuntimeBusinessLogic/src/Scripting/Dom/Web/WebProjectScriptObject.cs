/*
 * Gives scripts one entry point to a web project, named CurrentWeb or CurrentWebProject. Through
 * it a script reaches project settings and folder paths, publishing server data, the project's
 * managers, and lookups of pages, articles, assets and categories. Each member reads through to
 * the wrapped project or one of its managers when it is called. Any domain object it returns is
 * wrapped in a new script object built from the same host and script context, and nothing is
 * cached in this class. Single-object lookups return null when nothing matches, except
 * GetAssetCategoryByID, which throws. Writes and file operations pass the context's store
 * information on to the managers.
 */
using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.LibraryExtension;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Linking;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Media;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Folders;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.CommonInterfaces;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Rendering;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Navigation;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Other;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class WebProjectScriptObject : BaseScriptObject
    {
        #region Construction.
        /// <summary>
        /// The project every member reads from; it is assigned once in the constructor.
        /// </summary>
        readonly WebProject _associatedObject;

        public WebProjectScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext,
           WebProject associatedObject)
           : base(host, scriptContext)
        {
            _associatedObject = associatedObject;
        }
        #endregion

        #region Public methods and properties.
        public WebAttributeCollectionScriptObject Attributes
        {
            get
            {
                // Builds a new collection on every read from the attributes the manager returns at
                // that moment.
                return new WebAttributeCollectionScriptObject(Host, RealScriptContext,
                    _associatedObject.AttributeManager.GetAttributes());
            }
        }

        public WebProjectFolderCollectionScriptObject ProjectFolders
        {
            get
            {
                // Includes all folders regardless of their active or visible state.
                return new WebProjectFolderCollectionScriptObject(Host, RealScriptContext,
                    _associatedObject.PageManager.GetAllProjectFolders(
                    PageActiveMode.All, PageVisibleMode.All));
            }
        }

        public string WwwAddress
        {
            get
            {
                return _associatedObject.SettingsGeneral.WwwAddress;
            }
        }

        public string Title
        {
            get
            {
                return _associatedObject.SettingsGeneral.Title;
            }
        }

        public string BaseFolder
        {
            get
            {
                // This is the only folder property that copes with missing general settings or a
                // missing base folder, returning null. The other folder properties dereference
                // their folder directly.
                return _associatedObject.SettingsGeneral != null && _associatedObject.SettingsGeneral.BaseFolder != null ?
                    _associatedObject.SettingsGeneral.BaseFolder.FullName : null;
            }
        }

        public string MediaFolder
        {
            get
            {
                return _associatedObject.SettingsGeneral.MediaFolder.FullName;
            }
        }

        public string MediaImagesFolder
        {
            get
            {
                // Reports the media working-copy images folder.
                return _associatedObject.SettingsGeneral.MediaWorkingCopyImagesFolder.FullName;
            }
        }

        public string MediaFilesFolder
        {
            get
            {
                return _associatedObject.SettingsGeneral.MediaFilesFolder.FullName;
            }
        }

        public string OutputBaseFolder
        {
            get
            {
                // Not read from the settings: a new FlavorManager computes the path on every read,
                // using the context's store information.
                return new FlavorManager(_associatedObject)
                    .GetOutputBaseFolderPath(RealScriptContext.ContextStoreInformation).FullName;
            }
        }

        public string TempFolder
        {
            get
            {
                return _associatedObject.SettingsGeneral.TempFolder.FullName;
            }
        }

        public string FtpServerHostName
        {
            get
            {
                // The Ftp-named properties read the primary publishing server, which is used here
                // without a null check.
                return _associatedObject.SettingsPublishing.PrimaryPublishingServer.ServerName;
            }
        }

        public string FtpServerFolderName
        {
            get
            {
                return _associatedObject.SettingsPublishing.PrimaryPublishingServer.ServerFolder;
            }
        }

        public bool HasCheckedServerForPhp
        {
            get
            {
                WebServerAvailableCapabilities webServerPhpAvailableCapabilities =
                    _associatedObject.SettingsPublishing.PrimaryPublishingServer.PhpServerCapabilities;
                // False both when no PHP capabilities are recorded and when they are recorded but
                // no test has run.
                return webServerPhpAvailableCapabilities != null && webServerPhpAvailableCapabilities.HasTestedPhpServer;
            }
        }

        public bool IsServerPhpCapable
        {
            get
            {
                WebServerAvailableCapabilities webServerPhpAvailableCapabilities =
                    _associatedObject.SettingsPublishing.PrimaryPublishingServer.PhpServerCapabilities;
                // Also false when no capabilities are recorded, so it cannot tell an untested
                // server from one that lacks PHP. Read it together with HasCheckedServerForPhp.
                return webServerPhpAvailableCapabilities != null &&
                    webServerPhpAvailableCapabilities.GetFulfillsPhpRequirements(Host);
            }
        }

        public WebAssetManagerScriptObject AssetManager
        {
            get
            {
                return new WebAssetManagerScriptObject(Host, RealScriptContext, _associatedObject.AssetManager);
            }
        }

        public WebProjectSettingsScriptObject Settings
        {
            get { return new WebProjectSettingsScriptObject(Host, RealScriptContext, _associatedObject.SettingsGeneral); }
        }

        public RssManagerScriptObject RssManager
        {
            get
            {
                return new RssManagerScriptObject(Host, RealScriptContext, _associatedObject.RssManager);
            }
        }

        public WebAttributeManagerScriptObject AttributeManager
        {
            get { return new WebAttributeManagerScriptObject(Host, RealScriptContext, _associatedObject.AttributeManager); }
        }

        /// <summary>
        /// Both names refer to this same object in scripts.
        /// </summary>
        public override string NameForScript
        {
            get { return "CurrentWeb"; }
        }

        public override string AlternativeNameForScript
        {
            get { return "CurrentWebProject"; }
        }

        protected WebProject AssociatedObject
        {
            get { return _associatedObject; }
        }



        public void CompactDatabase()
        {
            _associatedObject.DatabaseInformation.CompactDatabase(false);
        }

        public void NotifyFileCreated(string filePath)
        {
            // Passes the path to the dependency manager under the context's store information. The
            // path is wrapped as given and not checked for existence here.
            _associatedObject.DependencyManager.NotifyFileCreated(
                new ZlpFileInfo(filePath), RealScriptContext.ContextStoreInformation);
        }

        public void NotifyFileDeleted(string filePath)
        {
            _associatedObject.DependencyManager.NotifyFileDeleted(
                new ZlpFileInfo(filePath), RealScriptContext.ContextStoreInformation);
        }

        public void AddPublishFtpCommand(string command)
        {
            // A publisher is created and disposed within each call. AddPublishFtpCommand is the
            // same as AddPublishFtpCommandEx with atTheVeryEnd set to false.
            using (PublishFileOperationManager publisher =
                new PublishFileOperationManager(_associatedObject, RealScriptContext.ContextStoreInformation))
            {
                publisher.AddTodoJobExecuteFtpCommand(command, false);
            }
        }

        public void AddPublishFtpCommandEx(string command, bool atTheVeryEnd)
        {
            using (PublishFileOperationManager publisher =
                new PublishFileOperationManager(_associatedObject, RealScriptContext.ContextStoreInformation))
            {
                publisher.AddTodoJobExecuteFtpCommand(command, atTheVeryEnd);
            }
        }
        #endregion

        #region Data access.
        public WebPageScriptObject CreateNewPage()
        {
            // The new page is only wrapped and not stored here. If the manager returns null, so
            // does this method.
            WebPage page = _associatedObject.PageManager.FactorNewPage();
            if (page != null)
            {
                return new SimplifiedWebPageScriptObject(Host, RealScriptContext, page);
            }
            return null;
        }

        public WebPageScriptObject GetPageByObjectID(string objectID)
        {
            WebPage page = _associatedObject.PageManager.GetPageByObjectID(objectID);
            return (page != null) ? new SimplifiedWebPageScriptObject(Host, RealScriptContext, page) : null;
        }

        public WebPageScriptObject GetPageByID(int id)
        {
            // Lookups by numeric ID ask for the cache. Lookups by ObjectID and backpack key pass
            // no cache setting.
            WebPage page = _associatedObject.PageManager.GetPageByID(id, DataCacheUsage.UseCache);
            return (page != null) ? new SimplifiedWebPageScriptObject(Host, RealScriptContext, page) : null;
        }

        public WebPageScriptObject GetPageByBackpackInfo(string key, string value)
        {
            WebPage page = _associatedObject.PageManager.GetPageByBackpackInfoKeyValue(key, value);
            return (page != null) ? new SimplifiedWebPageScriptObject(Host, RealScriptContext, page) : null;
        }

        public WebPageCollectionScriptObject GetPagesWithBackpackInfoKey(string key)
        {
            return new WebPageCollectionScriptObject(Host, RealScriptContext,
                _associatedObject.PageManager.GetPagesWithBackpackInfoKey(key));
        }

        public WebPageCollectionScriptObject GetPagesBySqlQuery(string sql)
        {
            // The SQL text reaches the page manager unchanged, with all pages allowed regardless
            // of active state.
            return new WebPageCollectionScriptObject(Host,
                RealScriptContext,
                _associatedObject.PageManager.GetPagesBySql(sql,
                NorvoFen.RuntimeBusinessLogic.Webbing.Pages.PageActiveMode.All));
        }

        public WebPageCollectionScriptObject GetAllPagesForProjectFolderID(int projectFolderID, bool onlyActive)
        {
            // onlyActive true maps to PageActiveMode.Active and false to All. Dirty and clean
            // pages are both returned.
            return new WebPageCollectionScriptObject(Host,
                            RealScriptContext,
                            _associatedObject.PageManager
                            .GetAllProjectFolderPagesDeep(projectFolderID,
                            onlyActive ? PageActiveMode.Active : PageActiveMode.All,
                            PageRetrieveDirtyMode.DirtyAndClean,
                            RealScriptContext.ContextStoreInformation));
        }

        public string GetPathFromFullFilePath(string fullPath)
        {
            // A pure path operation that never consults the project: for C:\a\b\c.txt it returns
            // C:\a\b.
            ZlpFileInfo fileInformation = new ZlpFileInfo(fullPath);
            return fileInformation.DirectoryName;
        }

        public string GetRelativePathFromTo(string pathFrom, string pathTo)
        {
            return _associatedObject.PageManager.GetRelativePathFromTo(pathFrom, pathTo);
        }

        public string CompletePaths(string text)
        {
            string bla = _associatedObject.CompletePaths(text);
            return bla;
        }


        public WebArticleScriptObject CreateNewArticle(string articleStyle, string areaName)
        {
            // The article is built in memory with the given style and area, then given its default
            // item template. It is not stored here, and the null check guards the result of
            // SetDefaultItemTemplate.
            WebArticle article = new NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles.WebArticle(_associatedObject)
            {
                StyleName = articleStyle,
                AreaName = areaName
            }.SetDefaultItemTemplate();

            if (null != article)
            {
                return new SimplifiedWebArticleScriptObject(Host, RealScriptContext, article);
            }
            return null;
        }

        public WebArticleScriptObject GetArticleByObjectID(string objectID)
        {
            // The cast means a page item of any other type gives null, the same as no match.
            WebArticle pageItem = _associatedObject.PageItemManager.GetPageItemByObjectID(objectID) as WebArticle;
            return (pageItem != null) ? new SimplifiedWebArticleScriptObject(Host, RealScriptContext, pageItem) : null;
        }

        public WebArticleScriptObject GetArticleByID(int id)
        {
            WebArticle pageItem = _associatedObject.PageItemManager.GetPageItemByID(id) as WebArticle;
            return (pageItem != null) ? new SimplifiedWebArticleScriptObject(Host, RealScriptContext, pageItem) : null;
        }

        public WebArticleCollectionScriptObject GetArticlesByStyleName(string styleName)
        {
            return new WebArticleCollectionScriptObject(Host, RealScriptContext,
                _associatedObject.PageItemManager.GetPageItemsByArticleStyleName(styleName));
        }

        public WebArticleScriptObject GetArticleByBackpackInfo(string key, string value)
        {
            WebArticle pageItem = _associatedObject.PageItemManager.GetArticleByBackpackInfoKeyValue(key, value);
            return (pageItem != null) ? new SimplifiedWebArticleScriptObject(Host, RealScriptContext, pageItem) : null;
        }

        public WebArticleCollectionScriptObject GetArticlesWithBackpackInfoKey(string key)
        {
            return new WebArticleCollectionScriptObject(Host, RealScriptContext,
                _associatedObject.PageItemManager.GetArticlesWithBackpackInfoKey(key));
        }

        /// <summary>
        /// Unlike the other article lookups, this returns a general page item collection with no
        /// filter to articles.
        /// </summary>
        public WebPageItemCollectionScriptObject GetArticlesBySqlQuery(string sql)
        {
            return new WebPageItemCollectionScriptObject(Host, RealScriptContext,
                _associatedObject.PageItemManager.GetItemsBySql(sql,
                NorvoFen.RuntimeBusinessLogic.Webbing.Pages.PageActiveMode.All));
        }


        /// <summary>
        /// Steps run in order: a new asset is created for the project, the import controller fills
        /// it from the source file into the category, then it is stored with the context's store
        /// information and wrapped. If the import throws, nothing is stored.
        /// </summary>
        private WebFileAssetScriptObject doImportFileAsset(string sourceFilePath,
            NorvoFen.RuntimeBusinessLogic.Webbing.Assets.WebAssetCategory destinationAssetCategory,
            bool linkDynamically)
        {

            WebFileAsset asset = new WebFileAsset(_associatedObject);
            WebFileAssetImportController.PerformFileOperation_Import(asset,
                new ZlpFileInfo(sourceFilePath),
                destinationAssetCategory,
                linkDynamically);
            asset.Store(RealScriptContext.ContextStoreInformation);
            return new WebFileAssetScriptObject(Host, RealScriptContext, asset);
        }

        // IMPORTANT customer script support: The name of this method might be used by the production copies of
        // any sites for customers. Please make sure that you do not change the name of this function,
        // so you can upgrade production sites.
        public StringCollection GetRelativeFileAssetFolders()
        {
            // Always returns a collection; a null or empty array from the manager gives an empty
            // one.
            StringCollection result = new StringCollection();
            string[] assetFolders = _associatedObject.AssetManager.GetRelativeFileAssetFolders();
            if (null != assetFolders && assetFolders.Length > 0)
            {
                result.AddRange(assetFolders);
            }
            return result;
        }

        public void CreateRelativeFileAssetFolder(string folderRelative)
        {
            // Resolves the relative folder through the asset manager, then creates the directory
            // if it does not exist.
            ZlpFileOrDirectoryInfo folder = _associatedObject.AssetManager.MakeRelativeFileAssetFolderAbsolute(folderRelative);
            folder.Directory.CheckCreate();
        }

        public string GetAbsoluteFileAssetFolder(string folderRelative)
        {
            ZlpFileOrDirectoryInfo folder = _associatedObject.AssetManager.MakeRelativeFileAssetFolderAbsolute(folderRelative);
            return folder.FullName;
        }

        public WebFileAssetScriptObject ImportFileAsset(string sourcePath, string destinationFolderRelative, bool linkDynamically)
        {
            // The category found for the relative folder is passed to the import as is, including
            // a null result.
            return doImportFileAsset(sourcePath,
                _associatedObject.AssetManager.GetFileAssetCategoryBySourceFolderRelative(destinationFolderRelative),
                linkDynamically);
        }

        public WebFolderAssetScriptObject CreateFolderAsset()
        {
            // Wraps a new folder asset for the project that has not been stored.
            return new WebFolderAssetScriptObject(Host, RealScriptContext, new WebFolderAsset(_associatedObject));
        }

        public bool HasFolderAsset(string sourceFolderAbsolute)
        {
            // Both a null result and one that EmptyHelper treats as empty count as absent.
            // GetFolderAssetBySourceFolder, by contrast, wraps any non-null result.
            return !EmptyHelper.IsNullOrEmpty(_associatedObject.AssetManager.GetFolderAssetBySourceFolder(sourceFolderAbsolute));
        }

        public WebFolderAssetScriptObject GetFolderAssetBySourceFolder(string sourceFolderAbsolute)
        {
            WebFolderAsset obj = _associatedObject.AssetManager.GetFolderAssetBySourceFolder(sourceFolderAbsolute);
            return (obj != null) ? new WebFolderAssetScriptObject(Host, RealScriptContext, obj) : null;
        }

        public WebFolderAssetScriptObject GetFolderAssetByID(int id)
        {
            WebFolderAsset obj = _associatedObject.AssetManager.GetFolderAssetByID(id);
            return (obj != null) ? new WebFolderAssetScriptObject(Host, RealScriptContext, obj) : null;
        }

        public WebFileAssetScriptObject GetFileAssetByObjectID(string objectID)
        {
            WebFileAsset obj = _associatedObject.AssetManager.GetFileAssetByObjectID(objectID);
            return (obj != null) ? new WebFileAssetScriptObject(Host, RealScriptContext, obj) : null;
        }

        public WebFileAssetScriptObject GetFileAssetByID(int id)
        {
            WebFileAsset obj = _associatedObject.AssetManager.GetFileAssetByID(id, DataCacheUsage.UseCache);
            return (obj != null) ? new WebFileAssetScriptObject(Host, RealScriptContext, obj) : null;
        }

        public WebImageAssetScriptObject GetImageAssetByObjectID(string objectID)
        {
            NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.WebImageAsset obj =
                _associatedObject.AssetManager.GetImageAssetByObjectID(objectID);
            return (obj != null) ? new WebImageAssetScriptObject(Host, RealScriptContext, obj) : null;
        }

        public WebImageAssetScriptObject GetImageAssetByID(int id)
        {
            NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.WebImageAsset obj =
                _associatedObject.AssetManager.GetImageAssetByID(id, DataCacheUsage.UseCache);
            return (obj != null) ? new WebImageAssetScriptObject(Host, RealScriptContext, obj) : null;
        }

        public WebFormAssetScriptObject GetFormAssetByObjectID(string objectID)
        {
            WebFormAsset obj =
                _associatedObject.AssetManager.GetFormAssetByObjectID(objectID);
            return (obj != null) ? new WebFormAssetScriptObject(Host, RealScriptContext, obj) : null;
        }

        public WebFormAssetScriptObject GetFormAssetByID(int id)
        {
            WebFormAsset obj =
                _associatedObject.AssetManager.GetFormAssetByID(id, DataCacheUsage.UseCache);
            return (obj != null) ? new WebFormAssetScriptObject(Host, RealScriptContext, obj) : null;
        }


        public WebAssetCategoryScriptObject GetAssetCategoryByID(string idOrObjectID)
        {
            // Takes either a numeric ID or an ObjectID in string form.
            NorvoFen.RuntimeBusinessLogic.Webbing.Assets.WebAssetCategory obj =
                _associatedObject.AssetManager.GetAssetCategoryByIDOrObjectID(idOrObjectID);

            if (null == obj)
            {
                // Unlike the other lookups, a missing category raises an exception whose resource
                // message includes the given value.
                throw new Exception(
                    string.Format(NorvoFen.RuntimeBusinessLogic.Properties.Resources.WebProjectScriptObject_GetAssetCategoryByID_The_album___0___was_not_found__Please_ensure_that_it_was_not_deleted_, idOrObjectID));
            }

            return new WebAssetCategoryScriptObject(Host, RealScriptContext, obj);
        }

        public WebFileAssetScriptObject GetFileAssetByBackpackInfo(string key, string value)
        {
            // Finds the file asset by a backpack key and value pair, and returns null when none
            // matches.
            NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files.WebFileAsset obj =
                _associatedObject.AssetManager.GetFileAssetByBackpackInfoKeyValue(key, value);
            return (obj != null) ? new WebFileAssetScriptObject(Host, RealScriptContext, obj) : null;
        }
        #endregion
    }
}
