/*
 * Wraps a WebProject as the COM-visible script object that scripts reach as CurrentWeb or
 * CurrentWebProject. Properties either read settings and folder paths or hand out new script
 * wrappers around the project's managers. Lookup methods query the page, page-item and asset
 * managers and wrap any item they find, returning null when nothing matches. Storing, file
 * notifications, deep page retrieval and publishing jobs use the store information of the current
 * script context. The wrapped project is the only state kept, so every call builds fresh wrappers
 * rather than reusing earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Data.Caching;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Collections;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Testing;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Folders;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class WebProjectScriptObject:BaseScriptObject
    {
        /// <summary>
        /// The wrapped project. Every member reads through it without a null check.
        /// </summary>
        private readonly WebProject _associatedObject;

        public WebProjectScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebProject associatedObject):base(host,scriptContext)
        {
            _associatedObject = associatedObject;
        }

        /// <summary>
        /// Each read calls GetAttributes again and builds a new wrapper, so a script that keeps the
        /// result in a variable avoids repeating the lookup.
        /// </summary>
        public WebAttributeCollectionScriptObject Attributes
            => new WebAttributeCollectionScriptObject(Host, RealScriptContext, _associatedObject.AttributeManager.GetAttributes());

        /// <summary>
        /// Returns every project folder, whether active or inactive and whether visible or
        /// invisible.
        /// </summary>
        public WebProjectFolderCollectionScriptObject ProjectFolders
            => new WebProjectFolderCollectionScriptObject(Host, RealScriptContext, _associatedObject.PageManager.GetAllProjectFolders(PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible));

        public string WwwAddress
            => _associatedObject.SettingsGeneral.WwwAddress;

        public string Title
            => _associatedObject.SettingsGeneral.Title;

        public string BaseFolder
        {
            get
            {
                // BaseFolder returns null when the settings object or its base folder is missing.
                // The other folder properties below dereference their paths without such checks.
                if (_associatedObject.SettingsGeneral != null && _associatedObject.SettingsGeneral.BaseFolder != null)
                {
                    return _associatedObject.SettingsGeneral.BaseFolder.FullName;
                }
                return null;
            }
        }

        public string MediaFolder
            => _associatedObject.SettingsGeneral.MediaFolder.FullName;

        public string MediaImagesFolder
            => _associatedObject.SettingsGeneral.MediaWorkingCopyImagesFolder.FullName;

        public string MediaFilesFolder
            => _associatedObject.SettingsGeneral.MediaFilesFolder.FullName;

        /// <summary>
        /// The output folder is computed on each read by a new FlavorManager using the context's
        /// store information; it is not read from the general settings.
        /// </summary>
        public string OutputBaseFolder
            => new FlavorManager(_associatedObject).GetOutputBaseFolderPath(RealScriptContext.ContextStoreInformation).FullName;

        public string TempFolder
            => _associatedObject.SettingsGeneral.TempFolder.FullName;

        /// <summary>
        /// Both FTP properties consult only the primary publishing server.
        /// </summary>
        public string FtpServerHostName
            => _associatedObject.SettingsPublishing.PrimaryPublishingServer.ServerName;

        public string FtpServerFolderName
            => _associatedObject.SettingsPublishing.PrimaryPublishingServer.ServerFolder;

        public bool HasCheckedServerForPhp
        {
            get
            {
                // Missing capabilities count as untested, so this returns false instead of
                // throwing.
                var capabilities = _associatedObject.SettingsPublishing.PrimaryPublishingServer.PhpServerCapabilities;
                return capabilities != null && capabilities.HasTestedPhpServer;
            }
        }

        public bool IsServerPhpCapable
        {
            get
            {
                var capabilities = _associatedObject.SettingsPublishing.PrimaryPublishingServer.PhpServerCapabilities;
                // Missing capabilities count as not capable. Otherwise the decision is delegated
                // to GetFulfillsPhpRequirements with the host.
                return capabilities != null && capabilities.GetFulfillsPhpRequirements(Host);
            }
        }

        /// <summary>
        /// This manager property and the ones below build a new wrapper on every read around the
        /// project's existing manager.
        /// </summary>
        public WebAssetManagerScriptObject AssetManager
            => new WebAssetManagerScriptObject(Host, RealScriptContext, _associatedObject.AssetManager);


        public WebProjectSettingsScriptObject Settings
            => new WebProjectSettingsScriptObject(Host, RealScriptContext, _associatedObject.SettingsGeneral);

        public RssManagerScriptObject RssManager
            => new RssManagerScriptObject(Host, RealScriptContext, _associatedObject.RssManager);



        public WebAttributeManagerScriptObject AttributeManager
            => new WebAttributeManagerScriptObject(Host, RealScriptContext, _associatedObject.AttributeManager);




        /// <summary>
        /// These are the two names under which scripts can reach this object.
        /// </summary>
        public override string NameForScript => "CurrentWeb";
        public override string AlternativeNameForScript => "CurrentWebProject";

        /// <summary>
        /// Lets subclasses reach the wrapped project directly.
        /// </summary>
        protected WebProject AssociatedObject => _associatedObject;


        public void CompactDatabase()
        {
            _associatedObject.DatabaseInformation.CompactDatabase(false);
        }

        public void NotifyFileCreated(string filePath)
        {
            var fi = new ZlpFileInfo(filePath);
            // The path string is wrapped as a ZlpFileInfo because the dependency manager takes a
            // file object together with the context's store information.
            _associatedObject.DependencyManager.NotifyFileCreated(fi, RealScriptContext.ContextStoreInformation);

        }

        public void NotifyFileDeleted(string filePath)
        {
            var fi = new ZlpFileInfo(filePath);
            _associatedObject.DependencyManager.NotifyFileDeleted(fi, RealScriptContext.ContextStoreInformation);
        }

        public void AddPublishFtpCommand(string command)
        {

            // Behaves like AddPublishFtpCommandEx with atTheVeryEnd set to false. The manager is
            // disposed right after the job is queued, so each call opens and releases its own
            // manager.
            using (var mgr = new PublishFileOperationManager(_associatedObject, RealScriptContext.ContextStoreInformation))
            {
                mgr.AddTodoJobExecuteFtpCommand(command, false);
            }
        }

        public void AddPublishFtpCommandEx(string command, bool atTheVeryEnd)
        {
            using (var mgr = new PublishFileOperationManager(_associatedObject, RealScriptContext.ContextStoreInformation))
            {
                // atTheVeryEnd is passed unchanged to the queue call.
                mgr.AddTodoJobExecuteFtpCommand(command, atTheVeryEnd);
            }
        }

        public WebPageScriptObject CreateNewPage()
        {
            // FactorNewPage only creates the page. Nothing here stores it, so the returned page
            // has not been persisted by this call.
            var wpNew = _associatedObject.PageManager.FactorNewPage();
            // Page lookups return a SimplifiedWebPageScriptObject typed as WebPageScriptObject, or
            // null when the manager returns nothing.
            return wpNew != null ? new SimplifiedWebPageScriptObject(Host, RealScriptContext, wpNew) : null;
        }

        public WebPageScriptObject GetPageByObjectID(string objectID)
        {
            var wpx = _associatedObject.PageManager.GetPageByObjectID(objectID);
            return wpx != null ? new SimplifiedWebPageScriptObject(Host, RealScriptContext, wpx) : null;
        }

        public WebPageScriptObject GetPageByID(int id)
        {
            var wpx = _associatedObject.PageManager.GetPageByID(id);
            return wpx != null ? new SimplifiedWebPageScriptObject(Host, RealScriptContext, wpx) : null;
        }

        public WebPageScriptObject GetPageByBackpackInfo(string key, string value)
        {
            var wpx = _associatedObject.PageManager.GetPageByBackpackInfoKeyValue(key, value);
            return wpx != null ? new SimplifiedWebPageScriptObject(Host, RealScriptContext, wpx) : null;
        }

        public WebPageCollectionScriptObject GetPagesWithBackpackInfoKey(string key)
        {
            // Collection methods always return a wrapper, even when it is empty, so scripts get a
            // non-null object to iterate.
            return new WebPageCollectionScriptObject(Host, RealScriptContext, _associatedObject.PageManager.GetPagesWithBackpackInfoKey(key));
        }

        public WebPageCollectionScriptObject GetPagesBySqlQuery(string sql)
        {
            // The SQL text is passed unchanged to the page manager, and inactive pages are
            // included in the result.
            return new WebPageCollectionScriptObject(Host, RealScriptContext, _associatedObject.PageManager.GetPagesBySql(sql, PageRetrieveActiveMode.ActiveAndInactive));
        }

        public WebPageCollectionScriptObject GetAllPagesForProjectFolderID(int projectFolderID,bool onlyActive)
        {
            // onlyActive chooses between active-only and all pages. Dirty and clean pages are both
            // returned, and the context's store information is passed along.
            var webPageCollection = _associatedObject.PageManager.GetAllProjectFolderPagesDeep(projectFolderID, onlyActive ? PageRetrieveActiveMode.OnlyActive : PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveDirtyMode.DirtyAndClean, RealScriptContext.ContextStoreInformation);
            return new WebPageCollectionScriptObject(Host, RealScriptContext, webPageCollection);
        }

        public string GetPathFromFullFilePath(string fullPath)
        {
            // Works on the path string alone and touches no project data. For example,
            // "C:\a\b.txt" gives "C:\a".
            var fi = new ZlpFileInfo(fullPath);
            return fi.DirectoryName;
        }

        public string GetRelativePathFromTo(string pathFrom, string pathTo)
        {
            return _associatedObject.PageManager.GetRelativePathFromTo(pathFrom, pathTo);
        }

        public string CompletePaths(string text)
        {
            return _associatedObject.CompletePaths(text);
        }

        public WebArticleScriptObject CreateNewArticle(string articleStyle, string areaName)
        {
            // The article is built in memory. Style and area are set before
            // SetDefaultItemTemplate, whose result replaces the local variable, and a null result
            // there gives null here. Nothing stores the article.
            var article = new WebArticle(_associatedObject);
            article.StyleName = articleStyle;

            article.AreaName=areaName;
            article = article.SetDefaultItemTemplate();

            return article != null ? new SimplifiedWebArticleScriptObject(Host, RealScriptContext, article) : null;
        }

        public WebArticleScriptObject GetArticleByObjectID(string objectID)
        {
            // The as-cast turns a page item that is not a WebArticle into null, so a non-article
            // object ID returns null rather than raising an error.
            var wpx = _associatedObject.PageItemManager.GetPageItemByObjectID(objectID) as WebArticle;
            return wpx != null ? new SimplifiedWebArticleScriptObject(Host, RealScriptContext, wpx) : null;
        }

        public WebArticleScriptObject GetArticleByID(int id)
        {
            // Same cast as above, so an ID that belongs to a non-article item also gives null.
            var wpx = _associatedObject.PageItemManager.GetPageItemByID(id) as WebArticle;
            return wpx != null ? new SimplifiedWebArticleScriptObject(Host, RealScriptContext, wpx) : null;
        }

        public WebArticleCollectionScriptObject GetArticlesByStyleName(string styleName)
        {
            return new WebArticleCollectionScriptObject(Host, RealScriptContext, _associatedObject.PageItemManager.GetPageItemsByArticleStyleName(styleName));
        }

        public WebArticleScriptObject GetArticleByBackpackInfo(string key, string value)
        {
            var webArticle = _associatedObject.PageItemManager.GetArticleByBackpackInfoKeyValue(key, value);
            return webArticle != null ? new SimplifiedWebArticleScriptObject(Host, RealScriptContext, webArticle) : null;
        }

        public WebArticleCollectionScriptObject GetArticlesWithBackpackInfoKey(string key)
        {
            return new WebArticleCollectionScriptObject(Host, RealScriptContext, _associatedObject.PageItemManager.GetArticlesWithBackpackInfoKey(key));
        }

        public WebPageItemCollectionScriptObject GetArticlesBySqlQuery(string sql)
        {
            // Unlike the other article queries, this one returns a page-item collection rather
            // than an article collection, and it includes inactive items.
            return new WebPageItemCollectionScriptObject(Host, RealScriptContext, _associatedObject.PageItemManager.GetItemsBySql(sql, PageRetrieveActiveMode.ActiveAndInactive));
        }


        /// <summary>
        /// Used by ImportFileAsset. The asset is created first, then the import controller fills it
        /// from the source file into the category, and it is stored with the context's store
        /// information before being wrapped.
        /// </summary>
        private WebFileAssetScriptObject doImportFileAsset(string sourceFilePath, WebAssetCategory destinationAssetCategory, bool linkDynamically)
        {
            var fa = new WebFileAsset(_associatedObject);
            WebFileAssetImportController.PerformFileOperation_Import(fa, new ZlpFileInfo(sourceFilePath), destinationAssetCategory, linkDynamically);
            fa.Store(RealScriptContext.ContextStoreInformation);
            return new WebFileAssetScriptObject(Host, RealScriptContext, fa);
        }

        public StringCollection GetRelativeFileAssetFolders()
        {
            var r = new StringCollection();
            var x = _associatedObject.AssetManager.GetRelativeFileAssetFolders();
            // Returns an empty collection instead of null when the manager gives null or no
            // folders, so scripts can iterate the result directly.
            if (x != null && x.Length > 0)
            {
                r.AddRange(x);
            }
            return r;
        }

        public void CreateRelativeFileAssetFolder(string folderRelative)
        {
            // Resolves the relative folder to an absolute one and then ensures that it exists
            // through CheckCreateFolder on its Directory.
            var di = _associatedObject.AssetManager.MakeRelativeFileAssetFolderAbsolute(folderRelative);
            ProducerFileHelper.CheckCreateFolder(di.Directory);
        }

        public string GetAbsoluteFileAssetFolder(string folderRelative)
        {
            // Uses the same resolution as CreateRelativeFileAssetFolder but only returns the full
            // path; it does not create the folder.
            var di = _associatedObject.AssetManager.MakeRelativeFileAssetFolderAbsolute(folderRelative);
            return di.FullName;
        }

        public WebFileAssetScriptObject ImportFileAsset(string sourcePath, string destinationFolderRelative, bool linkDynamically)
        {
            // The destination category comes from the relative folder and is passed on without a
            // null check.
            var cat = _associatedObject.AssetManager.GetFileAssetCategoryBySourceFolderRelative(destinationFolderRelative);
            return doImportFileAsset(sourcePath, cat, linkDynamically);
        }

        public WebFolderAssetScriptObject CreateFolderAsset()
        {
            var fa = new WebFolderAsset(_associatedObject);
            return new WebFolderAssetScriptObject(Host, RealScriptContext, fa);
        }

        public bool HasFolderAsset(string sourceFolderAbsolute)
        {
            var x = _associatedObject.AssetManager.GetFolderAssetBySourceFolder(sourceFolderAbsolute);
            // Relies on EmptyHelper, so an asset that is null or counts as empty both give false.
            return !EmptyHelper.IsNullOrEmpty(x);
        }

        public WebFolderAssetScriptObject GetFolderAssetBySourceFolder(string sourceFolderAbsolute)
        {
            var webFolderAsset = _associatedObject.AssetManager.GetFolderAssetBySourceFolder(sourceFolderAbsolute);
            return webFolderAsset != null ? new WebFolderAssetScriptObject(Host, RealScriptContext, webFolderAsset) : null;
        }

        public WebFolderAssetScriptObject GetFolderAssetByID(int id)
        {
            var webFolderAsset = _associatedObject.AssetManager.GetFolderAssetByID(id);
            return webFolderAsset != null ? new WebFolderAssetScriptObject(Host, RealScriptContext, webFolderAsset) : null;
        }

        public WebFileAssetScriptObject GetFileAssetByObjectID(string objectID)
        {
            var webFileAsset = _associatedObject.AssetManager.GetFileAssetByObjectID(objectID);
            return webFileAsset != null ? new WebFileAssetScriptObject(Host, RealScriptContext, webFileAsset) : null;
        }

        public WebFileAssetScriptObject GetFileAssetByID(int id)
        {
            var webFileAsset = _associatedObject.AssetManager.GetFileAssetByID(id);
            return webFileAsset != null ? new WebFileAssetScriptObject(Host, RealScriptContext, webFileAsset) : null;
        }

        public WebImageAssetScriptObject GetImageAssetByObjectID(string objectID)
        {
            var webImageAsset = _associatedObject.AssetManager.GetImageAssetByObjectID(objectID);
            return webImageAsset != null ? new WebImageAssetScriptObject(Host, RealScriptContext, webImageAsset) : null;
        }

        public WebImageAssetScriptObject GetImageAssetByID(int id)
        {
            var webImageAsset = _associatedObject.AssetManager.GetImageAssetByID(id);
            return webImageAsset != null ? new WebImageAssetScriptObject(Host, RealScriptContext, webImageAsset) : null;
        }

        public WebFormAssetScriptObject GetFormAssetByObjectID(string objectID)
        {
            var x = _associatedObject.AssetManager.GetFormAssetByObjectID(objectID);
            return x != null ? new WebFormAssetScriptObject( Host,RealScriptContext,x) : null;
        }

        public WebFormAssetScriptObject GetFormAssetByID(int id)
        {
            // Only the form-by-ID lookup passes a cache mode, here DataCacheUsage.Default.
            var x = _associatedObject.AssetManager.GetFormAssetByID(id, DataCacheUsage.Default);
            return x != null ? new WebFormAssetScriptObject(Host, RealScriptContext, x) : null;
        }

        public WebAssetCategoryScriptObject GetAssetCategoryByID(string idOrObjectID)
        {
            var cat = _associatedObject.AssetManager.GetAssetCategoryByIDOrObjectID(idOrObjectID);
            // Unlike the other lookups, a missing category throws an Exception with a resource
            // message that includes the given id, rather than returning null.
            if(cat==null)
            {
                throw new Exception(string.Format(Resources.WebProjectScriptObject_GetAssetCategoryByID_The_album___0___was_not_found__Please_ensure_that_it_was_not_deleted_, idOrObjectID));
            }
            return new WebAssetCategoryScriptObject(Host, RealScriptContext, cat);
        }

        public WebFileAssetScriptObject GetFileAssetByBackpackInfo(string key, string value)
        {
            // Finds a file asset by a key and value pair in its backpack info, returning null when
            // none matches.
            var webFileAsset = _associatedObject.AssetManager.GetFileAssetByBackpackInfoKeyValue(key, value);
            return webFileAsset != null ? new WebFileAssetScriptObject(Host, RealScriptContext, webFileAsset) : null;
        }
    }
}
