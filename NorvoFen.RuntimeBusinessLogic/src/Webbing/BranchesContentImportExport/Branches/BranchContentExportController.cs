/*
 * Writes a branch's content to XML, either as one self-contained file or as a folder holding
 * branch.xml and branch.png, with a media folder path handed to the asset writers. Export drives
 * the run: it prepares the destination, builds a document whose root is a branch element, and
 * calls the private steps in a fixed order against that root. The page step fills a shared asset
 * list through writer callbacks, and the image, file and category steps only read that list, so
 * they must run after it. The single-file flag decides where the document is saved and whether the
 * list image goes to disk or into the XML as Base64.
 */
using System.Text;
using System.Xml;
using Newtonsoft.Json;
using NorvoFen.BaseImaging;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Writing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBase.Images;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Branches;

public static class BranchContentExportController
{
    public static void Export(BranchContentExportInformation information)
    {
        // Folder mode starts from an empty folder: the per-branch folder (root plus valid name) is
        // deleted and recreated, so earlier contents of that folder are cleared.
        if (!information.ExportAsSingleFile)
        {
            var baseFolder = information.GetDestinationBaseFolderPathIntelligent();
            baseFolder!.SafeDelete();
            baseFolder!.CheckCreate();
        }

        var doc = XmlHelper.CreateDocument(Encoding.UTF8);
        var root = doc.CreateElement("branch");
        doc.AppendChild(root);

        // Null in single-file mode; in folder mode it resolves to the same per-branch folder,
        // since that folder is the directory of its branch.xml. Later steps take null as the
        // signal to embed data rather than write side files.
        var destinationFolderPath = makeDestinationFolderPath(information);
        if (destinationFolderPath != null)
        {
            destinationFolderPath.CheckCreate();
        }

        // Gathers every asset the page writers report, possibly with repeats; read afterwards by
        // the image, file and category steps.
        var assetsToExport = new List<WebAsset>();

        exportBranchSettings(information, root, destinationFolderPath);
        exportLogo(information, root, destinationFolderPath);
        // Must stay ahead of exportImages, exportFiles and exportImageCategories, since it is the
        // only place assetsToExport is filled.
        exportPages(information.WebProject!, root, assetsToExport);
        exportAttributesForGlobal(information.WebProject!, root);
        exportImages(root, assetsToExport, destinationFolderPath);
        exportFiles(root, assetsToExport, destinationFolderPath);
        exportImageCategories(root, assetsToExport.GetCategories(AssetType.Image));

        // Single-file mode saves to root/<valid name>.xml, removing any existing file first;
        // folder mode saves branch.xml inside the per-branch folder cleared at the start.
        if (information.ExportAsSingleFile)
        {
            var filePath = information.GetDestinationFilePathIntelligent();
            filePath!.SafeDelete();
            doc.Save(filePath!.FullName);
        }
        else
        {
            var filePath = information.GetDestinationBaseFolderPathIntelligent()!.CombineFile("branch.xml")!;
            doc.Save(filePath.FullName);
        }
    }

    private static DirectoryInfo? makeDestinationFolderPath(BranchContentExportInformation information)
    {
        if (information.ExportAsSingleFile)
        {
            return null;
        }

        return information.GetDestinationFilePathIntelligent()?.Directory;
    }

    private static void exportLogo(BranchContentExportInformation information, XmlElement rootNode, DirectoryInfo? destinationFolderPath)
    {
        BranchContentLogoExportController.ExportLogo(information, rootNode, destinationFolderPath);
    }

    private static void exportBranchSettings(
        BranchContentExportInformation information, XmlNode rootNode,
        DirectoryInfo? destinationFolderPath)
    {
        // A null or empty Name falls back to the file-name form of the valid name, without
        // extension.
        ReadWriteHelper.AddAttribute(rootNode, "name",
            string.IsNullOrEmpty(information.Name)
                ? information.GetValidName().GetFileNameWithoutExtension()
                : information.Name);
        // The version is the build of the application doing the export; BranchContentFile.Load
        // parses it back and uses 0.0 when it cannot.
        ReadWriteHelper.AddAttribute(rootNode, "version", ProducerAssemblyInformation.ApplicationBuildVersion.ToString());

        // The list image goes to branch.png beside branch.xml in folder mode, or into a
        // branchImage element as line-wrapped Base64 in single-file mode; BranchContentFile.Load
        // checks both places. If SaveToBytes yields null, the element holds an empty string.
        if (information.ListImage != null)
        {
            if (destinationFolderPath != null)
            {
                destinationFolderPath.CheckCreate();

                new ZetaImagingLoaderSaver().SaveImage(
                    destinationFolderPath.CombineFile("branch.png")!, information.ListImage);
            }
            else
            {
                ReadWriteHelper.AddChildNode(rootNode, "branchImage",
                    Convert.ToBase64String(information.ListImage.SaveToBytes(null) ?? [],
                        Base64FormattingOptions.InsertLineBreaks));
            }
        }
    }

    private static void exportPages(WebProject project, XmlNode rootNode, List<WebAsset> assetsToExport)
    {
        var doc = rootNode.OwnerDocument;
        var folders = project.PageManager.GetAllProjectFolders(PageActiveMode.All, PageVisibleMode.All);
        foreach (var folder in folders)
        {
            // When the root node has no owner document, no page is written.
            if (doc != null)
            {
                // Every nesting level (page, container, paragraph, column, article) appends the
                // assets it reports to the shared list through its callback, so assets referenced
                // anywhere in the tree reach the later steps.
                rootNode.ImportAndAppendChild(PageWriter.WritePageToObject(
                    folder, new PageWriterInformation
                    {
                        AfterProcessedPage = (_, list) => assetsToExport.AddRange(list),
                        // Each level's writer settings hand on the next level's (container →
                        // paragraph → column → article), as the writers read them.
                        ContainerhWriterInformation = new ContainerWriterInformation
                        {
                            AfterProcessedContainer = (_, list) => assetsToExport.AddRange(list),
                            ParagraphWriterInformation = new ParagraphWriterInformation()
                            {
                                AfterProcessedParagraph = (_, list) => assetsToExport.AddRange(list),
                                ParagraphColumnWriterInformation = new ParagraphColumnWriterInformation()
                                {
                                    AfterProcessedParagraphColumn = (_, list) => assetsToExport.AddRange(list),
                                    ArticleWriterInformation = new ArticleWriterInformation()
                                    {
                                        AllowDefaultBeforeProcessingArticle = false,
                                        AfterProcessedArticle = (pc, list) => assetsToExport.AddRange(list)
                                    }
                                }
                            }
                        }
                    }));
            }
        }
    }

    private static void exportAttributesForGlobal(WebProject project, XmlNode rootNode)
    {
        // Writes each project-wide attribute as its own child of the root.
        foreach (var attr in project!.AttributeManager.GetAttributes())
        {
            rootNode.ImportAndAppendChild(
                AttributeWriter.WriteAttributeToObject(attr, new AttributeWriterInformation()));
        }
    }

    private static void exportImageCategories(XmlNode rootNode, IEnumerable<WebAssetCategory> categories)
    {
        // Categories are taken from the collected assets, not from the whole project.
        foreach (var category in categories)
        {
            rootNode.ImportAndAppendChild(ImageAssetCategoryWriter.WriteImageAssetCategoryToObject(
                category, new ImageAssetCategoryWriterInformation()));
        }
    }

    private static void exportImages(XmlNode rootNode, IEnumerable<WebAsset> assetsToExport,
        DirectoryInfo? destinationFolderPath)
    {
        // DistinctBy keeps the first asset per ID, so an image reported by several pages is
        // written once; items are filtered to the image type before the cast. MediaFolderPath is
        // folder/media in folder mode and null in single-file mode.
        foreach (var a in assetsToExport.ToList().DistinctBy(a => a.ID).ToList()
                     .Where(a => a.Type == AssetType.Image).Cast<WebImageAsset>())
        {
            rootNode.ImportAndAppendChild(ImageAssetWriter.WriteImageAssetToObject(a,
                new ImageAssetWriterInformation
                {
                    MediaFolderPath = destinationFolderPath?.CombineDirectory("media")
                }));
        }
    }
    
    private static void exportFiles(XmlNode rootNode, IEnumerable<WebAsset> assetsToExport,
        DirectoryInfo? destinationFolderPath)
    {
        // Only type filtering here, with no grouping by ID, so each occurrence in the list yields
        // its own element.
        foreach (var a in assetsToExport.ToList().Where(a => a.Type == AssetType.File)
                     .Cast<WebFileAsset>())
        {
            rootNode.ImportAndAppendChild(FileAssetWriter.WriteFileAssetToObject(a,
                new FileAssetWriterInformation
                {
                    MediaFolderPath = destinationFolderPath?.CombineDirectory("media")
                }));
        }
    }
}
