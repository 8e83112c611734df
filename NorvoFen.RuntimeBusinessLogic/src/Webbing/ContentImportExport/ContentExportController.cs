/*
 * Serializes a web project's content into one UTF-8 XML file under a branch root element and saves
 * it to the destination path. Export writes the branch name, description and optional image, then
 * runs the page, image, form and global attribute exporters in that order. The page walk recurses
 * from folders through child pages, paragraphs, columns and page items. While it writes article
 * values it gathers referenced image assets into _imagesToExport, which exportImages reads
 * afterwards, so images must be exported after pages. Each item step calls the cancel check, and
 * two small helpers create every attribute and child element.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Imaging;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ContentImportExport
{
    /// <summary>
    /// Holds one project and an image list that grows during an export; the list is not cleared, so
    /// images gathered by one Export call remain for a later call on the same instance.
    /// </summary>
    public class ContentExportController
    {
        #region Felder (2)

        //----------
        private readonly WebProject _project;
        /// <summary>
        /// Image assets found in article values during the page walk; exportImages reads it once
        /// all pages are written.
        /// </summary>
        private readonly WebImageAssetCollection _imagesToExport = new WebImageAssetCollection();

        #endregion Felder


        #region Konstruktoren (1)

        //----------
        public ContentExportController(WebProject project)
        {
            _project = project;
        }

        #endregion Konstruktoren


        #region Methoden (17)

        //----------
        public ContentExportResult Export(ContentExportInformation information)
        {
            // The whole document is built in memory first; the file on disk is touched only after
            // every exporter has finished.
            var exportResult = new ContentExportResult();

            XmlDocument doc = XmlHelper.CreateDocument(System.Text.Encoding.UTF8);

            XmlElement branchNode = doc.CreateElement("branch");
            doc.AppendChild(branchNode);

            // With no name given, the destination file's base name is used, e.g. a destination of
            // C:\out\news.xml gives name "news".
            addAttribute(branchNode, "name", String.IsNullOrEmpty(information.Name)
                            ? ZlpPathHelper.GetFileNameWithoutExtension(information.DestinationFilePathIntelligent)
                            : information.Name);
            // The description element is always created; addChildNode leaves it empty when the
            // text is null or empty.
            addChildNode(branchNode, "description", information.Description);
            // The list image is saved to bytes and stored as Base64 text broken into 76-character
            // lines; without an image the branchImage element is left out.
            if (information.ListImage != null)
                addChildNode(branchNode, "branchImage",
                             Convert.ToBase64String(
                                 ProducerImageHelper.SaveToBytes(information.ListImage, null),
                                 Base64FormattingOptions.InsertLineBreaks));

            // Pages must come first because exporting article values fills _imagesToExport, which
            // exportImages reads next; with the calls swapped, no collected images would be
            // written.
            exportPages(information, doc, branchNode);
            exportImages(information, doc, branchNode);
            exportForms(information, doc, branchNode);
            exportAttributesForGlobal(information, doc, branchNode);

            // An existing destination file is removed before saving; if a cancel check throws in
            // the exporters above, this point is never reached and the old file stays.
            if (ZlpIOHelper.FileExists(information.DestinationFilePathIntelligent))
                ZlpSafeFileOperations.SafeDeleteFile(information.DestinationFilePathIntelligent);

            doc.Save(information.DestinationFilePathIntelligent);
            // The result carries only the written file path, wrapped as a ContentFile.
            exportResult.ExportedFile = new ContentFile(information.DestinationFilePathIntelligent);

            return exportResult;
        }

        private void exportPages(
            ContentExportInformation information,
            XmlDocument doc,
            XmlNode rootNode)
        {
            // Each folder returned, active or not and visible or not, becomes a page element
            // directly under the branch root; its child pages are nested by exportPage's
            // recursion.
            var folders = _project.PageManager.GetAllProjectFolders(
                PageActiveMode.All, PageVisibleMode.All);
            foreach (WebProjectFolder folder in folders)
            {
                XmlElement pageNode = doc.CreateElement("page");
                rootNode.AppendChild(pageNode);

                exportPage(information, doc, folder, pageNode);
            }
        }

        private void exportPage(
            ContentExportInformation information,
            XmlDocument doc, WebPage page, XmlNode pageNode)
        {
            // Checked once per page; paragraphs, columns, items and attributes check again, so a
            // cancel takes effect between items.
            checkThrowCancel(information.Cancelable);
            // Non-text values are formatted with the invariant culture, so the exported text does
            // not depend on the machine's locale settings.
            addAttribute(pageNode, "activeBegin",
                         page.ActiveBegin.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "activeEnd",
                         page.ActiveEnd.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "alwaysBuild",
                         page.AlwaysBuild.ToString(CultureInfo.InvariantCulture));
            // Description is written as a child element, unlike the surrounding scalar values,
            // which are attributes.
            addChildNode(pageNode, "description", page.Description);
            addAttribute(pageNode, "dontCachePageItems",
                         page.DontCachePageItems.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "expirationDate",
                         page.ExpirationDate.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "fileName", page.FileName);
            addAttribute(pageNode, "fileType", page.FileType);
            addAttribute(pageNode, "folderName", page.FolderName);
            addAttribute(pageNode, "isActive",
                         page.IsActive.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "language2", page.Language2);
            // Keywords are joined with semicolons, e.g. home and news become "home;news".
            addAttribute(pageNode, "metaKeywords",
                         string.Join(";", page.MetaKeywords));
            addAttribute(pageNode, "name", page.Name);
            addAttribute(pageNode, "objectID", page.ObjectID);
            addAttribute(pageNode, "sitemapFlag",
                         page.SitemapFlag.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "targetNoFollow",
                         page.TargetNoFollow.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "targetUrl", page.TargetUrl);
            addAttribute(pageNode, "targetTarget", page.TargetTarget);
            addAttribute(pageNode, "templateFile", page.TemplateFile);
            addAttribute(pageNode, "title", page.Title);
            addAttribute(pageNode, "type", page.Type.ToString());
            addAttribute(pageNode, "orderPosition",
                         page.OrderPosition.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "isVisible",
                         page.IsVisible.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "hideInTree",
                         page.HideInTree.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "rootFolderName", page.RootFolderName);
            // Folders are pages too; only they get the three badUrl attributes.
            var folder = page as WebProjectFolder;
            if (folder != null)
            {
                addAttribute(pageNode, "badUrlAddress", folder.BadUrlAddress);
                addAttribute(pageNode, "badUrlNoFollow",
                             folder.BadUrlNoFollow.ToString(CultureInfo.InvariantCulture));
                addAttribute(pageNode, "badUrlTarget", folder.BadUrlTarget);
            }

            // Paragraphs are written before child pages, and the page's own attributes come last,
            // so a page element holds paragraph, then page, then attribute children.
            WebParagraphCollection paragraphs =
                page.WebProject.ParagraphManager.GetParagraphsForPage(page.ID);
            foreach (WebParagraph paragraph in paragraphs)
            {
                XmlElement paragraphNode = doc.CreateElement("paragraph");
                pageNode.AppendChild(paragraphNode);

                exportParagraph(information, doc, paragraph, paragraphNode);
            }

            WebPageCollection pages = page.ChildPages;
            foreach (WebPage childPage in pages)
            {
                XmlElement childPageNode = doc.CreateElement("page");
                pageNode.AppendChild(childPageNode);

                // Recursion depth follows the page tree; each child page gets the same full
                // treatment, including its own paragraphs and attributes.
                exportPage(information, doc, childPage, childPageNode);
            }

            exportAttributesForPage(information, doc, page, pageNode);
        }

        private void exportParagraph(
            ContentExportInformation information,
            XmlDocument doc, WebParagraph paragraph, XmlNode paragraphNode)
        {
            checkThrowCancel(information.Cancelable);
            // A paragraph keeps only its order and area; its content lives in the column elements
            // below it.
            addAttribute(paragraphNode, "orderPosition",
                         paragraph.OrderPosition.ToString(CultureInfo.InvariantCulture));
            addAttribute(paragraphNode, "areaName",
                         paragraph.AreaName);

            WebParagraphColumnCollection columns =
                paragraph.WebProject.ParagraphManager.GetParagraphColumns(paragraph.ID);
            foreach (WebParagraphColumn column in columns)
            {
                XmlElement columnNode = doc.CreateElement("column");
                paragraphNode.AppendChild(columnNode);

                exportColumn(information, doc, column, columnNode);
            }
        }

        private void exportColumn(
            ContentExportInformation information,
            XmlDocument doc, WebParagraphColumn column, XmlNode columnNode)
        {
            checkThrowCancel(information.Cancelable);
            addAttribute(columnNode, "orderPosition", column.OrderPosition.ToString(CultureInfo.InvariantCulture));
            addAttribute(columnNode, "areaName", column.AreaName);

            // Inactive items are included too, matching the folder query that asks for all active
            // and visible modes.
            var articles = column.WebProject.ParagraphManager.GetPageItemsForParagraphColumn(
                column.ID, PageItemRetrieveActiveMode.ActiveAndInactive);
            foreach (WebPageItem article in articles)
            {
                XmlElement articleNode = doc.CreateElement("pageItem");
                columnNode.AppendChild(articleNode);

                // exportArticle receives no document; it reaches it through the node's
                // OwnerDocument.
                exportArticle(information, article, articleNode);
            }
        }

        private void exportAttributesForPage(ContentExportInformation information,
                                             XmlDocument doc, WebPage page, XmlNode pageNode)
        {
            checkThrowCancel(information.Cancelable);
            // Only attributes attached to this page; the project-wide ones are written by
            // exportAttributesForGlobal.
            WebAttributeCollection attributes = _project.AttributeManager.GetAttributes(page);
            foreach (WebAttribute attribute in attributes)
            {
                XmlElement attributeNode = doc.CreateElement("attribute");
                pageNode.AppendChild(attributeNode);
                exportAttribute(information, attribute, attributeNode);
            }
        }

        private void exportAttributesForGlobal(ContentExportInformation information,
                                               XmlDocument doc, XmlNode rootNode)
        {
            checkThrowCancel(information.Cancelable);
            // The parameterless overload returns project-wide attributes; they land directly under
            // the branch root after pages, images and forms.
            WebAttributeCollection attributes = _project.AttributeManager.GetAttributes();
            foreach (WebAttribute attribute in attributes)
            {
                XmlElement attributeNode = doc.CreateElement("attribute");
                rootNode.AppendChild(attributeNode);
                exportAttribute(information, attribute, attributeNode);
            }
        }

        private static void exportAttribute(
            ContentExportInformation information, WebAttribute attribute, XmlElement attributeNode)
        {
            checkThrowCancel(information.Cancelable);
            addAttribute(attributeNode, "categoryName",
                         attribute.CategoryName);
            addAttribute(attributeNode, "entail",
                         attribute.Entail.ToString(CultureInfo.InvariantCulture));
            // The field style's XML is set as text, so it appears as escaped text inside
            // fieldStyle rather than as nested elements.
            addChildNode(attributeNode, "fieldStyle",
                         attribute.FieldStyle.StoreToXml(StoreInformation.All).OuterXml);
            addAttribute(attributeNode, "name", attribute.Name);
            addAttribute(attributeNode, "uiName", attribute.UIName);
            // A null or empty value leaves an empty value element.
            addChildNode(attributeNode, "value", attribute.Value);
        }

        private void exportArticle(
            ContentExportInformation information,
            WebPageItem pageItem,
            XmlNode pageItemNode)
        {
            checkThrowCancel(information.Cancelable);
            // Common page item fields come first; article-only data and dynamic settings follow,
            // so every item type gets at least these attributes.
            addAttribute(pageItemNode, "name", pageItem.Name);
            addAttribute(pageItemNode, "activeBegin", pageItem.ActiveBegin.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageItemNode, "activeEnd", pageItem.ActiveEnd.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageItemNode, "alwaysBuild", pageItem.AlwaysBuild.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageItemNode, "areaName", pageItem.AreaName);
            addAttribute(pageItemNode, "isActive", pageItem.IsActive.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageItemNode, "dontCache", pageItem.DontCache.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageItemNode, "objectID", pageItem.ObjectID);
            addAttribute(pageItemNode, "rssFlag", pageItem.RssFlag.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageItemNode, "type", pageItem.Type.ToString());
            addAttribute(pageItemNode, "styleName", pageItem.StyleName);
            // MetaInfo is written through its own ToString, without a culture argument.
            addAttribute(pageItemNode, "metaInfo", pageItem.MetaInfo.ToString());
            addAttribute(pageItemNode, "orderPosition", pageItem.OrderPosition.ToString(CultureInfo.InvariantCulture));

            var article = pageItem as WebArticle;
            if (article != null)
            {
                addChildNode(pageItemNode, "excerpt", article.Excerpt);
                addAttribute(pageItemNode, "itemTemplateName", article.ItemTemplateName);

                // Each article value becomes a value element named by its key, and the same text
                // is then scanned for image references.
                foreach (var entry in article.Values)
                {
                    XmlElement valueNode = addChildNode(pageItemNode, "value", entry.Value.ToString());
                    addAttribute(valueNode, "name", entry.Key.ToString());
                    // Only article values feed the image list; the dynamic settings below are
                    // written without a scan.
                    checkCollectImages(entry.Value.ToString());
                }
            }

            // Null or empty settings produce no dynamicSettings element at all.
            if (pageItem.DynamicSettings != null && pageItem.DynamicSettings.Count > 0)
            {
                XmlElement dynamicSettingsNode = pageItemNode.OwnerDocument.CreateElement("dynamicSettings");
                pageItemNode.AppendChild(dynamicSettingsNode);

                foreach (var entry in pageItem.DynamicSettings)
                {
                    XmlElement valueNode = addChildNode(dynamicSettingsNode, "value", entry.Value.ToString());
                    addAttribute(valueNode, "name", entry.Key.ToString());
                }
            }
        }

        private void checkCollectImages(string text)
        {
            if (!string.IsNullOrEmpty(text) && text.Length > 0)
            {
                MatchCollection matches = Regex.Matches(text, @"\boid://image/([\w/$ÖÄÜöäüß\.\{\}\-]+)");
                foreach (Match match in matches)
                {
                    var values = ProducerStringHelper.GetEffectiveMatchGroups(match);
                    // Element 1 is taken as the captured path after the prefix.
                    string objectID = values[1].Value;
                    WebImageAsset image = _project.AssetManager.GetImageAssetByObjectID(objectID);
                    // IDs the asset manager does not know are skipped instead of failing the
                    // export.
                    if (image != null)
                        _imagesToExport.Add(image);
                }
            }
        }

        private void exportImages(
            ContentExportInformation information,
            XmlDocument doc, XmlNode rootNode)
        {
            // No cancel check here; each exportImage call makes its own.
            foreach (WebImageAsset image in _imagesToExport)
            {
                XmlElement imageNode = doc.CreateElement("image");
                rootNode.AppendChild(imageNode);

                exportImage(information, image, imageNode);
            }
        }

        private void exportForms(
            ContentExportInformation information,
            XmlDocument doc, XmlNode rootNode)
        {
            // All form assets are exported whether or not a page refers to them, unlike images,
            // which are limited to those found in article values.
            var forms = _project.AssetManager.GetAllFormAssets();
            foreach (WebFormAsset form in forms)
            {
                XmlElement formNode = doc.CreateElement("form");
                rootNode.AppendChild(formNode);

                exportForm(information, form, formNode);
            }
        }

        private static void exportForm(
            ContentExportInformation information,
            WebFormAsset form, XmlNode formNode)
        {
            checkThrowCancel(information.Cancelable);
            addAttribute(formNode, "categoryName", form.CategoryName);
            addAttribute(formNode, "actionUrl", form.ActionUrl);
            addAttribute(formNode, "type", form.Type.ToString());
            addAttribute(formNode, "uiCategoryName", form.UICategoryName);
            addAttribute(formNode, "description", form.Description);
            addAttribute(formNode, "emailAddress", form.EMailAddress);
            addAttribute(formNode, "emailSubject", form.EMailSubject);
            addAttribute(formNode, "errorPageUrl", form.ErrorPageUrl);
            addAttribute(formNode, "errorPageUrlNoFollow", form.ErrorPageUrlNoFollow.ToString(CultureInfo.InvariantCulture));
            addAttribute(formNode, "errorPageUrlTarget", form.ErrorPageUrlTarget);
            addAttribute(formNode, "successPageUrl", form.SuccessPageUrl);
            addAttribute(formNode, "successPageUrlNoFollow", form.SuccessPageUrlNoFollow.ToString(CultureInfo.InvariantCulture));
            addAttribute(formNode, "successPageUrlTarget", form.SuccessPageUrlTarget);
            addAttribute(formNode, "name", form.Name);
            addAttribute(formNode, "gridTemplateName", form.GridTemplateName);
            addAttribute(formNode, "uniqueID", form.UniqueID.ToString());
            addAttribute(formNode, "orderPosition", form.OrderPosition.ToString(CultureInfo.InvariantCulture));
            addAttribute(formNode, "objectID", form.ObjectID);

            foreach (WebFormAssetElement element in form.Elements)
            {
                // A null value gives an empty element that element.StoreValues is then handed to
                // write into.
                XmlElement elementNode = addChildNode(formNode, "element", null);
                element.StoreValues(elementNode);
            }
        }

        private void exportImage(
            ContentExportInformation information,
            WebImageAsset image, XmlNode imageNode)
        {
            checkThrowCancel(information.Cancelable);
            addAttribute(imageNode, "categoryName", image.CategoryName);
            addAttribute(imageNode, "isNotDeletable", image.IsNotDeletable.ToString(CultureInfo.InvariantCulture));
            // Only output file names are recorded for the content and working copies; file data is
            // embedded below for the original and the working copy.
            addAttribute(imageNode, "visualOutputFileName-contentCopy",
                         image.GetVisualOutputFileName(ImageFileVersion.ContentCopy));
            addAttribute(imageNode, "visualOutputFileName-workingCopy",
                         image.GetVisualOutputFileName(ImageFileVersion.WorkingCopy));
            addAttribute(imageNode, "objectID", image.ObjectID);
            addAttribute(imageNode, "orderPosition", image.OrderPosition.ToString(CultureInfo.InvariantCulture));
            addAttribute(imageNode, "type", image.Type.ToString());
            addAttribute(imageNode, "uiCategoryName", image.UICategoryName);
            addChildNode(imageNode, "description", image.Description);

            // Each file version is embedded only if it exists; a missing version leaves out its
            // folder, name and data entries.
            if (image.DoesFileExist(ImageFileVersion.Original))
            {
                var filePathInfo = new ZlpFileInfo(image.GetFilePath(ImageFileVersion.Original));
                if (filePathInfo.Directory != null)
                {
                    // Both folder paths are made relative to the media working-copy images folder,
                    // even the one for the original file.
                    addAttribute(imageNode, "folderPath-original",
                                 ZlpPathHelper.GetRelativePath(_project.SettingsGeneral.MediaWorkingCopyImagesFolder.FullName,
                                                               filePathInfo.Directory.FullName));
                }
                addAttribute(imageNode, "fileName-original", filePathInfo.Name);
                // The whole file is read into memory and Base64-encoded, so the XML grows by about
                // a third over the image size.
                addChildNode(imageNode, "data-original",
                             Convert.ToBase64String(ZlpIOHelper.ReadAllBytes(filePathInfo.FullName),
                                                    Base64FormattingOptions.InsertLineBreaks));
            }

            if (image.DoesFileExist(ImageFileVersion.WorkingCopy))
            {
                var filePathInfo = new ZlpFileInfo(image.GetFilePath(ImageFileVersion.WorkingCopy));
                if (filePathInfo.Directory != null)
                {
                    addAttribute(imageNode, "folderPath-workingCopy",
                                 ZlpPathHelper.GetRelativePath(_project.SettingsGeneral.MediaWorkingCopyImagesFolder.FullName,
                                                               filePathInfo.Directory.FullName));
                }
                addAttribute(imageNode, "fileName-workingCopy", filePathInfo.Name);
                addChildNode(imageNode, "data-workingCopy",
                             Convert.ToBase64String(ZlpIOHelper.ReadAllBytes(filePathInfo.FullName),
                                                    Base64FormattingOptions.InsertLineBreaks));
            }
        }

        //----------
        private static void addAttribute(XmlNode node, string name, string value)
        {
            // The node must belong to a document; a detached node throws before anything is
            // created.
            if (node.OwnerDocument == null)
                throw new ArgumentOutOfRangeException("node");
            XmlAttribute nameAttribute = node.OwnerDocument.CreateAttribute(name);
            nameAttribute.Value = value;
            // A node without an attribute collection drops the attribute without an error.
            if (node.Attributes != null)
                node.Attributes.Append(nameAttribute);
        }

        private static XmlElement addChildNode(XmlNode node, string name, string value)
        {
            if (node.OwnerDocument == null)
                throw new ArgumentOutOfRangeException("node");
            XmlElement element = node.OwnerDocument.CreateElement(name);
            // Null or empty values leave the element without text; the element is returned so
            // callers can add attributes or children to it.
            if (!string.IsNullOrEmpty(value))
                element.InnerText = value;
            node.AppendChild(element);
            return element;
        }

        //----------
        private static void checkThrowCancel(Cancelable cancelable)
        {
            // Static so that static exporters such as exportAttribute and exportForm can call it
            // too.
            CancelHelper.CheckThrowCancel(cancelable, null);
        }

        #endregion Methoden
    }
}
