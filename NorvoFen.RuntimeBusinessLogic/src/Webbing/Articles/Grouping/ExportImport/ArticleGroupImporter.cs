using System;
using System.Collections.Generic;
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModelExtensions;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Paragraphs;

// ReSharper disable PossibleNullReferenceException

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Grouping.ExportImport
{
	/// <summary>
	/// Imports an <see cref="ArticleGroup"/> into a <see cref="WebPage"/>.
	/// </summary>
	public static class ArticleGroupImporter
	{
		/// <summary>
		/// Imports an <see cref="ArticleGroup"/> into a <see cref="ArticleGroupImportInformation.Page"/>.
		/// </summary>
		/// <param name="information">The import information.</param>
		/// <returns></returns>
		public static ArticleGroupImportResult Import(ArticleGroupImportInformation information)
		{
			var result = new ArticleGroupImportResult();

			// Pairs each created article with the model it came from, in import order.
			var map = new List<Tuple<WebArticle, ArticleModel>>();

			// Create paragraphs and article instances
			information.ArticleGroup.ContentParagraphs.ForEach(paragraph =>
			{
				importParagraph(information.AreaName, information.Page, paragraph, result.ImportedParagraphs, map);
			});

			// Create page attributes
			information.ArticleGroup.PageAttributes?.ForEach(m => m.ToAttribute(information.Page).Store());

			// Create image assets
			information.ArticleGroup.ImageAssets?.ForEach(m => m.ToImageAsset(information.Project, createImageFile: true).Store());

			// Create file assets
			information.ArticleGroup.FileAssets?.ForEach(m => m.ToFileAsset(information.Project).Store());

			// Links are resolved only after every paragraph, column and article has been stored,
			// so an article in this group can point to another article of the same group
			// regardless of which was imported first.
			ProcessInheritanceMap(map);

			// Keywords are refreshed last, once attributes and articles are all in place.
			WebPageKeywordsHelper.UpdateKeywords(information.Page);

			return result;
		}

		/// <summary>
		/// Initializes the records with the correct <see cref="ArticleModel.InheritedFromArticleObjectID"/>.
		/// </summary>
		/// <param name="map">The article map.</param>
		internal static void ProcessInheritanceMap(List<Tuple<WebArticle, ArticleModel>> map)
		{
			map.ForEach(m =>
			{
				var hasChanged = false;

				// Setup inheritance between articles
				m.Item1.UseInheritanceFromParent = m.Item2.UseInheritanceFromParent;
				m.Item1.UseInheritanceToChildren = m.Item2.UseInheritanceToChildren;

				if (!string.IsNullOrEmpty(m.Item2.InheritedFromArticleObjectID))
				{
					// An object ID that matches no article in the project leaves the link at 0
					// instead of failing the import.
					m.Item1.InheritedFromArticleID = m.Item1.WebProject.ArticleManager.GetArticleByObjectID(m.Item2.InheritedFromArticleObjectID)?.ID ?? 0;
					// A link counts as a change only when it resolved to an existing article; an
					// unresolved ID alone does not trigger a store.
					hasChanged |= m.Item1.InheritedFromArticleID > 0;
				}

				if (!string.IsNullOrEmpty(m.Item2.WasCopiedFromArticleObjectID))
				{
					m.Item1.WasCopiedFromArticleID = m.Item1.WebProject.ArticleManager.GetArticleByObjectID(m.Item2.WasCopiedFromArticleObjectID)?.ID ?? 0;
					hasChanged |= m.Item1.WasCopiedFromArticleID > 0;
				}

				// The inheritance flags copied above are persisted only when at least one link
				// resolved; otherwise they stay in memory unsaved.
				if (!hasChanged)
					return;

				m.Item1.Store();
			});
		}

		/// <summary>
		/// Imports the paragraph.
		/// </summary>
		/// <param name="areaName">Name of the area.</param>
		/// <param name="page">The page.</param>
		/// <param name="paragraphModel">The paragraph model.</param>
		/// <param name="importedParagraphs">The imported paragraphs.</param>
		/// <param name="map">The map.</param>
		private static void importParagraph(
			string areaName,
			WebPage page,
			ParagraphModel paragraphModel,
			WebParagraphCollection importedParagraphs,
			ICollection<Tuple<WebArticle, ArticleModel>> map)
		{
			// Setup predecessor and save
			var paragraph = paragraphModel.ToParagraph(page.WebProject);
			// Page and area must be set before storing, and the paragraph must be stored before
			// its columns, which copy these values from it.
			paragraph.Page = page;
			paragraph.AreaName = areaName;
			paragraph.Store();

			// Save
			importedParagraphs.Add(paragraph);

			// Process columns if possible
			paragraphModel.Columns?.ForEach(column => importColumn(paragraph, column, map));
		}

		/// <summary>
		/// Imports the column.
		/// </summary>
		/// <param name="paragraph">The paragraph.</param>
		/// <param name="columnModel">The column model.</param>
		/// <param name="map">The map.</param>
		private static void importColumn(WebParagraph paragraph, ParagraphColumnModel columnModel, ICollection<Tuple<WebArticle, ArticleModel>> map)
		{
			// Setup predecessor and save
			var column = columnModel.ToParagraphColumn(paragraph.WebProject);
			column.Paragraph = paragraph;
			column.Page = paragraph.Page;
			column.AreaName = paragraph.AreaName;
			column.Store();

			// Handle all articles
			columnModel.Articles?.ForEach(m =>
			{
				var article = m.ToArticle(column);
				article.Store();

				// Each stored article is kept with its model so the inheritance and copy-origin
				// object IDs can be resolved once the whole group exists.
				map.Add(new Tuple<WebArticle, ArticleModel>(article, m));
			});
		}
	}
}
