/*
 * Rebuilds a web project's content from one XML export file whose root element is "branch". Import
 * loads the file once and hands the same document to four steps in a fixed order: images, forms,
 * the page tree, then project-wide attributes. Existing pages, folders and global attributes are
 * always deleted before their part is imported, while existing forms are deleted only when the
 * file carries at least one form, and existing images are kept. The page tree is walked
 * recursively: each page, then its subpages, paragraphs, columns and page items, and finally the
 * page's own attributes. Each object is stored before its children are built.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases;
using ZL = ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ContentImportExport
{
    /// <summary>
    /// Holds per-import state, so one instance is meant to serve a single Import call on one
    /// project.
    /// </summary>
    public class ContentImportController
    {
        private readonly WebProject _project;

        /// <summary>
        /// Collects each image asset after it has been stored, in the order the file lists them.
        /// </summary>
        private readonly WebImageAssetCollection _importedImages = new WebImageAssetCollection();

        public ContentImportController(WebProject project)
        {
            _project = project;
        }

        public ContentImportResult Import(ContentImportInformation information)
        {
            ContentImportResult result = new ContentImportResult();

            XmlDocument doc = new XmlDocument();
            // With no resolver, the document does not fetch external DTDs or entities named in the
            // file, and loads from the file content alone.
            doc.XmlResolver = null;
            doc.Load(information.SourceFilePath);

            // Steps run in this order, each to completion. Images and forms are created and stored
            // before any page is built, and global attributes come last.
            importImages(information, doc);

            importForms(information, doc);

            importPages(information, doc);

            importAttributesForGlobal(information, doc);

            // The result records only the source file. Counts or created objects are not returned.
            result.ImportedFile = new ContentFile(information.SourceFilePath);

            return result;
        }

        /// <summary>
        /// Wipes the whole page tree first: for each project folder, every page under it at any
        /// depth is deleted, and then the folder itself. After that, each top-level page node is
        /// imported with no parent and a folder ID of 0.
        /// </summary>
        private void importPages(ContentImportInformation information, XmlNode doc)
        {
            // Delete old pages
            var folders = _project.PageManager.GetAllProjectFolders(
                PageActiveMode.All,
                PageVisibleMode.All);
            foreach (WebProjectFolder folder in folders)
            {
                WebPageCollection pages = _project.PageManager.GetAllProjectFolderPagesDeep(
                    folder.ID,
                    PageActiveMode.All,
                    PageDirtyMode.All,
                    StoreInformation.All);

                foreach (WebPage page in pages)
                {
                    page.Delete();
                }
                folder.Delete();
            }

            // Import pages
            XmlNodeList pageNodeList = doc.SelectNodes("/branch/page");
            if (pageNodeList != null)
            {
                foreach (XmlNode node in pageNodeList)
                {
                    importPage(information, null, node, 0);
                }
            }
        }
        
        /// <summary>
        /// Creates one page or project folder from a page node, stores it, and then recurses into
        /// its children. A type that parses to anything other than Page or ProjectFolder throws
        /// before anything is stored.
        /// </summary>
        private void importPage(ContentImportInformation information, WebPage parentPage, XmlNode pageNode, int projectFolderID)
        {
            checkThrowCancel(information.Cancelable);

            PageType pageType = ConvertHelper.ToEnum<PageType>(readAttribute(pageNode, "type"));
            WebPage page;
            switch (pageType)
            {
                case PageType.Page:
                    // A subpage is built from its parent page, and a top-level page is built from
                    // the page manager, so the parent must already be stored when its children are
                    // imported.
                    page = parentPage == null ?
                        new WebPage(_project.PageManager) :
                        new WebPage(parentPage);
                    break;
                case PageType.ProjectFolder:
                    page = new WebProjectFolder(_project.PageManager);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            page.ActiveBegin = ConvertHelper.ToDateTime(readAttribute(pageNode, "activeBegin"), CultureInfo.InvariantCulture);
            page.ActiveEnd = ConvertHelper.ToDateTime(readAttribute(pageNode, "activeEnd"), CultureInfo.InvariantCulture);
            page.AlwaysBuild = ConvertHelper.ToBoolean(readAttribute(pageNode, "alwaysBuild"), CultureInfo.InvariantCulture);
            page.Description = readChildNode(pageNode, "description");
            page.DontCachePageItems = ConvertHelper.ToBoolean(readAttribute(pageNode, "dontCachePageItems"), CultureInfo.InvariantCulture);
            page.ExpirationDate = ConvertHelper.ToDateTime(readAttribute(pageNode, "expirationDate"), CultureInfo.InvariantCulture);
            page.FileName = readAttribute(pageNode, "fileName");
            page.FileType = readAttribute(pageNode, "fileType");
            page.FolderName = readAttribute(pageNode, "folderName");
            page.IsActive = ConvertHelper.ToBoolean(readAttribute(pageNode, "isActive"), CultureInfo.InvariantCulture);
            page.Language2 = readAttribute(pageNode, "language2");
            // A missing metaKeywords attribute makes readAttribute return null, which is treated
            // as empty. An empty value gives one empty keyword.
            page.MetaKeywords = (readAttribute(pageNode, "metaKeywords") ?? string.Empty).Split(';');
            page.Name = readAttribute(pageNode, "name");
            page.ObjectID = readAttribute(pageNode, "objectID");
            page.SitemapFlag = ConvertHelper.ToBoolean(readAttribute(pageNode, "sitemapFlag"), CultureInfo.InvariantCulture);
            page.TargetNoFollow = ConvertHelper.ToBoolean(readAttribute(pageNode, "targetNoFollow"), CultureInfo.InvariantCulture);
            page.TargetUrl = readAttribute(pageNode, "targetUrl");
            page.TargetTarget = readAttribute(pageNode, "targetTarget");
            page.TemplateFile = readAttribute(pageNode, "templateFile");
            page.Title = readAttribute(pageNode, "title");
            page.Type = pageType;
            page.OrderPosition = ConvertHelper.ToInt32(readAttribute(pageNode, "orderPosition"), CultureInfo.InvariantCulture);
            page.IsVisible = ConvertHelper.ToBoolean(readAttribute(pageNode, "isVisible"), CultureInfo.InvariantCulture);
            page.HideInTree = ConvertHelper.ToBoolean(readAttribute(pageNode, "hideInTree"), CultureInfo.InvariantCulture);
            page.RootFolderName = readAttribute(pageNode, "rootFolderName");
            // Is 0 for every top-level node. Descendants get the ID of their top-level ancestor
            // (see the recursive call below).
            page.ProjectFolderID = projectFolderID;

            // Bad-URL settings are read only for folders. On plain pages those attributes are
            // ignored even when present.
            WebProjectFolder folderPage = page as WebProjectFolder;
            if (folderPage != null)
            {
                folderPage.BadUrlAddress = readAttribute(pageNode, "badUrlAddress");
                folderPage.BadUrlNoFollow = ConvertHelper.ToBoolean(readAttribute(pageNode, "badUrlNoFollow"));
                folderPage.BadUrlTarget = readAttribute(pageNode, "badUrlTarget");
            }

            // Must run before the recursion, because page.ID is read for the children's folder ID
            // and the page is their parent.
            page.Store();

            XmlNodeList subPageNodeList = pageNode.SelectNodes("page");
            if (subPageNodeList != null)
            {
                foreach (XmlNode node in subPageNodeList)
                {
                    // The top-level ancestor's ID is passed all the way down. For example, a
                    // top-level folder stored with ID 12 passes 12 to its children. They pass on
                    // the nonzero 12 unchanged, so grandchildren also get 12, not their parent's
                    // ID.
                    importPage(information, page, node, projectFolderID == 0 ? page.ID : projectFolderID);
                }
            }

            XmlNodeList paragraphNodeList = pageNode.SelectNodes("paragraph");
            if (paragraphNodeList != null)
            {
                foreach (XmlNode node in paragraphNodeList)
                {
                    importParagraph(information, page, node);
                }
            }

            // Page attributes are imported after subpages and paragraphs, so a whole subtree is
            // stored before its root's attributes.
            importAttributesForPage(information, page, pageNode);
        }
        
        /// <summary>
        /// Creates and stores one paragraph on the given page, then imports its column nodes. The
        /// paragraph is stored first because each column refers to it.
        /// </summary>
        private void importParagraph(ContentImportInformation information, WebPage page, XmlNode paragraphNode)
        {
            checkThrowCancel(information.Cancelable);

            WebParagraph paragraph = new WebParagraph(_project)
            {
                OrderPosition = ConvertHelper.ToInt32(readAttribute(paragraphNode, "orderPosition"), CultureInfo.InvariantCulture),
                AreaName = readAttribute(paragraphNode, "areaName"),
                Page = page
            };
            paragraph.Store();

            XmlNodeList columnNodeList = paragraphNode.SelectNodes("column");
            if (columnNodeList != null)
            {
                foreach (XmlNode node in columnNodeList)
                {
                    importColumn(information, paragraph, node);
                }
            }
        }
        
        private void importColumn(ContentImportInformation information, WebParagraph paragraph, XmlNode columnNode)
        {
            checkThrowCancel(information.Cancelable);

            // The column takes its page from the paragraph, so items below it are built on the
            // same page without passing the page down.
            WebParagraphColumn column = new WebParagraphColumn(_project)
            {
                OrderPosition = ConvertHelper.ToInt32(readAttribute(columnNode, "orderPosition"), CultureInfo.InvariantCulture),
                AreaName = readAttribute(columnNode, "areaName"),
                Paragraph = paragraph,
                Page = paragraph.Page
            };
            // Stored before items are imported because each item copies column.ID and
            // column.ParagraphID.
            column.Store();

            XmlNodeList pageItemNodeList = columnNode.SelectNodes("pageItem");
            if (pageItemNodeList != null)
            {
                foreach (XmlNode node in pageItemNodeList)
                {
                    importArticle(information, column, node);
                }
            }
        }
        
        /// <summary>
        /// Deletes every attribute the attribute manager returns, then imports each top-level
        /// attribute node with no page, which makes it project-wide.
        /// </summary>
        private void importAttributesForGlobal(ContentImportInformation information, XmlDocument doc)
        {
            checkThrowCancel(information.Cancelable);

            // Delete old attributes
            WebAttributeCollection attributeCollection = _project.AttributeManager.GetAttributes();
            foreach (WebAttribute attribute in attributeCollection)
            {
                attribute.Delete();
            }

            // Import attributes
            XmlNodeList attributeNodeList = doc.SelectNodes("/branch/attribute");
            if (attributeNodeList != null)
            {
                foreach (XmlNode node in attributeNodeList)
                {
                    importAttribute(information, null, node);
                }
            }
        }

        /// <summary>
        /// Imports only the direct attribute children of this page node. Nested subpages handle
        /// their own attributes in their own importPage call.
        /// </summary>
        private void importAttributesForPage(ContentImportInformation information, WebPage page, XmlNode pageNode)
        {
            checkThrowCancel(information.Cancelable);

            XmlNodeList attributeNodeList = pageNode.SelectNodes("attribute");
            if (attributeNodeList != null)
            {
                foreach (XmlNode node in attributeNodeList)
                {
                    importAttribute(information, page, node);
                }
            }
        }

        /// <summary>
        /// Builds one attribute, bound to the project when page is null and otherwise bound to the
        /// page, fills it from the node and stores it.
        /// </summary>
        private void importAttribute(ContentImportInformation information, WebPage page, XmlNode attributeNode)
        {
            checkThrowCancel(information.Cancelable);

            WebAttribute attribute = page == null ? 
                new WebAttribute(_project) :
                new WebAttribute(page);
            attribute.CategoryName = readAttribute(attributeNode, "categoryName");
            attribute.Entail = ConvertHelper.ToBoolean(readAttribute(attributeNode, "entail"), CultureInfo.InvariantCulture);
            attribute.Name = readAttribute(attributeNode, "name");
            attribute.UIName = readAttribute(attributeNode, "uiName");
            attribute.Value = readChildNode(attributeNode, "value");

            // Without a fieldStyle child the attribute keeps its default field style.
            string fieldStyleXml = readChildNode(attributeNode, "fieldStyle");
            if (!string.IsNullOrEmpty(fieldStyleXml))
            {
                XmlDocument fieldStyleDoc = new XmlDocument();
                fieldStyleDoc.XmlResolver = null;
                fieldStyleDoc.LoadXml(fieldStyleXml);
                attribute.FieldStyle.LoadFromXml(fieldStyleDoc);
            }

            attribute.Store();
        }

        /// <summary>
        /// Creates one page item on the column's page. Only the Article type yields a WebArticle,
        /// and every other parsed type falls through to a WebDatabase. The item is tied to its
        /// column and paragraph by ID, filled from the node's attributes and stored.
        /// </summary>
        private static void importArticle(ContentImportInformation information, WebParagraphColumn column, XmlNode pageItemNode)
        {
            checkThrowCancel(information.Cancelable);

            PageItemType pageItemType = ConvertHelper.ToEnum<PageItemType>(readAttribute(pageItemNode, "type"));
            WebPageItem pageItem;
            switch (pageItemType)
            {
                case PageItemType.Article:
                    pageItem = new WebArticle(column.Page);
                    break;
                default:
                    pageItem = new WebDatabase(column.Page);
                    break;
            }
            pageItem.ParagraphColumnID = column.ID;
            pageItem.ParagraphID = column.ParagraphID;
            pageItem.Name = readAttribute(pageItemNode, "name");
            pageItem.ActiveBegin = ConvertHelper.ToDateTime(readAttribute(pageItemNode, "activeBegin"), CultureInfo.InvariantCulture);
            pageItem.ActiveEnd = ConvertHelper.ToDateTime(readAttribute(pageItemNode, "activeEnd"), CultureInfo.InvariantCulture);
            pageItem.AlwaysBuild = ConvertHelper.ToBoolean(readAttribute(pageItemNode, "alwaysBuild"), CultureInfo.InvariantCulture);
            pageItem.AreaName = readAttribute(pageItemNode, "areaName");
            pageItem.IsActive = ConvertHelper.ToBoolean(readAttribute(pageItemNode, "isActive"), CultureInfo.InvariantCulture);
            pageItem.DontCache = ConvertHelper.ToBoolean(readAttribute(pageItemNode, "dontCache"), CultureInfo.InvariantCulture);
            pageItem.ObjectID = readAttribute(pageItemNode, "objectID");
            pageItem.RssFlag = ConvertHelper.ToBoolean(readAttribute(pageItemNode, "rssFlag"), CultureInfo.InvariantCulture);
            pageItem.StyleName = readAttribute(pageItemNode, "styleName");
            pageItem.MetaInfo = ConvertHelper.ToEnum<PageItemMetaInfo>(readAttribute(pageItemNode, "metaInfo"));
            pageItem.OrderPosition = ConvertHelper.ToInt32(readAttribute(pageItemNode, "orderPosition"), CultureInfo.InvariantCulture);

            // Excerpt, item template and value children apply only to articles. On database items
            // those parts of the node are ignored.
            WebArticle article = pageItem as WebArticle;
            if (article != null)
            {
                article.Excerpt = readChildNode(pageItemNode, "excerpt");
                article.ItemTemplateName = readAttribute(pageItemNode, "itemTemplateName");
                // Only direct value children are read here. Values inside dynamicSettings are
                // picked up separately below.
                XmlNodeList valueNodeList = pageItemNode.SelectNodes("value");
                if (valueNodeList != null)
                {
                    foreach (XmlNode node in valueNodeList)
                    {
                        string name = readAttribute(node, "name");
                        string value = node.InnerText;
                        article.Values[name] = value;
                    }
                }
            }

            // The relative path matches value elements under any direct dynamicSettings child, for
            // both item kinds. Each is assigned by its name attribute, in document order.
            XmlNodeList dynSettingNodeList = pageItemNode.SelectNodes("dynamicSettings/value");
            if (dynSettingNodeList != null)
            {
                foreach (XmlNode node in dynSettingNodeList)
                {
                    string name = readAttribute(node, "name");
                    string value = node.InnerText;
                    pageItem.DynamicSettings[name] = value;
                }
            }

            pageItem.Store();
        }
        
        /// <summary>
        /// Imports every top-level image node. Unlike pages and forms, existing image assets are
        /// not removed first.
        /// </summary>
        private void importImages(ContentImportInformation information, XmlDocument doc)
        {
            XmlNodeList imageNodeList = doc.SelectNodes("/branch/image");
            if (imageNodeList != null)
            {
                foreach (XmlNode node in imageNodeList)
                {
                    importImage(information, node);
                }
            }
        }
        
        private void importForms(ContentImportInformation information, XmlDocument doc)
        {
            XmlNodeList formNodeList = doc.SelectNodes("/branch/form");
            // When the file has no form nodes, this whole block is skipped, so the project's
            // current forms survive the import.
            if (formNodeList != null && formNodeList.Count > 0)
            {
                WebFormAssetCollection oldForms = _project.AssetManager.GetAllFormAssets();
                foreach (WebFormAsset form in oldForms)
                {
                    form.Delete();
                }

                foreach (XmlNode node in formNodeList)
                {
                    importForm(information, node);
                }
            }
        }
        
        /// <summary>
        /// Builds one form asset from the node's attributes, adds one element per direct element
        /// child, and stores the form once all elements are attached.
        /// </summary>
        private void importForm(ContentImportInformation information, XmlNode formNode)
        {
            checkThrowCancel(information.Cancelable);

            WebFormAsset asset = new WebFormAsset(_project)
            {
                Category = checkGetCreateAssetCategory(readAttribute(formNode, "categoryName"), AssetType.Form),
                ActionUrl = readAttribute(formNode, "actionUrl"),
                UICategoryName = readAttribute(formNode, "uiCategoryName"),
                Description = readAttribute(formNode, "description"),
                EMailAddress = readAttribute(formNode, "emailAddress"),
                EMailSubject = readAttribute(formNode, "emailSubject"),
                ErrorPageUrl = readAttribute(formNode, "errorPageUrl"),
                ErrorPageUrlNoFollow = ConvertHelper.ToBoolean(readAttribute(formNode, "errorPageUrlNoFollow")),
                ErrorPageUrlTarget = readAttribute(formNode, "errorPageUrlTarget"),
                SuccessPageUrl = readAttribute(formNode, "successPageUrl"),
                SuccessPageUrlNoFollow = ConvertHelper.ToBoolean(readAttribute(formNode, "successPageUrlNoFollow")),
                SuccessPageUrlTarget = readAttribute(formNode, "successPageUrlTarget"),
                Name = readAttribute(formNode, "name"),
                GridTemplateName = readAttribute(formNode, "gridTemplateName"),
                OrderPosition = ConvertHelper.ToInt32(readAttribute(formNode, "orderPosition")),
                ObjectID = readAttribute(formNode, "objectID")
            };

            XmlNodeList wedgeEleNodes = formNode.SelectNodes("element");
            if (wedgeEleNodes != null)
            {
                foreach (XmlNode node in wedgeEleNodes)
                {
                    WebFormAssetElement ele = new WebFormAssetElement(asset);
                    // Each element reads its own values straight from its XML node.
                    ele.LoadValues(node);

                    asset.AddElement(ele);
                }
            }

            asset.Store();
        }

        /// <summary>
        /// Creates an image asset, writes any embedded image bytes into the project's media
        /// folders, and stores the asset. The two visual output file names are set from attributes
        /// whether or not any data is present.
        /// </summary>
        private void importImage(ContentImportInformation information, XmlNode imageNode)
        {
            checkThrowCancel(information.Cancelable);

            WebImageAsset asset = new WebImageAsset(_project)
            {
                Category = checkGetCreateAssetCategory(readAttribute(imageNode, "categoryName"), AssetType.Image),
                IsNotDeletable = ConvertHelper.ToBoolean(readAttribute(imageNode, "isNotDeletable"), CultureInfo.InvariantCulture)
            };
            asset.SetVisualOutputFileName(ImageFileVersion.ContentCopy, readAttribute(imageNode, "visualOutputFileName-contentCopy"));
            asset.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, readAttribute(imageNode, "visualOutputFileName-workingCopy"));

            asset.ObjectID = readAttribute(imageNode, "objectID");
            asset.OrderPosition = ConvertHelper.ToInt32(readAttribute(imageNode, "orderPosition"), CultureInfo.InvariantCulture);
            asset.UICategoryName = readAttribute(imageNode, "uiCategoryName");
            asset.Description = readChildNode(imageNode, "description");

            // The original file is written only when a non-empty data-original child exists. Its
            // text is Base64, and invalid Base64 makes FromBase64String throw FormatException
            // before the asset is stored.
            string data = readChildNode(imageNode, "data-original");
            if (!string.IsNullOrEmpty(data))
            {
                string folderPath = readAttribute(imageNode, "folderPath-original");
                string fileName = readAttribute(imageNode, "fileName-original");
                string file = combineInsideFolder(
                    _project.SettingsGeneral.MediaOriginalImagesFolder.FullName, 
                    folderPath, 
                    fileName);
                string dir = ZL.ZlpPathHelper.GetDirectoryPathNameFromFilePath(file);
                // Missing folders on the path are created first so that the write can succeed for
                // nested folder paths.
                if (dir != null && !ZL.ZlpIOHelper.DirectoryExists(dir))
                {
                    ZL.ZlpIOHelper.CreateDirectory(dir);
                }
                ZL.ZlpIOHelper.WriteAllBytes(file, Convert.FromBase64String(data));
                // Only the file name is recorded on the asset. The folder path is used just to
                // place the bytes on disk.
                asset.SetFileName(ImageFileVersion.Original, fileName);
            }

            // Same steps as for the original, against the working-copy media folder and the
            // workingCopy attributes.
            data = readChildNode(imageNode, "data-workingCopy");
            if (!string.IsNullOrEmpty(data))
            {
                string folderPath = readAttribute(imageNode, "folderPath-workingCopy");
                string fileName = readAttribute(imageNode, "fileName-workingCopy");
                string file = combineInsideFolder(
                    _project.SettingsGeneral.MediaWorkingCopyImagesFolder.FullName, 
                    folderPath, 
                    fileName);
                string dir = ZL.ZlpPathHelper.GetDirectoryPathNameFromFilePath(file);
                if (dir != null && !ZL.ZlpIOHelper.DirectoryExists(dir))
                {
                    ZL.ZlpIOHelper.CreateDirectory(dir);
                }
                ZL.ZlpIOHelper.WriteAllBytes(file, Convert.FromBase64String(data));
                asset.SetFileName(ImageFileVersion.WorkingCopy, fileName);
            }

            // The asset is stored only after both files are written, so a failed write or decode
            // leaves no stored asset for this node.
            asset.Store();
            _importedImages.Add(asset);
        }

        /// <summary>
        /// Returns the full path of folderPath and fileName under baseFolder, and throws when the
        /// resolved path leaves baseFolder. For example, with base C:\Media\Orig, folder "a" and
        /// file "x.png", the result C:\Media\Orig\a\x.png starts with C:\Media\Orig\ and is
        /// returned. Folder ".." resolves to C:\Media\x.png and throws.
        /// </summary>
        private static string combineInsideFolder(string baseFolder, string folderPath, string fileName)
        {
            // Trailing separators are trimmed and exactly one backslash is appended, so a sibling
            // such as C:\Media\Orig2\x.png does not match the prefix C:\Media\Orig\. The match
            // ignores case.
            string basePath = ZL.ZlpPathHelper.GetFullPath(baseFolder).TrimEnd('\\', '/') + "\\";
            string file = ZL.ZlpPathHelper.GetFullPath(ZL.ZlpPathHelper.Combine(baseFolder, folderPath, fileName));
            if (!file.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The image path lies outside of the media folder.", "fileName");
            }
            return file;
        }

        /// <summary>
        /// Returns the first category of the given type whose name matches without regard to case.
        /// When none matches, it creates and stores a new one, which is how repeated names in the
        /// file share a single category.
        /// </summary>
        private WebAssetCategory checkGetCreateAssetCategory(string categoryName, AssetType type)
        {
            // The full category list is fetched on every call, with no caching, so each imported
            // image and form costs one lookup.
            var categories = _project.AssetManager.GetAllAssetCategories();
            foreach (var category in categories)
            {
                if (category.Type == type &&
                    string.Compare(categoryName, category.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return category;
                }
            }

            WebAssetCategory wopImageCategory = new WebAssetCategory(_project)
            {
                Type = type,
                Name = categoryName
            };
            wopImageCategory.Store();

            return wopImageCategory;
        }

        /// <summary>
        /// Returns the named attribute's value, or null when the node has no attributes collection
        /// or lacks that attribute. A node without an owner document, such as an XmlDocument
        /// itself, throws instead.
        /// </summary>
        private static string readAttribute(XmlNode node, string name)
        {
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException("node");
            }

            if (node.Attributes == null)
            {
                return null;
            }

            XmlNode attribNode = node.Attributes.GetNamedItem(name);
            if (attribNode != null)
            {
                return attribNode.Value;
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// Returns the InnerText of the first direct child whose name equals the given name exactly
        /// (case-sensitive), or null when there is none. Deeper descendants are not searched.
        /// </summary>
        private static string readChildNode(XmlNode node, string name)
        {
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException("node");
            }

            return node.ChildNodes.Cast<XmlNode>().Where(childNode => childNode.Name == name).
                Select(childNode => childNode.InnerText).FirstOrDefault();
        }
        
        /// <summary>
        /// Every per-node import calls this first, so the cancelable is checked once for each page,
        /// paragraph, column, item, attribute, form and image.
        /// </summary>
        private static void checkThrowCancel(Cancelable cancelable)
        {
            CancelHelper.CheckThrowCancel(cancelable, null);
        }
    }
}
