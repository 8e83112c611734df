/*
 * Serializes a whole web project into one XML file with a "branch" root: pages with their
 * paragraphs, columns, page items and attributes, then the images those items reference, all form
 * assets and the global attributes. Export sets the order. The page walk recurses through child
 * pages and scans each article value for image references, adding the matching assets to a shared
 * collection that exportImages reads afterwards, so pages must be exported before images. Every
 * value is written through addAttribute or addChildNode. Most number and flag values are formatted
 * with the invariant culture, and cancellation is checked before each item is written.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.Globalization;
using System.Text.RegularExpressions;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Imaging;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ContentImportExport
{
    /// <summary>
    /// Holds one project and, during an export, the set of images found in article values; one
    /// instance drives the whole walk from Export.
    /// </summary>
    public class ContentExportController
    {
        #region Constructors

        /// <summary>
        /// Stores the project that every export step reads its pages, assets, attributes and
        /// settings from; nothing is loaded until Export is called.
        /// </summary>
        public ContentExportController(WebProject project)
        {
            _project = project;
        }

        #endregion // Constructors

        #region Public methods

        /// <summary>
        /// Builds the XML document in memory, writes it to
        /// information.DestinationFilePathIntelligent and returns a result pointing at that file.
        /// Children of the root come in a fixed order: description, optional branchImage, page
        /// elements, image elements, form elements, then global attribute elements. A cancel raised
        /// by any step throws before the destination is touched, so an existing file there is left
        /// as it was.
        /// </summary>
        public ContentExportResult Export(ContentExportInformation information)
        {
            var exportResult = new ContentExportResult();

            var doc = XmlHelper.CreateDocument(Encoding.UTF8);

            XmlElement rootNode = doc.CreateElement("branch");
            doc.AppendChild(rootNode);

            // An empty or null Name falls back to the destination file name without its extension,
            // so a destination ending in "site.xml" gives a branch named "site".
            addAttribute(rootNode, "name",
                string.IsNullOrEmpty(information.Name)
                    ? ZlpPathHelper.GetFileNameWithoutExtension(information.DestinationFilePathIntelligent)
                    : information.Name);
            // addChildNode still adds the description element when the text is null or empty, only
            // without content.
            addChildNode(rootNode, "description", information.Description);
            // The list image is optional; when set it is stored as Base64 text, and
            // InsertLineBreaks splits it into lines of 76 characters.
            if (information.ListImage != null)
            {
                addChildNode(rootNode, "branchImage", Convert.ToBase64String(
                    ProducerImageHelper.SaveToBytes(information.ListImage), Base64FormattingOptions.InsertLineBreaks));
            }

            #region // Pages

            // Pages must come before images: exporting article values is what fills
            // _imagesToExport, which exportImages reads next.
            exportPages(information, doc, rootNode);

            #endregion // Pages

            #region // Images

            exportImages(information, doc, rootNode);

            #endregion // Images

            #region // Forms

            // Forms come straight from the asset manager, whether or not any exported page uses
            // them.
            exportForms(information, doc, rootNode);

            #endregion // Forms

            #region // Attributes

            // Attributes not tied to a page go last, directly under the root, in the same shape as
            // page attributes.
            exportAttributesForGlobal(information, doc, rootNode);
            
            #endregion // Attributes

            // The old file is removed right before saving, after all content has been built, so
            // the new document replaces it.
            if (ZlpIOHelper.FileExists(information.DestinationFilePathIntelligent))
            {
                ZlpSafeFileOperations.SafeDeleteFile(information.DestinationFilePathIntelligent);
            }
            doc.Save(information.DestinationFilePathIntelligent);

            // The result carries only the written file; nothing else about the export is reported.
            exportResult.ExportedFile = new ContentFile(information.DestinationFilePathIntelligent);

            return exportResult;
        }

        #endregion // Public methods

        #region Private methods

        /// <summary>
        /// Starts the page tree at the project folders, including inactive and invisible ones, so
        /// the export is not filtered by publishing state. Each folder becomes a top-level page
        /// element, and exportPage recurses from there.
        /// </summary>
        private void exportPages(ContentExportInformation information, XmlDocument doc, XmlNode rootNode)
        {
            WebProjectFolderCollection projectFolders = _project.PageManager.GetAllProjectFolders(
                PageRetrieveActiveMode.ActiveAndInactive,
                PageRetrieveVisibilityMode.VisibleAndInvisible
                );
            foreach (WebProjectFolder projectFolder in projectFolders)
            {
                XmlElement pageNode = doc.CreateElement("page");
                rootNode.AppendChild(pageNode);
                exportPage(information, doc, projectFolder, pageNode);
            }
        }

        /// <summary>
        /// Writes one page as attributes on pageNode, then nests its paragraphs, its child pages
        /// (recursively, in the same shape) and finally its attribute elements. The check at the
        /// start lets a cancel stop a deep tree at any page.
        /// </summary>
        private void exportPage(ContentExportInformation information, XmlDocument doc, WebPage page, XmlNode pageNode)
        {
            checkThrowCancel(information.Cancelable);

            // Invariant formatting keeps flags ("True"/"False") and numbers independent of the
            // current culture, so the text can be parsed back the same way anywhere.
            addAttribute(pageNode, "activeBegin",
                page.ActiveBegin.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "activeEnd",
                page.ActiveEnd.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "alwaysBuild",
                page.AlwaysBuild.ToString(CultureInfo.InvariantCulture));
            addChildNode(pageNode, "description",
                page.Description);
            addAttribute(pageNode, "dontCachePageItems",
                page.DontCachePageItems.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "expirationDate",
                page.ExpirationDate.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "fileName",
                page.FileName);
            addAttribute(pageNode, "fileType",
                page.FileType);
            addAttribute(pageNode, "folderName",
                page.FolderName);
            addAttribute(pageNode, "isActive",
                page.IsActive.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "language2",
                page.Language2);
            // Keywords are joined with semicolons, so "news" and "events" become "news;events".
            addAttribute(pageNode, "metaKeywords",
                string.Join(";", page.MetaKeywords));
            addAttribute(pageNode, "name",
                page.Name);
            addAttribute(pageNode, "objectID",
                page.ObjectID);
            addAttribute(pageNode, "sitemapFlag",
                page.SitemapFlag.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "targetNoFollow",
                page.TargetNoFollow.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "targetUrl",
                page.TargetUrl);
            addAttribute(pageNode, "targetTarget",
                page.TargetTarget);
            addAttribute(pageNode, "templateFile",
                page.TemplateFile);
            addAttribute(pageNode, "title",
                page.Title);
            // Type is written with plain ToString, not the invariant overload used for the other
            // values.
            addAttribute(pageNode, "type",
                page.Type.ToString());
            addAttribute(pageNode, "orderPosition",
                page.OrderPosition.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "isVisible",
                page.IsVisible.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "hideInTree",
                page.HideInTree.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageNode, "rootFolderName",
                page.RootFolderName);

            // Project folders are pages too and carry three extra bad-URL settings, which are
            // written only when the page is a folder.
            var projectFolder = page as WebProjectFolder;
            if (projectFolder != null)
            {
                addAttribute(pageNode, "badUrlAddress",
                    projectFolder.BadUrlAddress);
                addAttribute(pageNode, "badUrlNoFollow",
                    projectFolder.BadUrlNoFollow.ToString(CultureInfo.InvariantCulture));
                addAttribute(pageNode, "badUrlTarget",
                    projectFolder.BadUrlTarget);
            }

            // Paragraphs are looked up by page ID through the page's own project.
            WebParagraphCollection paragraphs = page.WebProject.ParagraphManager.GetParagraphsForPage(page.ID);
            foreach (WebParagraph paragraph in paragraphs)
            {
                XmlElement paragraphNode = doc.CreateElement("paragraph");
                pageNode.AppendChild(paragraphNode);
                exportParagraph(information, doc, paragraph, paragraphNode);
            }

            // Child pages are nested inside the parent's element, so the XML hierarchy mirrors the
            // page tree.
            WebPageCollection childPages = page.ChildPages;
            foreach (WebPage childPage in childPages)
            {
                XmlElement childPageNode = doc.CreateElement("page");
                pageNode.AppendChild(childPageNode);
                exportPage(information, doc, childPage, childPageNode);
            }

            // Page attributes are appended after the child page elements, so inside pageNode they
            // follow the nested pages.
            exportAttributesForPage(information, doc, page, pageNode);
        }

        /// <summary>
        /// Writes a paragraph's position and area, then one column element for each of its columns.
        /// </summary>
        private void exportParagraph(ContentExportInformation information, XmlDocument doc, WebParagraph paragraph, XmlNode paragraphNode)
        {
            checkThrowCancel(information.Cancelable);

            addAttribute(paragraphNode, "orderPosition",
                paragraph.OrderPosition.ToString(CultureInfo.InvariantCulture));
            addAttribute(paragraphNode, "areaName",
                paragraph.AreaName);

            WebParagraphColumnCollection paragraphColumns = paragraph.WebProject.ParagraphManager.GetParagraphColumns(paragraph.ID);
            foreach (WebParagraphColumn paragraphColumn in paragraphColumns)
            {
                XmlElement paragraphColumnNode = doc.CreateElement("column");
                paragraphNode.AppendChild(paragraphColumnNode);
                exportColumn(information, doc, paragraphColumn, paragraphColumnNode);
            }
        }

        /// <summary>
        /// Writes a column's position and area, then each page item in it, active or not, as a
        /// pageItem element.
        /// </summary>
        private void exportColumn(ContentExportInformation information, XmlDocument doc, WebParagraphColumn column, XmlNode columnNode)
        {
            checkThrowCancel(information.Cancelable);

            addAttribute(columnNode, "orderPosition",
                column.OrderPosition.ToString(CultureInfo.InvariantCulture));
            addAttribute(columnNode, "areaName",
                column.AreaName);

            WebPageItemCollection pageItems = column.WebProject.ParagraphManager.GetPageItemsForParagraphColumn(column.ID, PageItemRetrieveActiveMode.ActiveAndInactive);
            foreach (WebPageItem pageItem in pageItems)
            {
                XmlElement pageItemNode = doc.CreateElement("pageItem");
                columnNode.AppendChild(pageItemNode);
                // exportArticle takes every page item type; only WebArticle items get the extra
                // article content.
                exportArticle(information, pageItem, pageItemNode);
            }
        }

        /// <summary>
        /// Writes the attributes the attribute manager returns for this page, each as an attribute
        /// element under the page.
        /// </summary>
        private void exportAttributesForPage(ContentExportInformation information, XmlDocument doc, WebPage page, XmlNode pageNode)
        {
            checkThrowCancel(information.Cancelable);

            WebAttributeCollection attributes = _project.AttributeManager.GetAttributes(page);
            foreach (WebAttribute attribute in attributes)
            {
                XmlElement attributeNode = doc.CreateElement("attribute");
                pageNode.AppendChild(attributeNode);
                exportAttribute(information, attribute, attributeNode);
            }
        }

        private void exportAttributesForGlobal(ContentExportInformation information, XmlDocument doc, XmlNode rootNode)
        {
            checkThrowCancel(information.Cancelable);

            // The parameterless overload supplies the attributes outside any page; they are
            // written under the root.
            WebAttributeCollection attributes = _project.AttributeManager.GetAttributes();
            foreach (WebAttribute attribute in attributes)
            {
                XmlElement attributeNode = doc.CreateElement("attribute");
                rootNode.AppendChild(attributeNode);
                exportAttribute(information, attribute, attributeNode);
            }
        }

        /// <summary>
        /// Name, UI name, category and entail become XML attributes, while the field style and
        /// value become child elements, so longer text stays in element content.
        /// </summary>
        private static void exportAttribute(ContentExportInformation information, WebAttribute attribute, XmlElement attributeNode)
        {
            checkThrowCancel(information.Cancelable);

            addAttribute(attributeNode, "categoryName",
                attribute.CategoryName);
            addAttribute(attributeNode, "entail",
                attribute.Entail.ToString(CultureInfo.InvariantCulture));
            // The field style is serialized to its own XML and stored as text, so its markup is
            // escaped inside fieldStyle rather than nested as elements.
            addChildNode(attributeNode, "fieldStyle",
                attribute.FieldStyle.StoreToXml(StoreInformation.All).OuterXml);
            addAttribute(attributeNode, "name",
                attribute.Name);
            addAttribute(attributeNode, "uiName",
                attribute.UIName);
            addChildNode(attributeNode, "value",
                attribute.Value);
        }

        /// <summary>
        /// Writes the settings shared by all page items. Articles also get their excerpt and
        /// template name, plus one value element per entry in Values, and each entry's text is
        /// scanned for image references. Non-empty dynamic settings follow as name and value pairs.
        /// </summary>
        private void exportArticle(ContentExportInformation information, WebPageItem pageItem, XmlNode pageItemNode)
        {
            checkThrowCancel(information.Cancelable);

            addAttribute(pageItemNode, "name",
                pageItem.Name);
            addAttribute(pageItemNode, "activeBegin",
                pageItem.ActiveBegin.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageItemNode, "activeEnd",
                pageItem.ActiveEnd.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageItemNode, "alwaysBuild",
                pageItem.AlwaysBuild.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageItemNode, "areaName",
                pageItem.AreaName);
            addAttribute(pageItemNode, "isActive",
                pageItem.IsActive.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageItemNode, "dontCache",
                pageItem.DontCache.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageItemNode, "objectID",
                pageItem.ObjectID);
            addAttribute(pageItemNode, "rssFlag",
                pageItem.RssFlag.ToString(CultureInfo.InvariantCulture));
            addAttribute(pageItemNode, "type",
                pageItem.Type.ToString());
            addAttribute(pageItemNode, "styleName",
                pageItem.StyleName);
            addAttribute(pageItemNode, "metaInfo",
                pageItem.MetaInfo.ToString());
            addAttribute(pageItemNode, "orderPosition",
                pageItem.OrderPosition.ToString(CultureInfo.InvariantCulture));

            var article = pageItem as WebArticle;
            if (article != null)
            {
                addChildNode(pageItemNode, "excerpt",
                    article.Excerpt);
                addAttribute(pageItemNode, "itemTemplateName",
                    article.ItemTemplateName);
                // Each entry becomes a value element whose text is the entry's value and whose
                // name attribute is its key, both converted with ToString.
                foreach (var entry in article.Values)
                {
                    XmlElement valueNode = addChildNode(pageItemNode, "value",
                        entry.Value.ToString());
                    addAttribute(valueNode, "name",
                        entry.Key.ToString());
                    // Scanning here is the only way images enter the export: an image not
                    // referenced from an article value is not written.
                    checkCollectImages(entry.Value.ToString());
                }
            }

            // The dynamicSettings wrapper is added only when there is at least one setting; a null
            // or empty collection leaves it out.
            if (pageItem.DynamicSettings != null)
            {
                if (pageItem.DynamicSettings.Count > 0)
                {
                    XmlElement dynamicSettingsNode = pageItemNode.OwnerDocument.CreateElement("dynamicSettings");
                    pageItemNode.AppendChild(dynamicSettingsNode);
                    foreach (var entry in pageItem.DynamicSettings)
                    {
                        XmlElement valueNode = addChildNode(dynamicSettingsNode, "value",
                            entry.Value.ToString());
                        addAttribute(valueNode, "name",
                            entry.Key.ToString());
                    }
                }
            }
        }

        private void checkCollectImages(string text)
        {
            if (!string.IsNullOrEmpty(text) && (text.Length > 0))
            {
                MatchCollection matches = Regex.Matches(text, @"\boid\:\/\/image\/([\w/$ÖÄÜöäüß\.\{\}\-]+)");
                foreach (Match match in matches)
                {
                    var groupCollection = match.GetEffectiveMatchGroups();
                    // Index 1 is read as the ID captured by the pattern's single group.
                    var objectID = groupCollection[1].Value;
                    var atom = _project.AssetManager.GetImageAssetByObjectID(objectID);
                    if (atom != null)
                    {
                        _imagesToExport.Add(atom);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the images collected while articles were exported; if no article value referenced
        /// an image, this writes nothing.
        /// </summary>
        private void exportImages(ContentExportInformation information, XmlDocument doc, XmlNode rootNode)
        {
            foreach (WebImageAsset image in _imagesToExport)
            {
                XmlElement imageNode = doc.CreateElement("image");
                rootNode.AppendChild(imageNode);
                exportImage(information, image, imageNode);
            }
        }

        /// <summary>
        /// Each form asset of the project becomes a form element under the root.
        /// </summary>
        private void exportForms(ContentExportInformation information, XmlDocument doc, XmlNode rootNode)
        {
            var formAssets = _project.AssetManager.GetAllFormAssets();
            foreach (WebFormAsset form in formAssets)
            {
                XmlElement formNode = doc.CreateElement("form");
                rootNode.AppendChild(formNode);
                exportForm(information, form, formNode);
            }
        }

        /// <summary>
        /// Writes a form's settings as attributes, then one element per form element, whose content
        /// that element writes itself through StoreValues.
        /// </summary>
        private static void exportForm(ContentExportInformation information, WebFormAsset form, XmlNode formNode)
        {
            checkThrowCancel(information.Cancelable);

            addAttribute(formNode, "categoryName",
                form.CategoryName);
            addAttribute(formNode, "actionUrl",
                form.ActionUrl);
            addAttribute(formNode, "type",
                form.Type.ToString());
            addAttribute(formNode, "uiCategoryName",
                form.UICategoryName);
            addAttribute(formNode, "description",
                form.Description);
            addAttribute(formNode, "emailAddress",
                form.EMailAddress);
            addAttribute(formNode, "emailSubject",
                form.EMailSubject);
            addAttribute(formNode, "errorPageUrl",
                form.ErrorPageUrl);
            addAttribute(formNode, "errorPageUrlNoFollow",
                form.ErrorPageUrlNoFollow.ToString(CultureInfo.InvariantCulture));
            addAttribute(formNode, "errorPageUrlTarget",
                form.ErrorPageUrlTarget);
            addAttribute(formNode, "successPageUrl",
                form.SuccessPageUrl);
            addAttribute(formNode, "successPageUrlNoFollow",
                form.SuccessPageUrlNoFollow.ToString(CultureInfo.InvariantCulture));
            addAttribute(formNode, "successPageUrlTarget",
                form.SuccessPageUrlTarget);
            addAttribute(formNode, "name",
                form.Name);
            addAttribute(formNode, "gridTemplateName",
                form.GridTemplateName);
            addAttribute(formNode, "uniqueID",
                form.UniqueID.ToString());
            addAttribute(formNode, "orderPosition",
                form.OrderPosition.ToString(CultureInfo.InvariantCulture));
            addAttribute(formNode, "objectID",
                form.ObjectID);
            foreach (WebFormAssetElement element in form.Elements)
            {
                // Passing null creates an empty element for StoreValues to fill.
                var elementNode = addChildNode(formNode, "element", null);
                element.StoreValues(elementNode);
            }
        }

        /// <summary>
        /// Writes an image's metadata. For the original and working copy files that exist, it also
        /// writes their folder relative to the media working-copy images folder, their file name
        /// and their Base64 content. The content copy contributes only its output file name.
        /// </summary>
        private void exportImage(ContentExportInformation information, WebImageAsset image, XmlNode imageNode)
        {
            checkThrowCancel(information.Cancelable);

            addAttribute(imageNode, "categoryName",
                image.CategoryName);
            addAttribute(imageNode, "isNotDeletable",
                image.IsNotDeletable.ToString(CultureInfo.InvariantCulture));
            addAttribute(imageNode, "visualOutputFileName-contentCopy",
                image.GetVisualOutputFileName(ImageFileVersion.ContentCopy));
            addAttribute(imageNode, "visualOutputFileName-workingCopy",
                image.GetVisualOutputFileName(ImageFileVersion.WorkingCopy));
            addAttribute(imageNode, "objectID",
                image.ObjectID);
            addAttribute(imageNode, "orderPosition",
                image.OrderPosition.ToString(CultureInfo.InvariantCulture));
            addAttribute(imageNode, "type",
                image.Type.ToString());
            addAttribute(imageNode, "uiCategoryName",
                image.UICategoryName);
            addChildNode(imageNode, "description",
                image.Description);

            // A file version that does not exist is skipped, so its folder, name and data entries
            // are left out.
            if (image.DoesFileExist(ImageFileVersion.Original))
            {
                var fileInfo = new ZlpFileInfo(image.GetFilePath(ImageFileVersion.Original));
                if (fileInfo.Directory != null)
                {
                    // Both versions' folders are made relative to the same working-copy images
                    // folder, so the file holds no absolute location for them.
                    addAttribute(imageNode, "folderPath-original",
                        ZlpPathHelper.GetRelativePath(_project.SettingsGeneral.MediaWorkingCopyImagesFolder.FullName,
                            fileInfo.Directory.FullName));
                }
                addAttribute(imageNode, "fileName-original",
                    fileInfo.Name);
                // The whole file is read into memory and Base64-encoded, so each embedded image
                // adds about a third more than its size to the document.
                addChildNode(imageNode, "data-original", Convert.ToBase64String(ZlpIOHelper.ReadAllBytes(fileInfo.FullName),
                    Base64FormattingOptions.InsertLineBreaks));
            }
            if (image.DoesFileExist(ImageFileVersion.WorkingCopy))
            {
                var fileInfo = new ZlpFileInfo(image.GetFilePath(ImageFileVersion.WorkingCopy));
                if (fileInfo.Directory != null)
                {
                    addAttribute(imageNode, "folderPath-workingCopy",
                        ZlpPathHelper.GetRelativePath(_project.SettingsGeneral.MediaWorkingCopyImagesFolder.FullName,
                            fileInfo.Directory.FullName));
                }
                addAttribute(imageNode, "fileName-workingCopy",
                    fileInfo.Name);
                addChildNode(imageNode, "data-workingCopy", Convert.ToBase64String(ZlpIOHelper.ReadAllBytes(fileInfo.FullName),
                    Base64FormattingOptions.InsertLineBreaks));
            }
        }

        /// <summary>
        /// Creates an attribute on node. Throws when node belongs to no document, as with an
        /// XmlDocument itself; for a node without an attribute collection, the attribute is created
        /// but not added.
        /// </summary>
        private static void addAttribute(XmlNode node, string name, string value)
        {
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException("node");
            }
            var attribute = node.OwnerDocument.CreateAttribute(name);
            attribute.Value = value;
            if (node.Attributes != null)
            {
                node.Attributes.Append(attribute);
            }
        }

        /// <summary>
        /// Appends a new child element to node and returns it so callers can add attributes to it.
        /// Text is set only for a non-empty value, and it throws like addAttribute when node has no
        /// owner document.
        /// </summary>
        private static XmlElement addChildNode(XmlNode node, string name, string value)
        {
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException("node");
            }
            XmlElement element = node.OwnerDocument.CreateElement(name);
            if (!string.IsNullOrEmpty(value))
            {
                element.InnerText = value;
            }
            node.AppendChild(element);
            return element;
        }

        /// <summary>
        /// Routes every export step's cancellation check through CancelHelper with the caller's
        /// Cancelable.
        /// </summary>
        private static void checkThrowCancel(Cancelable cancelable)
        {
            CancelHelper.CheckThrowCancel(cancelable);
        }

        #endregion // Private methods

        #region Fields

        private readonly WebProject _project;
        /// <summary>
        /// Filled by checkCollectImages during the page walk and read by exportImages, which is why
        /// pages are exported first.
        /// </summary>
        private readonly WebImageAssetCollection _imagesToExport
            = new WebImageAssetCollection();

        #endregion // Fields
    }
}
