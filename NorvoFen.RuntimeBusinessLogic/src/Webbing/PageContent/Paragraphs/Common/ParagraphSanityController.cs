#region

using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Common
{

	/// <summary>
	/// Copies a paragraph's page, container and area down to its columns and their articles and
	/// stores only what changed.
	/// </summary>
	public static class ParagraphSanityController
	{
		/// <summary>
		/// Makes sure a bunch of values are correct in paragraph's children. This is useful, e.g., to ensure the page ID, the container ID, and everything else is correct.
		/// </summary>
		/// <param name="paragraph">The paragraph.</param>
		/// <returns>Returns true if something was stored to the database.</returns>
		public static bool EnsureHierachy(StoreInformation storeInformation, WebParagraph paragraph)
		{
			var anything = false;
			// Reload paragraph to use correct version.
			paragraph = paragraph?.WebProject?.ParagraphManager.GetParagraphByID(paragraph.ID);
			paragraph?.Columns?.ForEach(column =>
			{
				var anythingColumn = false;
				// Each column is stored at most once, after all three fields are compared, and
				// only when one of them differed.
				if (column.ContainerID != paragraph.ContainerID)
				{
					column.ContainerID = paragraph.ContainerID;
					anythingColumn = true;
				}
				if (column.PageID != paragraph.PageID)
				{
					column.PageID = paragraph.PageID;
					anythingColumn = true;
				}
				if (column.AreaName != paragraph.AreaName)
				{
					column.AreaName = paragraph.AreaName;
					anythingColumn = true;
				}
				if (anythingColumn)
				{
					column.Store(storeInformation);
					anything = true;
				}
				// Articles are checked even when their column was unchanged, and inactive articles
				// are included so none are left with old values.
				column.GetArticles(ArticleActiveMode.All).ForEach(article =>
				{
					var anythingArticle = false;
					if (article.ContainerID != paragraph.ContainerID)
					{
						article.ContainerID = paragraph.ContainerID;
						anythingArticle = true;
					}
					if (article.PageID != paragraph.PageID)
					{
						article.PageID = paragraph.PageID;
						anythingArticle = true;
					}
					// Articles also carry the paragraph ID, which columns do not, so a moved
					// article is reattached here.
					if (article.ParagraphID != paragraph.ID)
					{
						article.ParagraphID = paragraph.ID;
						anythingArticle = true;
					}
					if (article.AreaName != paragraph.AreaName)
					{
						article.AreaName = paragraph.AreaName;
						anythingArticle = true;
					}
					if (anythingArticle)
					{
						article.Store(storeInformation);
						anything = true;
					}
				});
			});
			return anything;
		}

		/// <summary>
		/// Makes sure the hierarchy of every paragraph in the container is correct.
		/// </summary>
		/// <param name="container">The container.</param>
		/// <returns>Returns true if something was stored to the database.</returns>
		public static bool EnsureHierachy(StoreInformation storeInformation, WebContainer container)
		{
			var anythingStored = false;
			// Reload container to use correct version.
			container = container?.WebProject?.ContainerManager.GetContainerByID(container.ID);
			container?.Paragraphs?.ForEach(paragraph =>
			{
				if (EnsureHierachy(storeInformation, paragraph))
				{
					anythingStored = true;
				}
			});
			return anythingStored;
		}
	}
}
