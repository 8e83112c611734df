/*
 * Copies a paragraph column, with every one of its articles and their assets, into a destination
 * page, a paragraph or an existing column. Each method first sets up the destination column, then
 * passes each source article to ArticleCloneController with that column as the target. The
 * asSymlink flag goes on to every article copy, and CopyParagraphColumnToParagraph also uses it to
 * link the new column to a target column.
 */
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core
{
	public static class ParagraphColumnCloneController
	{
		public static void CopyAndStoreDeepIncludingAssets(
			WebParagraphColumn destinationParagraphColumn,
			WebParagraphColumn sourceParagraphColumn,
			WebPage destinationPage,
			WebParagraph destinationParagraph,
			StoreInformation storeInformation,
			bool asSymlink)
		{
			// When destinationPage is null, the source column's own page is used instead.
			destinationParagraphColumn.CopyAndStoreDeepFrom(sourceParagraphColumn, destinationPage ?? sourceParagraphColumn.Page, destinationParagraph, storeInformation, asSymlink);

			// ArticleActiveMode.All includes inactive articles as well as active ones.
			foreach (WebArticle sourceArticle in sourceParagraphColumn.GetArticles(ArticleActiveMode.All))
			{
				ArticleCloneController.CopyArticleToParagraphColumnIncludingAssets(
					sourceArticle,
					destinationParagraphColumn,
					storeInformation,
					asSymlink);
			}
		}

		public static WebParagraphColumn CopyParagraphColumnToPage(
			WebParagraphColumn sourceColumn,
			WebPage destinationPage,
			StoreInformation storeInformation,
			bool asSymlink)
		{
			WebParagraphColumn newColumn = new WebParagraphColumn(destinationPage.WebProject);
			newColumn.CopyFrom(sourceColumn, storeInformation);
			// Clears the identity taken over from the source by CopyFrom, so the stored copy does
			// not reuse the source's ID or unique value.
			newColumn.ResetID();
			newColumn.ResetUnique();
			newColumn.PageID = destinationPage.ID;
			newColumn.Store(storeInformation);

			foreach (WebArticle article in sourceColumn.GetArticles(ArticleActiveMode.All))
			{
				ArticleCloneController.CopyArticleToParagraphColumnIncludingAssets(
					article,
					newColumn,
					storeInformation,
					asSymlink);
			}

			return newColumn;
		}

		public static void CopyParagraphColumnToParagraph(
			WebParagraphColumn sourceColumn,
			WebParagraph destinationParagraph,
			StoreInformation storeInformation,
			bool asSymlink)
		{
			WebParagraphColumn newColumn = new WebParagraphColumn(destinationParagraph.WebProject);
			newColumn.CopyFrom(sourceColumn, storeInformation);
			newColumn.ResetID();
			newColumn.ResetUnique();
			// The copy takes its area, page, container and paragraph from the destination
			// paragraph, not from the source.
			newColumn.AreaName = destinationParagraph.AreaName;
			newColumn.PageID = destinationParagraph.PageID;
			newColumn.ContainerID = destinationParagraph.ContainerID;
			newColumn.ParagraphID = destinationParagraph.ID;
			newColumn.Store(storeInformation);

			foreach (WebArticle article in sourceColumn.GetArticles(ArticleActiveMode.All))
			{
				ArticleCloneController.CopyArticleToParagraphColumnIncludingAssets(
					article,
					newColumn,
					storeInformation,
					asSymlink);
			}

			if (asSymlink)
			{
				// The link skips over symlinks: if source C2 already links to C1, the new column
				// targets C1, never C2.
				newColumn.TargetParagraphColumnID = sourceColumn.IsSymlink ? sourceColumn.TargetParagraphColumnID : sourceColumn.ID;
				// Stored a second time because the target ID is set only after the first Store and
				// the article copies.
				newColumn.Store(storeInformation);
			}
		}
	}
}
