using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
  internal class MainHeaderArticleConverter
  {
    private readonly IRuntimeBusinessLogicHost _host;
    private readonly WebProject _project;
    private readonly Cancelable _cancelable;
    private readonly List<ProcessedHeaderInfo> _processedHeaders = new List<ProcessedHeaderInfo>();

    public MainHeaderArticleConverter(IRuntimeBusinessLogicHost host, WebProject project, Cancelable cancelable)
    {
      _host = host;
      _project = project;
      _cancelable = cancelable;
    }

    /// <summary>
    /// Runs at most once per project; the flag is set only after the whole step finishes, so a
    /// cancel or exception leaves it unset and the step reruns.
    /// </summary>
    public void ConvertHeaders()
    {
      const string settingsKey = "MainHeaderArticleConverter.didRun";
      if (ConvertHelper.ToBoolean(_project.SettingsDynamic[settingsKey]) ||
          !HeaderLookupInfo.IsProcessableProject(_project))
      {
        return;
      }
      // Snapshot of image IDs before migration, so only images added during migration are passed
      // to deletion.
      var allImages1 = _project.AssetManager.GetAllImageAssetIDs().ToArray();
      var createdRoot = checkCreateRootHeaderArticleIfNotPresent();
      // When every root already has a new header, no old headers are migrated and no images are
      // deleted.
      if (!createdRoot)
      {
        migrateOldHeadersToNewHeaders();
        var allImages2 = _project.AssetManager.GetAllImageAssetIDs().ToArray();
        var difference = allImages2.Except(allImages1);

        // Images that cannot be loaded are dropped from the delete list.
        var oldImagesToDelete = difference
          .Select(id => _project.AssetManager.GetImageAssetByID(id, DataCacheUsage.NeverUseCache))
          .Where(i => i != null).Select(i => i.ObjectID).ToArray();
        ImageDeleter.DeleteImagesIfOnlyCertainReferences(_project, oldImagesToDelete, 0 /* cannot choose this, refs later than this version will break */);
      }
      _project.SettingsDynamic[settingsKey] = true;
      _project.SettingsDynamic.Flush();
    }

      /// <summary>
      /// Creates a header on each folder's inheritance root that lacks one. Returns true only if
      /// all roots already had a header before this call.
      /// </summary>
      private bool checkCreateRootHeaderArticleIfNotPresent()
      {
        int allRootsHaveHeader = 0;
        var projectFolders = _project.PageManager.GetAllProjectFolders(NorvoFen.RuntimeBusinessLogic.Webbing.Pages.PageActiveMode.All,
                                                                        PageVisibleMode.All);
        // for each root folder...
        // if no header in folder, migrate from root professionally (in case of missing article)
        foreach (NorvoFen.RuntimeBusinessLogic.Webbing.Pages.WebProjectFolder folder in projectFolders)
        {
          var parentRoot =
            InheritanceParentChildPageHelper.CheckGetInheritanceRootPage(folder);
          bool hasNewheader = hasNewHeader(parentRoot);
          if (hasNewheader)
          {
            allRootsHaveHeader += 1;
          }
          else
          {
            coreMigratePage(parentRoot, true /* allow old stuff lookup */);            
          }
        }
        // Counts roots that already had a header, so creating any header here makes the result
        // false.
        return allRootsHaveHeader == projectFolders.Count; // either we created until here all headers, or we had all allready existing         
      }

      private static bool hasNewHeader(WebPage inheritanceRootPage)
      {
        bool hasNewheader = HeaderHelper.GetNewHeaderArticleOnPage(inheritanceRootPage) != null;
        return hasNewheader;
      }

      private void migrateOldHeadersToNewHeaders()
      {
        var projectFolders = _project.PageManager.GetAllProjectFolders(NorvoFen.RuntimeBusinessLogic.Webbing.Pages.PageActiveMode.All,
                                                                        PageVisibleMode.All);
        // for each root folder ...
        // make each header global
        foreach (NorvoFen.RuntimeBusinessLogic.Webbing.Pages.WebProjectFolder folder in projectFolders)
        {
          // Cancel is checked per folder and per page, so a long run can stop between pages.
          CancelHelper.CheckThrowCancel(_cancelable);

          var globalPage = _project.PageManager.GetGlobalPages(folder, NorvoFen.RuntimeBusinessLogic.Webbing.Pages.PageActiveMode.All,
                                                                PageVisibleMode.All);
          var inheritanceRootPage =
            InheritanceParentChildPageHelper.CheckGetInheritanceRootPage(folder);
          foreach (NorvoFen.RuntimeBusinessLogic.Webbing.Pages.WebPage page in globalPage)
          {
            CancelHelper.CheckThrowCancel(_cancelable);
            coreDoMigrateOldHeadersToNewHeaders(page, inheritanceRootPage);
          }
        }
      }

      /// <summary>
      /// Recurses over all descendants of each global page; the inheritance root itself is skipped
      /// because it was handled before.
      /// </summary>
      private void coreDoMigrateOldHeadersToNewHeaders(WebPage page, WebPage inheritanceRootPage)
      {
        if (page.ID != inheritanceRootPage.ID)
        {
          // try also to create new article with inheritance (as header is supposed to be everywhere the same and
          // change of header is done in master via inheritance in the first place)!
          coreMigratePage(page, true);
        }
        // check for child pages with inheritance ok in ALL child pages ...
        foreach (WebPage childPage in page.ChildPages)
        {
          coreDoMigrateOldHeadersToNewHeaders(childPage, inheritanceRootPage);
        }
      }

      private void coreMigratePage(WebPage page, bool allowInheritLookup)
      {
        // Lookup order comes from the layout's entry, or the Article then Attribute default.
        var lookupInfo = HeaderLookupInfo.GetLookupInfo(_project);
        // where is our header situated in the old world?
        HeaderLocation? location =
                          new HeaderOnPageLocator(_host, _project).HasHeaderOnPage(
                            page, lookupInfo.Where, allowInheritLookup /* allow old stuff lookup, we tried before for in root and it did not work out but make sure we process all for header ! */);
        ProcessedHeaderInfo headerInfo;
        if (location.HasValue)
        {
          switch (location.Value)
          {
            case HeaderLocation.Article:
              // create new header on the page -- for all assets and headers of old world pages
              headerInfo = new CoreHeaderMigrationCreatorFromOldHeaderInArticles(
                _host, _project).CreateNewHeaderFromOldHeaderInArticlesOnPage(page, _processedHeaders);
              break;
            case HeaderLocation.Attribute:
              // create new header on the page -- for all assets and headers of old world pages
              headerInfo = new CoreHeaderMigrationCreatorFromOldHeaderInAttributes(
                _host, _project).CreateNewHeaderFromOldHeaderInAttributesOnPage(page, _processedHeaders);
              break;
            case HeaderLocation.Layout:
              // create new header on the page -- for all assets and headers of old world pages
              headerInfo = new CoreHeaderMigrationCreatorFromOldHeaderInLayout(
                _host, _project).CreateNewHeaderFromOldHeaderInLayoutOnPage(page, _processedHeaders, lookupInfo.CanTakeImageFromLayoutAndTextFromAttributes ? HeaderOnPageLocator.ForceCheckGetAttributeHeaderOnPage(page, allowInheritLookup) : null);
              break;
            default:
              throw new ArgumentOutOfRangeException();
          }
        }
        else
        {
          headerInfo = null;
        }
        if (headerInfo != null)
        {
          // Each result is kept so later creators receive all headers processed so far.
          _processedHeaders.Add(headerInfo);
        }
      }
    }
  }
