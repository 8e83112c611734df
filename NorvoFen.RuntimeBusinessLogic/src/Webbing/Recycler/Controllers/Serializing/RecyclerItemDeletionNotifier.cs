/*
 * Records a snapshot of a page, container, paragraph, paragraph column, article, file asset or
 * image asset in the project's recycler deleted-items folder. Each public NotifyAboutToDelete
 * overload ignores null, creates a subfolder named by makeFolderName and writes a
 * RecyclerDeletedItemModel through DeletedItemJsonReadWriteHelper. It then builds an XML document
 * rooted at recyclerItem and serializes the entity with the matching writer, whose callbacks at
 * every nesting level collect the touched assets into one list. exportAssetsToXml appends those
 * assets, and the document is saved as content.xml in the same folder. The only shared state is
 * the project given to the constructor; each call builds its own model, document and asset list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using MoreLinq;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Writing;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Models;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Controllers.Serializing
{
    /// <summary>
    /// Nothing in this class deletes anything; it only writes files describing an item. Apart from
    /// the project it holds no state, so one instance can serve any number of notifications.
    /// </summary>
    public sealed class RecyclerItemDeletionNotifier
    {
        /// <summary>
        /// Used only to find the recycler deleted-items folder, under which every snapshot folder
        /// is created.
        /// </summary>
        private readonly WebProject project;

        /// <summary>
        /// Stores the project as given; no check is made here.
        /// </summary>
        public RecyclerItemDeletionNotifier(WebProject project)
        {
            this.project = project;
        }

        /// <summary>
        /// Arbeitsweise wie bei anderen Löschaktionen auch:
        /// Wir schreiben 1-2 Dateien in den Ordner für gelöschte Elemente des Papierkorbs im Projekt.
        /// Falls danach mit der fraglichen ID etwas passiert (z.B. Löschung in der DB),
        /// sind die Informationen rund um diese ID gespeichert (-> System weiß im Papierkorb, was weg ist).
        /// </summary>
        public void NotifyAboutToDelete(WebArticle itemToDelete, bool isExplicit)
        {
            // A null article writes nothing and throws nothing.
            if (itemToDelete == null)
            {
                return;
            }

            // Symlinks pointing to this article are noted as deleted as well, because deleting the target
            // also removes them.
            if (itemToDelete.IsTarget == true)
            {
                // Only runs when IsTarget is true, so a null IsTarget counts as not a target. The
                // ID is captured so the symlink query can drop the article itself; if the helper's
                // result included the target, recursing into it would never end. Each pointing
                // article gets its own snapshot folder, marked non-explicit, and these folders are
                // written before this article's own folder.
                var id = itemToDelete.ID;
                ArticleSymlinkHelper.GetArticlesThatPointToArticle(itemToDelete, true)
                                    .Where(o => o.ID != id)
                                    .ForEach(other => this.NotifyAboutToDelete(other, false));
            }

            // Folder path is the deleted-items folder plus makeFolderName; for example, an article
            // with ID 42 gives Article-42. The same type and ID always map to the same folder, so
            // a second notification for that article writes into the same place.
            var targetDir = this.project.GetRecyclerDeletedItemsFolder().CombineDirectory(makeFolderName(itemToDelete)).CheckCreate();

            // The style's display name, or null when GetStyle returns null. It is stored as
            // Context and also appended to the readable name.
            var deadline = itemToDelete.GetStyle()?.UINameIntelligent;
            // Captures where the article sat (area, page, column, paragraph, container and order
            // position) alongside its labels. CreatedAt is local time from DateTime.Now, not UTC.
            var model = new RecyclerDeletedItemModel
                            {
                                IsExplicit = isExplicit,
                                ID = itemToDelete.ID,
                                CreatedAt = DateTime.Now,
                                Type = DeletedItemType.Article,

                                UserReadableName = getUserReadableNameIntelli(itemToDelete),
                                Context = deadline,
                                Hierarchy = RecyclerHierarchyHelper.GetHierarchy(itemToDelete.Page),

                                ParentAreaName = itemToDelete.AreaName,
                                ParentPageID = itemToDelete.PageID,
                                ParentColumnID = itemToDelete.ParagraphColumnID,
                                ParentParagraphID = itemToDelete.ParagraphID,
                                ParentContainerID = itemToDelete.ContainerID,

                                OrderPosition = itemToDelete.OrderPosition
                            };

            // The JSON model is written before any XML work. If serialization or saving below
            // throws, whatever WriteModelToFolder wrote stays in the folder without a content.xml
            // beside it.
            DeletedItemJsonReadWriteHelper.WriteModelToFolder(targetDir, model);

            // The XML holds the full content: a recyclerItem root, a list element with the
            // serialized entity, and then the asset sections.
            var doc = new XmlDocument();
            var recyclerItemNode = doc.CreateElement("recyclerItem");
            doc.AppendChild(recyclerItemNode);

            // Filled only by the writer callbacks. An asset reported more than once is kept more
            // than once, because nothing here removes duplicates.
            var effectedAssets = new List<WebAsset>();

            var pageListNode = doc.CreateElement("pageItems");
            recyclerItemNode.AppendChild(pageListNode);
            // The callback ignores its first argument and adds the reported assets to the shared
            // list. Unlike the nested article settings in the other overloads,
            // AllowDefaultBeforeProcessingArticle is not set here, so it keeps the default value
            // of ArticleWriterInformation.
            var newPageNode = ArticleWriter.WriteArticleToObject(itemToDelete, new ArticleWriterInformation
                                                                                   {
                                                                                       AfterProcessedArticle =
                                                                                           (_, list) => effectedAssets.AddRange(list)
                                                                                   });
            // For a single article, the serialized node is placed under the pageItems list
            // element.
            pageListNode.ImportAndAppendChild(newPageNode);

            // Must run after the writer call, because the asset list only holds what the callbacks
            // collected during serialization.
            exportAssetsToXml(effectedAssets, doc, recyclerItemNode, targetDir);

            // XmlDocument.Save overwrites an existing file, so a repeated notification for the
            // same article replaces the earlier content.xml.
            doc.Save(targetDir.CombineFile("content.xml").FullName);
        }

        /// <summary>
        /// Builds the recycler display label from the article's NameIntelligent, or from its
        /// Excerpt when the name is null, empty or whitespace, followed by the style name in
        /// parentheses. For example, name Intro with style Text gives Intro (Text); with no style
        /// it gives Intro (), because concatenating null adds nothing. For a non-null article the
        /// result is never null. That is why the ?? fallbacks in the column, container and
        /// paragraph helpers only apply when they have no first article.
        /// </summary>
        private static string getUserReadableNameIntelli(WebArticle itemToDelete)
        {
            if (itemToDelete == null)
            {
                // Null tells the callers' ?? operator that there was no article to name.
                return default(string);
            }

            var deadline = itemToDelete.GetStyle()?.UINameIntelligent;

            // Trim only removes outer whitespace. For example, an empty excerpt with style Text
            // gives (Text) rather than a leading space before it.
            return string.IsNullOrWhiteSpace(itemToDelete.NameIntelligent)
                       ? (itemToDelete.Excerpt + " (" + deadline + ")").Trim()
                       : (itemToDelete.NameIntelligent + " (" + deadline + ")").Trim();
        }

        /// <summary>
        /// Arbeitsweise wie bei anderen Löschaktionen auch:
        /// Wir schreiben 1-2 Dateien in den Ordner für gelöschte Elemente des Papierkorbs im Projekt.
        /// Falls danach mit der fraglichen ID etwas passiert (z.B. Löschung in der DB),
        /// sind die Informationen rund um diese ID gespeichert (-> System weiß im Papierkorb, was weg ist).
        /// </summary>
        public void NotifyAboutToDelete(WebParagraphColumn itemToDelete, bool isExplicit)
        {
            // A null column is ignored without writing anything.
            if (itemToDelete == null)
            {
                return;
            }

            // The folder is named Column-<ID> and is shared with any later notification for the
            // same column.
            var targetDir = this.project.GetRecyclerDeletedItemsFolder().CombineDirectory(makeFolderName(itemToDelete)).CheckCreate();

            // Context is the excerpt of the first active article, or null when the column has
            // none. The column's own ID is the item ID, so the parents go no deeper than paragraph
            // and container.
            var model = new RecyclerDeletedItemModel
                            {
                                IsExplicit = isExplicit,
                                ID = itemToDelete.ID,
                                CreatedAt = DateTime.Now,
                                Type = DeletedItemType.Column,

                                UserReadableName = this.getUserReadableNameIntelli(itemToDelete),
                                Context = itemToDelete.GetArticles(ArticleActiveMode.Active).FirstOrDefault()?.Excerpt,
                                Hierarchy = RecyclerHierarchyHelper.GetHierarchy(itemToDelete.Page),

                                ParentAreaName = itemToDelete.AreaName,
                                ParentPageID = itemToDelete.PageID,
                                ParentParagraphID = itemToDelete.ParagraphID,
                                ParentContainerID = itemToDelete.ContainerID,

                                OrderPosition = itemToDelete.OrderPosition
                            };

            // Written before the XML, as in the other overloads, so a failure further down leaves
            // only the model behind.
            DeletedItemJsonReadWriteHelper.WriteModelToFolder(targetDir, model);

            var doc = new XmlDocument();
            var recyclerItemNode = doc.CreateElement("recyclerItem");
            doc.AppendChild(recyclerItemNode);

            var effectedAssets = new List<WebAsset>();

            // The columns element wraps the single serialized column.
            var columnListNode = doc.CreateElement("columns");
            recyclerItemNode.AppendChild(columnListNode);

            // The column writer and its nested article writer both report into the same list, so
            // assets of the column and of every article inside it end up together.
            // AllowDefaultBeforeProcessingArticle is switched off for the nested articles.
            var columnNode = ParagraphColumnWriter.WriteParagraphColumnToObject(itemToDelete,
                                                                  new ParagraphColumnWriterInformation
                                                                      {
                                                                          AfterProcessedParagraphColumn = (_, list) => effectedAssets.AddRange(list),

                                                                          ArticleWriterInformation = new ArticleWriterInformation
                                                                                                         {
                                                                                                             AllowDefaultBeforeProcessingArticle = false,
                                                                                                             AfterProcessedArticle = (_, list) =>
                                                                                                                                         effectedAssets.AddRange(list)
                                                                                                         }
                                                                      });
            columnListNode.ImportAndAppendChild(columnNode);

            // Called after the writer so that the assets collected from the column and all its
            // articles are included.
            exportAssetsToXml(effectedAssets, doc, recyclerItemNode, targetDir);

            // Overwrites any earlier content.xml written for the same column.
            doc.Save(targetDir.CombineFile("content.xml").FullName);
        }

        /// <summary>
        /// Takes the label of the column's first article. Only when there is no first article does
        /// it fall back to the StringHelper description of DeletedItemType.Column.
        /// </summary>
        private string getUserReadableNameIntelli(WebParagraphColumn itemToDelete)
        {
            return getUserReadableNameIntelli(itemToDelete.GetFirstArticle()) ?? Ralvenor.VoyagerLibrary.Tools.StringHelper.GetEnumDescription(DeletedItemType.Column, true);
        }

        /// <summary>
        /// Arbeitsweise wie bei anderen Löschaktionen auch:
        /// Wir schreiben 1-2 Dateien in den Ordner für gelöschte Elemente des Papierkorbs im Projekt.
        /// Falls danach mit der fraglichen ID etwas passiert (z.B. Löschung in der DB),
        /// sind die Informationen rund um diese ID gespeichert (-> System weiß im Papierkorb, was weg ist).
        /// </summary>
        public void NotifyAboutToDelete(WebContainer itemToDelete, bool isExplicit)
        {
            // A null container is ignored without writing anything.
            if (itemToDelete == null)
            {
                return;
            }

            // The folder is named Container-<ID>.
            var targetDir = this.project.GetRecyclerDeletedItemsFolder().CombineDirectory(makeFolderName(itemToDelete)).CheckCreate();

            // Only area and page are recorded as parents for a container. Context is the first
            // active article's excerpt, or null when there is none.
            var model = new RecyclerDeletedItemModel
                            {
                                IsExplicit = isExplicit,
                                ID = itemToDelete.ID,
                                CreatedAt = DateTime.Now,
                                Type = DeletedItemType.Container,

                                UserReadableName = this.getUserReadableNameIntelli(itemToDelete),
                                Context = itemToDelete.GetArticles(ArticleActiveMode.Active).FirstOrDefault()?.Excerpt,
                                Hierarchy = RecyclerHierarchyHelper.GetHierarchy(itemToDelete.Page),

                                ParentAreaName = itemToDelete.AreaName,
                                ParentPageID = itemToDelete.PageID,

                                OrderPosition = itemToDelete.OrderPosition
                            };

            // Model first, XML second, as in every overload.
            DeletedItemJsonReadWriteHelper.WriteModelToFolder(targetDir, model);

            var doc = new XmlDocument();
            var recyclerItemNode = doc.CreateElement("recyclerItem");
            doc.AppendChild(recyclerItemNode);

            var effectedAssets = new List<WebAsset>();

            // The containers element wraps the single serialized container.
            var containerListNode = doc.CreateElement("containers");
            recyclerItemNode.AppendChild(containerListNode);

            // Four writer levels (container, paragraph, column and article) each report into the
            // same list, so one pass collects every asset found anywhere inside the container. As
            // in the other nested setups, AllowDefaultBeforeProcessingArticle is off for the
            // articles.
            var containerNode = ContainerWriter.WriteContainerToObject(itemToDelete,
                                                                            new ContainerWriterInformation
                                                                                {
                                                                                    AfterProcessedContainer = (_, list) => effectedAssets.AddRange(list),

                                                                                    ParagraphWriterInformation = new ParagraphWriterInformation
                                                                                                                     {
                                                                                                                         AfterProcessedParagraph = (_, list) =>
                                                                                                                                                       effectedAssets.AddRange(list),

                                                                                                                         ParagraphColumnWriterInformation =
                                                                                                                             new ParagraphColumnWriterInformation
                                                                                                                                 {
                                                                                                                                     AfterProcessedParagraphColumn =
                                                                                                                                         (_, list) =>
                                                                                                                                         effectedAssets.AddRange(list),

                                                                                                                                     ArticleWriterInformation =
                                                                                                                                         new ArticleWriterInformation
                                                                                                                                             {
                                                                                                                                                 AllowDefaultBeforeProcessingArticle = false,
                                                                                                                                                 AfterProcessedArticle
                                                                                                                                                     = (_, list) =>
                                                                                                                                                       effectedAssets
                                                                                                                                                           .AddRange
                                                                                                                                                           (
                                                                                                                                                            list)
                                                                                                                                             }
                                                                                                                                 }
                                                                                                                     }
                                                                                });
            // The serialized container goes under the containers element created above.
            containerListNode.ImportAndAppendChild(containerNode);

            // Must follow the writer call so that the list is complete.
            exportAssetsToXml(effectedAssets, doc, recyclerItemNode, targetDir);

            doc.Save(targetDir.CombineFile("content.xml").FullName);
        }

        /// <summary>
        /// Uses the label of the container's first article. When there is none, it falls back to
        /// the description of DeletedItemType.Container.
        /// </summary>
        private string getUserReadableNameIntelli(WebContainer itemToDelete)
        {
            return getUserReadableNameIntelli(itemToDelete.GetFirstArticle()) ?? Ralvenor.VoyagerLibrary.Tools.StringHelper.GetEnumDescription(DeletedItemType.Container, true);
        }

        /// <summary>
        /// Maps an entity to Type-ID, because an enum interpolates as its member name; for example,
        /// a WebParagraph with ID 7 gives Paragraph-7. Cases are tested top to bottom, so if one
        /// listed type derived from another listed earlier, the earlier case would win. Renaming a
        /// DeletedItemType member changes the folder names of new snapshots.
        /// </summary>
        private static string makeFolderName(WebEntityBase entity)
        {
            DeletedItemType type;
            long ID;

            // Callers check for null first: a null entity matches no type pattern and would reach
            // the default case.
            switch (entity)
            {
                case WebParagraph paragraph:
                {
                    type = DeletedItemType.Paragraph;
                    ID = paragraph.ID;
                    break;
                }
                case WebParagraphColumn column:
                {
                    type = DeletedItemType.Column;
                    ID = column.ID;
                    break;
                }
                case WebContainer container:
                {
                    type = DeletedItemType.Container;
                    ID = container.ID;
                    break;
                }
                case WebFileAsset fileAsset:
                {
                    type = DeletedItemType.FileAsset;
                    ID = fileAsset.ID;
                    break;
                }
                case WebImageAsset imageAsset:
                {
                    type = DeletedItemType.ImageAsset;
                    ID = imageAsset.ID;
                    break;
                }
                case WebArticle article:
                {
                    type = DeletedItemType.Article;
                    ID = article.ID;
                    break;
                }
                case WebPage page:
                {
                    type = DeletedItemType.Page;
                    ID = page.ID;
                    break;
                }
                default:
                {
                    // Any type not listed above is rejected, and the exception carries the runtime
                    // type as its actual value.
                    throw new ArgumentOutOfRangeException(nameof(entity), entity.GetType(), string.Empty);
                }
            }

            return $"{type}-{ID}";
        }

        /// <summary>
        /// Does nothing when the list is empty. Otherwise it adds an assets element to rootNode,
        /// which receives no children here. The fileAssets, imageAssets and imageAssetCategories
        /// elements are appended directly to rootNode. File and image writers are pointed at a
        /// media subfolder of the item's own folder.
        /// </summary>
        private static void exportAssetsToXml(List<WebAsset> assetsToExport, XmlDocument doc, XmlElement rootNode, DirectoryInfo folderPath)
        {
            if (assetsToExport.Any())
            {
                var assetsNode = doc.CreateElement("assets");
                rootNode.AppendChild(assetsNode);

                // Split by runtime type. An asset that is neither a file nor an image asset
                // appears in neither list and gets no entry of its own.
                var fileAssets = assetsToExport.OfType<WebFileAsset>().ToList();
                var imageAssets = assetsToExport.OfType<WebImageAsset>().ToList();
                // Categories are looked up over the whole list with AssetType.Image, and ToList
                // evaluates that lookup once before the loops.
                var categories = assetsToExport.GetCategories(AssetType.Image).ToList();

                // The fileAssets element is only created when at least one file asset exists.
                if (fileAssets.Any())
                {
                    var fileAssetsNode = doc.CreateElement("fileAssets");
                    rootNode.AppendChild(fileAssetsNode);

                    // List<T>.ForEach runs each file asset through FileAssetWriter in list order,
                    // so duplicates in the list produce duplicate entries.
                    fileAssets.ForEach(asset =>
                                       {
                                           var aNode = FileAssetWriter
                                                      .WriteFileAssetToObject(asset,
                                                                              new FileAssetWriterInformation
                                                                                  {
                                                                                      MediaFolderPath = folderPath.CombineDirectory("media")
                                                                                  });
                                           fileAssetsNode.ImportAndAppendChild(aNode);
                                       });
                }

                // The imageAssets element is only created when at least one image asset exists.
                if (imageAssets.Any())
                {
                    var imageAssetsNode = doc.CreateElement("imageAssets");
                    rootNode.AppendChild(imageAssetsNode);

                    // Same as the file loop: each image asset is written with MediaFolderPath set
                    // to the media subfolder of the item's folder.
                    imageAssets.ForEach(asset =>
                                        {
                                            var aNode = ImageAssetWriter
                                                       .WriteImageAssetToObject(asset,
                                                                                new ImageAssetWriterInformation
                                                                                    {
                                                                                        MediaFolderPath = folderPath.CombineDirectory("media")
                                                                                    });
                                            imageAssetsNode.ImportAndAppendChild(aNode);
                                        });
                }

                // Created whenever any asset exists, so it appears even when no categories are
                // found.
                var imageAssetsCategoriesNode = doc.CreateElement("imageAssetCategories");
                rootNode.AppendChild(imageAssetsCategoriesNode);

                // Each category is written with a fresh, default
                // ImageAssetCategoryWriterInformation.
                categories.ForEach(category =>
                                   {
                                       var aNode = ImageAssetCategoryWriter
                                                  .WriteImageAssetCategoryToObject(category, new ImageAssetCategoryWriterInformation());
                                       imageAssetsCategoriesNode.ImportAndAppendChild(aNode);
                                   });
            }
        }

        /// <summary>
        /// Arbeitsweise wie bei anderen Löschaktionen auch:
        /// Wir schreiben 1-2 Dateien in den Ordner für gelöschte Elemente des Papierkorbs im Projekt.
        /// Falls danach mit der fraglichen ID etwas passiert (z.B. Löschung in der DB),
        /// sind die Informationen rund um diese ID gespeichert (-> System weiß im Papierkorb, was weg ist).
        /// </summary>
        public void NotifyAboutToDelete(WebFileAsset itemToDelete, bool isExplicit)
        {
            // A null file asset is ignored without writing anything.
            if (itemToDelete == null)
            {
                return;
            }

            // The folder is named FileAsset-<ID>.
            var targetDir = this.project.GetRecyclerDeletedItemsFolder().CombineDirectory(makeFolderName(itemToDelete)).CheckCreate();

            // Assets have no page placement: Hierarchy is a fixed dash, only the category ID is
            // kept as parent, and Context and OrderPosition are not set.
            var model = new RecyclerDeletedItemModel
                            {
                                IsExplicit = isExplicit,
                                ID = itemToDelete.ID,
                                CreatedAt = DateTime.Now,
                                Type = DeletedItemType.FileAsset,

                                UserReadableName = itemToDelete.GetUserReadableName(),
                                Hierarchy = "—",

                                ParentCategoryID = itemToDelete.CategoryID
                            };

            DeletedItemJsonReadWriteHelper.WriteModelToFolder(targetDir, model);

            var doc = new XmlDocument();
            var recyclerItemNode = doc.CreateElement("recyclerItem");
            doc.AppendChild(recyclerItemNode);
            // The asset is wrapped in a one-element list so exportAssetsToXml writes its entry and
            // its category section. Unlike the content overloads, there is no list element and no
            // entity writer call for the item itself.
            exportAssetsToXml(new List<WebAsset> {itemToDelete}, doc, recyclerItemNode, targetDir);

            // Overwrites any earlier content.xml for the same file asset.
            doc.Save(targetDir.CombineFile("content.xml").FullName);
        }

        /// <summary>
        /// Arbeitsweise wie bei anderen Löschaktionen auch:
        /// Wir schreiben 1-2 Dateien in den Ordner für gelöschte Elemente des Papierkorbs im Projekt.
        /// Falls danach mit der fraglichen ID etwas passiert (z.B. Löschung in der DB),
        /// sind die Informationen rund um diese ID gespeichert (-> System weiß im Papierkorb, was weg ist).
        /// </summary>
        public void NotifyAboutToDelete(WebImageAsset itemToDelete, bool isExplicit)
        {
            // A null image asset is ignored without writing anything.
            if (itemToDelete == null)
            {
                return;
            }

            // The folder is named ImageAsset-<ID>.
            var targetDir = this.project.GetRecyclerDeletedItemsFolder().CombineDirectory(makeFolderName(itemToDelete)).CheckCreate();

            // Mirrors the file asset model: a fixed dash as hierarchy and only the category ID as
            // parent.
            var model = new RecyclerDeletedItemModel
                            {
                                IsExplicit = isExplicit,
                                ID = itemToDelete.ID,
                                CreatedAt = DateTime.Now,
                                Type = DeletedItemType.ImageAsset,

                                UserReadableName = itemToDelete.GetUserReadableName(),
                                Hierarchy = "—",

                                ParentCategoryID = itemToDelete.CategoryID
                            };

            DeletedItemJsonReadWriteHelper.WriteModelToFolder(targetDir, model);

            var doc = new XmlDocument();
            var recyclerItemNode = doc.CreateElement("recyclerItem");
            doc.AppendChild(recyclerItemNode);
            // A one-element list again, so the image is written through ImageAssetWriter along
            // with the categories found for it.
            exportAssetsToXml(new List<WebAsset> {itemToDelete}, doc, recyclerItemNode, targetDir);

            doc.Save(targetDir.CombineFile("content.xml").FullName);
        }

        /// <summary>
        /// Arbeitsweise wie bei anderen Löschaktionen auch:
        /// Wir schreiben 1-2 Dateien in den Ordner für gelöschte Elemente des Papierkorbs im Projekt.
        /// Falls danach mit der fraglichen ID etwas passiert (z.B. Löschung in der DB),
        /// sind die Informationen rund um diese ID gespeichert (-> System weiß im Papierkorb, was weg ist).
        /// </summary>
        public void NotifyAboutToDelete(WebPage itemToDelete, bool isExplicit)
        {
            // A null page is ignored without writing anything.
            if (itemToDelete == null)
            {
                return;
            }

            // The folder is named Page-<ID>.
            var targetDir = this.project.GetRecyclerDeletedItemsFolder().CombineDirectory(makeFolderName(itemToDelete)).CheckCreate();

            // The readable name is TitleOrName, while Context keeps the plain Title. Hierarchy
            // starts at the parent page or project folder rather than at the page itself, and
            // ParentPageID is the only parent recorded.
            var model = new RecyclerDeletedItemModel
                            {
                                IsExplicit = isExplicit,
                                ID = itemToDelete.ID,
                                CreatedAt = DateTime.Now,
                                Type = DeletedItemType.Page,

                                UserReadableName = itemToDelete.TitleOrName,
                                Context = itemToDelete.Title,
                                Hierarchy = RecyclerHierarchyHelper.GetHierarchy(itemToDelete.ParentPageOrProjectFolder),

                                ParentPageID = itemToDelete.ParentPageID,

                                OrderPosition = itemToDelete.OrderPosition
                            };

            // Model first, XML second, as in every overload.
            DeletedItemJsonReadWriteHelper.WriteModelToFolder(targetDir, model);

            var doc = new XmlDocument();
            var recyclerItemNode = doc.CreateElement("recyclerItem");
            doc.AppendChild(recyclerItemNode);

            var effectedAssets = new List<WebAsset>();

            // Five writer levels (page, container, paragraph, column and article) all report into
            // the one list, so every asset found inside the page is collected.
            // AllowDefaultBeforeProcessingArticle is off for the articles.
            var pageNode = PageWriter.WritePageToObject(itemToDelete,
                                                             new PageWriterInformation
                                                                 {
                                                                     AfterProcessedPage = (_, list) => effectedAssets.AddRange(list),

                                                                     ContainerhWriterInformation = new ContainerWriterInformation
                                                                                                       {
                                                                                                           AfterProcessedContainer = (_, list) =>
                                                                                                                                         effectedAssets
                                                                                                                                            .AddRange(list),
                                                                                                           ParagraphWriterInformation =
                                                                                                               new ParagraphWriterInformation
                                                                                                                   {
                                                                                                                       AfterProcessedParagraph = (_, list) =>
                                                                                                                                                     effectedAssets
                                                                                                                                                        .AddRange(list),
                                                                                                                       ParagraphColumnWriterInformation =
                                                                                                                           new ParagraphColumnWriterInformation
                                                                                                                               {
                                                                                                                                   AfterProcessedParagraphColumn = (_, list) =>
                                                                                                                                                                       effectedAssets
                                                                                                                                                                          .AddRange(list),
                                                                                                                                   ArticleWriterInformation =
                                                                                                                                       new ArticleWriterInformation
                                                                                                                                           {
                                                                                                                                               AllowDefaultBeforeProcessingArticle =
                                                                                                                                                   false,
                                                                                                                                               AfterProcessedArticle
                                                                                                                                                   = (_, list) =>
                                                                                                                                                     effectedAssets
                                                                                                                                                        .AddRange
                                                                                                                                                        (
                                                                                                                                                         list)
                                                                                                                                           }
                                                                                                                               }
                                                                                                                   }
                                                                                                       }
                                                                 });
            // The page node is appended directly to recyclerItem, without a list element such as
            // the pageItems, containers or paragraphs used by the other overloads.
            recyclerItemNode.ImportAndAppendChild(pageNode);

            // Must follow the writer call so that assets from all five levels are present.
            exportAssetsToXml(effectedAssets, doc, recyclerItemNode, targetDir);

            doc.Save(targetDir.CombineFile("content.xml").FullName);
        }

        /// <summary>
        /// Arbeitsweise wie bei anderen Löschaktionen auch:
        /// Wir schreiben 1-2 Dateien in den Ordner für gelöschte Elemente des Papierkorbs im Projekt.
        /// Falls danach mit der fraglichen ID etwas passiert (z.B. Löschung in der DB),
        /// sind die Informationen rund um diese ID gespeichert (-> System weiß im Papierkorb, was weg ist).
        /// </summary>
        public void NotifyAboutToDelete(WebParagraph itemToDelete, bool isExplicit)
        {
            // A null paragraph is ignored without writing anything.
            if (itemToDelete == null)
            {
                return;
            }

            // The folder is named Paragraph-<ID>.
            var targetDir = this.project.GetRecyclerDeletedItemsFolder().CombineDirectory(makeFolderName(itemToDelete)).CheckCreate();

            // Parents are area, page and container. Context is the first active article's excerpt,
            // or null when the paragraph has none.
            var model = new RecyclerDeletedItemModel
                            {
                                IsExplicit = isExplicit,
                                ID = itemToDelete.ID,
                                CreatedAt = DateTime.Now,
                                Type = DeletedItemType.Paragraph,

                                UserReadableName = this.getUserReadableNameIntelli(itemToDelete),
                                Context = itemToDelete.GetArticles(ArticleActiveMode.Active).FirstOrDefault()?.Excerpt,
                                Hierarchy = RecyclerHierarchyHelper.GetHierarchy(itemToDelete.Page),

                                ParentAreaName = itemToDelete.AreaName,
                                ParentPageID = itemToDelete.PageID,
                                ParentContainerID = itemToDelete.ContainerID,

                                OrderPosition = itemToDelete.OrderPosition
                            };

            DeletedItemJsonReadWriteHelper.WriteModelToFolder(targetDir, model);

            var doc = new XmlDocument();
            var recyclerItemNode = doc.CreateElement("recyclerItem");
            doc.AppendChild(recyclerItemNode);

            var effectedAssets = new List<WebAsset>();

            // The paragraphs element wraps the single serialized paragraph.
            var paragraphListNode = doc.CreateElement("paragraphs");
            recyclerItemNode.AppendChild(paragraphListNode);

            // Paragraph, column and article writers share the same callback target, so every asset
            // inside the paragraph lands in one list. AllowDefaultBeforeProcessingArticle is off
            // for the nested articles.
            var paragraphNode = ParagraphWriter.WriteParagraphToObject(itemToDelete,
                                                               new ParagraphWriterInformation
                                                                   {
                                                                       AfterProcessedParagraph = (_, list) => effectedAssets.AddRange(list),
                                                                       ParagraphColumnWriterInformation = new ParagraphColumnWriterInformation
                                                                                                              {
                                                                                                                  AfterProcessedParagraphColumn =
                                                                                                                      (_, list) =>
                                                                                                                      effectedAssets.AddRange(list),

                                                                                                                  ArticleWriterInformation =
                                                                                                                      new ArticleWriterInformation
                                                                                                                          {
                                                                                                                              AllowDefaultBeforeProcessingArticle =
                                                                                                                                  false,
                                                                                                                              AfterProcessedArticle
                                                                                                                                  = (_, list) =>
                                                                                                                                    effectedAssets
                                                                                                                                       .AddRange(list)
                                                                                                                          }
                                                                                                              }
                                                                   });
            paragraphListNode.ImportAndAppendChild(paragraphNode);

            // Called after the writer so the collected assets are complete.
            exportAssetsToXml(effectedAssets, doc, recyclerItemNode, targetDir);

            // Overwrites any earlier content.xml for the same paragraph.
            doc.Save(targetDir.CombineFile("content.xml").FullName);
        }

        /// <summary>
        /// Uses the label of the paragraph's first article. Only when there is none does it fall
        /// back to the description of DeletedItemType.Paragraph.
        /// </summary>
        private string getUserReadableNameIntelli(WebParagraph itemToDelete)
        {
            return getUserReadableNameIntelli(itemToDelete.GetFirstArticle()) ?? Ralvenor.VoyagerLibrary.Tools.StringHelper.GetEnumDescription(DeletedItemType.Paragraph, true);
        }
    }
}
