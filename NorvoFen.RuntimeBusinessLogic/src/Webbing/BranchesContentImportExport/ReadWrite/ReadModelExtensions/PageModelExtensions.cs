#nullable enable
using System;
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModelExtensions
{
	/// <summary>
	/// Erweiterungen für <see cref="PageModel"/>
	/// </summary>
	internal static class PageModelExtensions
	{
		/// <summary>
		/// Seite aus den Werten erzeugen.
		/// </summary>
		/// <param name="model">Datenmodell.</param>
		/// <param name="parent">Parent. Falls <c>null</c>, wird die Seite direkt über den Seiten-Manager des Ziel-Projekts erzeugt.</param>
		/// <param name="project">Ziel-Projekt.</param>
		/// <param name="tryToMapObjectIDs">Falls true, wird während Import versucht, Forward-Verweise aufzulösen, beispielsweise bei Ordner-Templates.
		/// Wenn false, wird ein solcher Forward-Verweis ignoriert.</param>
		/// <returns>Erzeugte Page.</returns>
		public static WebPage ToPage(this PageModel model, WebPage? parent, WebProject project, bool tryToMapObjectIDs)
		{
			// Typ-Unterscheidung
			var page = model.Type switch
			{
				PageType.Page => //
					parent == null //
						? new WebPage(project.PageManager) //
						: new WebPage(parent),
				PageType.ProjectFolder => //
					new WebProjectFolder(project.PageManager),
				_ => throw new ArgumentOutOfRangeException()
			};

			// Only Page and ProjectFolder are accepted. Any other type throws
			// ArgumentOutOfRangeException. A project folder is always created at the manager
			// level, and parent is ignored for it.
			page.ActiveBegin = model.ActiveBegin;
			page.ActiveEnd = model.ActiveEnd;
			page.AlwaysBuild = model.AlwaysBuild;
			page.Description = model.Description;
			page.DontCachePageItems = model.DontCachePageItems;
			page.ExpirationDate = model.ExpirationDate;
			page.FileName = model.FileName;
			page.FileType = model.FileType;
			page.FolderName = model.FolderName;
			page.IsActive = model.IsActive;
			page.Language2 = model.Language2;
			page.MetaKeywords = model.MetaKeywords;
			page.Name = model.Name;
			page.ObjectID = model.ObjectID;
			page.SitemapFlag = model.SitemapFlag;
			page.TargetNoFollow = model.TargetNoFollow;
			page.TargetUrl = model.TargetUrl;
			page.TargetTarget = model.TargetTarget;
			page.TemplateFile = model.TemplateFile;
			page.Title = model.Title;
			page.Type = model.Type;
			page.OrderPosition = model.OrderPosition;
			page.IsVisible = model.IsVisible;
			page.HideInTree = model.HideInTree;
			page.RootFolderName = model.RootFolderName;

			if (page is WebProjectFolder projectFolder)
			{
				projectFolder.BadUrlAddress = model.BadUrlAddress;
				projectFolder.BadUrlNoFollow = model.BadUrlNoFollow;
				projectFolder.BadUrlTarget = model.BadUrlTarget;

				// The template page is looked up by ObjectID among the pages that already exist.
				// If it is not found, the ID is set to 0. Forward references therefore only
				// resolve when the template was imported earlier.
				if (tryToMapObjectIDs && !string.IsNullOrEmpty(model.ProjectFolderTemplatePageObjectID))
					projectFolder.ProjectFolderTemplatePageID = projectFolder.WebProject.PageManager.GetPageByObjectIDLazy(model.ProjectFolderTemplatePageObjectID)?.ID ?? 0;
			}

			// Werte in der Ziel-Seite zuweisen
			model.Values?.ForEach(cm => { page.Values[cm.Item1] = cm.Item2; });

			// Dynamische Eigenschaften in der Ziel-Seite zuweisen
			model.DynamicSettings?.ForEach(cm => { page.DynamicSettings[cm.Item1] = cm.Item2; });

			return page;
		}
	}
}
