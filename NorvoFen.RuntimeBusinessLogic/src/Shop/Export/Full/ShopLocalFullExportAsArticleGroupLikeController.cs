/*
 * Writes chosen pages and assets of a project into a destination folder as a JSON settings file
 * and an XML content document. The page selection is widened with every ancestor page, then cut
 * down to the topmost pages before each is written. While pages are written, callbacks at every
 * nesting level collect the assets they use into one shared list. The asset step then merges that
 * list with the explicitly chosen file and image assets. Pages must therefore be exported before
 * assets, or the collected list would still be empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.AppVersion;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Writing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Export.Full
{
  internal static class ShopLocalFullExportAsArticleGroupLikeController
  {
    public static void Export(ShopLocalFullExportAsArticleGroupLikeInformation information)
    {
      var diTarget = information.DestinationFolderPath;
      diTarget.CheckCreate();


      var xmlDocument = XmlHelper.CreateDocument(Encoding.UTF8);

      
      // The JSON object holds only the settings block, while pages and assets go into the XML
      // root.
      var jsonData = new JObject();
      var rootNode = xmlDocument.CreateElement("articleGroup");
      xmlDocument.AppendChild(rootNode);

      var assetsToExport = new List<WebAsset>();
      exportSettings(jsonData);
      exportPages(information, rootNode, assetsToExport);
      exportAssets(information, rootNode, assetsToExport);

      var tempJsonFile = diTarget.CombineFile("articlegroup.json");
      tempJsonFile.WriteAllText(jsonData.AsString(), Encoding.UTF8);


      xmlDocument.Save(diTarget.CombineFile("content.xml").FullName);
    }

    private static void exportSettings(JObject json)
    {
      var obj = new JObject { { "version", AppVersionInfo.Version.ToString() }
      };

      json.Add("settings", obj);
    }

    private static void exportPages(ShopLocalFullExportAsArticleGroupLikeInformation information,
      XmlElement rootNode,
      List<WebAsset> assetsToExport)
    {
      var document = rootNode.OwnerDocument;

      if (document == null)
      {
        throw new NullReferenceException();
      }

      // Each selected ID is resolved through the project's page manager, and the list keeps the
      // order of information.Pages.
      var pages = information.Pages.Select(p => information.Project.PageManager.GetPageByID(p)).ToList();

      var addThosePages = new List<WebPage>();
      foreach (var page in pages)
      {
        // This walks up from each page until it reaches null or the project folder, queueing each
        // ancestor that is neither selected nor already queued. For example, selecting C under B
        // under A queues B and A once.
        for (var pp = page.ParentPageOrProjectFolder;
          pp != null && !pp.IsProjectFolder;
          pp = pp.ParentPageOrProjectFolder)
        {
          var ppp = pp;

          if (pages.None(m => m.ID == ppp.ID)
              && addThosePages.None(m => m.ID == ppp.ID))
          {
            addThosePages.Add(pp);
          }
        }
      }

      pages.AddRange(addThosePages);

      // This keeps only pages with no ancestor in the list. With A, B and C from the example, only
      // A stays, because B and C both have A above them.
      var pagesCleanedUp = new List<WebPage>();
      foreach (var page in pages)
      {
        if (pages.None(p => isChildOf(page, p)))
        {
          pagesCleanedUp.Add(page);
        }
      }

      var xmlPages = document.CreateElement("pages");
      rootNode.AppendChild(xmlPages);
      foreach (var page in pagesCleanedUp)
      {
        // Every writer level (page, container, paragraph, column and article) reports the assets
        // it produced, and each report is appended to the shared list that exportAssets reads
        // later.
        xmlPages.ImportAndAppendChild(PageWriter.WritePageToObject(page, new PageWriterInformation
        {
          AfterProcessedPage = (_, list) => assetsToExport.AddRange(list),
          ContainerhWriterInformation = new ContainerWriterInformation
          {
            AfterProcessedContainer = (_, list) => assetsToExport.AddRange(list),
            ParagraphWriterInformation = new ParagraphWriterInformation
            {
              AfterProcessedParagraph = (_, list) => assetsToExport.AddRange(list),
              ParagraphColumnWriterInformation = new ParagraphColumnWriterInformation
              {
                AfterProcessedParagraphColumn = (_, list) => assetsToExport.AddRange(list),
                ArticleWriterInformation = new ArticleWriterInformation
                {
                  AllowDefaultBeforeProcessingArticle = false,
                  AfterProcessedArticle = (_, list) => assetsToExport.AddRange(list)
                }
              }
            }
          }
        }));
      }
    }

    /// <summary>
    /// Returns true when maybeAParentPage is any ancestor of the page, not only its direct parent,
    /// comparing by ID. A page is never its own child.
    /// </summary>
    private static bool isChildOf(WebPage pageToCheckPage, WebPage maybeAParentPage)
    {
      if (pageToCheckPage.ID == maybeAParentPage.ID)
      {
        return false;
      }

      // The walk follows ParentPageOrProjectFolder all the way to null, so the project folder is
      // compared too.
      var pageCandiate = pageToCheckPage.ParentPageOrProjectFolder;
      while (pageCandiate != null)
      {
        if (pageCandiate.ID == maybeAParentPage.ID)
        {
          return true;
        }

        pageCandiate = pageCandiate.ParentPageOrProjectFolder;
      }

      return false;
    }

    private static void exportAssets(ShopLocalFullExportAsArticleGroupLikeInformation information,
      XmlElement rootNode, List<WebAsset> additionalAssetsToExport)
    {
      var document = rootNode.OwnerDocument;

      // A null OwnerDocument means the root element belongs to no document, so no child elements
      // could be created.
      if (document == null)
      {
        throw new NullReferenceException();
      }

      var fileAssetsToExport =
        information.FileAssets.Select(a => information.Project.AssetManager.GetFileAssetByID(a)).ToList();

      var xmlFileAssets = document.CreateElement("fileAssets");
      rootNode.AppendChild(xmlFileAssets);
      // Only collected WebFileAsset items of type File whose ID is not yet present are appended.
      // Because Where runs lazily while AddRange appends, each check also sees items appended
      // earlier in this call, so a repeated ID is added only once.
      fileAssetsToExport.AddRange(additionalAssetsToExport.OfType<WebFileAsset>().Where(aa =>
        aa.Type == AssetType.File && fileAssetsToExport.None(bb => bb.ID == aa.ID)));
      // Explicitly chosen assets that are not of type File are skipped here. Every asset written
      // points at the "media" subfolder of the destination.
      foreach (var fileAsset in fileAssetsToExport.Where(a => a.Type == AssetType.File))
      {
        xmlFileAssets.ImportAndAppendChild(FileAssetWriter.WriteFileAssetToObject(fileAsset,
          new FileAssetWriterInformation
          {
            MediaFolderPath = information.DestinationFolderPath.CombineDirectory("media")
          }));
      }


      var imageAssetsToExport =
        information.ImageAssets.Select(a => information.Project.AssetManager.GetImageAssetByID(a)).ToList();
      // Image assets are merged and deduplicated by ID the same way as file assets.
      imageAssetsToExport.AddRange(additionalAssetsToExport.OfType<WebImageAsset>().Where(aa =>
        aa.Type == AssetType.Image && imageAssetsToExport.None(bb => bb.ID == aa.ID)));
      var xmlImageAssets = document.CreateElement("imageAssets");
      rootNode.AppendChild(xmlImageAssets);
      foreach (var imageAsset in imageAssetsToExport.Where(a => a.Type == AssetType.Image))
      {
        xmlImageAssets.ImportAndAppendChild(ImageAssetWriter.WriteImageAssetToObject(imageAsset,
          new ImageAssetWriterInformation
          {
            MediaFolderPath = information.DestinationFolderPath.CombineDirectory("media")
          }));
      }

      var xmlImageAssetCategorys = document.CreateElement("imageAssetCategories");
      rootNode.AppendChild(xmlImageAssetCategorys);
      // Categories are taken from the merged image list, so categories of images collected from
      // pages are exported too.
      foreach (var assetCategory in imageAssetsToExport.GetCategories(AssetType.Image))
      {
        xmlImageAssetCategorys.ImportAndAppendChild(ImageAssetCategoryWriter.WriteImageAssetCategoryToObject(
          assetCategory, new ImageAssetCategoryWriterInformation()));
      }
    }
  }
}
