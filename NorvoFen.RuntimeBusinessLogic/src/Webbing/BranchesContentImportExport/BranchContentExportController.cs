/*
 * Writes a project's page tree and its content into one XML file with the root element "branch".
 * Export writes a header (name, build version and an optional list image as Base64), then walks
 * each project folder recursively through pages, paragraphs, columns and articles. While writing
 * article values it gathers referenced images into _imagesToExport, which exportImages then writes
 * together with their file bytes. Global attributes come last. exportImages must run after
 * exportPages, because the image set is filled only during article export. Nothing touches the
 * destination until the whole document is built; then any existing file is deleted and the
 * document saved.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBase.Sys;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport
{
    public class BranchContentExportController
    {
        // ======================================================================

        private readonly WebProject _project;
        /// <summary>
        /// Filled by checkCollectImages and read by exportImages. It belongs to the instance and is
        /// never cleared, so a second Export on the same controller also writes the images gathered
        /// by the first.
        /// </summary>
        private readonly WebImageAssetCollection _imagesToExport = new WebImageAssetCollection();

        // ======================================================================

        public BranchContentExportController(WebProject project)
        {
            _project = project;
        }

        // ======================================================================

        public void Export(BranchContentExportInformation information)
        {
            // erzeugen

            XmlDocument doc = XmlHelper.CreateDocument(Encoding.UTF8);
            // All pages, images and global attributes become direct or nested children of this one
            // root element.
            XmlElement rootNode = doc.CreateElement("branch");
            doc.AppendChild(rootNode);


            // header

            addAttribute(rootNode, "name", string.IsNullOrEmpty(information.Name)
                ? ZlpPathHelper.GetFileNameWithoutExtension(information.DestinationFilePathIntelligent)
                : information.Name);
            // Records the producing application's build version.
            addAttribute(rootNode, "version", ProducerAssemblyInformation.ApplicationBuildVersion.ToString());
            // The list image is optional; when present it is stored as Base64 text with line
            // breaks inserted.
            if (information.ListImage != null) addChildNode(rootNode, "branchImage", Convert.ToBase64String(ProducerImageHelper.SaveToBytes(information.ListImage, null), Base64FormattingOptions.InsertLineBreaks));


            // Pages
            // Exportiert alle Seiten rekursiv.
            // Dabei wird Paragraphen, Spalten, WebArticle, Bilder exportiert.

            exportPages(information, doc, rootNode);


            // Exportiere alle Bilder im Speicher

            exportImages(information, doc, rootNode);


            // Attribute für die globalen Settings exportieren

            exportAttributesForGlobal(information, doc, rootNode);


            // speichern

            if (ZlpIOHelper.FileExists(information.DestinationFilePathIntelligent)) ZlpSafeFileOperations.SafeDeleteFile(information.DestinationFilePathIntelligent);
            // The existing file is removed first, then the complete document is written in one
            // save.
            doc.Save(information.DestinationFilePathIntelligent);
        }

        // ======================================================================

        #region [ Pages ]

        private void exportPages(BranchContentExportInformation information, XmlDocument doc, XmlNode rootNode)
        {
            // Each project folder becomes a top-level page node, and exportPage nests that
            // folder's child pages inside it recursively.
            foreach (WebProjectFolder folder in _project.PageManager.GetAllProjectFolders(PageActiveMode.All, PageVisibleMode.All))
            {
                XmlElement pageNode = doc.CreateElement("page");
                rootNode.AppendChild(pageNode);

                exportPage(information, doc, folder, pageNode);
            }
        }

        // ----------------------------------------------------------------------

        private void exportPage(BranchContentExportInformation information, XmlDocument doc, WebPage page, XmlNode pageNode)
        {
            // Each export method starts with this check, so a long export can be stopped between
            // items.
            checkThrowCancel(information.Cancelable);


            // Eigenschaften

            addAttribute(pageNode, "activeBegin", page.ActiveBegin.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "activeEnd", page.ActiveEnd.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "alwaysBuild", page.AlwaysBuild.ToString(CultureInfo.InvariantCulture));
            // Description goes into a child element rather than an attribute; an empty or null
            // description gives an empty element.
            addChildNode(pageNode, "description", page.Description);
            addAttribute(pageNode, "dontCachePageItems", page.DontCachePageItems.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "expirationDate", page.ExpirationDate.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "fileName", page.FileName);
            addAttribute(pageNode, "fileType", page.FileType);
            addAttribute(pageNode, "folderName", page.FolderName);
            addAttribute(pageNode, "isActive", page.IsActive.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "language2", page.Language2);
            // Keywords are stored as one ';'-separated string.
            addAttribute(pageNode, "metaKeywords", string.Join(";", page.MetaKeywords));
            addAttribute(pageNode, "name", page.Name);
            addAttribute(pageNode, "objectID", page.ObjectID);
            addAttribute(pageNode, "sitemapFlag", page.SitemapFlag.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "targetNoFollow", page.TargetNoFollow.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "targetUrl", page.TargetUrl);
            addAttribute(pageNode, "targetTarget", page.TargetTarget);
            addAttribute(pageNode, "templateFile", page.TemplateFile);
            addAttribute(pageNode, "title", page.Title);
            addAttribute(pageNode, "type", page.Type.ToString());
            addAttribute(pageNode, "orderPosition", page.OrderPosition.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "isVisible", page.IsVisible.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "hideInTree", page.HideInTree.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "rootFolderName", page.RootFolderName);

            var pageAsFolder = page as WebProjectFolder;
            // The bad-URL settings exist only on folders, so plain pages get none of these
            // attributes.
            if (pageAsFolder != null)
            {
                addAttribute(pageNode, "badUrlAddress", pageAsFolder.BadUrlAddress);
                addAttribute(pageNode, "badUrlNoFollow", pageAsFolder.BadUrlNoFollow.ToString(CultureInfo.InvariantCulture));
                addAttribute(pageNode, "badUrlTarget", pageAsFolder.BadUrlTarget);
            }


            // Paragraphen + deren Spalten + deren Artikel (inklusive Bilder/Dateien-Assets)

            var paragraphs = page.WebProject.ParagraphManager.GetParagraphsForPage(page.ID);
            // Paragraphs without columns are left out entirely.
            foreach (WebParagraph paragraph in paragraphs.Where(p => p.Columns.Count > 0))
            {
                // A header-only paragraph is not exported with the page.
                if (HeaderExportHelper.IsHeaderOnlyParagraph(paragraph)) continue; // nicht die Kopfzeile auf dieser Seite mit exportieren

                XmlElement paragraphNode = doc.CreateElement("paragraph");
                pageNode.AppendChild(paragraphNode);

                exportParagraph(information, doc, paragraph, paragraphNode);
            }


            // Kind-Seiten exportieren

            foreach (WebPage childPage in page.ChildPages)
            {
                XmlElement childPageNode = doc.CreateElement("page");
                pageNode.AppendChild(childPageNode);

                exportPage(information, doc, childPage, childPageNode);
            }
            

            // Attribute

            exportAttributesForPage(information, doc, page, pageNode);
        }

        // ----------------------------------------------------------------------

        private void exportParagraph(BranchContentExportInformation information, XmlDocument doc, WebParagraph paragraph, XmlNode paragraphNode)
        {
            checkThrowCancel(information.Cancelable);


            // Eigenschaften

            addAttribute(paragraphNode, "orderPosition", paragraph.OrderPosition.ToString(CultureInfo.InvariantCulture));
            addAttribute(paragraphNode, "areaName", paragraph.AreaName);

                       
            // Spalten-Knoten

            var columns = paragraph.WebProject.ParagraphManager.GetParagraphColumns(paragraph.ID);
            // Columns without any article, active or inactive, are left out.
            foreach (WebParagraphColumn column in columns.Where(c => c.GetArticles(ArticleRetrieveActiveMode.ActiveAndInactive).Count>0))
            {
                XmlElement columnNode = doc.CreateElement("column");
                paragraphNode.AppendChild(columnNode);

                exportColumn(information, doc, column, columnNode);
            }
        }

        // ----------------------------------------------------------------------

        private void exportColumn(BranchContentExportInformation information, XmlDocument doc, WebParagraphColumn column, XmlNode columnNode)
        {
            checkThrowCancel(information.Cancelable);


            // Eigenschaften

            addAttribute(columnNode, "orderPosition", column.OrderPosition.ToString(CultureInfo.InvariantCulture));
            addAttribute(columnNode, "areaName", column.AreaName);


            // Artikel

            var articles = column.WebProject.ParagraphManager.GetArticlesForParagraphColumn(column.ID, ArticleRetrieveActiveMode.ActiveAndInactive);
            foreach (WebArticle article in articles)
            {
                XmlElement pageItemNode = doc.CreateElement("pageItem");
                columnNode.AppendChild(pageItemNode);

                exportArticle(information, article, pageItemNode);
            }
        }

        #endregion

        // ======================================================================

        #region [ Attributes ]

        private void exportAttributesForPage(BranchContentExportInformation information, XmlDocument doc, WebPage page, XmlNode pageNode)
        {
            checkThrowCancel(information.Cancelable);


            // Alle Attribute holen

            var attributes = _project.AttributeManager.GetAttributes(page, null);


            // rausschreiben

            foreach (WebAttribute attribute in attributes)
            {
                XmlElement attributeNode = doc.CreateElement("attribute");
                pageNode.AppendChild(attributeNode);

                exportAttribute(information, attribute, attributeNode);
            }
        }

        // ----------------------------------------------------------------------

        private void exportAttributesForGlobal(BranchContentExportInformation information, XmlDocument doc, XmlNode rootNode)
        {
            // Global attributes are written as direct children of the root, after all pages and
            // images.
            checkThrowCancel(information.Cancelable);


            // Alle Attribute holen

            var attributes = _project.AttributeManager.GetAttributes();


            // rausschreiben

            foreach (WebAttribute attribute in attributes)
            {
                XmlElement attributeNode = doc.CreateElement("attribute");
                rootNode.AppendChild(attributeNode);

                exportAttribute(information, attribute, attributeNode);
            }
        }

        // ----------------------------------------------------------------------

        private static void exportAttribute(BranchContentExportInformation information, WebAttribute attribute, XmlElement attributeNode)
        {
            checkThrowCancel(information.Cancelable);


            // Eigenschaften

            addAttribute(attributeNode, "categoryName", attribute.CategoryName);
            addAttribute(attributeNode, "entail", attribute.Entail.ToString(CultureInfo.InvariantCulture));
            // Field style is stored as JSON text in a child element, and the value in a child
            // element of its own.
            addChildNode(attributeNode, "fieldStyle", attribute.FieldStyle.StoreToJsonString());
            addAttribute(attributeNode, "name", attribute.Name);
            addAttribute(attributeNode, "uiName", attribute.UIName);
            addChildNode(attributeNode, "value", attribute.Value);
        }

        #endregion

        // ======================================================================

        #region [ Articles ]

        private void exportArticle(BranchContentExportInformation information, WebArticle article, XmlNode pageItemNode)
        {
            checkThrowCancel(information.Cancelable);


            // Eigenschaften

            addAttribute(pageItemNode, "name", article.Name);
            addAttribute(pageItemNode, "activeBegin", article.ActiveBegin.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageItemNode, "activeEnd", article.ActiveEnd.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageItemNode, "alwaysBuild", article.AlwaysBuild.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageItemNode, "areaName", article.AreaName);
            addAttribute(pageItemNode, "isActive", article.IsActive.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageItemNode, "objectID", article.ObjectID);
            addAttribute(pageItemNode, "rssFlag", article.RssFlag.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageItemNode, "styleName", article.StyleName);
            addAttribute(pageItemNode, "editorType", article.EditorType.ToString());
            addAttribute(pageItemNode, "orderPosition", article.OrderPosition.ToString(CultureInfo.InvariantCulture));
            addChildNode(pageItemNode, "excerpt", article.Excerpt);
            addAttribute(pageItemNode, "itemTemplateName", article.ItemTemplateName);


            // Werte rausschreiben

            foreach (DictionaryEntry valueEntry in article.Values)
            {
                // Each entry becomes a "value" element whose text is the value and whose "name"
                // attribute is the key; addChildNode returns the new element so the attribute
                // lands on it.
                addAttribute(addChildNode(pageItemNode, "value", valueEntry.Value.ToString()), "name", valueEntry.Key.ToString());

                // Every value is scanned for image references, so the referenced image assets get
                // exported too.
                checkCollectImages(valueEntry.Value.ToString()); // jede OID sammeln
            }

            // The "dynamicSettings" element is written only when there is at least one setting.
            if (article.DynamicSettings != null && article.DynamicSettings.Count > 0)
            {
                if (pageItemNode.OwnerDocument != null)
                {
                    XmlElement childNode = pageItemNode.OwnerDocument.CreateElement("dynamicSettings");
                    pageItemNode.AppendChild(childNode);


                    // Werte rausschreiben

                    foreach (DictionaryEntry valueEntry in article.DynamicSettings)
                    {
                        addAttribute(addChildNode(childNode, "value", valueEntry.Value.ToString()), "name", valueEntry.Key.ToString());
                    }
                }
            }
        }

        // ----------------------------------------------------------------------

        private void checkCollectImages(string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            if (text.Length <= 0) return;

            // OID extrahieren

            MatchCollection matches = Regex.Matches(text, @"\boid://image/([\w/$ÖÄÜöäüß\.\{\}\-]+)");

            foreach (Match match in matches)
            {
                Group oidGroup = ProducerStringHelper.GetEffectiveMatchGroups(match)[1];
                string imageObjectID = oidGroup.Value;

                WebImageAsset asset = _project.AssetManager.GetImageAssetByObjectID(imageObjectID);
                // IDs with no matching image asset are ignored.
                if (asset != null) _imagesToExport.Add(asset);
            }
        }

        #endregion

        // ======================================================================

        #region [ Images ]

        private void exportImages(BranchContentExportInformation information, XmlDocument doc, XmlNode rootNode)
        {
            // Runs after all pages are written, so the set holds every image found in exported
            // article values.
            foreach (WebImageAsset image in _imagesToExport)
            {
                // Images used only in header paragraphs are skipped, in line with the header
                // paragraphs skipped in exportPage.
                if (HeaderExportHelper.IsHeaderOnlyImage(image)) continue; // nicht die für die Kopfzeile verwendeten Bilder exportieren

                XmlElement imageNode = doc.CreateElement("image");
                rootNode.AppendChild(imageNode);

                exportImage(information, image, imageNode);
            }
        }

        // ----------------------------------------------------------------------

        private void exportImage(BranchContentExportInformation information, WebImageAsset image, XmlNode imageNode)
        {
            checkThrowCancel(information.Cancelable);


            // Eigenschaften

            addAttribute(imageNode, "categoryName", image.CategoryName);
            // The content copy is recorded only by its output file name; file bytes are written
            // only for the original and the working copy.
            addAttribute(imageNode, "visualOutputFileName-contentCopy", image.GetVisualOutputFileName(ImageFileVersion.ContentCopy));
            addAttribute(imageNode, "visualOutputFileName-workingCopy", image.GetVisualOutputFileName(ImageFileVersion.WorkingCopy));
            addAttribute(imageNode, "objectID", image.ObjectID);
            addAttribute(imageNode, "orderPosition", image.OrderPosition.ToString(CultureInfo.InvariantCulture));
            addAttribute(imageNode, "type", image.Type.ToString());
            addAttribute(imageNode, "uiCategoryName", image.UICategoryName);
            addChildNode(imageNode, "description", image.Description);


            // Datei "original"

            if (image.DoesFileExist(ImageFileVersion.Original))
            {
                // Folder is stored relative to the working-copy images folder, together with the
                // file name and the bytes as Base64, so the file can be rebuilt from the XML
                // alone.
                ZlpFileInfo fileInfo = new ZlpFileInfo(image.GetFilePath(ImageFileVersion.Original));
                // Without a directory, no folder-path attribute is written for this version.
                if (fileInfo.Directory != null) addAttribute(imageNode, "folderPath-original", ZlpPathHelper.GetRelativePath(_project.SettingsGeneral.MediaWorkingCopyImagesFolder.FullName, fileInfo.Directory.FullName));
                addAttribute(imageNode, "fileName-original", fileInfo.Name);
                addChildNode(imageNode, "data-original", Convert.ToBase64String(ZlpIOHelper.ReadAllBytes(fileInfo.FullName), Base64FormattingOptions.InsertLineBreaks));
            }

            // The same layout as for the original, under "-workingCopy" names.
            if (image.DoesFileExist(ImageFileVersion.WorkingCopy))
            {
                ZlpFileInfo fileInfo = new ZlpFileInfo(image.GetFilePath(ImageFileVersion.WorkingCopy));
                if (fileInfo.Directory != null) addAttribute(imageNode, "folderPath-workingCopy", ZlpPathHelper.GetRelativePath(_project.SettingsGeneral.MediaWorkingCopyImagesFolder.FullName, fileInfo.Directory.FullName));
                addAttribute(imageNode, "fileName-workingCopy", fileInfo.Name);
                addChildNode(imageNode, "data-workingCopy", Convert.ToBase64String(ZlpIOHelper.ReadAllBytes(fileInfo.FullName), Base64FormattingOptions.InsertLineBreaks));
            }
        }

        #endregion

        // ======================================================================

        #region [ Exportieren: Helper ]

        private static void addAttribute(XmlNode node, string name, string value)
        {
            // The attribute is created through the owner document, so the node must belong to one;
            // an XmlDocument itself has no owner and is rejected.
            if (node.OwnerDocument == null) throw new ArgumentOutOfRangeException("node");

            XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
            attribute.Value = value;
            // Node types that carry no attributes return null here, and the value is then not
            // written.
            if (node.Attributes != null) node.Attributes.Append(attribute);
        }

        // ----------------------------------------------------------------------

        private static XmlElement addChildNode(XmlNode node, string name, string value)
        {
            if (node.OwnerDocument == null) throw new ArgumentOutOfRangeException("node");

            XmlElement childNode = node.OwnerDocument.CreateElement(name);

            // A null or empty value leaves the element empty, but the element is still added.
            if (!string.IsNullOrEmpty(value)) childNode.InnerText = value;

            node.AppendChild(childNode);

            return childNode;
        }

        // ----------------------------------------------------------------------

        private static void checkThrowCancel(Cancelable cancelable)
        {
            CancelHelper.CheckThrowCancel(cancelable, null);
        }

        #endregion
    }
}
