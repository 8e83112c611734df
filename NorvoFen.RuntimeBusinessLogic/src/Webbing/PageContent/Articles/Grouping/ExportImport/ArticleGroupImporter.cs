using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModelExtensions;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using Ralvenor.VoyagerLibrary.Tools.Text;
using ZetaShortPaths;
using MoreLinq;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.ExportImport;

/// <summary>
/// Article group import tool
/// </summary>
public static class ArticleGroupImporter
{
  #region Public methods

  /// <summary>
  /// Imports the specified information.
  /// </summary>
  /// <param name="information">
  /// The information.
  /// </param>
  /// <returns>
  /// An instance of the <see cref="ArticleGroupImportResult"/> class.
  /// </returns>
  public static ArticleGroupImportResult Import(ArticleGroupImportInformation information)
  {
    var result = new ArticleGroupImportResult();
    // Filled while the containers are imported. The later passes use it to pair each stored
    // article with the model it came from.
    var map = new List<Tuple<WebArticle, ArticleModel>>();
    // Pairs each newly stored category with its exported model. Image and file imports use it to
    // look up categories by name, and the ID rewrite uses it to map old IDs to new ones.
    var assetCategoryIDsMap = new List<Tuple<WebAssetCategory, AssetCategoryModel>>();

    var articleGroup = information.ArticleGroup;
    var imageAssetObjectIDsMap = new List<Tuple<WebImageAsset, ImageAssetModel>>();
    var fileAssetObjectIDsMap = new List<Tuple<WebFileAsset, FileAssetModel>>();
    // Containers go first, so every article exists and is in the map before categories are
    // rewritten and inheritance links are resolved.
    articleGroup.ContentContainers.ForEach(container =>
    {
      importContainer(information.AreaName, information.Page, container, result.ImportedContainers, map);
    });
    articleGroup.PageAttributes?.ForEach(m => m.ToAttribute(information.Page).Store());
    // Categories must be stored before images and files. Those look up the new category in this
    // map, and stored categories carry the new ID used in the rewrite.
    articleGroup.AssetCategories?.ForEach(m =>
    {
      var category = m.ToAssetCategory(information.Project);
      category.Store();
      result.ImportedAssetCategories.Add(category);
      assetCategoryIDsMap.Add(new Tuple<WebAssetCategory, AssetCategoryModel>(category, m));
    });
    articleGroup.ImageAssets?.ForEach(m =>
    {
      // The first category whose exported name equals the asset's category name wins. With no
      // match the category argument is null, as it also is for a duplicate name that comes later
      // in the list.
      var image = m.ToImageAsset(information.Project, true, assetCategoryIDsMap.FirstOrDefault(c => c.Item2.Name == m.CategoryName)?.Item1);
      image.Store();
      result.ImportedImages.Add(image);
      imageAssetObjectIDsMap.Add(new Tuple<WebImageAsset, ImageAssetModel>(image, m));
    });
    articleGroup.FileAssets?.ForEach(m =>
    {
      // Same name lookup as for images: first match by name, null when no category of that name
      // was imported.
      var file = m.ToFileAsset(information.Project, assetCategoryIDsMap.FirstOrDefault(c => c.Item2.Name == m.CategoryName)?.Item1);
      file.Store();
      result.ImportedFiles.Add(file);
      fileAssetObjectIDsMap.Add(new Tuple<WebFileAsset, FileAssetModel>(file, m));
    });

    // Process asset category IDs (there is a chance that the assets refer to the old asset category IDs)
    ProcessAssetCategories(assetCategoryIDsMap, map.Select(m => m.Item1).ToArray());

    // Process image and file object IDs (articles may still refer to the exported object IDs)
    ProcessImageAssets(imageAssetObjectIDsMap, map.Select(m => m.Item1).ToArray());
    ProcessFileAssets(fileAssetObjectIDsMap, map.Select(m => m.Item1).ToArray());

    // Update inheritance relationships
    ProcessInheritanceMap(map);

    // Runs last so the keywords reflect all content and attributes imported above.
    WebPageKeywordsHelper.UpdateKeywords(information.Page);

    return result;
  }

  /// <summary>
  /// Processes the image asset object I ds.
  /// </summary>
  /// <param name="imageAssetObjectIDsMap">
  /// The image asset object I ds map.
  /// </param>
  /// <param name="articles">
  /// The articles.
  /// </param>
  private static void ProcessImageAssets(List<Tuple<WebImageAsset, ImageAssetModel>> imageAssetObjectIDsMap, WebArticle[] articles)
  {
    // Process object IDs
    foreach (var article in articles)
    {
      var isArticleDirty = false;
      foreach (var (f, m) in imageAssetObjectIDsMap)
      {
        var oldObjectID = WebHelper.BuildObjectIDString(m.ObjectID, ObjectType.Image);
        var objectID = WebHelper.BuildObjectIDString(f.ObjectID, ObjectType.Image);
        // Keys are copied first because values are reassigned inside the loop.
        foreach (var key in article.Values.Keys.ToArray())
        {
          var value = article.Values[key]?.ToString();
          if (string.IsNullOrEmpty(value) || !value.ContainsNoCase(oldObjectID))
          {
            continue;
          }

          // The word boundaries keep a shorter ID from matching inside a longer one. For example,
          // an ID ending in 12 is not replaced inside one ending in 123. The ID is escaped because
          // it is used as a literal pattern.
          var rx = new Regex(@"\b" + oldObjectID.EscapeRXPattern() + @"\b", RegexOptions.Singleline);
          article.Values[key] = rx.Replace(value, objectID.EscapeRXReplacement());
          isArticleDirty = true;
        }
      }

      // The article is stored at most once, after all mapped IDs have been applied.
      if (isArticleDirty)
      {
        article.Store();
      }
    }
  }

  /// <summary>
  /// Processes the file asset object I ds.
  /// </summary>
  /// <param name="fileAssetObjectIDsMap">
  /// The file asset object I ds map.
  /// </param>
  /// <param name="articles">
  /// The articles.
  /// </param>
  private static void ProcessFileAssets(List<Tuple<WebFileAsset, FileAssetModel>> fileAssetObjectIDsMap, WebArticle[] articles)
  {
    // Process object IDs
    foreach (var article in articles)
    {
      var isArticleDirty = false;
      foreach (var (f, m) in fileAssetObjectIDsMap)
      {
        var oldObjectID = WebHelper.BuildObjectIDString(m.ObjectID, ObjectType.File);
        var objectID = WebHelper.BuildObjectIDString(f.ObjectID, ObjectType.File);
        foreach (var key in article.Values.Keys.ToArray())
        {
          var value = article.Values[key]?.ToString();
          if (string.IsNullOrEmpty(value) || !value.ContainsNoCase(oldObjectID))
          {
            continue;
          }

          var rx = new Regex(@"\b" + oldObjectID.EscapeRXPattern() + @"\b", RegexOptions.Singleline);
          article.Values[key] = rx.Replace(value, objectID.EscapeRXReplacement());
          isArticleDirty = true;
        }
      }

      if (isArticleDirty)
      {
        article.Store();
      }
    }
  }

  /// <summary>
  /// Processes the asset category I ds.
  /// </summary>
  /// <param name="assetCategoryIDsMap">The ID map for asset categories.</param>
  /// <param name="articles">The articles.</param>
  public static void ProcessAssetCategories(List<Tuple<WebAssetCategory, AssetCategoryModel>> assetCategoryIDsMap, WebArticle[] articles)
  {
    // Process object IDs
    foreach (var article in articles)
    {
      var isArticleDirty = false;
      foreach (var (f, m) in assetCategoryIDsMap)
      {
        // The old reference uses the exported ObjectID, while the new one uses the database ID
        // given to the category when it was stored.
        var oldObjectID = $"oid://assetcategory/{m.ObjectID}";
        var objectID = $"oid://assetcategory/{f.ID}";
        // Keys are copied so entries can be reassigned while iterating.
        foreach (var key in article.Values.Keys.ToArray())
        {
          var value = article.Values[key]?.ToString();
          // This cheap substring check skips values that cannot contain the old reference before a
          // regex is built.
          if (string.IsNullOrEmpty(value) || !value.ContainsNoCase(oldObjectID))
          {
            continue;
          }

          // The boundaries stop an old ID such as 4 from also rewriting a reference to 42. Both
          // the pattern and the replacement are escaped, so the IDs are treated literally.
          var rx = new Regex(@"\b" + oldObjectID.EscapeRXPattern() + @"\b", RegexOptions.Singleline);
          article.Values[key] = rx.Replace(value, objectID.EscapeRXReplacement());
          isArticleDirty = true;
        }
      }

      // Each changed article is stored once, however many keys or categories changed it.
      if (isArticleDirty)
      {
        article.Store();
      }
    }
  }

  /// <summary>
  /// Processes inheritance relationships for imported articles.
  /// </summary>
  /// <param name="map">
  /// The map.
  /// </param>
  internal static void ProcessInheritanceMap(List<Tuple<WebArticle, ArticleModel>> map)
  {
    // This must run after every article in the map is stored, so links between articles of the
    // same import can be resolved by object ID.
    map.ForEach(m =>
    {
      var isDirty = false;
      var (article, model) = m;
      if (!string.IsNullOrEmpty(model.TargetArticleObjectID))
      {
        // An unresolved object ID sets the field to 0. That alone does not mark the article dirty,
        // so it is only stored when at least one link resolved to an ID above 0.
        article.TargetArticleID = article.WebProject.ArticleManager.GetArticleByObjectID(model.TargetArticleObjectID)?.ID ?? 0;
        isDirty = isDirty || article.TargetArticleID > 0;
      }

      if (!string.IsNullOrEmpty(model.WasCopiedFromArticleObjectID))
      {
        // Same rule as the target link: an unknown object ID gives 0.
        article.WasCopiedFromArticleID = article.WebProject.ArticleManager.GetArticleByObjectID(model.WasCopiedFromArticleObjectID)?.ID ?? 0;
        isDirty = isDirty || article.WasCopiedFromArticleID > 0;
      }

      if (isDirty)
      {
        article.Store();
      }
    });
  }

  /// <summary>
  /// Imports a single container.
  /// </summary>
  /// <param name="areaName">
  /// The name of the area
  /// </param>
  /// <param name="page">
  /// The page.
  /// </param>
  /// <param name="containerModel">
  /// The container model.
  /// </param>
  /// <param name="map">
  /// The map.
  /// </param>
  /// <returns>
  /// An instance of the <see cref="WebContainer"/> class.
  /// </returns>
  public static WebContainer ImportOneContainer(string areaName, WebPage page, ContainerModel containerModel, ICollection<Tuple<WebArticle, ArticleModel>> map)
  {
    // The container is stored before its paragraphs are created, so they can refer to it.
    var container = containerModel.ToContainer(page.WebProject);
    container.Page = page;
    container.AreaName = areaName;
    container.Store();
    var importedParagraphs = new WebParagraphCollection();
    // A null paragraph list imports an empty container.
    containerModel.Paragraphs?.ForEach(paragraph =>
    {
      importParagraph(container, paragraph, importedParagraphs, map);
    });

    return container;
  }

  /// <summary>
  /// Imports a single paragraph.
  /// </summary>
  /// <param name="areaName">
  /// The name of the area
  /// </param>
  /// <param name="page">
  /// The page.
  /// </param>
  /// <param name="paragraphModel">
  /// The paragraph model.
  /// </param>
  /// <param name="map">
  /// The map.
  /// </param>
  /// <param name="container">
  /// The container.
  /// </param>
  /// <returns>
  /// An instance of the <see cref="WebParagraph"/> class.
  /// </returns>
  public static WebParagraph ImportOneParagraph(string areaName, WebPage page, ParagraphModel paragraphModel, ICollection<Tuple<WebArticle, ArticleModel>> map, WebContainer container = null)
  {
    // The paragraph is stored before its columns so they can refer to it. A null container leaves
    // the paragraph directly in the area.
    var paragraph = paragraphModel.ToParagraph(page.WebProject);
    paragraph.Container = container;
    paragraph.Page = page;
    paragraph.AreaName = areaName;
    paragraph.Store();
    paragraphModel.Columns?.ForEach(column =>
    {
      importColumn(paragraph, column, map);
    });

    return paragraph;
  }

  /// <summary>
  /// Imports a single column.
  /// </summary>
  /// <param name="areaName">
  /// The name of the area
  /// </param>
  /// <param name="page">
  /// The page.
  /// </param>
  /// <param name="columnModel">
  /// The column model.
  /// </param>
  /// <param name="map">
  /// The map.
  /// </param>
  /// <param name="paragraph">
  /// The paragraph.
  /// </param>
  /// <returns>
  /// An instance of the <see cref="WebParagraphColumn"/> class.
  /// </returns>
  public static WebParagraphColumn ImportOneColumn(string areaName, WebPage page, ParagraphColumnModel columnModel, ICollection<Tuple<WebArticle, ArticleModel>> map, WebParagraph paragraph = null)
  {
    var column = columnModel.ToParagraphColumn(page.WebProject);
    // Without a paragraph the column gets no container either.
    column.Container = paragraph?.Container;
    column.Paragraph = paragraph;
    column.Page = page;
    column.AreaName = areaName;
    column.Store();
    // Each article is stored here, but its inheritance links are set later by
    // ProcessInheritanceMap from the model added to the map.
    columnModel.Articles?.ForEach(m =>
    {
      var article = m.ToArticle(column);
      article.Store();
      // Every article must be added to the map, or it misses the category rewrite and the
      // inheritance pass.
      map.Add(new Tuple<WebArticle, ArticleModel>(article, m));
    });

    return column;
  }
  #endregion

  #region Private methods

  /// <summary>
  /// Imports the container.
  /// </summary>
  /// <param name="areaName">
  /// The name of the area
  /// </param>
  /// <param name="page">
  /// The page.
  /// </param>
  /// <param name="containerModel">
  /// The container model.
  /// </param>
  /// <param name="importedContainers">
  /// The imported containers.
  /// </param>
  /// <param name="map">
  /// The map.
  /// </param>
  private static void importContainer(string areaName, WebPage page, ContainerModel containerModel, WebContainerCollection importedContainers, ICollection<Tuple<WebArticle, ArticleModel>> map)
  {
    var container = ImportOneContainer(areaName, page, containerModel, map);
    importedContainers.Add(container);
  }

  /// <summary>
  /// Imports the paragraph.
  /// </summary>
  /// <param name="container">
  /// The container.
  /// </param>
  /// <param name="paragraphModel">
  /// The paragraph model.
  /// </param>
  /// <param name="importedParagraphs">
  /// The imported paragraphs.
  /// </param>
  /// <param name="map">
  /// The map.
  /// </param>
  private static void importParagraph(WebContainer container, ParagraphModel paragraphModel, WebParagraphCollection importedParagraphs, ICollection<Tuple<WebArticle, ArticleModel>> map)
  {
    var paragraph = ImportOneParagraph(container.AreaName, container.Page, paragraphModel, map, container);
    importedParagraphs.Add(paragraph);
  }

  /// <summary>
  /// Imports the column.
  /// </summary>
  /// <param name="paragraph">
  /// The paragraph.
  /// </param>
  /// <param name="columnModel">
  /// The column model.
  /// </param>
  /// <param name="map">
  /// The map.
  /// </param>
  private static void importColumn(WebParagraph paragraph, ParagraphColumnModel columnModel, ICollection<Tuple<WebArticle, ArticleModel>> map)
  {
    var column = columnModel.ToParagraphColumn(paragraph.WebProject);
        // The container is taken by ID from the already stored paragraph.
        column.ContainerID = paragraph.ContainerID;
    column.Paragraph = paragraph;
    column.Page = paragraph.Page;
    column.AreaName = paragraph.AreaName;
    column.Store();
    columnModel.Articles?.ForEach(m =>
    {
      // As in ImportOneColumn, each stored article is paired with its model for the later passes.
      var article = m.ToArticle(column);
      article.Store();
      map.Add(new Tuple<WebArticle, ArticleModel>(article, m));
    });
  }
  #endregion
}
