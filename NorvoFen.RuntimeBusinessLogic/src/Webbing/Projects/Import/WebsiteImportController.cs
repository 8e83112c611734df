/*
 * Imports a website into a newly created web project in five reported stages. The source is either
 * a local folder or a download made by the HTML spider. A fresh project is created and opened, and
 * the HTML importer turns the downloaded folder into a JSON model. That model is then stored as
 * pages, resources and articles, and the project is tidied, upgraded and optionally rebuilt.
 * ImportAsync is the only entry point: the private helpers read state it sets in order
 * (_information first, then the download folder, then _webProject), and the finally block closes
 * and clears the project. Progress goes through notifyGuiProgressText and notifyGuiStageText,
 * which both end in pumpProgress, the check for the caller's cancel request.
 */
using System.Configuration;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.CommonInterfaces;
using NorvoFen.HtmlImporter.ClientLibrary;
using NorvoFen.HtmlImporter.MainConsole.Shared;
using NorvoFen.HtmlSpider.ClientLibrary;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Import;


/// <summary>
/// Import action controller.
/// </summary>
public class WebsiteImportController {
  /// <summary>
  /// File paths of resources already stored in this instance; persistImportedResource checks this
  /// list so a file shared by several pages becomes one asset.
  /// </summary>
  private readonly List<string> _processedResources = [];

  /// <summary>
  /// Folder the importer reads from: the local source folder or the spider's result folder, set by
  /// doStartDownload in stage 1.
  /// </summary>
  private string? _importFromBaseFolderPath;

  /// <summary>
  /// Set only when the importer raises NeedDownload; when it is non-empty, getRelativeFolder uses
  /// it instead of _importFromBaseFolderPath as the base for page folders.
  /// </summary>
  private string? _importFromAlternativeBaseFolderPath;

  /// <summary>
  /// Set at the start of ImportAsync; while it is null, the notify methods send nothing and
  /// pumpProgress returns without checking for cancel.
  /// </summary>
  private WebProjectImportInformation? _information;

  /// <summary>
  /// Opened in doCreateWebProjectAsync and used by every persist and cleanup step; it stays null in
  /// download-only runs.
  /// </summary>
  private WebProject? _webProject;


  /// <summary>
  /// Stored in ImportedPageModel.Tag by persistImportedPage, so that the later passes over AllPages
  /// skip pages that are already stored.
  /// </summary>
  private sealed class ImportPageInfo {
    public bool WasImported { get; set; }
  }

  /// <summary>
  /// One page URL mapped to the object ID string of the stored page, used by replaceArticleLinks to
  /// rewrite quoted links.
  /// </summary>
  [DebuggerDisplay("{" + nameof(Url) + "} => {" + nameof(PageOid) + "}")]
  private sealed class PageUrlReplacement {
    public string? PageOid { get; set; }

    public string? Url { get; set; }
  }

  /// <summary>
  /// Counter shared by all persistImportedPage calls of one run, including the recursive menu walk,
  /// for the "page X of Y" progress text.
  /// </summary>
  private sealed class PersistProgressInfo {
    public int TotalPages { get; set; }

    public int CurrentPageIndex { get; set; }
  }


  /// <summary>
  /// Runs the stages in order and returns a result filled step by step. When DownloadOnlyNoImport
  /// is set, only stage 1 runs and the result just points at the download folder. Cancel is checked
  /// here once and afterwards wherever pumpProgress is reached.
  /// </summary>
  public async Task<WebProjectImportResult> ImportAsync(
    StoreInformation storeInformation,
    WebProjectImportInformation information,
    CancellationToken cancellationToken = default) {
    cancellationToken.ThrowIfCancellationRequested();

    // A local folder stays a path; only a web address gets its protocol.
    if (!information.IsLocalSource()) information.SourceUrl = makeUrlAbsolute(information.SourceUrl);

    // Must be set before the first notify call, because notifications and cancel checks do nothing
    // while the field is null.
    _information = information;

    try {
      WebProjectImportResult result = new() {
        DownloadOnlyNoImport = information.DownloadOnlyNoImport,
        DownloadedToFolderPath = information.TempPath,
      };

      // Stage 1: download only start
      notifyGuiStageText(1, 5, WebProjectImportResources.ImportGuiStageDownloading);
      // A single space passes the IsNullOrEmpty check, so it replaces the previous progress text
      // with a blank one at each stage change.
      notifyGuiProgressText(" ");
      _importFromBaseFolderPath = doStartDownload();

      if (!information.DownloadOnlyNoImport) {
        // Stage 2: Project erzeugen
        notifyGuiStageText(2, 5, WebProjectImportResources.ImportGuiStageCreatingWeb);
        notifyGuiProgressText(" ");
        await doCreateWebProjectAsync(result, cancellationToken).ConfigureAwait(false);

        // Taken after project creation and before import: the invisible child pages of the first
        // project folder, which cleanupAsync later moves behind the imported pages.
        var existingRootPages = doDetectExistingRootPages();

        // Stage 3: die eigentliche Arbeit am Import
        notifyGuiStageText(3, 5, WebProjectImportResources.ImportGuiStageImporting);
        notifyGuiProgressText(" ");
        // The model comes from the JSON the importer reports when it finishes.
        var importResult = doImport();
        result.SourceCmsType = importResult.SourceCmsType;

        // Stage 4: Seiten und Artikel erzeugen
        notifyGuiStageText(4, 5, WebProjectImportResources.ImportGuiStageCreatingPages);
        notifyGuiProgressText(" ");
        // Pages, resources and articles are written here; this needs _webProject, which stage 2
        // opened.
        persistResult(storeInformation, importResult);

        // Stage 5
        notifyGuiStageText(5, 5, WebProjectImportResources.ImportGuiStageCleaningUp);
        notifyGuiProgressText(" ");
        await cleanupAsync(information.RebuildAfterImport, information.Cleanup, existingRootPages, information.GetOnlineCommandUrl, cancellationToken)
          .ConfigureAwait(false);
      }

      return result;
    } finally {
      if (_webProject != null) {
        WebProjectCloseAndOpenController.FullyCloseWebProject(_webProject);
      }
      _webProject = null;
    }

  }

  /// <summary>
  /// Uses all active and visible modes so that hidden pages are seen, then keeps only the invisible
  /// ones.
  /// </summary>
  private WebPage[] doDetectExistingRootPages() => _webProject.PageManager.GetFirstProjectFolder(PageActiveMode.All, PageVisibleMode.All).ChildPages
    .Where(x => !x.IsVisible).ToArray();

  /// <summary>
  /// Returns the log base path only when logging is active and that folder exists; otherwise it
  /// returns an empty string. For example, an active setting whose folder was deleted yields an
  /// empty string.
  /// </summary>
  public static string getLogFolderLocation(LoggingInfos? information) =>
    information is { IsActive: true } && ZspSafeFileOperations.SafeDirectoryExists(information.LogFolderBasePath)
    ? information.LogFolderBasePath
    : string.Empty;

  /// <summary>
  /// Start the download process.
  /// </summary>
  private string doStartDownload() {
    // A local source needs no spider run; its folder is used directly, and cleanupAsync later
    // leaves TempPath alone for it.
    if (_information?.IsLocalSource() == true) {
      return _information.ImportSourceFolderPath().FullName;
    }

    // The spider executable folder is the directory part of the path that
    // HtmlSpiderModuleDownloader returns.
    HtmlSpiderProcessInformation info = new() {
      DownloadUrl = _information.SourceUrl,
      DestinationFolderPath = _information.TempPath,
      ExecutableFolderPath = ZspPathHelper.GetDirectoryPathNameFromFilePath(_information.HtmlSpiderModuleDownloader()),
      LogFolderLocation = getLogFolderLocation(_information.LoggingInfos),
    };

    // Forwards CMS detection to the caller's handler and answers false when no handler is set.
    info.NotifyAboutCmsTypeDetected += async cmsType => {
      if (_information.CmsTypeDetected != null) {
        return await _information.CmsTypeDetected(cmsType);
      }

      return false;
    };

    // Spider errors are only logged with the source URL; nothing is rethrown from this handler.
    info.NotifyAboutException += x => {
      LogAndTraceHelper.LogError(x, "Fehler beim HTML-Spider-Download von „" + _information.SourceUrl + "“");
    };

    // Each spider progress tick reaches pumpProgress, so a cancel request can stop the run from
    // inside this callback.
    info.ProgressAction += _ => pumpProgress();

    notifyGuiProgressText(string.Format(WebProjectImportResources.StartDownloading, MakeBeautifulUrl(_information.SourceUrl)));

    // The call is not awaited; its BaseFolderPath becomes the import source returned below.
    HtmlSpiderProcessResult result = HtmlSpiderManager.Process(info);

    notifyGuiProgressText(string.Format(WebProjectImportResources.FinishedDownloading, MakeBeautifulUrl(_information.SourceUrl)));

    return result.BaseFolderPath;
  }

  private string makeUrlAbsolute(string relativeOrAbsoluteUrlWithOrWithoutProtocol) {
    if (string.IsNullOrWhiteSpace(relativeOrAbsoluteUrlWithOrWithoutProtocol)) {
      return relativeOrAbsoluteUrlWithOrWithoutProtocol;
    }

    if (relativeOrAbsoluteUrlWithOrWithoutProtocol.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
        relativeOrAbsoluteUrlWithOrWithoutProtocol.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) {
      return relativeOrAbsoluteUrlWithOrWithoutProtocol;
    }

    return "http://" + relativeOrAbsoluteUrlWithOrWithoutProtocol.TrimStart('/');
  }

  /// <summary>
  /// Download from Needdownload event of parser (see doImport()).
  /// </summary>
  private string doStartDownloadFromParser(string downloadUrl, string destinationFolderPath) {
    // Same spider setup as doStartDownload but without event handlers, so there is no CMS
    // callback, no error logging and no progress pumping during this extra download.
    var result = HtmlSpiderManager.Process(new HtmlSpiderProcessInformation {
      DownloadUrl = downloadUrl,
      DestinationFolderPath = destinationFolderPath,
      ExecutableFolderPath = ZspPathHelper.GetDirectoryPathNameFromFilePath(_information.HtmlSpiderModuleDownloader()),
      LogFolderLocation = getLogFolderLocation(_information.LoggingInfos),
    });

    notifyGuiProgressText(string.Format(WebProjectImportResources.FinishedDownloading, MakeBeautifulUrl(downloadUrl)));

    return result.BaseFolderPath;
  }


  /// <summary>
  /// Create a new project.
  /// </summary>        
  private async Task doCreateWebProjectAsync(
    WebProjectImportResult result,
    CancellationToken cancellationToken) {
    // Each value falls back to null when _information is null, except WantFullBuild, which then
    // falls back to true.
    WebProjectCreateInformation2 createInfo = new() {
      GlobalFolderEnvironment = _information?.Context?.GlobalFolderEnvironment,
      WebName = _information?.WebName(),
      ProjectTemplate = _information?.ProjectTemplate,
      IsOnlineChecker = _information?.IsOnlineChecker,
      UpgradeWithLinkedDll = _information?.UpgradeWithLinkedDll,
      FinishAction = _information?.FinishAction,
      GetOnlineCommandUrl = _information?.GetOnlineCommandUrl,
      LoggingInfos = _information?.LoggingInfos,
      WantFullBuild = _information?.RebuildAfterImport ?? true,
    };

    // Projekterstellung im Hintergrund durchführen.
    WebProjectCreateResult createResult = await new WebProjectCreationController(
      new WebProjectCreateContext {
        Context = _information.Context,
        ProgressAction = _ => pumpProgress(),

        // _information.UpgradeWithLinkedDll wegen import aktuell nicht nutzen
        UpgradeModuleDownloader = _information.UpgradeModuleDownloader!,
        LayoutDownloader = _information.LayoutDownloader,

        BackupEnvironment = _information.BackupEnvironment,

        ParentWindowHandle = _information.ParentWindowHandle,
      }).CreateProjectAsync(createInfo, cancellationToken)
      .ConfigureAwait(false);

    // The created project is opened again from the path the creation step returned, this time as a
    // writable instance owned by this controller.
    _webProject = new WebProject(_information.Context, ReadOnlyMode.Writable);

    // Every CheckOpen event on this project is answered with success.
    _webProject.Events.CheckOpen.Add((_, e) => { e.Success = true; });

    _webProject.Load(new ZspFileOrDirectoryInfo(createResult.ProjectFileOrFolderPath));

    _webProject.Context.SetLayoutAndVariantLocator(new DefaultLayoutAndVariantLocator(_webProject));

    // Dependency tracking stays off during bulk creation; removeEmptyPages, ensureIndexPage and
    // checkMoveIndexPageToRootAndTop switch it back on just before their own Store or Delete
    // calls.
    _webProject.DependencyManager.Enabled = false;

    // Lösche alles außer dem Pfad mit der Grundseite.
    deleteEverythingExceptPageAndChildren("de$System");

    result.ProjectFileOrFolderPath = createResult.ProjectFileOrFolderPath;
  }

  /// <summary>
  /// Lösche alles außer dem Pfad mit der Grundseite.
  /// </summary>
  private void deleteEverythingExceptPageAndChildren(string pageObjectIdToKeep) {
    // Builds the set of page IDs to keep: the page itself plus all its descendants. If the page is
    // not found, the set stays empty and every page is deleted.
    WebPage? pageToKeep = _webProject.PageManager.GetPageByObjectIDLazy(pageObjectIdToKeep);

    var pageIDsToKeep = pageToKeep == null
      ? new IntCollection()
      : _webProject.PageManager.GetAllChildPageIDsDeep(pageToKeep.ID, PageActiveMode.All, PageDirtyMode.All, StoreInformation.All);

    if (pageToKeep != null) {
      pageIDsToKeep.Add(pageToKeep.ID);
    }

    // Walks every page of every mode; pages that GetPageByID no longer finds are skipped through
    // the null check.
    foreach (int id in _webProject.PageManager.GetAllPageIDs(PageActiveMode.All, PageDirtyMode.All, StoreInformation.All)
      .Where(id => !pageIDsToKeep.Contains(id))) {

      _webProject.PageManager.GetPageByID(id)?.Delete();
    }
  }

  public static string MakeBeautifulUrl(string? website) {
    if (string.IsNullOrWhiteSpace(website)) {
      return website;
    }

    if (website.StartsWith("http://")) {
      website = website.Substring("http://".Length);
    }
    website = website.Trim('/');
    return website;
  }

  /// <summary>
  /// The result is filled only inside the FinishedImporting callback, so it stays null if that
  /// event never fires or the JSON is invalid.
  /// </summary>
  private ImportedModel? doImport() {
    ImportedModel? result = null;

    var processInfo = new HtmlImporterProcessInformation {
      SourceFolderPath = _importFromBaseFolderPath,
      ExecutableFolderPath = ZspPathHelper.GetDirectoryPathNameFromFilePath(_information.HtmlImportModuleDownloader()),
      LogFolderLocation = getLogFolderLocation(_information.LoggingInfos),
    };

    processInfo.NotifyAboutException += x => {
      LogAndTraceHelper.LogError(x, "Fehler beim HTML-Import von „" + _importFromBaseFolderPath + "“");
    };

    processInfo.ProgressAction += _ => pumpProgress();

    processInfo.FinishedImporting += resultJson => {
      result = NorvoFenJsonHelper.IsValidJson(resultJson) ? JsonConvert.DeserializeObject<ImportedModel>(resultJson) : null;
    };

    // Each extra download requested by the importer overwrites the alternative base folder, so the
    // last one wins.
    processInfo.NeedDownload += (downloadUrl, destinationFolderPath) => {
      _importFromAlternativeBaseFolderPath = doStartDownloadFromParser(downloadUrl, destinationFolderPath);
    };

    notifyGuiProgressText(WebProjectImportResources.Analyzing);
    // Not awaited; the callbacks registered above run during this call, and the captured result is
    // read right after it.
    HtmlImporterManager.Process(processInfo);

    return result;
  }

  /// <summary>
  /// Stores the source CMS type in the project settings (written to disk in cleanupAsync), then
  /// creates pages with or without the menu tree. Article links are rewritten only afterwards,
  /// because the IDs of all pages and assets must already be known. Pages that end up empty are
  /// removed last.
  /// </summary>
  private void persistResult(StoreInformation storeInformation, ImportedModel result) {
    _webProject.SettingsDynamic["ImportedFromCmsType"] = result.SourceCmsType;

    notifyGuiProgressText(WebProjectImportResources.Persisting);

    if (result.AllMenuItems != null && result.AllMenuItems.Any()) {
      doPersistWithMenu(storeInformation, result);
    } else {
      // Geht auch, wenn keine Menustruktur da ist.
      doPersistWithoutMenu(storeInformation, result);
    }

    // Im Artikel-Inhalt müssen Ressourcen-Verweise und Seiten-Verweise (die jetzt wissen, welche
    // Oid sie bekommen haben) noch einmal im HTML ausgetauscht werden.
    foreach (ImportedArticleModel article in result.AllArticles) {
      // Lets a cancel request stop the import between articles.
      pumpProgress();

      // PersitedObjectID is set by persistImportedArticle; any article it skipped finds no article
      // by that ID here and is left alone.
      WebArticle? webArticle = _webProject.ArticleManager.GetArticleByID(article.PersitedObjectID);
      if (webArticle != null) {
        replaceArticleLinks(result, article, webArticle);
      }
    }

    removeEmptyPages();
  }

  private void doPersistWithMenu(StoreInformation storeInformation, ImportedModel result) {
    // TotalPages counts every model page, including those stored later under the not-in-menu page.
    PersistProgressInfo progressInfo = new() {
      TotalPages = result.AllPages.Length,
    };
    var projectFolder = _webProject.PageManager.GetFirstProjectFolder(PageActiveMode.All, PageVisibleMode.All);

    // Menu roots are placed under the first project folder and their subtrees are stored
    // recursively.
    foreach (ImportedMenuModel rootMenuItem in result.GetRootMenuItems()) {
      doPersistMenuItem(storeInformation, result, progressInfo, rootMenuItem, projectFolder);
    }

    // Uff, die evtl. fehlenden Restseiten kommen in den Eimer „Nicht verlinkt“.
    var notInMenu = _webProject.PageManager.FactorNewPage();
    notInMenu.ObjectID = string.Empty;
    notInMenu.Name = WebProjectImportResources.NotInMenuPage;
    notInMenu.IsVisible = false;
    notInMenu.OrderPosition = _webProject.PageManager.GetMaxChildPosition(projectFolder) + 1;
    notInMenu.ParentPage = projectFolder;
    notInMenu.Store();

    foreach (ImportedPageModel page in result.AllPages) {
      // Pages marked by persistImportedPage during the menu walk are skipped.
      if (!(page.Tag is ImportPageInfo { WasImported: true })) {
        persistImportedPage(storeInformation, result, progressInfo, page, notInMenu);
      }
    }
  }

  /// <summary>
  /// A menu item without a page is skipped together with all its child items. The menu LinkName
  /// becomes the page name and title.
  /// </summary>
  private void doPersistMenuItem(StoreInformation storeInformation, ImportedModel result, PersistProgressInfo progressInfo, ImportedMenuModel menuItem, WebPage parentPage) {
    ImportedPageModel? page = result.GetPageByMenuItem(menuItem);
    if (page != null) {
      var webPage = persistImportedPage(storeInformation, result, progressInfo, page, parentPage, menuItem.LinkName);

      foreach (ImportedMenuModel childMenuItem in result.GetChildMenuItems(menuItem)) {
        doPersistMenuItem(storeInformation, result, progressInfo, childMenuItem, webPage);
      }
    }
  }

  /// <summary>
  /// Hier gibt es keine Menustrukturen, also haben alle Seiten die gleiche Ebene.
  /// </summary>        
  private void doPersistWithoutMenu(StoreInformation storeInformation, ImportedModel result) {
    // Without a menu, one root page is chosen and every other page becomes its direct child.
    var projectFolder = _webProject.PageManager.GetFirstProjectFolder(PageActiveMode.All, PageVisibleMode.All);

    // Die Startseite für die Website, d.h. hier kommen alle Menüeinträge als Unterseiten rein:
    ImportedPageModel[] rootPages = result.GetRootPages();
    // Prefers the first non-dummy root page that has articles; otherwise it takes the first
    // non-dummy, non-empty one. If neither exists, the import fails with NoRootPage.
    ImportedPageModel? rootPage = rootPages.FirstOrDefault(p => p != null && !p.IsDummy && p.HasArticles);
    rootPage ??= rootPages.FirstOrDefault(p => p != null && !p.IsDummy && !p.IsEmpty);

    if (rootPage == null) {
      throw new ZpRuntimeBusinessLogicException(WebProjectImportResources.NoRootPage);
    }

    PersistProgressInfo progressInfo = new() {
      TotalPages = result.AllPages.Length,
    };
    // Startseite mit dem Namen der Startseite.
    var rootWebPage = persistImportedPage(storeInformation, result, progressInfo, rootPage, projectFolder);

    foreach (ImportedPageModel page in result.AllPages) {
      if (!(page.Tag is ImportPageInfo { WasImported: true })) {
        persistImportedPage(storeInformation, result, progressInfo, page, rootWebPage);
      }
    }
  }

  /// <summary>
  /// Deletes every page in the project folder tree that has neither child pages nor articles, which
  /// can include the not-in-menu page.
  /// </summary>
  private void removeEmptyPages() {
    var projectFolder = _webProject.PageManager.GetFirstProjectFolder(PageActiveMode.All, PageVisibleMode.All);
    var pages = _webProject.PageManager.GetAllProjectFolderPagesDeep(projectFolder.ID, PageActiveMode.All, PageDirtyMode.All, StoreInformation.All);
    foreach (var page in pages) {
      pumpProgress();

      if (page.ChildPages.Count <= 0 && _webProject.ArticleManager.GetArticles(page, false).Count <= 0) {
        _webProject.DependencyManager.Enabled = true;
        page.Delete();
      }
    }
  }

  /// <summary>
  /// Deletes the temporary download only when cleanup is requested and the source was remote. It
  /// then moves pre-existing hidden root pages to the end, makes sure an index page exists, and
  /// saves the settings. After upgrading and converting the project, it rebuilds when asked to.
  /// </summary>
  private async Task cleanupAsync(bool rebuild, bool cleanup, ICollection<WebPage> existingRootPages, Func<string, string> getOnlineCommandUrl, CancellationToken cancellationToken) {
    cancellationToken.ThrowIfCancellationRequested();

    // Aufräumen - den temporären Download-Ordner löschen.
    if (cleanup) {
      notifyGuiProgressText(WebProjectImportResources.Cleanup);

      if (!_information.IsLocalSource()) {
        try {
          // Failures while deleting the folder are logged and otherwise ignored, so cleanup
          // problems never fail the import.
          Directory.Delete(_information.TempPath, true);
        } catch (Exception ex) {
          /* ignore */
          LogAndTraceHelper.LogError(ex, "Error while website import cleanup.");
        }
      }
    }

    if (existingRootPages != null && existingRootPages.Count > 0) {
      // Hier sollte die Reihenfolge beachtet werden.
      var projectFolder = _webProject.PageManager.GetFirstProjectFolder(PageActiveMode.All, PageVisibleMode.All);
      foreach (WebPage page in existingRootPages) {
        // The maximum is read again for each page after the previous Store, so the pages are
        // appended one after another in their original order.
        page.OrderPosition = _webProject.PageManager.GetMaxChildPosition(projectFolder) + 1;
        page.Store();
      }
    }

    ensureIndexPage();

    cancellationToken.ThrowIfCancellationRequested();

    _webProject.SettingsDynamic["ImportedFromUrl"] = _information.SourceUrl;
    // Writes both ImportedFromUrl and the ImportedFromCmsType value set in persistResult.
    _webProject.SettingsDynamic.Persist();

    notifyGuiProgressText(WebProjectImportResources.BuildingWebsite);

    WebProjectCreateContext upgradeContext = new() {
      Context = _webProject.Context,
      ProgressAction = _ => pumpProgress(),

      // _information.UpgradeWithLinkedDll wegen import aktuell nicht nutzen
      UpgradeModuleDownloader = _information.UpgradeModuleDownloader!,
      LayoutDownloader = _information.LayoutDownloader,
      ParentWindowHandle = _information.ParentWindowHandle,
    };

    // Passes false for reporting and true to force the conversion from static to dynamic IDs.
    new WebProjectCreationController(upgradeContext).UpgradeAndConvertWebProject(
      _information.UpgradeWithLinkedDll, _webProject,
      false, // Report
      getOnlineCommandUrl,
      _information.LoggingInfos,
      true // forceConversionFromStaticToDynamicIds
    );

    // Rebuilds only when the caller asked for it and the app setting
    // "websiteImport.rebuildAtTheEnd" allows it; the setting is read with true as the second
    // argument to ToBoolean.
    if (rebuild && ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["websiteImport.rebuildAtTheEnd"], true)) {
      await WebProjectCreationController.RebuildAllAsync(_webProject,
        x => notifyGuiProgressText(x.FooterText),
        cancellationToken).ConfigureAwait(false);
    }
  }

  /// <summary>
  /// Wenn eine Seite „Index“ in der ersten Ebene ist, dann diese nehmen. Evtl. auch „Home“ und solche Geschichten.
  /// Wenn nicht, eine neue Seite als Index anlegen und nach vorne schieben.
  /// </summary>
  private void ensureIndexPage() {
    // Uses the first visible page whose file name is "index" or "default" (any case) and whose
    // folder is empty or "/", then stops.
    var projectFolder = _webProject.PageManager.GetFirstProjectFolder(PageActiveMode.All, PageVisibleMode.All);
    var pages = _webProject.PageManager.GetAllProjectFolderPagesDeep(projectFolder.ID, PageActiveMode.All, PageDirtyMode.All, StoreInformation.All);

    foreach (var page in pages) {
      if (page.IsVisible) {
        if (page.FileName.EqualsNoCase("index") || page.FileName.EqualsNoCase("default")) {

          if (string.IsNullOrEmpty(page.FolderName) || page.FolderName == "/") {
            // is right level!
            checkMoveIndexPageToRootAndTop(page);
            return;
          }
        }
      }
    }

    // So eine Seite gibt es nicht.
    var indexPage = _webProject.PageManager.FactorNewPage();
    indexPage.ObjectID = string.Empty;
    indexPage.Name = WebProjectImportResources.Index;
    indexPage.IsVisible = false;
    indexPage.OrderPosition =
      _webProject.PageManager.GetMaxChildPosition(projectFolder) + 1;
    indexPage.ParentPage = projectFolder;
    _webProject.DependencyManager.Enabled = true;

    indexPage.Store();

    checkMoveIndexPageToRootAndTop(indexPage);
  }

  /// <summary>
  /// If needed, moves the page directly under its project folder, then puts it first among that
  /// folder's children. After that it renumbers all children from 0 and stores only those whose
  /// position changed. For example, children at positions 3, 5 and 7 with the index page last
  /// become index, first and second at 0, 1 and 2.
  /// </summary>
  private void checkMoveIndexPageToRootAndTop(WebPage indexPage) {
    // Einmal in den ersten Ordner eintragen, wenn noetig.
    if (indexPage != null) {
      if (!indexPage.ParentPage.IsProjectFolder) {
        indexPage.ParentPage = indexPage.ProjectFolder;
        _webProject.DependencyManager.Enabled = true;
        indexPage.Store();
      }

      // Eintragen an die erste Stelle.
      var childs = indexPage.ProjectFolder?.ChildPages;
      // Nothing is reordered when the index page is already first or the folder has no children.
      if (childs != null && childs.Count > 0 && childs[0].ID != indexPage.ID) {
        var indexPageChild = childs.Find(x => x.ID == indexPage.ID);
        if (indexPageChild != null && childs.Remove(indexPageChild)) {
          childs.Insert(0, indexPageChild);

          int position = 0;
          foreach (var page in childs) {
            if (page.OrderPosition != position) {
              _webProject.DependencyManager.Enabled = true;
              page.OrderPosition = position;
              page.Store();
            }

            position++;
          }
        }
      }
    }
  }

  /// <summary>
  /// Importiere die Seite, hänge sie an das Parent mit Positionierung ran.
  /// </summary>        
  private WebPage persistImportedPage(
    StoreInformation storeInformation,
    ImportedModel info,
    PersistProgressInfo persistProgressInfo,
    ImportedPageModel page,
    WebPage parent,
    string? name = null) {
    // Incremented before the message, so the first page reads "1 of N".
    persistProgressInfo.CurrentPageIndex++;

    name = name?.Trim();

    // Marked before storing, so the second passes over AllPages skip this page.
    page.Tag = new ImportPageInfo {
      WasImported = true,
    };

    notifyGuiProgressText(string.Format(WebProjectImportResources.ImportingPageXOfY, persistProgressInfo.CurrentPageIndex, persistProgressInfo.TotalPages));

    // Seite speichern
    var webPage = _webProject.PageManager.FactorNewPage();

    webPage.ObjectID = string.Empty;
    // A menu name that is null, empty or empty after trimming falls back to the page title.
    webPage.Name = string.IsNullOrEmpty(name) ? page.Title : name;
    webPage.Title = string.IsNullOrEmpty(name) ? page.Title : name;
    webPage.Description = page.Description;
    webPage.OrderPosition = _webProject.PageManager.GetMaxChildPosition(parent) + 1;
    // The extension is stored separately in FileType, where getExtension turns ".html" into an
    // empty value.
    webPage.FileName = ZspPathHelper.GetFileNameWithoutExtension(page.FileName);
    webPage.FileType = getExtension(page.FileName);
    webPage.FolderName = getRelativeFolder(page, parent);
    if (parent != null) {
      webPage.ParentPage = parent;
    }

    webPage.Store();

    // Recorded so that persistResult and replaceArticleLinks can find the stored page again.
    page.PersitedObjectID = webPage.ID;

    // Ressourcen speichern
    if (page.HasResources) {
      // Resources are stored before the articles, so their asset IDs exist when article links are
      // rewritten.
      foreach (ImportedResourceModel resource in info.GetPageResources(page)) {
        pumpProgress();
        persistImportedResource(storeInformation, resource);
      }
    }

    // Artikel einfügen.
    if (page.HasArticles) {
      foreach (ImportedArticleModel childArticle in info.GetPageArticles(page)) {
        pumpProgress();
        persistImportedArticle(childArticle, webPage);
      }
    }

    return webPage;
  }

  /// <summary>
  /// Computes the page's folder relative to the download base with forward slashes, a leading slash
  /// and no trailing slash. When the result starts with the parent's virtual folder, that prefix is
  /// cut off and the leading slash is dropped. For example, /blog/2020 under a parent at /blog
  /// leaves 2020.
  /// </summary>
  private string getRelativeFolder(ImportedPageModel page, WebPage? parent) {
    string folder = ZspPathHelper.GetDirectoryPathNameFromFilePath(page.FilePath);
    string relative = ZspPathHelper.GetRelativePath(decide(_importFromAlternativeBaseFolderPath, _importFromBaseFolderPath), folder);

    relative = ZspPathHelper.ConvertBackSlashsToForwardSlashs(relative);
    relative = ZspPathHelper.SetForwardSlashBegin(relative, true);
    relative = ZspPathHelper.SetForwardSlashEnd(relative, false);

    if (parent != null) {
      var info = new WebPageValueCalculationInformation() {
        CalculationContext = WebPageValueCalculationContext.Object,
        ElementToEdit = parent,
      };
      string parentVirtualFolder = new WebPageValueCalculationController(_webProject).CalculateVirtualFolderPath(info);
      if (!string.IsNullOrEmpty(parentVirtualFolder) && relative.StartsWith(parentVirtualFolder)) {
        relative = relative.Substring(parentVirtualFolder.Length);
        relative = ZspPathHelper.SetForwardSlashBegin(relative, false);
        relative = ZspPathHelper.SetForwardSlashEnd(relative, false);
      }
    }

    return relative;
  }

  /// <summary>
  /// Returns a when it is non-empty, otherwise b.
  /// </summary>
  private static string decide(string? a, string? b) => !string.IsNullOrEmpty(a) ? a : b;

  /// <summary>
  /// Only ".html" (in any letter case) is turned into an empty type; other extensions such as
  /// ".htm" or ".php" are kept, and a missing extension stays empty.
  /// </summary>
  private static string getExtension(string fileName) {
    string result = ZspPathHelper.GetExtension(fileName);
    if (string.IsNullOrEmpty(result)) {
      return result;
    }

    if (result.EqualsNoCase(".html")) {
      return string.Empty;
    }

    return result;
  }

  /// <summary>
  /// Artikel persistieren.
  /// </summary>        
  private void persistImportedArticle(
    ImportedArticleModel article,
    WebPage page) {
    // Default info (kann noch getan / umkonfiguriert werden mit Aktion nach dem Import, wenn nötig).
    var areaInfo = getDefaultGetAreaInfo(page);
    // Without a default content area in the page template, the article is silently not stored and
    // its PersitedObjectID stays unchanged.
    if (areaInfo == null) {
      return;
    }

    var style = getDefaultArticleStyle();
    // The same happens when the project has no article style named "Text".
    if (style == null) {
      return;
    }

    string htmlContent = article.HtmlContent;
    var webArticle = new WebArticle(page) {
      PageID = page.ID,
      Name = article.Heading,
      AreaName = areaInfo.Name,
      StyleName = style.Name,
      EditorType = style.EditorType,
    };
    webArticle.SetDefaultItemTemplate();
    webArticle.FillThingsFromStyle(style);

    WebArticleManager.FillDefaultValuesFromStyle(webArticle, style);

    // Appended after the highest existing position in that area.
    webArticle.OrderPosition = _webProject.ArticleManager.GetHighestArticlePosition(page, areaInfo.Name) + 1;

    // HTML-Feld im Datensatz füllen.
    fillHtmlContentForArticle(webArticle, style, htmlContent);

    webArticle.Store();

    // Runs after Store, so the stored article with its ID is what gets converted.
    WebParagraphHelper.DoConvertArticle(webArticle);

    // Recorded for the link rewriting done later in persistResult.
    article.PersitedObjectID = webArticle.ID;
  }

  /// <summary>
  /// Handles only the first HTML-typed field of the article's style and returns after storing it.
  /// Resource URLs are replaced by plain text replacement anywhere in the HTML. Page URLs are
  /// replaced only when they form a whole value in single or double quotes.
  /// </summary>
  private void replaceArticleLinks(ImportedModel result, ImportedArticleModel article, WebArticle webArticle) {
    var fieldDefs = webArticle.GetStyle()?.GetFieldDefinitionsAllFlat().ToArray();

    if (fieldDefs != null) {
      foreach (var field in fieldDefs) {
        if (field.IsHtmlFieldType) {
          string? html = ConvertHelper.ToString(webArticle.Values[field.Name]);

          // Ressourcenverweise im HTML des Artikels auflösen.
          var resources = new List<ImportedResourceModel>(result.GetArticleResources(article));
          resources.AddRange(result.GetArticleOthers(article));

          foreach (ImportedResourceModel resource in resources) {
            pumpProgress();
            // The type picks the asset lookup; an unknown type, or a failed lookup, falls back to
            // an image lookup.
            WebAsset? asset = (resource.Type.ToLowerInvariant()) switch
            {
              "image" => _webProject.AssetManager.GetImageAssetByID(resource.PersitedObjectID),
              "file" => _webProject.AssetManager.GetFileAssetByID(resource.PersitedObjectID),

              _ => null,
            };
            asset ??= _webProject.AssetManager.GetImageAssetByID(resource.PersitedObjectID);

            if (asset != null) {
              // Every URL of the resource is replaced in the order AllVirtualUrlsSorted gives,
              // each time by the asset's object ID string.
              html = resource.AllVirtualUrlsSorted.Aggregate(html, (current, url) => current.Replace(url, WebHelper.BuildObjectIDString(asset)));
            }
          }

          // Seitenverweise im HTML des Artikels auflösen.
          List<PageUrlReplacement> replacements = [];

          foreach (ImportedPageModel page in result.GetArticlePages(article)) {
            pumpProgress();

            WebPage? p = _webProject.PageManager.GetPageByID(page.PersitedObjectID);
            if (p != null) {
              string pageOid = WebHelper.BuildObjectIDString(p);
              replacements.AddRange(
                page.AllVirtualUrlsSorted.Select(url => new PageUrlReplacement {
                  Url = url,
                  PageOid = pageOid,
                }));
            }
          }

          // Drops exact duplicate URL and ID pairs, which arise when several linked pages list the
          // same URL.
          replacements =
            replacements.GroupBy(x => x.Url + "~~~" + x.PageOid).Select(y => y.First()).ToList();

          // Longest URL first; for example, "/news/index.html" is handled before "/news".
          replacements.Sort((x, y) => -x.Url.Length.CompareTo(y.Url.Length));

          foreach (PageUrlReplacement rep in replacements) {
            // The URL must be enclosed in single or double quotes, so only whole attribute values
            // are replaced; the quotes are captured and kept around the page OID.
            string pattern = "(['\"])" + StringHelper.EscapeRXPattern(rep.Url) + "(['\"])";
            string replace = "${1}" + StringHelper.EscapeRXReplacement(rep.PageOid) + "${2}";
            // Case-insensitive, so URLs that differ from the model only in letter case are also
            // replaced.
            html = Regex.Replace(html, pattern, replace, RegexOptions.IgnoreCase | RegexOptions.Multiline);
          }

          webArticle.Values[field.Name] = html;
          webArticle.Store();
          return;
        }
      }
    }
  }

  /// <summary>
  /// Ressource (Bilder, Dateien), kann dirty sein.
  /// </summary>        
  private void persistImportedResource(
    StoreInformation storeInformation,
    ImportedResourceModel resource) {
    // A file path seen before is skipped entirely, so no second asset is created for it.
    if (_processedResources.Contains(resource.FilePath)) {
      return;
    }

    _processedResources.Add(resource.FilePath);

    // Types other than image and file create no asset and get no stored ID.
    switch (resource.Type.ToLowerInvariant()) {
      case "image": {
          WebImageAsset newImageAsset = new(_webProject) {
            Category = _webProject.AssetManager.GetImageAssetAutoImportedCategory(StoreInformation.All),
            Compression = _webProject.SettingsImages.DefaultCompression
          };

          // An ArgumentException from the image import is only logged as a warning; the asset is
          // still stored below.
          try {
            WebImageAssetImportController.SafeImport(
              storeInformation,
              newImageAsset,
              new FileInfo(resource.FilePath),
              resource.FileName,
              new WebImageImportFormat { DstType = ImageImportDestinationFormat.LeaveIt },
              false,
              null);
          } catch (ArgumentException ex) {
            LogAndTraceHelper.LogWarn(ex, "Ignoring exception during image import from „" + resource.FilePath + "“.");
          }

          newImageAsset.Store();
          resource.PersitedObjectID = newImageAsset.ID;
        }
        return;

      case "file": {
          WebFileAsset newFileAsset = new(_webProject);
          // File assets go into the category found for an empty relative source folder.
          WebFileAssetImportController.PerformFileOperation_Import(
            newFileAsset,
            new FileInfo(resource.FilePath),
            _webProject.AssetManager.GetFileAssetCategoryBySourceFolderRelative(string.Empty));
          newFileAsset.Store();
          resource.PersitedObjectID = newFileAsset.ID;
        }
        return;
    }
  }

  private WebArticleStyle? getDefaultArticleStyle() {
    return _webProject.StyleManager.GetArticleStyleByName("Text");
  }

  /// <summary>
  /// The default content area of the page's template; null makes persistImportedArticle skip the
  /// article.
  /// </summary>
  private PageTemplateAreaInfo? getDefaultGetAreaInfo(WebPage page) {
    return PageTemplateFileManager.GetPageTemplateInfo(page).AreaInfos.FindDefaultContentArea();
  }

  /// <summary>
  /// Writes the content into the first HTML-typed field only; a style without such a field leaves
  /// the article without content.
  /// </summary>
  private static void fillHtmlContentForArticle(WebArticle article, WebArticleStyle style, string htmlContent) {
    // Beste Lösung: die erste Text oder HTML-Inhalt.
    foreach (var field in style.GetFieldDefinitionsAllFlat()) {
      if (field.IsHtmlFieldType) {
        article.Values[field.Name] = htmlContent;
        return;
      }
    }
  }

  /// <summary>
  /// Any progress (and pumping).
  /// </summary>
  private void notifyGuiProgressText(string message) {
    // Empty messages are not sent, but pumpProgress still runs, so every notify call is also a
    // point where a cancel request is checked.
    if (!string.IsNullOrEmpty(message) && _information != null) {
      _information.Progress?.Invoke(new ImportNotifyInfo { ProgressText = message, FooterText = message });
    }

    pumpProgress();
  }

  private void notifyGuiStageText(int stage, int ofStage, string message) {
    if (!string.IsNullOrEmpty(message) && _information != null) {
      _information.Progress?.Invoke(new ImportNotifyInfo {
        StageText = message,
        Stage = stage,
        OfStage = ofStage
      });
    }

    pumpProgress();
  }

  /// <summary>
  /// The single cancel point of the import: progress callbacks and loop steps all call this method,
  /// which hands the check to the caller's WantCancel through CheckThrowCancel.
  /// </summary>
  private void pumpProgress() {
    WebProjectImportInformation? i = _information;
    if (i == null) {
      return;
    }
    i.WantCancel.CheckThrowCancel();
  }

}
