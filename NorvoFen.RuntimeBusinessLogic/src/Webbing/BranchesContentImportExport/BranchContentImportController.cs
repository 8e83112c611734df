/*
 * Replaces a web project's branch content with what one XML file describes: images first, then the
 * page tree with its paragraphs, columns and articles, then project-wide attributes. Import loads
 * the document and hands it to the three stages in that order. Existing project folders with their
 * pages, and existing attributes, are deleted before being rebuilt, while images are added
 * alongside whatever the project already holds. Page import recurses through nested page elements,
 * passing down the parent page and the owning project folder ID, and each level is stored before
 * its children so they can refer to its ID. Image files written to disk must resolve inside the
 * configured media folders, and cancellation is checked as each element is imported.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport {
	using System;
	using System.Globalization;
	using System.Linq;
	using System.Xml;
	using System.Xml.XPath;
	using CommonInterfaces;
	using Rendering.Flavoring;
	using Webbing.Assets;
	using Webbing.Assets.Images;
	using Webbing.Attributes;
	using Webbing.Pages;
	using Webbing.PageContent.Articles.Core;
	using Webbing.PageContent.Articles.Common;
	using Webbing.PageContent.ParagraphColumns.Core;
	using Webbing.PageContent.Paragraphs.Core;
	using Projects;
	using Base;
	using Ralvenor.VoyagerLibrary.Common;
	using Ralvenor.VoyagerLibrary.Common.IO;
	using Ralvenor.VoyagerLibrary.Logging;
	using System.IO;
	using ZetaLongPaths;

	public class BranchContentImportController {
		private readonly WebProject _project;
		/// <summary>
		/// Receives every image stored by importImage, in document order.
		/// </summary>
		private readonly WebImageAssetCollection _importedImages = new WebImageAssetCollection();


		public BranchContentImportController(WebProject project) {
			this._project = project;
		} // BranchContentImportController


		/// <summary>
		/// Runs the stages as images, pages, then global attributes, with no rollback here. If a
		/// later stage throws, including on cancellation, whatever earlier stages stored stays in
		/// place.
		/// </summary>
		public void Import(BranchContentImportInformation information) {
			var doc = new XmlDocument();
			// With no resolver, Load does not fetch external entities or DTDs that the file refers
			// to.
			doc.XmlResolver = null;
			doc.Load(information.SourceFilePath);
			importImages(information, doc);
			importPages(information, doc);
			importAttributesForGlobal(information, doc);
		} // Import


		/// <summary>
		/// Deletes every project folder, including inactive and invisible ones, with all its pages
		/// whether dirty or clean. Then it imports each top-level /branch/page with no parent page
		/// and project folder ID 0.
		/// </summary>
		private void importPages(BranchContentImportInformation information, XmlNode doc) {
			//--- first delete all existing
			foreach (WebProjectFolder projectFolder in _project.PageManager.GetAllProjectFolders(PageActiveMode.All, PageVisibleMode.All)) {
				// A folder's pages are deleted before the folder itself.
				foreach (var page in _project.PageManager.GetAllProjectFolderPagesDeep(projectFolder.ID, PageActiveMode.All, PageRetrieveDirtyMode.DirtyAndClean, StoreInformation.All))
					page.Delete();
				projectFolder.Delete();
			}
			//--- 
			var xmlPages = doc.SelectNodes("/branch/page");
			if (xmlPages != null)
				foreach (XmlNode pageNode in xmlPages)
					importPage(information, null, pageNode, 0);
		} // importPages

		/// <summary>
		/// The type attribute selects the object to build. Any PageType other than Page or
		/// ProjectFolder throws before anything is stored for this node.
		/// </summary>
		private void importPage(BranchContentImportInformation information, WebPage parentPage, XmlNode pageNode, int projectFolderID) {
			checkThrowCancel(information.Cancelable);
			var pageType = ConvertHelper.ToEnum<PageType>(readAttribute(pageNode, "type"));
			WebPage page;
			switch (pageType) {
				case PageType.Page:
                    // A top-level Page is created against the page manager, and a nested Page is
                    // created from its parent page.
                    page = parentPage == null ? new WebPage(_project.PageManager) : new WebPage(parentPage);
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
			// An absent metaKeywords attribute, for which readAttribute returns null, is treated
			// as empty.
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
			// This is 0 for top-level nodes and the enclosing top-level node's ID below them, as
			// traced at the child loop.
			page.ProjectFolderID = projectFolderID;
			var projectFolder = page as WebProjectFolder;
			if (projectFolder != null) {
				// The bad-URL settings exist only on project folders, so they are read only for
				// that type.
				projectFolder.BadUrlAddress = readAttribute(pageNode, "badUrlAddress");
				projectFolder.BadUrlNoFollow = ConvertHelper.ToBoolean(readAttribute(pageNode, "badUrlNoFollow"));
				projectFolder.BadUrlTarget = readAttribute(pageNode, "badUrlTarget");
			}
			// The store must come before the child, paragraph and attribute imports below, since
			// those take this page and its ID.
			page.Store();
			//--- child-pages
			var childPageNodes = pageNode.SelectNodes("page");
			if (childPageNodes != null)
				foreach (XmlNode childPageNode in childPageNodes)
					importPage(information, page, childPageNode, projectFolderID == 0 ? page.ID : projectFolderID);
			//--- paragraphs
			var paragraphNodes = pageNode.SelectNodes("paragraph");
			if (paragraphNodes != null)
				foreach (XmlNode paragraphNode in paragraphNodes)
					importParagraph(information, page, paragraphNode);
			//--- attributes
			importAttributesForPage(information, page, pageNode);
		} // importPage

		/// <summary>
		/// Builds one paragraph on the given page from its orderPosition and areaName. It stores
		/// the paragraph before importing its column children.
		/// </summary>
		private void importParagraph(BranchContentImportInformation information, WebPage page, XmlNode paragraphNode) {
			checkThrowCancel(information.Cancelable);
			var paragraph1 = new WebParagraph(this._project) {
				OrderPosition = ConvertHelper.ToInt32(readAttribute(paragraphNode, "orderPosition"), CultureInfo.InvariantCulture),
				AreaName = readAttribute(paragraphNode, "areaName"),
				Page = page
			};
			// The paragraph is stored first so that the columns created next can reference it.
			paragraph1.Store();
			//--- columns
			var columnNodes = paragraphNode.SelectNodes("column");
			if (columnNodes != null)
				foreach (XmlNode columnNode in columnNodes)
					importColumn(information, paragraph1, columnNode);
		} // importParagraph

		private void importColumn(BranchContentImportInformation information, WebParagraph paragraph, XmlNode columnNode) {
			checkThrowCancel(information.Cancelable);
			// The column takes its page from the paragraph, so both always point at the same page.
			var paragraphColumn = new WebParagraphColumn(this._project) {
				OrderPosition = ConvertHelper.ToInt32(readAttribute(columnNode, "orderPosition"), CultureInfo.InvariantCulture),
				AreaName = readAttribute(columnNode, "areaName"),
				Paragraph = paragraph,
				Page = paragraph.Page
			};
			paragraphColumn.Store();
			//--- articles
			var articleNodes = columnNode.SelectNodes("pageItem");
			if (articleNodes != null)
				foreach (XmlNode articleNode in articleNodes)
					importArticle(information, paragraphColumn, articleNode);
		} // importColumn

		/// <summary>
		/// Clears the attributes returned by the attribute manager, then recreates each
		/// /branch/attribute at project level by passing a null page. This runs after the page
		/// import.
		/// </summary>
		private void importAttributesForGlobal(BranchContentImportInformation information, XmlDocument doc) {
			checkThrowCancel(information.Cancelable);
			foreach (var att in _project.AttributeManager.GetAttributes())
				att.Delete();
			var attributeNodes = doc.SelectNodes("/branch/attribute");
			if (attributeNodes != null)
				foreach (XmlNode attributeNode in attributeNodes)
					importAttribute(information, null, attributeNode);
		} // importAttributesForGlobal

		private void importAttributesForPage(BranchContentImportInformation information, WebPage page, XmlNode pageNode) {
			checkThrowCancel(information.Cancelable);
			var attributeNodes = pageNode.SelectNodes("attribute");
			if (attributeNodes != null)
				foreach (XmlNode attributeNode in attributeNodes)
					importAttribute(information, page, attributeNode);
		} // importAttributesForPage

		/// <summary>
		/// A null page creates a project-level attribute, and otherwise the attribute belongs to
		/// that page. Value and fieldStyleJson come from child elements, and the rest come from XML
		/// attributes.
		/// </summary>
		private void importAttribute(BranchContentImportInformation information, WebPage page, XmlNode attributeNode) {
			checkThrowCancel(information.Cancelable);
			var att = page != null ? new WebAttribute(page) : new WebAttribute(this._project);
			att.CategoryName = readAttribute(attributeNode, "categoryName");
			att.Entail = ConvertHelper.ToBoolean(readAttribute(attributeNode, "entail"), CultureInfo.InvariantCulture);
			att.Name = readAttribute(attributeNode, "name");
			att.UIName = readAttribute(attributeNode, "uiName");
			att.Value = readChildNode(attributeNode, "value");
			var fieldStyleJson = readChildNode(attributeNode, "fieldStyleJson");
			// An absent or empty fieldStyleJson leaves the attribute's FieldStyle as it was
			// constructed.
			if (!string.IsNullOrEmpty(fieldStyleJson))
				att.FieldStyle.LoadFromJsonString(fieldStyleJson);
			att.Store();
		} // importAttribute

		/// <summary>
		/// Builds one article, stored as a page item, on the column's page. Column.ID and
		/// ParagraphID are copied, so the column must already be stored. Named value and
		/// dynamic-setting entries are filled before a single Store call.
		/// </summary>
		private static void importArticle(BranchContentImportInformation information, WebParagraphColumn column, XmlNode pageItemNode) {
			checkThrowCancel(information.Cancelable);
			var article = new WebArticle(column.Page) {
				ParagraphColumnID = column.ID,
				ParagraphID = column.ParagraphID,
				Name = readAttribute(pageItemNode, "name"),
				ActiveBegin = ConvertHelper.ToDateTime(readAttribute(pageItemNode, "activeBegin"), CultureInfo.InvariantCulture),
				ActiveEnd = ConvertHelper.ToDateTime(readAttribute(pageItemNode, "activeEnd"), CultureInfo.InvariantCulture),
				AlwaysBuild = ConvertHelper.ToBoolean(readAttribute(pageItemNode, "alwaysBuild"), CultureInfo.InvariantCulture),
				AreaName = readAttribute(pageItemNode, "areaName"),
				IsActive = ConvertHelper.ToBoolean(readAttribute(pageItemNode, "isActive"), CultureInfo.InvariantCulture),
				ObjectID = readAttribute(pageItemNode, "objectID"),
				RssFlag = ConvertHelper.ToBoolean(readAttribute(pageItemNode, "rssFlag"), CultureInfo.InvariantCulture),
				StyleName = readAttribute(pageItemNode, "styleName"),
				EditorType = ConvertHelper.ToEnum<ArticleEditorType>(readAttribute(pageItemNode, "editorType")),
				OrderPosition = ConvertHelper.ToInt32(readAttribute(pageItemNode, "orderPosition"), CultureInfo.InvariantCulture),
				Excerpt = readChildNode(pageItemNode, "excerpt"),
				ItemTemplateName = readAttribute(pageItemNode, "itemTemplateName")
			};
			//--- values
			var valueNodes = pageItemNode.SelectNodes("value");
			if (valueNodes != null)
				foreach (XmlNode valueNode in valueNodes) {
					var name = readAttribute(valueNode, "name");
					// InnerText is used, so any markup nested inside a value element is flattened
					// to its text.
					var val = valueNode.InnerText;
					article.Values[name] = val;
				}
			//--- dynamic settings
			var dynamicValueNodes = pageItemNode.SelectNodes("dynamicSettings/value");
			if (dynamicValueNodes != null)
				foreach (XmlNode valueNode in dynamicValueNodes) {
					var name = readAttribute(valueNode, "name");
					var val = valueNode.InnerText;
					article.DynamicSettings[name] = val;
				}
			article.Store();
		} // importArticle


		/// <summary>
		/// Images are only added. Existing project images are not deleted first.
		/// </summary>
		private void importImages(BranchContentImportInformation information, XmlDocument doc) {
			var imageNodes = doc.SelectNodes("/branch/image");
			if (imageNodes != null)
				foreach (XmlNode imageNode in imageNodes)
					importImage(information, imageNode);
		} // importImages

		private void importImage(BranchContentImportInformation information, XmlNode imageNode) {
			checkThrowCancel(information.Cancelable);
			// The category is looked up by name, or created and stored, before the image itself is
			// stored.
			var image = new WebImageAsset(_project) {
				Category = checkGetCreateImageAssetCategory(readAttribute(imageNode, "categoryName"))
			};
			image.SetVisualOutputFileName(ImageFileVersion.ContentCopy, readAttribute(imageNode, "visualOutputFileName-contentCopy"));
			image.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, readAttribute(imageNode, "visualOutputFileName-workingCopy"));
			image.ObjectID = readAttribute(imageNode, "objectID");
			image.OrderPosition = ConvertHelper.ToInt32(readAttribute(imageNode, "orderPosition"), CultureInfo.InvariantCulture);
			image.UICategoryName = readAttribute(imageNode, "uiCategoryName");
			image.Description = readChildNode(imageNode, "description");

			// data-original holds the file bytes as Base64. When it is absent or empty, no file is
			// written and the Original file name stays unset. Invalid Base64 makes
			// Convert.FromBase64String throw a FormatException.
			var imageDataOriginal = readChildNode(imageNode, "data-original");
			if (!string.IsNullOrEmpty(imageDataOriginal)) {
				var folderPathOriginal = readAttribute(imageNode, "folderPath-original");
				var fileNameOriginal = readAttribute(imageNode, "fileName-original");

				#region ### combine
				// The folder path and file name come straight from the XML and may contain
				// relative segments. The joined path is therefore verified on the next step.
				var combinedValue = ZlpPathHelper.Combine(
						_project.SettingsGeneral.MediaOriginalImagesFolder.FullName,
						folderPathOriginal,
						fileNameOriginal
						);
				#endregion
				// The check must run before any directory is created or bytes are written, so a
				// path outside the folder leaves nothing on disk.
				checkPathInsideFolder(_project.SettingsGeneral.MediaOriginalImagesFolder.FullName, combinedValue);

				var dirName = ZlpPathHelper.GetDirectoryPathNameFromFilePath(combinedValue);
				// The directory part can be null, and the creation step is skipped in that case.
				if (dirName != null && !ZlpIOHelper.DirectoryExists(dirName))
					ZlpIOHelper.CreateDirectory(dirName);
				ZlpIOHelper.WriteAllBytes(combinedValue, Convert.FromBase64String(imageDataOriginal));
				image.SetFileName(ImageFileVersion.Original, fileNameOriginal);
			}

			// The working copy follows the same steps as the original, but against the
			// working-copy media folder and its own attribute names. The variable names are reused
			// from the block above.
			imageDataOriginal = readChildNode(imageNode, "data-workingCopy");
			if (!string.IsNullOrEmpty(imageDataOriginal)) {
				var folderPathOriginal = readAttribute(imageNode, "folderPath-workingCopy");
				var fileNameOriginal = readAttribute(imageNode, "fileName-workingCopy");

				#region ### combine
				var combinedValue = ZlpPathHelper.Combine(
						_project.SettingsGeneral.MediaWorkingCopyImagesFolder.FullName,
						folderPathOriginal,
						fileNameOriginal
						);
				#endregion
				checkPathInsideFolder(_project.SettingsGeneral.MediaWorkingCopyImagesFolder.FullName, combinedValue);
				
				var dirName = ZlpPathHelper.GetDirectoryPathNameFromFilePath(combinedValue);
				if (dirName != null && !ZlpIOHelper.DirectoryExists(dirName))
					ZlpIOHelper.CreateDirectory(dirName);
				ZlpIOHelper.WriteAllBytes(combinedValue, Convert.FromBase64String(imageDataOriginal));
				image.SetFileName(ImageFileVersion.WorkingCopy, fileNameOriginal);
			}

			image.Store();

			_importedImages.Add(image);
		} // importImage

		/// <summary>
		/// Returns the first image-type category whose name matches ignoring case under the
		/// invariant culture. If none matches, a new image category with exactly the given name is
		/// created and stored immediately.
		/// </summary>
		private WebAssetCategory checkGetCreateImageAssetCategory(string categoryName) {
			foreach (var cat in _project.AssetManager.GetAllAssetCategories())
				if (cat.Type == AssetType.Image && string.Compare(categoryName, cat.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
					return cat;
			// default: create new category.
			var imageCategoryDefault = new WebAssetCategory(_project) {
				Type = AssetType.Image,
				Name = categoryName
			};
			imageCategoryDefault.Store();
			return imageCategoryDefault;
		} // checkGetCreateImageAssetCategory


		/// <summary>
		/// Returns the named XML attribute's value, or null when the attribute is missing or the
		/// node has no attribute collection. It throws for a node with no owner document, such as
		/// the document node itself.
		/// </summary>
		private static string readAttribute(XmlNode node, string name) {
			if (node.OwnerDocument == null)
				throw new ArgumentOutOfRangeException("node");
			if (node.Attributes == null)
				return null;
			var attr = node.Attributes.GetNamedItem(name);
			if (attr != null)
				return attr.Value;
			return null;
		} // readAttribute

		/// <summary>
		/// Returns the InnerText of the first direct child whose qualified name matches exactly and
		/// case-sensitively, or null when there is none. Only direct children are searched, not
		/// deeper descendants.
		/// </summary>
		private static string readChildNode(XmlNode node, string name) {
			if (node.OwnerDocument == null)
				throw new ArgumentOutOfRangeException("node");
			return (from XmlNode childNode in node.ChildNodes
					where childNode.Name == name
					select childNode.InnerText).FirstOrDefault();
		} // readChildNode

		/// <summary>
		/// Both paths are resolved to full form, and the base gets exactly one trailing separator
		/// before the prefix test. With base C:\media\orig, the file C:\media\orig\..\x.png
		/// resolves to C:\media\x.png and throws. The separator also keeps a sibling such as
		/// C:\media\orig2\x.png from passing. The comparison ignores case.
		/// </summary>
		private static void checkPathInsideFolder(string folderPath, string filePath) {
			var baseFull = ZlpPathHelper.GetFullPath(folderPath).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
			var full = ZlpPathHelper.GetFullPath(filePath);
			if (!full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
				throw new InvalidOperationException("Image file path lies outside of the media folder: " + filePath);
		} // checkPathInsideFolder

		/// <summary>
		/// Every import step routes its cancellation check through here and passes null as the
		/// second argument.
		/// </summary>
		private static void checkThrowCancel(Cancelable cancelable) {
			CancelHelper.CheckThrowCancel(cancelable, null);
		} // checkThrowCancel
	} // BranchContentImportController
} // NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport
