/*
 * Writes a selected set of articles to a new folder as a reusable article group. Export first
 * resolves the folder from the scope and name. It then fills an XML document and a JSON object in
 * memory and writes both to disk. Last, it places an optional preview image beside them. Inside
 * content.xml, the root element gets containers, imageAssets, fileAssets and imageAssetCategories,
 * in that order, when articles are given. The attributes element follows them, because
 * exportArticles runs before exportPageAttributes. Asset files themselves go to a "media"
 * subfolder, through the asset writers.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.AppVersion;
using NorvoFen.BaseImaging;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Writing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.ExportImport
{
    public static class ArticleGroupExporter
    {
        /// <summary>
        /// The returned result only carries SavedAsFolderPath; Messages is left unset here.
        /// </summary>
        public static ArticleGroupExportResult Export(ArticleGroupExportInformation information)
        {
            var result = new ArticleGroupExportResult();
            var destinationFolderPath = makeDestinationFolderPath(information);

            // Runs before any file is written, because articlegroup.json, content.xml, the preview
            // and the media files all go inside this folder.
            destinationFolderPath.CheckCreate();

            var xmlDoc = XmlHelper.CreateDocument(System.Text.Encoding.UTF8);
            var json = new JObject();
            var rootNode = xmlDoc.CreateElement("articleGroup");
            xmlDoc.AppendChild(rootNode);

            // The JSON and the XML are only built in memory here; nothing reaches disk until the
            // two writes that follow.
            exportSettings(information, json);
            exportArticles(information, destinationFolderPath, rootNode);
            exportPageAttributes(information, rootNode);
            destinationFolderPath.CombineFile("articlegroup.json").WriteAllText(json.AsString(), System.Text.Encoding.UTF8);
            xmlDoc.Save(destinationFolderPath.CombineFile("content.xml").FullName);

            // The preview is optional; when it is absent, the group is exported without an image.
            if (information.PreviewImageFilePath.SafeExists())
            {
                // A PNG is copied byte for byte and keeps its own extension, for example
                // "articlegroup.png"; any other format is decoded and re-encoded, so the saved
                // preview always ends in ".png". The copy overwrites an earlier export of the same
                // name.
                if (information.PreviewImageFilePath.Extension.EndsWithAnyNoCase(".png"))
                {
                    var newFile = destinationFolderPath.CombineFile("articlegroup" + information.PreviewImageFilePath.Extension);
                    information.PreviewImageFilePath.CopyTo(newFile.FullName, true);
                }
                else
                {
                    using (var img = new ZetaImagingLoaderSaver().LoadImage(information.PreviewImageFilePath))
                    {
                        var newFile = destinationFolderPath.CombineFile("articlegroup.png");
                        new ZetaImagingLoaderSaver().SaveImage(newFile, img);
                    }
                }
            }

            result.SavedAsFolderPath = destinationFolderPath.FullName;
            return result;
        }

        /// <summary>
        /// The folder is the first ArticleGroups folder that the project's scope controller returns
        /// for the requested scope. A subfolder named after the group is appended to it.
        /// </summary>
        private static DirectoryInfo makeDestinationFolderPath(ArticleGroupExportInformation information)
        {
            var project = information.Project;
            var scopeController = new FolderScopeController(project.Context.GetFolderScopeSearchContext(project));
            var globalScopeFolder = scopeController.GetFolders(information.Scope, FolderKind.ArticleGroups, true).FirstOrDefault();
            // The display name is passed through MakeValidFolderName before it is used as a
            // directory name, so the folder name can differ from Name.
            var destinationFolderName = ProducerStringHelper.MakeValidFolderName(information.Name);
            var destinationFolderPath = globalScopeFolder.CombineDirectory(destinationFolderName);

            return destinationFolderPath;
        }

        private static void exportSettings(ArticleGroupExportInformation information, JObject json)
        {
            // The "version" value is the version of the running application, not of the articles.
            // "category" takes the child category and "mainCategory" takes the root category.
            var articleGroupInfo = new JObject()
            {
                {"version", AppVersionInfo.Version.ToString()},
                {"uiName", information.Name},
                {"category", information.ChildCategoryInternalName},
                {"mainCategory", information.RootCategoryInternalName},
            };

            json.Add("settings", articleGroupInfo);
        }

        private static void exportPageAttributes(ArticleGroupExportInformation information, System.Xml.XmlNode rootNode)
        {
            // A null or empty Attributes array writes no attributes element at all.
            if (information.Attributes is {Length: > 0})
            {
                // rootNode was created by the document built in Export, so OwnerDocument is set
                // there; the throw only guards other callers.
                var doc = rootNode.OwnerDocument ?? throw new NullReferenceException();
                var attributesNode = doc.CreateElement("attributes");
                rootNode.AppendChild(attributesNode);
                foreach (var attribute in information.Attributes)
                {
                    attributesNode.ImportAndAppendChild(AttributeWriter.WriteAttributeToObject(attribute,
                        new AttributeWriterInformation { }));
                }
            }
        }

        /// <summary>
        /// Writes only the parts of each affected container that hold a selected article. Assets
        /// that the writers report along the way are collected, then written once all containers
        /// are done. A null or empty ArticleIDs array leaves out the containers and all three asset
        /// elements.
        /// </summary>
        private static void exportArticles(ArticleGroupExportInformation information, DirectoryInfo destinationFolderPath, System.Xml.XmlNode rootNode)
        {
            if (information.ArticleIDs is {Length: > 0})
            {
                var project = information.Project;
                var articles = project.ArticleManager.GetArticlesByIDs(information.ArticleIDs).ToList();
                // These ID sets feed the ShouldProcess filters below. For example, articles 5 and
                // 7 in container 1, in paragraphs 10 and 11, give one container, written with
                // paragraphs 10 and 11 only.
                var containerIDs = articles.Select(a => a.ContainerID).Distinct().ToList();
                var paragraphIDs = articles.Select(a => a.ParagraphID).Distinct().ToList();
                var columnIDs = articles.Select(a => a.ParagraphColumnID).Distinct().ToList();
                // Containers come out in page order by OrderPosition; one that cannot be found
                // sorts as position 0.
                var containers = containerIDs.Select(p => project.ContainerManager.GetContainerByID(p)).OrderBy(m => m?.OrderPosition ?? 0).ToList();

                var doc = rootNode.OwnerDocument ?? throw new NullReferenceException();
                var containersNode = doc.CreateElement("containers");
                rootNode.AppendChild(containersNode);

                // Shared by the AfterProcessed callbacks at every level (container, paragraph,
                // column and article), so each level's asset list ends up in this one collection.
                var assetsToExport = new System.Collections.Generic.List<Assets.Base.WebAsset>();

                foreach (var container in containers)
                {
                    // Each level's ShouldProcess predicate prunes the tree. A paragraph is written
                    // only if its ID belongs to a selected article's paragraph, a column likewise.
                    // An article is written only if its own ID was requested.
                    containersNode.ImportAndAppendChild(ContainerWriter.WriteContainerToObject(
                        container,
                        new ContainerWriterInformation
                        {
                            AfterProcessedContainer = (_, list) => assetsToExport.AddRange(list),
                            ShouldProcessParagraph = paragraph => paragraphIDs.Any(id => paragraph.ID == id),
                            ParagraphWriterInformation = new ParagraphWriterInformation
                            {
                                AfterProcessedParagraph = (_, list) => assetsToExport.AddRange(list),
                                ShouldProcessParagraphColumn = column => columnIDs.Any(id => column.ID == id),
                                ParagraphColumnWriterInformation = new ParagraphColumnWriterInformation
                                {
                                    AfterProcessedParagraphColumn = (_, list) => assetsToExport.AddRange(list),
                                    ArticleWriterInformation = new ArticleWriterInformation
                                    {
                                        AllowDefaultBeforeProcessingArticle = true,
                                        AfterProcessedArticle = (_, list) => assetsToExport.AddRange(list),
                                    },
                                    ShouldProcessArticle = article => information.ArticleIDs.Any(id => article.ID == id),
                                },
                            },
                        }));
                }

                var imageAssetsNode = doc.CreateElement("imageAssets");
                rootNode.AppendChild(imageAssetsNode);
                // Only assets of type Image are cast to WebImageAsset here; file assets are
                // handled in the next loop, and other types are not written.
                foreach (var asset in assetsToExport.Where(a => a.Type == Assets.AssetType.Image).Cast<Assets.Images.WebImageAsset>())
                {
                    // The asset entry goes into the XML, while the writer is given the "media"
                    // subfolder of the export as the place for the asset's data.
                    imageAssetsNode.ImportAndAppendChild(ImageAssetWriter.WriteImageAssetToObject(asset, new ImageAssetWriterInformation { MediaFolderPath = destinationFolderPath.CombineDirectory("media") }));
                }

                var fileAssetsNode = doc.CreateElement("fileAssets");
                rootNode.AppendChild(fileAssetsNode);
                foreach (var asset in assetsToExport.Where(a => a.Type == Assets.AssetType.File).Cast<Assets.Files.WebFileAsset>())
                {
                    fileAssetsNode.ImportAndAppendChild(FileAssetWriter.WriteFileAssetToObject(asset, new FileAssetWriterInformation { MediaFolderPath = destinationFolderPath.CombineDirectory("media") }));
                }

                var imageAssetCategoriesNode = doc.CreateElement("imageAssetCategories");
                rootNode.AppendChild(imageAssetCategoriesNode);
                // The image asset categories are derived from the collected assets, so only the
                // categories of exported images are written.
                foreach (var category in assetsToExport.GetCategories(Assets.AssetType.Image))
                {
                    imageAssetCategoriesNode.ImportAndAppendChild(ImageAssetCategoryWriter.WriteImageAssetCategoryToObject(category, new ImageAssetCategoryWriterInformation()));
                }
            }
        }
    }
}
