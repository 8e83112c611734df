/*
 * Imports a branch export, an XML document with a "branch" root, into a web project: pages with
 * their containers, paragraphs, columns and articles, plus global attributes, image assets, or
 * just the layout logo. The full Import deletes every project folder and page, loads images, then
 * runs coreImport. coreImport builds the page tree recursively and collects page/model and
 * article/model pairs into two lists. Later passes use those lists to rescale header images,
 * resolve article inheritance and map template page object IDs to page IDs, which needs every page
 * to be stored first.
 */
using System;
using System.IO;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Controllers.Deserializing;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Branches;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Header;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModelExtensions;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.ExportImport;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using MoreLinq;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Branches {

	public static class BranchContentImportController {

		public static void Import (BranchContentImportInformation information) {
			var xdoc = new XmlDocument();
			xdoc.Load(information.GetXmlFilePath().FullName);
			var project = information.WebProject;
			// When the source is not a directory this stays null, and the loaders then get a null
			// assets or media folder through the ?. calls.
			var baseFolderPath = information.SourcePath.IsDirectory ? information.GetXmlFilePath().Directory : null;
			// Both flags are set before any page is deleted or created, and nothing in this class
			// sets them back.
			project.DependencyManager.Enabled = false;
			project.DependencyManager.EverythingReallyDisabled = true;
			var root = xdoc.SelectSingleNode("branch");
			// Pages are always deleted here, whatever ClearAllBefore says; that flag only controls
			// whether existing images are cleared.
			deleteAllPages(project);
			importImages(information.ClearAllBefore, project, root, baseFolderPath);
			coreImport(project, root, information.HeaderArticleImageScalingInformation, true);
		}


		/// <summary>
		/// Imports one page model and its subtree under an existing parent. The project folder ID
		/// is the parent's own ID when the parent is a project folder, otherwise the parent's
		/// ProjectFolderID. Unlike coreImport it skips global attributes and remaps asset
		/// categories through the supplied ImportAssetsResult. The header scaling information
		/// starts empty and is filled from the project's attributes.
		/// </summary>
		internal static WebPage ImportOnePageOnly(WebProject project, WebPage parentPage, PageModel pageToImport, ImportAssetsResult air) {
			var headerArticleImageScalingInformation = new HeaderArticleImageScalingInformation();
			var importInformation = new List<Tuple<WebPage, PageModel>>();
			var articleMap = new List<Tuple<WebArticle, ArticleModel>>();
			var result = importPage(project, parentPage, pageToImport, parentPage.IsProjectFolder ? parentPage.ID : parentPage.ProjectFolderID, importInformation, articleMap, true);
			HeaderArticleImageScalingController.MakeHeaderScaleInfosFromAttributes(project, headerArticleImageScalingInformation);
			rescaleHeaderImages(project, headerArticleImageScalingInformation);
			ArticleGroupImporter.ProcessAssetCategories(air.AssetCategoryIDsMap, articleMap.Select(m => m.Item1).ToArray());
			ArticleGroupImporter.ProcessInheritanceMap(articleMap);
			mapObjectIDsToPages(importInformation);
			return result;
		}

		/// <summary>
		/// This runs as a second pass after every page is stored, so a template page imported later
		/// in the same run can still be found by object ID. An empty ID or a lookup with no page
		/// (ID 0) leaves the page untouched, and only changed pages are stored again.
		/// </summary>
		private static void mapObjectIDsToPages (List<Tuple<WebPage, PageModel>> pageMap) {
			foreach (var (page, model) in pageMap) {
				var projectFolderTemplatePageObjectID = model.ProjectFolderTemplatePageObjectID;
				if (!string.IsNullOrEmpty(projectFolderTemplatePageObjectID)) {
					if ((page.WebProject.PageManager.GetPageByObjectIDLazy(projectFolderTemplatePageObjectID)?.ID ?? 0) is var ifFTPHCFPR && ifFTPHCFPR > 0) {
						page.ProjectFolderTemplatePageID = ifFTPHCFPR;
						page.Store();
					}
				}
			}
		}

		/// <summary>
		/// Imports pages and global attributes only, without deleting existing pages or touching
		/// images.
		/// </summary>
		public static void ImportPagesOnly (WebProject project, XmlNode rootNode, bool tryToMapObjectIDs) {
			var headerArticleImageScalingInformation = new HeaderArticleImageScalingInformation();
			coreImport(project, rootNode, headerArticleImageScalingInformation, tryToMapObjectIDs);
		}

		/// <summary>
		/// Order matters: pages and articles must exist before header images are rescaled and
		/// before the inheritance and object-ID maps, which read the two lists filled by
		/// importPages, are processed.
		/// </summary>
		private static void coreImport (WebProject project, XmlNode rootNode, HeaderArticleImageScalingInformation information, bool tryToMapObjectIDs) {
			var pageMap = new List<Tuple<WebPage, PageModel>>();
			var articleMap = new List<Tuple<WebArticle, ArticleModel>>();
			importPages(project, rootNode, pageMap, articleMap, tryToMapObjectIDs);
			importAttributesForGlobal(project, rootNode);
			HeaderArticleImageScalingController.MakeHeaderScaleInfosFromAttributes(project, information);
			rescaleHeaderImages(project, information);
			ArticleGroupImporter.ProcessInheritanceMap(articleMap);
			mapObjectIDsToPages(pageMap);
		}

		public static LayoutVariant ImportLogoOnly (BranchContentImportInformation information) {
			var xdoc = new XmlDocument();
			xdoc.Load(information.GetXmlFilePath().FullName);
			var project = information.WebProject;
			var baseFolderPath = information.SourcePath.IsDirectory ? information.GetXmlFilePath().Directory : null;
			var root = xdoc.SelectSingleNode("branch");
			return importLayoutLogo(project, root, information.LogoUniqueID, baseFolderPath);
		}

		/// <summary>
		/// With no sliding-page-header style nothing happens. Otherwise every non-symlink article
		/// of that style in the project is rescaled, not only the ones imported in this run.
		/// </summary>
		private static void rescaleHeaderImages (WebProject project, HeaderArticleImageScalingInformation information) {
			if (information is not null) {
				if (project.StyleManager.GetArticleStyleByMetaInfo(ArticleEditorType.SlidingPageHeader) is { } headerStyle) {
					project.ArticleManager.GetArticlesByArticleStyleName(headerStyle.Name).Where(a => !a.IsSymlink).ForEach(article => rescaleHeaderImage(article, information));
				}
			}
		}

		private static void rescaleHeaderImage (WebArticle article, HeaderArticleImageScalingInformation information) {
			HeaderArticleImageScalingController.ScaleOrCrop(article, information);
		}

		private static LayoutVariant importLayoutLogo (WebProject project, XmlNode parentNode, string logoUniqueID, DirectoryInfo baseFolderPath) {
			var node = parentNode.SelectSingleNode("logo");
			// A branch without a "logo" child yields null rather than a logo.
			if (node is null) {
				return null;
			}
			var layoutLogoModel = LayoutLogoLoader.LoadLayoutLogo(node, new LayoutLogoLoaderInformation() { AssetFolderPath = baseFolderPath?.CombineDirectory("assets"), });
			var layoutLogo = layoutLogoModel.Import(project, logoUniqueID);
			return layoutLogo;
		}

		private static void importPages (WebProject project, XmlNode parentNode, ICollection<Tuple<WebPage, PageModel>> pageMap, ICollection<Tuple<WebArticle, ArticleModel>> articleMap, bool tryToMapObjectIDs) {
			// Top-level pages may sit directly under the root or, if there are none there, under a
			// "pages" element.
			var pageNodeList = parentNode.SelectNodes("page");
			if (pageNodeList is null || pageNodeList.Count <= 0) {
				pageNodeList = parentNode.SelectNodes("pages/page");
			}
			pageNodeList?.Cast<XmlNode>().ForEach(n => {
				var pageModel = PageLoader.LoadPage(n, new PageLoaderInformation());
				// Top-level pages get no parent and folder ID 0, so importPage resolves both from
				// the page's language.
				importPage(project, null, pageModel, 0, pageMap, articleMap, tryToMapObjectIDs);
			});
		}

		private static void deleteAllPages (WebProject project) {
			foreach (var folder in project.PageManager.GetAllProjectFolders(PageActiveMode.All, PageVisibleMode.All)) {
				// All pages of each folder, across every active, dirty and store mode, are deleted
				// before the folder itself.
				project.PageManager.GetAllProjectFolderPagesDeep(folder?.ID ?? 0, PageActiveMode.All, PageDirtyMode.All, StoreInformation.All).ForEach(pa => pa.Delete());
				folder.Delete();
			}
		}

		/// <summary>
		/// Worked case: a top-level model with ProjectFolderLanguage2 "de" gets as parent the
		/// project folder whose Language2 matches case-insensitively, and projectFolderID becomes
		/// that folder's ID. If no folder matches, the second lookup also gives 0, the page is
		/// stored with folder ID 0, and its children then use the page's own ID as their project
		/// folder ID.
		/// </summary>
		private static WebPage importPage (WebProject project, WebPage parentPage, PageModel pageModel, int projectFolderID, ICollection<Tuple<WebPage, PageModel>> pageMap, ICollection<Tuple<WebArticle, ArticleModel>> articleMap, bool tryToMapObjectIDs) {
			if (parentPage is null) {
				parentPage = project.PageManager.GetAllProjectFolders().FirstOrDefault(p => p.Language2.EqualsNoCase(pageModel.ProjectFolderLanguage2));
			}
			if (projectFolderID <= 0 && parentPage is not null) {
				projectFolderID = parentPage.IsProjectFolder ? parentPage.ID : parentPage.ProjectFolderID;
			}
			if (projectFolderID <= 0 && !string.IsNullOrWhiteSpace(pageModel.ProjectFolderLanguage2)) {
				projectFolderID = project.PageManager.GetAllProjectFolders().FirstOrDefault(p => p.Language2.EqualsNoCase(pageModel.ProjectFolderLanguage2))?.ID ?? 0;
			}
			var page = pageModel.ToPage(parentPage, project, tryToMapObjectIDs);
			page.ProjectFolderID = projectFolderID;
			// The page is stored before children, containers and attributes are created, so they
			// are attached to a stored page and children can use page.ID.
			page.Store();
			// Pages are added depth-first, each parent before its children.
			pageMap.Add(new Tuple<WebPage, PageModel>(page, pageModel));
			pageModel.ChildPages?.ForEach(childPage => importPage(project, page, childPage, projectFolderID == 0 ? page.ID : projectFolderID, pageMap, articleMap, tryToMapObjectIDs));
			pageModel.Containers?.ForEach(container => importContainer(page, container, articleMap));
			pageModel.Attributes?.ForEach(m => m.ToAttribute(page).Store());
			return page;
		}

		/// <summary>
		/// Each level is stored before its children are built, so its ID can be copied down to
		/// them.
		/// </summary>
		private static void importContainer (WebPage page, ContainerModel containerModel, ICollection<Tuple<WebArticle, ArticleModel>> articleMap) {
			var container = containerModel.ToContainer(page.WebProject);
			container.Page = page;
			container.Store();
			containerModel.Paragraphs?.ForEach(paragraph => importParagraph(container, paragraph, articleMap));
		}

		private static void importParagraph (WebContainer container, ParagraphModel paragraphModel, ICollection<Tuple<WebArticle, ArticleModel>> articleMap) {
			var paragraph = paragraphModel.ToParagraph(container.WebProject);
			paragraph.PageID = container.PageID;
			paragraph.ContainerID = container.ID;
			paragraph.Store();
			paragraphModel.Columns?.ForEach(column => importColumn(paragraph, column, articleMap));
		}

		/// <summary>
		/// The column copies container, paragraph and page IDs from its paragraph. Every stored
		/// article is recorded with its model for the later inheritance pass.
		/// </summary>
		private static void importColumn (WebParagraph paragraph, ParagraphColumnModel columnModel, ICollection<Tuple<WebArticle, ArticleModel>> articleMap) {
			var column = columnModel.ToParagraphColumn(paragraph.WebProject);
			column.ContainerID = paragraph.ContainerID;
			column.ParagraphID = paragraph.ID;
			column.PageID = paragraph.PageID;
			column.Store();
			columnModel.Articles?.ForEach(m => {
				var article = m.ToArticle(column);
				article.Store();
				articleMap.Add(new Tuple<WebArticle, ArticleModel>(article, m));
			});
		}

		/// <summary>
		/// Global attributes come from "attribute" children of the root. Existing project
		/// attributes whose names match an imported one case-insensitively are deleted before the
		/// new ones are stored; the others are kept. With no such nodes the list is empty and
		/// nothing is deleted.
		/// </summary>
		private static void importAttributesForGlobal (WebProject project, XmlNode parentNode) {
			var list = parentNode.SelectNodes("attribute")?.Cast<XmlNode>().Select(n => AttributeLoader.LoadAttribute(n, new AttributeLoaderInformation()).ToAttribute(project)).ToList() ?? new List<WebAttribute>();
			var attributeNames = list.Select(a => a.Name);
			project.AttributeManager.GetAttributes().Where(a => attributeNames.Any(an => an.EqualsNoCase(a.Name))).ForEach(a => a.Delete());
			list.ForEach(a => a.Store());
		}

		private static void importImages (bool clearAllBefore, WebProject project, XmlNode parentNode, DirectoryInfo baseFolderPath) {
			// Clearing removes all image assets and every asset category of image type before new
			// images are loaded.
			if (clearAllBefore) {
				project.AssetManager.GetAllImageAssets().ForEach(i => i.Delete());
				project.AssetManager.GetAllAssetCategories().Where(c => c.Type == AssetType.Image).ForEach(c => c.Delete());
			}
			var imageNodeList = parentNode.SelectNodes("image");
			imageNodeList?.Cast<XmlNode>().ForEach(n => {
				// Each "image" node is loaded with the "media" subfolder of the base folder as its
				// media path, then stored after a log line naming its content-copy file.
				var imageAssetModel = ImageAssetLoader.LoadImageAsset(n, new ImageAssetLoaderInformation() { MediaFolderPath = baseFolderPath?.CombineDirectory("media") });
				var imageAsset = imageAssetModel.ToImageAsset(project, false, null);
				LogAndTraceHelper.LogInfo($"Importiere Bild mit Content-Copy „{imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy)}“.");
				imageAsset.Store();
			});
		}

	}

}
