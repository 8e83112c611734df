/*
 * Imports a website into a newly created web project. The site is either read from a local folder
 * or mirrored into a temporary folder, then parsed by an HTML importer, and its pages, articles,
 * images and files are stored as project objects. Import runs five stages in a fixed order. All
 * steps share the controller's fields, so _information, _importFromBaseFolderPath and _webProject
 * must be set by the earlier stages before later ones read them. Pages are persisted along the
 * importer's menu tree when one exists, otherwise under a single root page, and article links are
 * rewritten to object IDs only after everything has been stored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaHtmlImporterLibrary.Main;
using ZetaHtmlImporterLibrary.Parser;
using ZetaHtmlImporterLibrary.Results;
using ZetaHtmlSpider.Downloader;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV11;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Create;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Import
{
    /// <summary>
    /// Keeps all per-import state in fields, so an instance serves one Import call;
    /// _processedResources is never cleared, so a second call on the same instance would skip any
    /// resource whose file path was seen before.
    /// </summary>
    public class WebsiteImportController
    {
        private readonly IRuntimeBusinessLogicHost _host;

        public WebsiteImportController(IRuntimeBusinessLogicHost host)
        {
            _host = host;
        }

        private string _importFromBaseFolderPath;
        private WebProjectImportInformation _information;
        private WebProject _webProject;

        /// <summary>
        /// File paths of resources already turned into assets, so a resource shared by several
        /// pages becomes one asset.
        /// </summary>
        private readonly List<string> _processedResources = new List<string>();

        /// <summary>
        /// Stages run download, project creation, HTML import, persisting and cleanup in that
        /// order; with DownloadOnlyNoImport only the download runs and the result just reports the
        /// temp folder.
        /// </summary>
        public WebProjectImportResult Import(WebProjectImportInformation information)
        {
            _information = information;

            var result = new WebProjectImportResult
                             {
                                 DownloadOnlyNoImport = information.DownloadOnlyNoImport,
                                 DownloadedToFolderPath = information.TempPath
                             };

            notifyGuiStageText(1, 5, WebProjectImportResources.ImportGuiStageDownloading);
            // A single space passes the non-empty check in notifyGuiProgressText, so the previous
            // progress text is overwritten with blank text when a stage starts.
            notifyGuiProgressText(" ");
            _importFromBaseFolderPath = doStartDownload();
            
            if (!information.DownloadOnlyNoImport)
            {
                notifyGuiStageText(2, 5, WebProjectImportResources.ImportGuiStageCreatingWeb);
                notifyGuiProgressText(" ");
                doCreateWebProject(result);
                // Captured right after project creation, before any imported page exists, so the
                // list holds only the hidden pages that came with the new project.
                WebPage[] existingRootPages = doDetectExistingRootPages();

                notifyGuiStageText(3, 5, WebProjectImportResources.ImportGuiStageImporting);
                notifyGuiProgressText(" ");
                var importResult = doImport();
                notifyGuiStageText(4, 5, WebProjectImportResources.ImportGuiStageCreatingPages);
                notifyGuiProgressText(" ");
                persistResult(importResult);
                notifyGuiStageText(5, 5, WebProjectImportResources.ImportGuiStageCleaningUp);
                notifyGuiProgressText(" ");
                cleanup(information.Cleanup, existingRootPages);
            }

            return result;
        }

        /// <summary>
        /// Returns the invisible direct children of the first project folder, including inactive
        /// ones; cleanup later moves these to the end of the root order.
        /// </summary>
        private WebPage[] doDetectExistingRootPages()
        {
            WebProjectFolder projectFolder = _webProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);
            var existingRootPages = projectFolder.ChildPages.Where(x => x.IsVisible == false).ToArray();
            return existingRootPages;
        }

        /// <summary>
        /// For a local source the folder is used as is and nothing is downloaded; otherwise the
        /// returned base folder of the mirrored site becomes both the importer's source and the
        /// base for relative page folders.
        /// </summary>
        private string doStartDownload()
        {
            if (_information.IsLocalSource)
                return _information.ImportSourceFolderPath.FullName;

            // The site is mirrored into TempPath following links up to depth 100, staying on the
            // starting site and sending a fixed browser user-agent string.
            var options = new WebSiteDownloaderOptions
            {
                DownloadUri = new Uri(_information.SourceUrl),
                DestinationFolderPath = _information.TempPath,
                UserAgent = @"Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.2; WOW64; Trident/6.0)",
                MaximumLinkDepth = 100,
                ForceNew = true,
                StayOnSite = true,
                AllowAutoRedirect = true,
                IgnoreNonContentElements = true
            };
            options.UserState = options;
            var downloader = new WebSiteDownloader(options);
            // Each processed URL checks for cancellation, so a long download can be stopped
            // between URLs.
            downloader.ProcessingUrl += (s, e) => pumpProgress();
            downloader.DownloadErrorOccurred += downloaderDownloadErrorOccurred;
            // Replace errors are told not to use the downloader's default exception behaviour.
            downloader.ReplaceErrorOccurred += (sender, args) => { args.WantDefaultExceptionBehaviour = false; };
            notifyGuiProgressText(string.Format(WebProjectImportResources.WebProjectImportController_Import_Start_downloading, _information.SourceUrl));
            var downloadResult = downloader.Process();
            notifyGuiProgressText(string.Format(WebProjectImportResources.WebProjectImportController_Import_Finished_downloading, _information.SourceUrl));

            return downloadResult.BaseFolderPath;
        }

        /// <summary>
        /// The project is first created on disk by the creation controller and then loaded into a
        /// fresh project object from the host, which every later step works on through _webProject.
        /// </summary>
        private void doCreateWebProject(WebProjectImportResult result)
        {
            var informationCreate = new WebProjectCreateInformation
                                        {
                                            WebName = _information.WebName,
                                            Branch = null,
                                            Layout = _information.Layout,
                                            Variant = _information.Variant,
                                            UseNewImportAsTemplate = true,
                                            AllowLayoutAndVariantFromWebProject = true
                                        };
            var webProjectCreationController = new WebProjectCreationController(_host,s=>pumpProgress());
            WebProjectCreateResult createResult = webProjectCreationController.CreateProject(informationCreate);

            _webProject = _host.ManufactureNewWebProject(false);
            // The open check always reports success, so loading the freshly created project does
            // not stop on it.
            _webProject.Events.CheckOpen.Add((s, e) => { e.Success = true; });
            _webProject.Load(new ZlpFileOrDirectoryInfo(createResult.ProjectFileOrFolderPath));
            // Dependency tracking stays off while pages, articles and assets are created in bulk;
            // it is switched back on right before deletes, moves and reorderings later in the
            // import.
            _webProject.DependencyManager.Enabled = false;
            // Header articles are removed here and recreated at the end of persistResult, after
            // the imported pages exist.
            WebProjectCreationController.DeleteAllHeaderArticles(_webProject);

            result.ProjectFileOrFolderPath = createResult.ProjectFileOrFolderPath;
        }

        /// <summary>
        /// Runs the HTML importer over the downloaded or local folder; its parsing, resource and
        /// page events all check for cancellation, and unhandled errors are shown as progress text.
        /// </summary>
        private HtmlImportResult doImport()
        {
            var config = new HtmlImportConfiguration {SourceFolderPath = _importFromBaseFolderPath};
            var importer = new Htmlmporter(config);
            importer.UnhandledException += importerUnhandledException;
            importer.ParsingPage += (s, e) => pumpProgress();
            importer.ProcessingResource += (s, e) => pumpProgress();
            importer.ImportedPage += (s, e) => pumpProgress();

            notifyGuiProgressText(WebProjectImportResources.WebProjectImportController_Import_Create_VS);
            HtmlImportResult result = importer.Import();
            return result;
        }

        /// <summary>
        /// Pages follow the menu tree only when the importer found a menu with at least one item.
        /// Links are rewritten in a second pass because they need the persisted IDs of every page
        /// and asset.
        /// </summary>
        private void persistResult(HtmlImportResult result)
        {
            notifyGuiProgressText(WebProjectImportResources.WebProjectImportController_Import_Persist_VS);

            if (result.Menu != null && result.Menu.AllItems.Count > 0)
            {
                doPersistWithMenu(result);
            }
            else
            {
                doPersistWithoutMenu(result);
            }

            foreach (ImportedArticle importedArticle in result.AllArticles)
            {
                pumpProgress();
                // Articles skipped by persistImportedArticle have no persisted ID, so the lookup
                // can return null and such articles are passed over.
                WebArticle webArticle = _webProject.PageItemManager.GetArticleByID(importedArticle.PersitedObjectID );
                if (webArticle != null)
                {
                    replaceArticleLinks(importedArticle, webArticle);
                }
            }

            // Runs after link rewriting, so pages that ended up with no children and no page items
            // are removed from the finished tree.
            removeEmptyPages();

            // Recreates the header articles deleted during project creation, now in every project
            // folder including the imported pages.
            WebProjectCreationController.CreateDefaultHeaderArticleInAllProjectFolders(_host,_webProject,s=>{}, true);
        }

        /// <summary>
        /// Menu root items are persisted recursively under the project folder; pages the menu never
        /// reached are collected under an invisible page appended after all root pages.
        /// </summary>
        private void doPersistWithMenu(HtmlImportResult result)
        {
            Trace.WriteLine(result.AllResources.FindAll(x => x.FilePath.Contains("fotolia_1859486_xs_160")).Count);

            var progressInfo = new PersistProgressInfo { TotalPages = result.AllPages.Count };

            WebProjectFolder projectFolder = _webProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);

            WebPage linkedWebPage = null;
            foreach (MenuItem menuItem in result.Menu.RootItems)
            {
                WebPage webPage = doPersistMenuItem(result, progressInfo, menuItem, projectFolder);
                if (linkedWebPage == null)
                    linkedWebPage = webPage;
            }

            var menuWebPage = _webProject.PageManager.FactorNewPage();
            menuWebPage.ObjectID = string.Empty;
            menuWebPage.Name = WebProjectImportResources.NotInMenuPage;
            menuWebPage.IsVisible = false;
            menuWebPage.OrderPosition = _webProject.PageManager.GetMaxChildPosition(projectFolder) + 1;
            menuWebPage.ParentPage = projectFolder;
            menuWebPage.Store();

            // The WasImported tag set by persistImportedPage marks pages already placed through
            // the menu, so only the rest land under the hidden page.
            foreach (ImportedPage importedPage in result.AllPages)
            {
                var pageInfo = importedPage.Tag as ImportPageInfo;
                if (pageInfo == null || !pageInfo.WasImported)
                {
                    persistImportedPage(progressInfo, importedPage, menuWebPage, null);
                }
            }
        }

        /// <summary>
        /// Persists the page of a menu item and then its sub-items beneath it, using the menu link
        /// name as page name. When no page matches the item, null is returned and its whole subtree
        /// is skipped.
        /// </summary>
        private WebPage doPersistMenuItem(HtmlImportResult result, PersistProgressInfo progressInfo,
                                          MenuItem menuItem, WebPage parentPage)
        {
            ImportedPage importedPage = MenuHelper.GetPageByMenuItem(result, menuItem);
            if ( importedPage == null )
                return null;

            WebPage webPage = persistImportedPage(progressInfo, importedPage, parentPage, menuItem.Info.LinkName);

            foreach (MenuItem subMenuItem in menuItem.ChildItems)
                doPersistMenuItem(result, progressInfo, subMenuItem, webPage);

            return webPage;
        }

        private void doPersistWithoutMenu(HtmlImportResult result)
        {
            WebProjectFolder projectFolder = _webProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);

            // Prefers the first non-dummy root page with articles and falls back to the first
            // non-dummy non-empty one; if neither exists the import stops with an exception.
            ImportedPage rootImportPage =
                result.RootPages.FirstOrDefault(p => p.IsDummy == false && p.HasArticles) ??
                result.RootPages.FirstOrDefault(p => p.IsDummy == false && p.IsEmpty == false);
            if (rootImportPage == null)
                throw new Exception(WebProjectImportResources.WebProjectImportController_Import_Error_NoRootPageImported);

            var progressInfo = new PersistProgressInfo { TotalPages = result.AllPages.Count };

            // Without a menu, the chosen root page sits in the project folder and every other page
            // becomes a direct child of it, so the result is only two levels deep.
            WebPage rootPage = persistImportedPage(progressInfo, rootImportPage, projectFolder, null);
            foreach (ImportedPage page in result.AllPages)
            {
                var pageInfo = page.Tag as ImportPageInfo;
                if (pageInfo == null || !pageInfo.WasImported)
                {
                    persistImportedPage(progressInfo, page, rootPage, null);
                }
            }
        }

        /// <summary>
        /// Walks every page below the first project folder, active and inactive, and deletes each
        /// one that has no child pages and no page items.
        /// </summary>
        private void removeEmptyPages()
        {
            WebProjectFolder projectFolder = _webProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);
            WebPageCollection allPages = _webProject.PageManager.GetAllProjectFolderPagesDeep(projectFolder.ID, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveDirtyMode.DirtyAndClean, StoreInformation.All);
            foreach (var page in allPages)
            {
                pumpProgress();
                if (page.ChildPages.Count <= 0 && _webProject.PageItemManager.GetPageItems(page).Count <= 0)
                {
                    // Dependency tracking is switched on before the delete, and it stays on from
                    // here for the rest of the import.
                    _webProject.DependencyManager.Enabled = true;
                    page.Delete();
                }
            }
        }

        /// <summary>
        /// Deletes the temp download folder only when cleanup was requested and the source was
        /// downloaded; a failed delete is logged and the import goes on.
        /// </summary>
        private void cleanup(bool doCleanup, ICollection<WebPage> existingRootPages)
        {
            if (doCleanup)
            {
                notifyGuiProgressText(WebProjectImportResources.WebProjectImportController_Import_cleanup);
                if (_information.IsLocalSource == false)
                {
                    try
                    {
                        ZlpIOHelper.DeleteDirectory(_information.TempPath, true);
                    }
                    catch (Exception ex)
                    {
                        LogCentral.Current.LogError("Error while website import cleanup.", ex);
                    }
                }
            }

            // Each kept page gets one past the current highest child position, moving the
            // project's original hidden pages behind the imported ones in their list order.
            if (existingRootPages != null && existingRootPages.Count > 0)
            {
                WebProjectFolder projectFolder = _webProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);

                foreach (var page in existingRootPages)
                {
                    page.OrderPosition = _webProject.PageManager.GetMaxChildPosition(projectFolder) + 1;
                    page.Store();
                }
            }

            // Guarantees an index page at the top of the root level before the source URL is saved
            // and the project is upgraded and rebuilt.
            ensureIndexPage();

            // Stored under the key ImportedFromUrl in the project's dynamic settings and persisted
            // right away.
            _webProject.SettingsDynamic["ImportedFromUrl"] = _information.SourceUrl;
            _webProject.SettingsDynamic.Persist();

            notifyGuiProgressText(WebProjectImportResources.BuildingWebsite);
            var controller = new WebProjectCreationController(_host,s=>pumpProgress());
            controller.UpgradeAndConvertWebProject(_webProject);
            WebProjectCreationController.RebuildAll(_host, _webProject);
        }

        /// <summary>
        /// Looks for a visible page whose file name is index in any letter case and whose folder is
        /// empty or "/"; the first match is moved to the root and top. Only when none matches is a
        /// new invisible page created and moved the same way.
        /// </summary>
        private void ensureIndexPage()
        {
            WebProjectFolder projectFolder = _webProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);
            WebPageCollection allPages = _webProject.PageManager.GetAllProjectFolderPagesDeep(projectFolder.ID, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveDirtyMode.DirtyAndClean, StoreInformation.All);
            foreach (WebPage page in allPages)
            {
                if (page.IsVisible && string.Equals(page.FileName, "index", StringComparison.InvariantCultureIgnoreCase) && (string.IsNullOrEmpty(page.FolderName) || page.FolderName == "/"))
                {
                    checkMoveIndexPageToRootAndTop(page);
                    return;
                }
            }

            WebPage newIndexPage = _webProject.PageManager.FactorNewPage();
            newIndexPage.ObjectID = string.Empty;
            newIndexPage.Name = WebProjectImportResources.Index;
            newIndexPage.IsVisible = false;
            newIndexPage.OrderPosition = _webProject.PageManager.GetMaxChildPosition(projectFolder) + 1;
            newIndexPage.ParentPage = projectFolder;
            _webProject.DependencyManager.Enabled = true;
            newIndexPage.Store();
            checkMoveIndexPageToRootAndTop(newIndexPage);
        }

        /// <summary>
        /// Reparents the page into the project folder when needed, then puts it first among the
        /// root pages and renumbers them from zero.
        /// </summary>
        private void checkMoveIndexPageToRootAndTop(WebPage indexPage)
        {
            if (indexPage != null)
            {
                if (indexPage.ParentPage.IsProjectFolder == false)
                {
                    indexPage.ParentPage = indexPage.ProjectFolder;
                    _webProject.DependencyManager.Enabled = true;
                    indexPage.Store();
                }

                WebPageCollection rootPages = indexPage.ProjectFolder.ChildPages;
                // For root pages A at 0, B at 1 and the index at 2, the list becomes index, A, B
                // with positions 0, 1, 2; all three change and are stored, while a page already at
                // its new position is left unstored.
                if (rootPages.Count > 0 && rootPages[0].ID != indexPage.ID)
                {
                    WebPage page = rootPages.Find(x => x.ID == indexPage.ID);
                    if (page != null)
                    {
                        if (rootPages.Remove(page))
                        {
                            rootPages.Insert(0, page);
                            int orderPosition = 0;
                            foreach (WebPage rootPage in rootPages)
                            {
                                if (rootPage.OrderPosition != orderPosition)
                                {
                                    _webProject.DependencyManager.Enabled = true;
                                    rootPage.OrderPosition = orderPosition;
                                    rootPage.Store();
                                }
                                orderPosition++;
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Creates one web page from an imported page under the given parent, then turns the page's
        /// resources into assets and its articles into page items. The shared progress counter is
        /// advanced on every call, including recursive menu calls.
        /// </summary>
        private WebPage persistImportedPage(PersistProgressInfo persistProgressInfo, ImportedPage page, WebPage parent, string name = null)
        {
            persistProgressInfo.CurrentPageIndex++;

            if (name != null)
                name = name.Trim();
            // Marks the imported page so the later passes over AllPages in both persist methods
            // skip it.
            page.Tag = new ImportPageInfo { WasImported = true };

            notifyGuiProgressText(string.Format(WebProjectImportResources.ImportingPageXOfY, page.Title, persistProgressInfo.CurrentPageIndex, persistProgressInfo.TotalPages));

            WebPage webPage = _webProject.PageManager.FactorNewPage();
            webPage.ObjectID = string.Empty;
            // A menu link name is trimmed first, so one made only of spaces becomes empty and the
            // page title is used instead.
            webPage.Name = string.IsNullOrEmpty(name) ? page.Title : name;
            webPage.Title = string.IsNullOrEmpty(name) ? page.Title : name;
            webPage.Description = page.Description;
            // Appends after existing siblings: a parent whose children sit at 0 to 3 gives the new
            // page position 4.
            webPage.OrderPosition = _webProject.PageManager.GetMaxChildPosition(parent) + 1;
            webPage.FileName = ZlpPathHelper.GetFileNameWithoutExtension(page.FileName);
            webPage.FileType = getExtension(page.FileName);
            webPage.FolderName = getRelativeFolder(page, parent);
            if (parent != null)
                webPage.ParentPage = parent;

            // The page must be stored before its ID is read; that ID is what link rewriting later
            // looks up for this imported page.
            webPage.Store();
            page.PersitedObjectID = webPage.ID;

            if (page.HasResources)
            {
                foreach (ImportedResource resource in page.Resources )
                {
                    pumpProgress();
                    persistImportedResource( resource);
                }
            }

            if (page.HasArticles)
            {
                foreach (ImportedArticle article in page.Articles)
                {
                    pumpProgress();
                    persistImportedArticle(article, webPage);
                }
            }

            return webPage;
        }

        /// <summary>
        /// Builds the page folder from the file's location relative to the import base, with
        /// forward slashes, one leading slash and no trailing slash, so docs\guide becomes
        /// /docs/guide.
        /// </summary>
        private string getRelativeFolder(ImportedPage page, WebPage parent)
        {
            string folderPath = ZlpPathHelper.GetDirectoryPathNameFromFilePath(page.FilePath);
            string relative = ZlpPathHelper.GetRelativePath(_importFromBaseFolderPath, folderPath);

            relative = ZlpPathHelper.ConvertBackSlashsToForwardSlashs(relative);
            relative = ZlpPathHelper.SetForwardSlashBegin(relative, true);
            relative = ZlpPathHelper.SetForwardSlashEnd(relative, false);

            if (parent != null)
            {
                var context = new WebPageValueCalculationInformation
                                  {
                                      CalculationContext = WebPageCalculationContext.Object,
                                      ElementToEdit = parent
                                  };
                var controller = new WebPageValueCalculationController(_webProject);

                string folderName = controller.CalculateVirtualFolderPath(context);
                // When the parent's virtual folder is a prefix, it is cut off and slashes at both
                // ends are removed: /docs/guide under a parent at /docs becomes guide.
                if (string.IsNullOrEmpty(folderName) == false && relative.StartsWith(folderName))
                {
                    relative = relative.Substring(folderName.Length);
                    relative = ZlpPathHelper.SetForwardSlashBegin(relative, false);
                    relative = ZlpPathHelper.SetForwardSlashEnd(relative, false);
                }
            }

            return relative;
        }

        /// <summary>
        /// Only .html, in any case, is dropped to an empty string, so about.html gives an empty
        /// type while page.htm keeps .htm and a name without extension gives an empty string.
        /// </summary>
        private static string getExtension(string fileName)
        {
            string extension = ZlpPathHelper.GetExtension(fileName);
            if (string.IsNullOrEmpty(extension))
            {
                return extension;
            }
            if ( extension.Equals(".html",StringComparison.InvariantCultureIgnoreCase))
            {
                return string.Empty;
            }

            return extension;
        }

        /// <summary>
        /// The article is created only when both the default Text style and a template area for the
        /// page exist; otherwise nothing is stored and the article keeps no persisted ID.
        /// </summary>
        private void persistImportedArticle(ImportedArticle article, WebPage page)
        {
            var areaInfo = getDefaultGetAreaInfo(page);
            WebArticleStyle styleInfo = getDefaultArticleStyle();

            if (styleInfo != null && areaInfo != null)
            {
                string htmlContent = article.HtmlContent;
                var webArticle = new WebArticle(page)
                {
                    PageID = page.ID,
                    Name = article.Heading,
                    AreaName = areaInfo.Name,
                    StyleName = styleInfo.Name,
                    MetaInfo = styleInfo.PageItemMetaInfo,
                    DontCache = styleInfo.DontCachePageItem
                };

                webArticle.SetDefaultItemTemplate();
                webArticle.FillRssFlagFromStyle(styleInfo.IncludePageItemInRssFeed);
                // Placed after the highest page item already in the chosen area.
                webArticle.OrderPosition = _webProject.PageItemManager.GetHighestPageItemPosition(page, areaInfo.Name) + 1;

                fillHtmlContentForArticle(webArticle, htmlContent);
                webArticle.Store();
                // The conversion runs on the stored article, after its HTML content has been set.
                ParagraphUpgradeHelper.DoConvertPageItem(webArticle);

                article.PersitedObjectID = webArticle.ID;
            }
        }

        /// <summary>
        /// Rewrites links in the first HTML field of the article's style only: asset links become
        /// asset object IDs and page links become page object IDs, and the field is stored once.
        /// </summary>
        private void replaceArticleLinks(ImportedArticle article, WebArticle webArticle)
        {
            foreach (WebStyleFieldDefinitionBase fieldDefinition in webArticle.ElementStyle.FieldDefinitions)
            {
                if (fieldDefinition.IsHtmlFieldType)
                {
                    string htmlContent = ConvertHelper.ToString(webArticle.Values[fieldDefinition.Name]);

                    // Linked resources and other linked files are handled by the same loop.
                    var allResources = new List<ImportedResource>(article.LinkedRessources);
                    allResources.AddRange(article.LinkedOthers);

                    foreach (var resource in allResources)
                    {
                        pumpProgress();
                        WebAsset asset = null;
                        switch (resource.Type)
                        {
                            case ImportedResource.ResourceType.Image:
                                asset = _webProject.AssetManager.GetImageAssetByID(resource.PersitedObjectID);
                                break;
                            case ImportedResource.ResourceType.Other:
                                asset = _webProject.AssetManager.GetFileAssetByID(resource.PersitedObjectID);
                                break;
                        }

                        // When the lookup by type found nothing, an image asset with the same ID
                        // is tried as a fallback.
                        if (asset == null)
                            asset = _webProject.AssetManager.GetImageAssetByID(resource.PersitedObjectID);

                        if (asset != null)
                        {
                            UriResourceInformation[] virtualUris = resource.GetAllVirtualUrisSorted();
                            // Plain text replacement, so every occurrence of each original URL is
                            // replaced wherever it appears, not only inside quotes as in the
                            // page-link step below.
                            htmlContent = virtualUris.Aggregate(htmlContent, (current, uri) => current.Replace(uri.OriginalUrl, WebHelper.BuildObjectIDString(asset)));
                        }
                    }

                    var allPageReplacements = new List<PageUrlReplacement>();
                    foreach (ImportedPage page in article.LinkedPages)
                    {
                        pumpProgress();
                        WebPage linkedWebPage = _webProject.PageManager.GetPageByID(page.PersitedObjectID);
                        if (linkedWebPage != null)
                        {
                            string pageOid = WebHelper.BuildObjectIDString(linkedWebPage);
                            allPageReplacements.AddRange(
                                page.GetAllVirtualUrisSorted().Select(
                                    virtualUri => new PageUrlReplacement { Url = virtualUri.OriginalUrl, PageOid = pageOid }));
                        }
                    }
                    // Removes exact duplicate pairs of URL and page ID, which arise when several
                    // linked pages share a URL or one page is linked twice.
                    allPageReplacements = allPageReplacements.GroupBy(x => x.Url + "~~~" + x.PageOid).Select(
                        y => y.First()).ToList();
                    // The comparison is negated, so longer URLs come first: a 20-character URL is
                    // replaced before a 5-character one.
                    allPageReplacements.Sort((x, y) => -x.Url.Length.CompareTo(y.Url.Length));
                    foreach (PageUrlReplacement pageUrlReplacement in allPageReplacements)
                    {
                        // The URL is matched only when it stands between single or double quotes,
                        // so text that just mentions the address is left alone. The quotes are
                        // captured by the match and written back around the object ID.
                        string pattern = String.Format("(['\"]){0}(['\"])", StringHelper.EscapeRXPattern(pageUrlReplacement.Url));
                        // The page ID is escaped as replacement text so any dollar sign in it is
                        // not read as a group reference next to ${1} and ${2}.
                        htmlContent = Regex.Replace(htmlContent, pattern, "${1}" + StringHelper.EscapeRXReplacement(pageUrlReplacement.PageOid) + "${2}", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                    }

                    webArticle.Values[fieldDefinition.Name] = htmlContent;
                    webArticle.Store();

                    break;
                }
            }
        }

        /// <summary>
        /// Each distinct file path becomes at most one asset; a repeated path returns at once, and
        /// the resource object holding it keeps whatever persisted ID it already has.
        /// </summary>
        private void persistImportedResource(ImportedResource resource)
        {
            if (_processedResources.Contains(resource.FilePath))
            {
                return;
            }

            _processedResources.Add(resource.FilePath);

            switch (resource.Type)
            {
                case ImportedResource.ResourceType.Image:
                    {
                        var webImageAsset = new WebImageAsset(_webProject);
                        webImageAsset.Category = _webProject.AssetManager.GetImageAssetAutoImportedCategory(StoreInformation.All);

                        try
                        {
                            // Images keep their format and go to the auto-imported category. An
                            // ArgumentException is logged as a warning, and the asset is still
                            // stored and its ID recorded, so the import goes on.
                            WebImageAssetImportController.Import(webImageAsset, new ZlpFileInfo(resource.Uri.AbsoluteUri.LocalPath), resource.FileName, new WebImageImportFormat { DstType = ImageImportDestinationFormat.LeaveIt }, false, null);
                        }
                        catch (ArgumentException ex)
                        {
                            LogCentral.Current.LogWarn(string.Format("Ignoring exception during image import from '{0}'.", resource.Uri.AbsoluteUri.LocalPath), ex);
                        }

                        webImageAsset.Store();

                        resource.PersitedObjectID = webImageAsset.ID;

                        break;
                    }

                case ImportedResource.ResourceType.Other:
                    {
                        var file = new WebFileAsset(_webProject);
                        // Other files are imported into the file category found for an empty
                        // relative source folder.
                        WebFileAssetImportController.PerformFileOperation_Import(file, new ZlpFileInfo(resource.Uri.AbsoluteUri.LocalPath), _webProject.AssetManager.GetFileAssetCategoryBySourceFolderRelative(string.Empty), false);
                        file.Store();

                        resource.PersitedObjectID = file.ID;
                        break;
                    }
            }
        }

        /// <summary>
        /// Looks up the article style named Text with the Bubble lookup kind; a null result makes
        /// persistImportedArticle skip every article.
        /// </summary>
        private WebArticleStyle getDefaultArticleStyle()
        {
            return _webProject.StyleManager.GetArticleStyleByName("Text", WebStyleLookupKind.Bubble);
        }

        /// <summary>
        /// Uses the first sorted area of the primary template project for this page, or null when
        /// the template defines no area.
        /// </summary>
        private WebPageAreaInfo getDefaultGetAreaInfo(WebPage page)
        {
            WebPageAreaInfoCollection availAreaInfos = _webProject.SettingsTemplateLink.PrimaryTemplateProject.GetAreaInfos(page);
            if (availAreaInfos.AreaInfos.Count > 0)
            {
                return availAreaInfos.SortedValues[0];
            }
            return null;
        }
        /// <summary>
        /// Writes the HTML into the first HTML-type field only; the loop exits after one assignment
        /// and does nothing when the style has no such field.
        /// </summary>
        private static void fillHtmlContentForArticle(WebArticle article, string htmlContent)
        {
            foreach (WebStyleFieldDefinitionBase fieldDefinition in article.ElementStyle.FieldDefinitions.Where(fieldDefinition => fieldDefinition.IsHtmlFieldType))
            {
                article.Values[fieldDefinition.Name] = htmlContent;
                break;
            }
        }

        /// <summary>
        /// Download errors are only reported as progress text in the form message (url) followed by
        /// a cancel check.
        /// </summary>
        private void downloaderDownloadErrorOccurred(object sender, DownloadErrorOccurredEventArgs e)
        {
            string errorMessage = string.Format("{0} ({1})", e.Exception.Message, e.Uri.OriginalString);
            notifyGuiProgressText(errorMessage);
            pumpProgress();
        }

        /// <summary>
        /// Importer errors are shown as progress text followed by a cancel check.
        /// </summary>
        private void importerUnhandledException(object sender, ImportEventArgs args)
        {
            notifyGuiProgressText(args.Error.Message);
            pumpProgress();
        }

        #region GUI notify

        /// <summary>
        /// Empty messages and a missing Progress callback send nothing, but the cancel check still
        /// runs.
        /// </summary>
        private void notifyGuiProgressText(string message)
        {
            if (!string.IsNullOrEmpty(message) && _information != null)
            {
                var progress = _information.Progress;
                if (progress != null)
                    progress(new NotifyInfo { ProgressText = message });
            }
            pumpProgress();
        }

        /// <summary>
        /// Sends stage number, stage count and text together, for example stage 3 of 5 while
        /// importing.
        /// </summary>
        private void notifyGuiStageText(int stage, int ofStage, string message)
        {
            if (!string.IsNullOrEmpty(message) && _information != null)
            {
                var progress = _information.Progress;
                if (progress != null)
                    progress(new NotifyInfo { StageText = message, Stage = stage, OfStage = ofStage });
            }
            pumpProgress();
        }
        #endregion

        /// <summary>
        /// Hands the WantCancel value of the import information to CancelHelper.CheckThrowCancel;
        /// it is called inside most loops and callbacks so a cancel request is checked often during
        /// a long import.
        /// </summary>
        private void pumpProgress()
        {
            if (_information == null)
                return;
            CancelHelper.CheckThrowCancel(_information.WantCancel);
        }

        #region Nested type: ImportPageInfo

        /// <summary>
        /// Stored in ImportedPage.Tag to mark a page as already persisted.
        /// </summary>
        private class ImportPageInfo
        {
            public bool WasImported { get; set; }
        }

        #endregion

        #region Nested type: PageUrlReplacement

        [DebuggerDisplay("{Url} => {PageOid}")]
        private class PageUrlReplacement
        {
            public string PageOid { get; set; }
            public string Url { get; set; }
        }

        #endregion

        #region Nested type: PersistProgressInfo

        /// <summary>
        /// One instance per persist pass, shared through the recursion, so page numbers in the
        /// progress text keep counting across menu levels.
        /// </summary>
        private class PersistProgressInfo
        {
            public int TotalPages { get; set; }
            public int CurrentPageIndex { get; set; }
        }

        #endregion
    }
}
