/*
 * Rebuilds a web project's content from one XML export file whose root element is "branch". Import
 * parses the whole file first, then runs four passes in a fixed order: images and forms, then the
 * page tree, then project-wide attributes. The page pass builds parents before children: each page
 * is stored before its sub-pages, paragraphs and attributes, and each paragraph before its columns
 * and their page items, so every child can take its parent's stored ID. Existing pages, project
 * folders, global attributes and forms are deleted before their replacements are created; images
 * are only added. Cancellation is checked before each node, and nothing already stored is rolled
 * back.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ContentImportExport {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using CommonInterfaces;
    using Rendering.Flavoring;
    using Webbing.Assets;
    using Webbing.Assets.Forms;
    using Webbing.Assets.Images;
    using Webbing.Attributes;
    using Webbing.Base;
    using Webbing.PageItems.Articles;
    using Webbing.PageItems.Common;
    using Webbing.PageItems.Databases;
    using Webbing.Pages;
    using Webbing.Paragraphs;
    using Webbing.Projects;
    using ZetaLongPaths;
    using ZetaLongPaths.Native;
    using Ralvenor.VoyagerLibrary.Common;
    using Ralvenor.VoyagerLibrary.Common.IO;

    /// <summary>
    /// 	Representation of a ContentImportController.
    /// </summary>
    public class ContentImportController {
        #region Fields (2) 

        /// <summary>
        /// Every image asset created during this controller's lifetime is added here after it is
        /// stored, so the collection grows across repeated Import calls on the same instance.
        /// </summary>
        private readonly WebImageAssetCollection _importedImages =
            new WebImageAssetCollection();
        /// <summary>
        /// Target project for every manager lookup, delete and new object in the import.
        /// </summary>
        private readonly WebProject _project;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// 	Initializes a new instance of the <see cref="ContentImportController" /> class.
        /// </summary>
        /// <param name="project">The project.</param> 
        public ContentImportController(WebProject project) {
            _project = project;
        }

        #endregion Constructors 

        #region Methods (17) 

        // Public Methods (1) 

        /// <summary>
        /// 	Imports the specified information.
        /// </summary>
        /// <param name="information">The information.</param>
        /// <returns></returns>
        public ContentImportResult Import(ContentImportInformation information) {
            // The result carries only the imported file; the counts and contents of the import are
            // not recorded on it.
            var ret = new ContentImportResult();

            var doc = new XmlDocument();
            // The file is parsed before any pass runs, so malformed XML throws here and leaves the
            // project untouched.
            doc.Load(information.SourceFilePath);

            // Images and forms are imported before pages, and the project-wide attributes last.
            importImages(information, doc);
            importForms(information, doc);

            importPages(information, doc);
            importAttributesForGlobal(information, doc);

            ret.ImportedFile = new ContentFile(information.SourceFilePath);
            return ret;
        }

        // Private Methods (16) 

        private void importPages(ContentImportInformation information, XmlNode doc) {
            // Inactive and invisible folders are included, so the wipe below reaches every project
            // folder the manager returns.
            WebProjectFolderCollection projectFolders =
                _project.PageManager.GetAllProjectFolders(
                    PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);
            foreach (WebProjectFolder projectFolder in projectFolders) {
                // Pages are fetched deep (the whole subtree), including inactive and dirty ones,
                // and deleted before their folder.
                WebPageCollection pages = _project.PageManager.GetAllProjectFolderPagesDeep(projectFolder.ID,
                    PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveDirtyMode.DirtyAndClean,
                    StoreInformation.All);
                foreach (WebPage page in pages) {
                    page.Delete();
                }
                projectFolder.Delete();
            }

            // Only top-level page elements are imported here; nested ones are reached by recursion
            // in importPage.
            XmlNodeList pageNodes = doc.SelectNodes("/branch/page");
            if (pageNodes != null) {
                foreach (XmlNode pageNode in pageNodes) {
                    // Root pages start with no parent and folder ID 0, which tells importPage that
                    // no enclosing project folder exists yet.
                    importPage(information, null, pageNode, 0);
                }
            }
        }

        private void importPage(ContentImportInformation information, WebPage parentPage, XmlNode pageNode,
            int projectFolderID) {
            // Checked once per page node, before anything for that node is built, so a cancel
            // leaves earlier pages stored.
            checkThrowCancel(information.Cancelable);

            // Only Page and ProjectFolder are accepted; any other parsed value throws before the
            // node is stored.
            var type = ConvertHelper.ToEnum<PageType>(readAttribute(pageNode, "type"));
            WebPage page;
            switch (type) {
                case PageType.Page:
                    // A page with a parent is built from that parent, and a root page from the
                    // project's page manager.
                    page = parentPage == null
                               ? new WebPage(_project.PageManager)
                               : new WebPage(parentPage);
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
            // If the metaKeywords attribute is missing, readAttribute returns null and it is
            // treated as empty. An empty attribute gives a single empty keyword.
            page.MetaKeywords = (readAttribute(pageNode, "metaKeywords") ?? string.Empty).Split(';');
            page.Name = readAttribute(pageNode, "name");
            page.ObjectID = readAttribute(pageNode, "objectID");
            page.SitemapFlag = ConvertHelper.ToBoolean(readAttribute(pageNode, "sitemapFlag"), CultureInfo.InvariantCulture);
            page.TargetNoFollow = ConvertHelper.ToBoolean(readAttribute(pageNode, "targetNoFollow"), CultureInfo.InvariantCulture);
            page.TargetUrl = readAttribute(pageNode, "targetUrl");
            page.TargetTarget = readAttribute(pageNode, "targetTarget");
            page.TemplateFile = readAttribute(pageNode, "templateFile");
            page.Title = readAttribute(pageNode, "title");
            page.Type = type;
            page.OrderPosition = ConvertHelper.ToInt32(readAttribute(pageNode, "orderPosition"), CultureInfo.InvariantCulture);
            page.IsVisible = ConvertHelper.ToBoolean(readAttribute(pageNode, "isVisible"), CultureInfo.InvariantCulture);
            page.HideInTree = ConvertHelper.ToBoolean(readAttribute(pageNode, "hideInTree"), CultureInfo.InvariantCulture);
            page.RootFolderName = readAttribute(pageNode, "rootFolderName");

            // The folder ID comes from the caller, not from the XML, so the file cannot move a
            // page into another folder.
            page.ProjectFolderID = projectFolderID;
            var projectFolder = page as WebProjectFolder;
            if (projectFolder != null) {
                projectFolder.BadUrlAddress = readAttribute(pageNode, "badUrlAddress");
                // These three properties exist only on project folders, so ordinary pages skip
                // them.
                projectFolder.BadUrlNoFollow = ConvertHelper.ToBoolean(readAttribute(pageNode, "badUrlNoFollow"));
                projectFolder.BadUrlTarget = readAttribute(pageNode, "badUrlTarget");
            }

            // Stored before its children so that page.ID is set when the sub-pages below need it.
            page.Store();

            XmlNodeList subPageNodes = pageNode.SelectNodes("page");
            if (subPageNodes != null) {
                foreach (XmlNode subPageNode in subPageNodes) {
                    // The first level under a root takes the root's new ID as its folder; deeper
                    // levels inherit it. Example: a root stored with ID 7 passes 7 to its
                    // children, and a child stored as ID 12 still passes 7 to its own children.
                    importPage(information, page, subPageNode, projectFolderID == 0 ? page.ID : projectFolderID);
                }
            }

            // Paragraphs are imported after the whole sub-page subtree, and the page's attributes
            // after its paragraphs.
            XmlNodeList paragraphNodes = pageNode.SelectNodes("paragraph");
            if (paragraphNodes != null) {
                foreach (XmlNode paragraphNode in paragraphNodes) {
                    importParagraph(information, page, paragraphNode);
                }
            }

            importAttributesForPage(information, page, pageNode);
        }

        private void importParagraph(ContentImportInformation information, WebPage page, XmlNode paragraphNode) {
            checkThrowCancel(information.Cancelable);

            // Bound to the stored page; stored at once so that its columns can reference it.
            var paragraph = new WebParagraph(_project) {
                OrderPosition = ConvertHelper.ToInt32(readAttribute(paragraphNode, "orderPosition"), CultureInfo.InvariantCulture),
                AreaName = readAttribute(paragraphNode, "areaName"),
                Page = page
            };
            paragraph.Store();

            XmlNodeList columnNodes = paragraphNode.SelectNodes("column");
            if (columnNodes != null) {
                foreach (XmlNode columnNode in columnNodes) {
                    importColumn(information, paragraph, columnNode);
                }
            }
        }

        private void importColumn(ContentImportInformation information, WebParagraph paragraph, XmlNode columnNode) {
            checkThrowCancel(information.Cancelable);

            // The column copies the paragraph's page so that page items can be created from
            // column.Page.
            var column = new WebParagraphColumn(_project) {
                OrderPosition = ConvertHelper.ToInt32(readAttribute(columnNode, "orderPosition"), CultureInfo.InvariantCulture),
                AreaName = readAttribute(columnNode, "areaName"),
                Paragraph = paragraph,
                Page = paragraph.Page
            };
            column.Store();

            // Child elements are named pageItem, and each becomes an article or a database item in
            // importArticle.
            XmlNodeList articleNodes = columnNode.SelectNodes("pageItem");
            if (articleNodes != null) {
                foreach (XmlNode articleNode in articleNodes) {
                    importArticle(information, column, articleNode);
                }
            }
        }

        private void importAttributesForGlobal(ContentImportInformation information, XmlDocument doc) {
            checkThrowCancel(information.Cancelable);

            // Every attribute the manager returns is deleted before the file's project-wide
            // attributes are created.
            WebAttributeCollection allAttributes = _project.AttributeManager.GetAttributes();
            foreach (WebAttribute attribute in allAttributes) {
                attribute.Delete();
            }

            // A null page makes importAttribute create project-level attributes.
            XmlNodeList attributeNodes = doc.SelectNodes("/branch/attribute");
            if (attributeNodes != null) {
                foreach (XmlNode attributeNode in attributeNodes) {
                    importAttribute(information, null, attributeNode);
                }
            }
        }

        private void importAttributesForPage(ContentImportInformation information, WebPage page, XmlNode pageNode) {
            checkThrowCancel(information.Cancelable);

            // Only direct attribute children of this page node are read; nested pages handle their
            // own.
            XmlNodeList attributeNodes = pageNode.SelectNodes("attribute");
            if (attributeNodes != null) {
                foreach (XmlNode attributeNode in attributeNodes) {
                    importAttribute(information, page, attributeNode);
                }
            }
        }

        private void importAttribute(ContentImportInformation information, WebPage page, XmlNode attributeNode) {
            checkThrowCancel(information.Cancelable);

            // The owner decides the constructor: the project for global attributes, the page
            // otherwise.
            var attribute = page == null
                                ? new WebAttribute(_project)
                                : new WebAttribute(page);

            attribute.CategoryName = readAttribute(attributeNode, "categoryName");
            attribute.Entail = ConvertHelper.ToBoolean(readAttribute(attributeNode, "entail"), CultureInfo.InvariantCulture);
            attribute.Name = readAttribute(attributeNode, "name");
            attribute.UIName = readAttribute(attributeNode, "uiName");
            // The value is read as the inner text of a child element, not as an XML attribute, so
            // it may span lines.
            attribute.Value = readChildNode(attributeNode, "value");

            // Without a fieldStyle child the attribute keeps its default field style.
            string fieldStyleXml = readChildNode(attributeNode, "fieldStyle");
            if (!string.IsNullOrEmpty(fieldStyleXml)) {
                var fieldStyleDoc = new XmlDocument();
                // The child's inner text is parsed as a second XML document, so the file must hold
                // the style markup as escaped text or CDATA; malformed text throws XmlException
                // here, before the attribute is stored.
                fieldStyleDoc.LoadXml(fieldStyleXml);
                attribute.FieldStyle.LoadFromXml(fieldStyleDoc);
            }

            attribute.Store();
        }

        private static void importArticle(ContentImportInformation information, WebParagraphColumn column,
            XmlNode pageItemNode) {
            checkThrowCancel(information.Cancelable);

            // Article builds an article, and every other parsed type falls through to a database
            // item.
            var type = ConvertHelper.ToEnum<PageItemType>(readAttribute(pageItemNode, "type"));
            WebPageItem item;
            switch (type) {
                case PageItemType.Article:
                    item = new WebArticle(column.Page);
                    break;
                default:
                    item = new WebDatabase(column.Page);
                    break;
            }
            // Both the column and paragraph IDs come from the stored column, which is why columns
            // are stored before their items.
            item.ParagraphColumnID = column.ID;
            item.ParagraphID = column.ParagraphID;

            item.Name = readAttribute(pageItemNode, "name");
            item.ActiveBegin = ConvertHelper.ToDateTime(readAttribute(pageItemNode, "activeBegin"), CultureInfo.InvariantCulture);
            item.ActiveEnd = ConvertHelper.ToDateTime(readAttribute(pageItemNode, "activeEnd"), CultureInfo.InvariantCulture);
            item.AlwaysBuild = ConvertHelper.ToBoolean(readAttribute(pageItemNode, "alwaysBuild"), CultureInfo.InvariantCulture);
            item.AreaName = readAttribute(pageItemNode, "areaName");
            item.IsActive = ConvertHelper.ToBoolean(readAttribute(pageItemNode, "isActive"), CultureInfo.InvariantCulture);
            item.DontCache = ConvertHelper.ToBoolean(readAttribute(pageItemNode, "dontCache"), CultureInfo.InvariantCulture);
            item.ObjectID = readAttribute(pageItemNode, "objectID");
            item.RssFlag = ConvertHelper.ToBoolean(readAttribute(pageItemNode, "rssFlag"), CultureInfo.InvariantCulture);
            item.StyleName = readAttribute(pageItemNode, "styleName");
            item.MetaInfo = ConvertHelper.ToEnum<PageItemMetaInfo>(readAttribute(pageItemNode, "metaInfo"));
            item.OrderPosition = ConvertHelper.ToInt32(readAttribute(pageItemNode, "orderPosition"), CultureInfo.InvariantCulture);

            var article = item as WebArticle;
            if (article != null) {
                article.Excerpt = readChildNode(pageItemNode, "excerpt");
                article.ItemTemplateName = readAttribute(pageItemNode, "itemTemplateName");

                // Article content values are name/value pairs; a later value element with the same
                // name is assigned over the earlier one.
                XmlNodeList valueNodes = pageItemNode.SelectNodes("value");
                if (valueNodes != null) {
                    foreach (XmlNode valueNode in valueNodes) {
                        string nameString = readAttribute(valueNode, "name");
                        string valueString = valueNode.InnerText;
                        article.Values[nameString] = valueString;
                    }
                }
            }

            // Dynamic settings are read for both articles and database items, from value elements
            // under a dynamicSettings child.
            XmlNodeList valueNodes2 = pageItemNode.SelectNodes("dynamicSettings/value");
            if (valueNodes2 != null) {
                foreach (XmlNode valueNode in valueNodes2) {
                    string nameString = readAttribute(valueNode, "name");
                    string valueString = valueNode.InnerText;
                    item.DynamicSettings[nameString] = valueString;
                }
            }

            // Stored after all values and settings are set, so one store writes the complete item.
            item.Store();
        }

        private void importImages(ContentImportInformation information, XmlDocument doc) {
            // Unlike forms and pages, existing images are not deleted, so importing the same file
            // twice adds the images again.
            XmlNodeList imageNodes = doc.SelectNodes("/branch/image");
            if (imageNodes != null) {
                foreach (XmlNode imageNode in imageNodes) {
                    importImage(information, imageNode);
                }
            }
        }

        private void importForms(ContentImportInformation information, XmlDocument doc) {
            XmlNodeList formNodes = doc.SelectNodes("/branch/form");
            if (formNodes != null) {
                // The existing forms are deleted inside the null check, just before the
                // replacements are created.
                WebFormAssetCollection formAssets = _project.AssetManager.GetAllFormAssets();
                foreach (WebFormAsset formAsset in formAssets) {
                    formAsset.Delete();
                }

                foreach (XmlNode formNode in formNodes) {
                    importForm(information, formNode);
                }
            }
        }

        private void importForm(ContentImportInformation information, XmlNode formNode) {
            checkThrowCancel(information.Cancelable);

            var formAsset = new WebFormAsset(_project);
            // Categories are looked up or created per form, so forms that share a category name
            // share one category.
            formAsset.Category = checkGetCreateAssetCategory(readAttribute(formNode, "categoryName"), AssetType.Form);
            formAsset.ActionUrl = readAttribute(formNode, "actionUrl");
            formAsset.UICategoryName = readAttribute(formNode, "uiCategoryName");

            formAsset.Description = readAttribute(formNode, "description");
            formAsset.EMailAddress = readAttribute(formNode, "emailAddress");
            formAsset.EMailSubject = readAttribute(formNode, "emailSubject");
            formAsset.ErrorPageUrl = readAttribute(formNode, "errorPageUrl");
            // These two booleans and the order position are converted without the invariant
            // culture that the other passes use.
            formAsset.ErrorPageUrlNoFollow = ConvertHelper.ToBoolean(readAttribute(formNode, "errorPageUrlNoFollow"));
            formAsset.ErrorPageUrlTarget = readAttribute(formNode, "errorPageUrlTarget");
            formAsset.SuccessPageUrl = readAttribute(formNode, "successPageUrl");
            formAsset.SuccessPageUrlNoFollow = ConvertHelper.ToBoolean(readAttribute(formNode, "successPageUrlNoFollow"));
            formAsset.SuccessPageUrlTarget = readAttribute(formNode, "successPageUrlTarget");
            formAsset.Name = readAttribute(formNode, "name");
            formAsset.GridTemplateName = readAttribute(formNode, "gridTemplateName");

            formAsset.OrderPosition = ConvertHelper.ToInt32(readAttribute(formNode, "orderPosition"));
            formAsset.ObjectID = readAttribute(formNode, "objectID");

            XmlNodeList elementNodes = formNode.SelectNodes("element");
            if (elementNodes != null) {
                foreach (XmlNode elementNode in elementNodes) {
                    // Each element reads its own values from its XML node and is attached to the
                    // form before the form is stored.
                    var element = new WebFormAssetElement(formAsset);
                    element.LoadValues(elementNode);
                    formAsset.AddElement(element);
                }
            }

            formAsset.Store();
        }

        private void importImage(ContentImportInformation information, XmlNode imageNode) {
            checkThrowCancel(information.Cancelable);

            var imageAsset = new WebImageAsset(_project);
            // Image categories are matched only among image-type categories, so a form category
            // with the same name is not reused.
            imageAsset.Category = checkGetCreateAssetCategory(readAttribute(imageNode, "categoryName"), AssetType.Image);
            imageAsset.IsNotDeletable = ConvertHelper.ToBoolean(readAttribute(imageNode, "isNotDeletable"), CultureInfo.InvariantCulture);

            // Only the output file names are set here; the bytes for these versions are not in the
            // file.
            imageAsset.SetVisualOutputFileName(ImageFileVersion.ContentCopy,
                readAttribute(imageNode, "visualOutputFileName-contentCopy"));
            imageAsset.SetVisualOutputFileName(ImageFileVersion.WorkingCopy,
                readAttribute(imageNode, "visualOutputFileName-workingCopy"));

            imageAsset.ObjectID = readAttribute(imageNode, "objectID");

            imageAsset.OrderPosition = ConvertHelper.ToInt32(readAttribute(imageNode, "orderPosition"), CultureInfo.InvariantCulture);
            imageAsset.UICategoryName = readAttribute(imageNode, "uiCategoryName");

            imageAsset.Description = readChildNode(imageNode, "description");

            // The original image bytes travel as base64 in a child element; an empty or missing
            // child skips writing the file.
            string base64 = readChildNode(imageNode, "data-original");
            if (!string.IsNullOrEmpty(base64)) {
                string folderPath = readAttribute(imageNode, "folderPath-original");
                string fileName = readAttribute(imageNode, "fileName-original");
                // The target path is checked to stay under the original-images media folder before
                // anything is written.
                string filePath = combineInsideFolder(_project.SettingsGeneral.MediaOriginalImagesFolder.FullName,
                    folderPath, fileName);
                string directoryPath = ZlpPathHelper.GetDirectoryPathNameFromFilePath(filePath);
                // Missing directories from folderPath are created first so that the write below
                // does not fail on a new subfolder.
                if (directoryPath != null && !ZlpIOHelper.DirectoryExists(directoryPath)) {
                    ZlpIOHelper.CreateDirectory(directoryPath);
                }
                // Invalid base64 throws FormatException here, after the category may already have
                // been created.
                ZlpIOHelper.WriteAllBytes(filePath, Convert.FromBase64String(base64));
                // The asset records only the file name, not the folder part of the path.
                imageAsset.SetFileName(ImageFileVersion.Original, fileName);
            }

            // Same steps as the original version, aimed at the working-copy media folder and
            // attributes.
            base64 = readChildNode(imageNode, "data-workingCopy");
            if (!string.IsNullOrEmpty(base64)) {
                string folderPath = readAttribute(imageNode, "folderPath-workingCopy");
                string fileName = readAttribute(imageNode, "fileName-workingCopy");
                string filePath = combineInsideFolder(_project.SettingsGeneral.MediaWorkingCopyImagesFolder.FullName,
                    folderPath, fileName);
                string directoryPath = ZlpPathHelper.GetDirectoryPathNameFromFilePath(filePath);
                if (directoryPath != null && !ZlpIOHelper.DirectoryExists(directoryPath)) {
                    ZlpIOHelper.CreateDirectory(directoryPath);
                }
                ZlpIOHelper.WriteAllBytes(filePath, Convert.FromBase64String(base64));
                imageAsset.SetFileName(ImageFileVersion.WorkingCopy, fileName);
            }

            // Stored last, after both files are on disk, so the asset never points to a version
            // that failed to write.
            imageAsset.Store();
            _importedImages.Add(imageAsset);
        }

        private static string combineInsideFolder(string baseFolderPath, string folderPath, string fileName) {
            // The base is made absolute and given exactly one trailing separator, so the prefix
            // test below matches only whole folder names. Example: base "C:\media\orig" becomes
            // "C:\media\orig\", which "C:\media\orig2\a.png" does not start with.
            string basePath = ZlpPathHelper.GetFullPath(baseFolderPath)
                                  .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) +
                              Path.DirectorySeparatorChar;
            // GetFullPath resolves any ".." parts, so a folderPath of "..\..\x" yields a path
            // outside the base and is rejected.
            string filePath = ZlpPathHelper.GetFullPath(ZlpPathHelper.Combine(baseFolderPath, folderPath, fileName));
            // Compared without regard to case, so differences in letter case alone do not cause a
            // rejection.
            if (!filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase)) {
                throw new ArgumentException("The image file path lies outside of the media folder.", "folderPath");
            }
            return filePath;
        }

        /// <summary>
        /// Matches by name case-insensitively, among categories of the given type only. If none
        /// matches, a new one is created and stored, so repeated names reuse the first match.
        /// </summary>
        private WebAssetCategory checkGetCreateAssetCategory(string categoryName, AssetType type) {
            // Every category of every type is scanned, once per imported image or form.
            IEnumerable<WebAssetCategory> categories = _project.AssetManager.GetAllAssetCategories();
            foreach (WebAssetCategory category in categories) {
                if (category.Type == type &&
                    string.Compare(categoryName, category.Name, StringComparison.InvariantCultureIgnoreCase) == 0) {
                    return category;
                }
            }
            // The new category is stored at once, before the asset that uses it, and stays even if
            // that asset later fails.
            var newCategory = new WebAssetCategory(_project) {Type = type, Name = categoryName};
            newCategory.Store();
            return newCategory;
        }

        private static string readAttribute(XmlNode node, string name) {
            // A node without an owner document, such as the XmlDocument itself, is rejected;
            // element nodes always have one.
            if (node.OwnerDocument == null) {
                throw new ArgumentOutOfRangeException("node");
            }
            if (node.Attributes == null) {
                return null;
            }
            // Looked up by exact name; a missing attribute yields null, which callers either store
            // as is or hand to ConvertHelper.
            XmlNode tmpNode = node.Attributes.GetNamedItem(name);
            if (tmpNode != null) {
                return tmpNode.Value;
            }
            return null;
        }

        private static string readChildNode(XmlNode node, string name) {
            if (node.OwnerDocument == null) {
                throw new ArgumentOutOfRangeException("node");
            }
            // Only direct children are searched, by exact case-sensitive name; the first match's
            // inner text is returned, or null if none matches.
            return node.ChildNodes.Cast<XmlNode>().Where(childNode => childNode.Name == name).Select(
                childNode => childNode.InnerText).FirstOrDefault();
        }

        private static void checkThrowCancel(Cancelable cancelable) {
            // Every import step funnels through here with the information's Cancelable and a null
            // second argument.
            CancelHelper.CheckThrowCancel(cancelable, null);
        }

        #endregion Methods 
    }
}
