/*
 * Restores items from a recycler folder into a web project by reading the folder's content.xml.
 * Each Import method loads that file, rewrites its object IDs with ArticleGroupImportOidRewriter,
 * and imports the embedded image categories, images and files through importAssets. It then loads
 * the model for its own node and hands it to ArticleGroupImporter or
 * BranchContentImportController. Article-bearing imports end by running asset-category processing
 * and then inheritance processing over the collected article/model pairs. Peek methods read the
 * same file without rewriting IDs or storing anything, and return article models; every call
 * reloads the file, and the project is the only shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Branches;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModelExtensions;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.ExportImport;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Models;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using ZetaShortPaths;


namespace NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Controllers.Deserializing
{
    /// <summary>
    /// Handles deserialization of recycler item data files.
    /// </summary>
    public sealed class RecyclerItemDeserializationController
    {
        /// <summary>
        /// Project that ImportArticle, ImportColumn, ImportContainer, ImportParagraph and both
        /// asset imports store new assets and categories into; ImportPage uses the parent page's
        /// project instead.
        /// </summary>
        private WebProject _project;


        /// <summary>
        /// Recreates one deleted article on the page, optionally placed in an area, paragraph or
        /// column, and returns it after it has been stored.
        /// </summary>
        public WebArticle ImportArticle(RecyclerDeletedItemModel model, WebPage page, string? areaName = null,
            WebParagraph? paragraph = null, WebParagraphColumn? column = null)
        {
            // Holds only this one article, but the group importer's processing calls take a list
            // of article/model pairs.
            var articleCouples = new List<Tuple<WebArticle, ArticleModel>>();


            var doc = new System.Xml.XmlDocument();

            // Load throws if content.xml is missing or is not well-formed XML, before anything is
            // stored.
            doc.Load(model.LoadedFromFolder.CombineFile("content.xml").FullName);

            // Runs on the whole document before any node is read, so the asset loaders and the
            // article loader below all see the same rewritten IDs.
            ArticleGroupImportOidRewriter.AdjustObjectIDs(doc);


            var rootNode = doc.SelectSingleNode("recyclerItem")!;

            // Assets and categories are stored before the article, and the returned category map
            // is needed later by ProcessAssetCategories.
            var importAssetsResult = importAssets(model, rootNode, _project);


            // Reads the article model from the document adjusted above, so its IDs match the
            // rewritten asset and category IDs.
            var aMod = ArticleLoader.LoadArticle(rootNode.SelectSingleNode("pageItems/pageItem")!,
                new ArticleLoaderInformation());

            // ToArticle builds the article against the target page and optional area, paragraph
            // and column, and Store persists it before the processing steps below change it.
            var art = aMod.ToArticle(page, areaName, paragraph, column);
            art.Store();

            articleCouples.Add(new(art, aMod));


            // Category processing runs before inheritance processing, here and in every other
            // article-bearing import.
            ArticleGroupImporter.ProcessAssetCategories(importAssetsResult.AssetCategoryIDsMap,
                articleCouples.Select(m2 => m2.Item1).ToArray());

            ArticleGroupImporter.ProcessInheritanceMap(articleCouples);

            return art;
        } // function


        /// <summary>
        /// Read-only preview: no ID rewrite and no Store, so the model keeps the IDs saved in the
        /// file; a missing recyclerItem root passes null to LoadArticle.
        /// </summary>
        public ArticleModel PeekArticleModel(RecyclerDeletedItemModel model)
        {
            var doc = new System.Xml.XmlDocument();
            doc.Load(model.LoadedFromFolder.CombineFile("content.xml").FullName);

            var rootNode = doc.SelectSingleNode("recyclerItem");
            var aMod = ArticleLoader.LoadArticle(rootNode?.SelectSingleNode("pageItems/pageItem")!,
                new ArticleLoaderInformation());
            return aMod;
        }


        /// <summary>
        /// Restores a deleted paragraph column into the page, optionally inside a paragraph, and
        /// returns the new column.
        /// </summary>
        public WebParagraphColumn ImportColumn(RecyclerDeletedItemModel model, WebPage parentPage,
            string? areaName, WebParagraph? paragraph = null)
        {
            // Passed empty to ImportOneColumn and then read by the two processing calls, so those
            // calls only see the pairs added during the column import.
            var articleCouples = new List<Tuple<WebArticle, ArticleModel>>();

            var doc = new System.Xml.XmlDocument();

            doc.Load(model.LoadedFromFolder.CombineFile("content.xml").FullName);

            ArticleGroupImportOidRewriter.AdjustObjectIDs(doc);


            var rootNode = doc.SelectSingleNode("recyclerItem")!;

            var importAssetsResult = importAssets(model, rootNode, _project);

            var cMod =
                ParagraphColumnLoader.LoadParagraphColumn(rootNode?.SelectSingleNode("columns/column"),
                    new());
            var col = ArticleGroupImporter.ImportOneColumn(areaName, parentPage, cMod,
                articleCouples, paragraph);


            ArticleGroupImporter.ProcessAssetCategories(importAssetsResult.AssetCategoryIDsMap,
                articleCouples.Select(m => m.Item1).ToArray());

            ArticleGroupImporter.ProcessInheritanceMap(articleCouples);

            return col;
        }

        /// <summary>
        /// Preview of the articles inside the saved column, without rewriting IDs or storing.
        /// </summary>
        public ArticleModel[] PeekColumnArticleModels(RecyclerDeletedItemModel model)
        {
            var doc = new System.Xml.XmlDocument();
            doc.Load(model.LoadedFromFolder.CombineFile("content.xml").FullName);

            var rootNode = doc.SelectSingleNode("recyclerItem")!;

            var col = ParagraphColumnLoader.LoadParagraphColumn(rootNode?.SelectSingleNode("columns/column"), new());

            return col.Articles.ToArray();
        }


        /// <summary>
        /// Restores a deleted container into the page area and returns it; the flow matches
        /// ImportColumn with the container node as the source.
        /// </summary>
        public WebContainer ImportContainer(RecyclerDeletedItemModel model, WebPage parentPage,
            string? areaName)
        {
            var articleCouples = new List<Tuple<WebArticle, ArticleModel>>();


            var doc = new System.Xml.XmlDocument();

            doc.Load(model.LoadedFromFolder.CombineFile("content.xml").FullName);

            ArticleGroupImportOidRewriter.AdjustObjectIDs(doc);


            var rootNode = doc.SelectSingleNode("recyclerItem")!;

            var importAssetsResult = importAssets(model, rootNode, _project);


            var containerModel =
                ContainerLoader.LoadContainer(rootNode?.SelectSingleNode("containers/container")!, new()
                    );
            var container = ArticleGroupImporter.ImportOneContainer(areaName, parentPage, containerModel,
                articleCouples);


            ArticleGroupImporter.ProcessAssetCategories(importAssetsResult.AssetCategoryIDsMap,
                articleCouples.Select(m => m.Item1).ToArray());

            ArticleGroupImporter.ProcessInheritanceMap(articleCouples);

            return container;
        } // function

        /// <summary>
        /// Unlike the other previews, loads every containers/container node, not just the first,
        /// and flattens containers to paragraphs to columns to articles. For example, two
        /// containers with one paragraph each, each paragraph holding two columns of three
        /// articles, give 12 models.
        /// </summary>
        public ArticleModel[] PeekContainerArticleModels(RecyclerDeletedItemModel model)
        {
            var doc = new System.Xml.XmlDocument();

            doc.Load(model.LoadedFromFolder.CombineFile("content.xml").FullName);


            var rootNode = doc.SelectSingleNode("recyclerItem")!;

            // The query is lazy: ContainerLoader runs only when ToArray enumerates it below.
            var containers = rootNode?.SelectNodes("containers/container")?
                    .Cast<XmlNode>()
                    .Select(containerNode => ContainerLoader.LoadContainer(containerNode, new()
                        ))
                ;

            // SelectNodes is reached only with a root node, so null here means there was no
            // recyclerItem element.
            if(containers == null) return null;

            return containers.SelectMany(cont => cont.Paragraphs
                .SelectMany(p => p.Columns.SelectMany(q => q.Articles))).ToArray();
        } // function

        public RecyclerItemDeserializationController(WebProject project)
        {
            this._project = project;
        } // constructor


        /// <summary>
        /// Imports image categories first, then images, then files, storing each object as soon as
        /// it is built. An asset gets the first imported category whose model name equals its
        /// CategoryName; failing that, parentCategory if its Type matches the asset kind; otherwise
        /// none. For example, an image naming "Logos" with no imported "Logos" category and an
        /// Image-typed parentCategory lands in parentCategory, while a File-typed one leaves it
        /// uncategorised.
        /// </summary>
        private static ImportAssetsResult importAssets(RecyclerDeletedItemModel model, XmlNode rootNode,
            WebProject project, WebAssetCategory? parentCategory = null)
        {
            // Image and file loaders resolve media against the "media" folder beside content.xml;
            // ToArray runs each loader once, and a null array means there was no root node.
            var imageModels = (rootNode?.SelectNodes("imageAssets/image")?
                    .Cast<XmlNode>()
                    .Select(n => ImageAssetLoader.LoadImageAsset(n,
                        new ImageAssetLoaderInformation()
                        {
                            MediaFolderPath = model.LoadedFromFolder
                                .CombineDirectory("media")
                        })))
                ?.ToArray()
                ;

            var fileModels = (rootNode?.SelectNodes("fileAssets/file")?
                    .Cast<XmlNode>()
                    .Select(n => FileAssetLoader.LoadFileAsset(n,
                        new FileAssetLoaderInformation()
                        {
                            MediaFolderPath = model.LoadedFromFolder
                                .CombineDirectory("media")
                        })))
                ?.ToArray()
                ;

            // Only image categories are read from the file, so a file asset can match a category
            // here only by sharing its name with an imported image category.
            var imageAssetCategories = (rootNode?.SelectNodes("imageAssetCategories/imageCategory")?
                    .Cast<XmlNode>()
                    .Select(n => ImageAssetCategoryLoader.LoadImageAssetCategory(n, new ImageAssetCategoryLoaderInformation()))
                )
                ?.ToArray()
                ;

            var result = new ImportAssetsResult();
            var assetCategoryIDsMap = new List<Tuple<WebAssetCategory, AssetCategoryModel>>();


            // Categories must be stored and mapped first, because the image and file lookups below
            // search assetCategoryIDsMap.
            if (imageAssetCategories is not null)
            {
                imageAssetCategories.ForEach(m =>
                {
                    var cat = m.ToAssetCategory(project);
                    cat.Store();

                    result.ImportedAssetCategories.Add(cat);
                    assetCategoryIDsMap.Add(new(cat, m));
                });
            } // end if

            if (imageModels is not null)
            {
                imageModels.ForEach(m =>
                {
                    var img = m.ToImageAsset(project, true,
                        assetCategoryIDsMap.FirstOrDefault(c => c.Item2.Name == m.CategoryName)?.Item1 ??
                        (parentCategory?.Type == AssetType.Image ? parentCategory : null));
                    img.Store();

                    result.ImportedImageAssets.Add(img);
                });
            } // end if

            if (fileModels is not null)
            {
                fileModels.ForEach(m =>
                {
                    var file = m.ToFileAsset(project,
                        assetCategoryIDsMap.FirstOrDefault(c => c.Item2.Name == m.CategoryName)?.Item1 ??
                        (parentCategory?.Type == AssetType.File ? parentCategory : null));
                    file.Store();

                    result.ImportedFileAssets.Add(file);
                });
            } // end if

            // Callers pass this map of stored category to source model to ProcessAssetCategories.
            result.AssetCategoryIDsMap.AddRange(assetCategoryIDsMap);


            return result;
        } // function


        /// <summary>
        /// Imports every asset in the item but returns only the first file asset, or null if the
        /// item holds none; any other imported assets stay stored.
        /// </summary>
        public WebFileAsset? ImportFileAsset(RecyclerDeletedItemModel model, WebAssetCategory parentCategory)
        {
            var doc = new System.Xml.XmlDocument();

            doc.Load(model.LoadedFromFolder.CombineFile("content.xml").FullName);

            ArticleGroupImportOidRewriter.AdjustObjectIDs(doc);


            var rootNode = doc.SelectSingleNode("recyclerItem")!;

            var importAssetsResult = importAssets(model, rootNode, _project, parentCategory);


            return importAssetsResult.ImportedFileAssets.FirstOrDefault();
        }

        /// <summary>
        /// Same as ImportFileAsset, but returns the first image asset, with parentCategory used
        /// only when it is of image type.
        /// </summary>
        public WebImageAsset? ImportImageAsset(RecyclerDeletedItemModel model, WebAssetCategory parentCategory)
        {
            var doc = new System.Xml.XmlDocument();

            doc.Load(model.LoadedFromFolder.CombineFile("content.xml").FullName);

            ArticleGroupImportOidRewriter.AdjustObjectIDs(doc);


            var rootNode = doc.SelectSingleNode("recyclerItem")!;

            var importAssetsResult = importAssets(model, rootNode, _project, parentCategory);


            return importAssetsResult.ImportedImageAssets.FirstOrDefault();
        }


        /// <summary>
        /// Restores a deleted page under parentPage, storing assets into the parent page's project
        /// and handing the whole asset result to ImportOnePageOnly instead of running category and
        /// inheritance processing here.
        /// </summary>
        public WebPage? ImportPage(RecyclerDeletedItemModel model, WebPage parentPage)
        {
            var doc = new System.Xml.XmlDocument();

            doc.Load(model.LoadedFromFolder.CombineFile("content.xml").FullName);

            ArticleGroupImportOidRewriter.AdjustObjectIDs(doc);


            var rootNode = doc.SelectSingleNode("recyclerItem")!;


            var importAssetsResult = importAssets(model, rootNode, parentPage.WebProject);


            var pMod = PageLoader.LoadPage(rootNode?.SelectSingleNode("page")!, new());

            return BranchContentImportController.ImportOnePageOnly(parentPage.WebProject, parentPage,
                pMod, importAssetsResult);
        }


        /// <summary>
        /// Restores a deleted paragraph into the page area, optionally inside a container,
        /// following the same steps as ImportColumn.
        /// </summary>
        public WebParagraph ImportParagraph(RecyclerDeletedItemModel model, WebPage parentPage, string? areaName,
            WebContainer? container = null)
        {
            var articleCouples = new List<Tuple<WebArticle, ArticleModel>>();


            var doc = new System.Xml.XmlDocument();

            doc.Load(model.LoadedFromFolder.CombineFile("content.xml").FullName);

            ArticleGroupImportOidRewriter.AdjustObjectIDs(doc);


            var rootNode = doc.SelectSingleNode("recyclerItem")!;

            var importAssetsResult = importAssets(model, rootNode, _project);

            var paragraphModel =
                ParagraphLoader.LoadParagraph(rootNode?.SelectSingleNode("paragraphs/paragraph")!, new()
                    );
            var para = ArticleGroupImporter.ImportOneParagraph(areaName, parentPage, paragraphModel,
                articleCouples, container);


            ArticleGroupImporter.ProcessAssetCategories(importAssetsResult.AssetCategoryIDsMap,
                articleCouples.Select(m => m.Item1).ToArray());

            ArticleGroupImporter.ProcessInheritanceMap(articleCouples);

            return para;
        }

        /// <summary>
        /// Preview of the saved paragraph's articles, flattened from each of its columns in order,
        /// without rewriting IDs or storing.
        /// </summary>
        public ArticleModel[] PeekParagraphArticleModels(RecyclerDeletedItemModel model)
        {
            var doc = new System.Xml.XmlDocument();

            doc.Load(model.LoadedFromFolder.CombineFile("content.xml").FullName);
            var rootNode = doc.SelectSingleNode("recyclerItem")!;

            var paraMod =
                ParagraphLoader.LoadParagraph(rootNode?.SelectSingleNode("paragraphs/paragraph")!, new()
                    );

            return paraMod.Columns.SelectMany(p => p.Articles).ToArray();
        }
    }
}
