// Missing class of this part, written from its callers: the members that backup and restore, the project preparation, the upgrade steps and the website import call.
using System;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.BuildPublish.Build;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Tools;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ContentImportExport;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Create
{
	public class WebProjectCreationController
	{
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly Action<string> _progress;

		public WebProjectCreationController(IRuntimeBusinessLogicHost host, Action<string> progress)
		{
			_host = host;
			_progress = progress;
		}

		/// <summary>
		/// A folder name made from the project's title. Unless an existing project may be
		/// overwritten, a name already taken in the projects folder gets a number, counted on from
		/// one the name ends with ("Web" → "Web2", "Web2" → "Web3").
		/// </summary>
		public string MakeValidFolderName(string name, bool allowOverrideExisting)
		{
			var folderName = ProducerStringHelper.MakeValidFolderName(name);
			if (allowOverrideExisting || !existsProject(folderName))
				return folderName;

			var hasNumber = ProducerFileHelper.DetectLastNumberInString(folderName, out var before, out var after, out var number, out var digits);
			var next = hasNumber ? number + 1 : 2;
			string result;
			do
			{
				result = hasNumber ? before + ProducerFileHelper.MakeNumLen(next, digits) + after : folderName + next;
				next++;
			}
			while (existsProject(result));
			return result;
		}

		/// <summary>
		/// A new project in the projects folder, copied from the stationary project for new webs (for website
		/// imports: the one for new imports), its folder named after the web. The layout (with the variant) is
		/// applied when one is given; without one, the copy keeps its own if that is allowed, else gets the
		/// default layout. A branch's content is imported into it.
		/// </summary>
		public WebProjectCreateResult CreateProject(WebProjectCreateInformation information)
		{
			var stationary = information.UseNewImportAsTemplate ? _host.FolderStorageManager.StationaryNewImportFolder : _host.FolderStorageManager.StationaryNewFolder;
			var projectFolder = new ZlpDirectoryInfo(ZlpPathHelper.Combine(_host.ProjectsFolder.FullName, MakeValidFolderName(information.WebName, false)));
			_progress?.Invoke(projectFolder.Name);
			ProducerFileHelper.CopyFolderTree(stationary, projectFolder, null);

			var webProject = _host.ManufactureNewWebProject(false);
			webProject.Events.CheckOpen.Add((s, e) => { e.Success = true; });
			webProject.Load(new ZlpFileOrDirectoryInfo(projectFolder));
			try
			{
				var layout = information.Layout != null ? Layout.Create(_host, information.Layout) :
					information.AllowLayoutAndVariantFromWebProject ? null : new LayoutController().GetDefaultLayout(_host);
				if (layout != null && information.Variant != null)
					LayoutSnapshotManager.ApplyLayoutAndVariantToWebProject(_host, layout, information.Variant, webProject, webProject.TemplateProjectsManager, null, false, OverrideAllowApplyLayout.ForceAllow);
				else if (layout != null)
					new LayoutController().ApplyLayoutToWebProject(_host, layout, webProject, webProject.TemplateProjectsManager, OverrideAllowApplyLayout.ForceAllow);

				if (information.Branch != null)
					new ContentImportController(webProject).Import(new ContentImportInformation { SourceFilePath = information.Branch.FilePath });
			}
			finally
			{
				webProject.Close();
			}

			return new WebProjectCreateResult { ProjectFileOrFolderPath = new ZlpFileOrDirectoryInfo(projectFolder) };
		}

		/// <summary>
		/// Brings a loaded project (its database, templates and layouts) up to the current version in
		/// place, as the upgrade's first stage does on its temporary copy.
		/// </summary>
		public void UpgradeAndConvertWebProject(WebProject webProject, bool force = false)
		{
			var sink = new ProgressInfoSink(_progress);
			new CoreUpgradeController().Upgrade(sink, _host, webProject, force, new UpgradeResult(),
				webProject.ProjectFolderPath.FullName, null, null);
		}

		/// <summary>
		/// A new, not yet stored article of the style on the page, in a new paragraph and column of the
		/// area (both stored), with the style's item template.
		/// </summary>
		public static WebArticle CreateNewArticle(WebPage page, string areaName, WebStyleBase style, bool useInheritanceToChildren)
		{
			var project = page.WebProject;
			var paragraph = new WebParagraph(project) { AreaName = areaName, PageID = page.ID };
			paragraph.Store(StoreInformation.All);

			var paragraphColumn = new WebParagraphColumn(project) { ParagraphID = paragraph.ID, AreaName = areaName, PageID = page.ID };
			paragraphColumn.Store(StoreInformation.All);

			var article = new WebArticle(project)
			{
				Page = page,
				AreaName = areaName,
				StyleName = style.Name,
				ParagraphID = paragraph.ID,
				ParagraphColumnID = paragraphColumn.ID,
				UseInheritanceToChildren = useInheritanceToChildren
			};
			article.SetDefaultItemTemplate();
			return article;
		}

		/// <summary>
		/// The layout's stock image that a header of the style shows: the one its default value names,
		/// else the layout's first; null if the layout has none.
		/// </summary>
		public static LayoutStockImage GetStockImage(IRuntimeBusinessLogicHost host, WebProject webProject, Layout layout, WebArticleStyle headerStyle)
		{
			if (layout == null) return null;

			var stockImages = layout.StockImages.ToList();
			var wantedFileName = headerStyle == null ? null : LayoutStockImage.ParseFileNameFromRelativeFilePath(headerStyle.GetDefault(HeaderImageFieldName));
			return stockImages.FirstOrDefault(image => string.Equals(image.FileName, wantedFileName, StringComparison.OrdinalIgnoreCase)) ??
				   stockImages.FirstOrDefault();
		}

		/// <summary>
		/// Sets the header article's first image to the stock image.
		/// </summary>
		public static void FillArticle(WebArticle article, LayoutStockImage stockImage)
		{
			article.Values[HeaderImageFieldName] = stockImage.RelativeFilePath;
		}

		/// <summary>
		/// A header article (style of the sliding page header) on the page showing the layout's stock
		/// image, not yet stored; null when the project has no such style or the layout no stock image.
		/// </summary>
		public static Tuple<WebArticle, LayoutStockImage> CreateDefaultHeaderArticleFromLayoutOnPage(IRuntimeBusinessLogicHost host, WebPage page,
			bool useInheritanceToChildren, Action<WebArticle> initializeArticle)
		{
			var project = page.WebProject;
			var headerStyle = project.StyleManager.GetArticleStyleByMetaInfo(PageItemMetaInfo.SlidingPageHeader, WebStyleLookupKind.Bubble);
			if (headerStyle == null || !project.SettingsLayout.ExistsLayout) return null;

			var layout = project.SettingsLayout.Layout;
			var stockImage = GetStockImage(host, project, layout, headerStyle);
			if (stockImage == null) return null;

			var layoutValues = new LayoutItemReadWriterHelperController(host, project, layout);
			var areaName = ConvertHelper.ToString(layoutValues.GetItemFromTemplateOrLayout(headerStyle.GetDefault("_areaLookupUniqueID"))) ?? "Header";

			var article = CreateNewArticle(page, areaName, headerStyle, useInheritanceToChildren);
			WebPageItemManager.FillDefaultValuesFromStyle(article, headerStyle, WebStyleLookupKind.Bubble);
			initializeArticle?.Invoke(article);
			FillArticle(article, stockImage);
			return Tuple.Create(article, stockImage);
		}

		/// <summary>
		/// Deletes every article of the sliding page header's style, on all pages.
		/// </summary>
		public static void DeleteAllHeaderArticles(WebProject webProject)
		{
			var headerStyle = webProject.StyleManager.GetArticleStyleByMetaInfo(PageItemMetaInfo.SlidingPageHeader, WebStyleLookupKind.Bubble);
			if (headerStyle == null) return;

			foreach (var article in webProject.PageItemManager.GetPageItemsByArticleStyleName(headerStyle.Name))
				article.Delete(StoreInformation.All);
		}

		/// <summary>
		/// Stores the layout's default header article (see CreateDefaultHeaderArticleFromLayoutOnPage) on the
		/// inheritance root page of each project folder.
		/// </summary>
		public static void CreateDefaultHeaderArticleInAllProjectFolders(IRuntimeBusinessLogicHost host, WebProject webProject, Action<string> progress, bool useInheritanceToChildren)
		{
			foreach (var projectFolder in webProject.PageManager.GetAllProjectFolders(PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible))
			{
				progress?.Invoke(projectFolder.Name);
				var created = CreateDefaultHeaderArticleFromLayoutOnPage(host, projectFolder.CheckGetInheritanceRootPage(), useInheritanceToChildren, null);
				created?.Item1.Store(StoreInformation.All);
			}
		}

		/// <summary>
		/// A full rebuild of the project: the layout into its template, the template into the project, then
		/// every page of every flavor.
		/// </summary>
		public static void RebuildAll(IRuntimeBusinessLogicHost host, WebProject webProject)
		{
			new FullRebuildAllController(host, webProject).Run(_ => CancelMode.None);
		}

		private const string HeaderImageFieldName = "header-image-1";

		/// <summary>
		/// Hands the upgrade's messages to the progress callback and the log.
		/// </summary>
		private sealed class ProgressInfoSink : IUpgradeInfoSink
		{
			private readonly Action<string> _progress;

			public ProgressInfoSink(Action<string> progress)
			{
				_progress = progress;
			}

			public void LogWarning(string message)
			{
				LogCentral.Current.LogWarn(message);
				_progress?.Invoke(message);
			}

			public void LogInfo(string message)
			{
				LogCentral.Current.LogInfo(message);
				_progress?.Invoke(message);
			}

			public void LogError(string message)
			{
				LogCentral.Current.LogError(message);
				_progress?.Invoke(message);
			}
		}

		private bool existsProject(string folderName)
		{
			return ZlpIOHelper.DirectoryExists(ZlpPathHelper.Combine(_host.ProjectsFolder.FullName, folderName));
		}
	}
}
