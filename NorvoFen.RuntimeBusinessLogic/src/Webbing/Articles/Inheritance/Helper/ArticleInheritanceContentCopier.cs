using System;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.Helper
{
	public static class ArticleInheritanceContentCopier
	{
		/// <summary>
		/// Creates a new paragraph and column on the destination page holding an inheriting clone
		/// linked to the effective root. Returns null when a ghost of that root already exists
		/// there, or when the destination is the source article's own page.
		/// </summary>
		public static WebArticle CopyContent(WebPage destinationPage, WebArticle copyFromArticle)
		{
			int infoInheritedFromArticleID = ArticleInheritanceHelper.GetEffectiveInheritedFromArticleID(copyFromArticle);
			// ReSharper disable InconsistentNaming
			WebProject webProject = destinationPage.WebProject;
			if (destinationPage.ID != copyFromArticle.PageID && !new ArticleDataAccessHelper(webProject).HasGhostArticlesOnPage(destinationPage, infoInheritedFromArticleID))
			{// we dont copy content if we already have a ghost on that page, or onto the article's own page
				WebParagraph pageParagraph = new WebParagraph(webProject){Page = destinationPage, AreaName = copyFromArticle.AreaName, OrderPosition = copyFromArticle.Paragraph.OrderPosition};
				pageParagraph.Store();
				WebParagraphColumn pageColumn = new WebParagraphColumn(webProject){ Page = destinationPage, Paragraph = pageParagraph, AreaName = copyFromArticle.AreaName };
				pageColumn.Store();
				// Clone then reset of the IDs so Store inserts a new row instead of overwriting
				// the source.
				WebArticle result = (WebArticle)copyFromArticle.Clone(StoreInformation.All);
				result.ResetID();
				result.ResetUnique();
				result.ResetObjectID();
				result.UseInheritanceFromParent = true;
				result.InheritedFromArticleID = infoInheritedFromArticleID;
				result.ParagraphColumn = pageColumn;
				result.Paragraph = pageParagraph;
				result.Page = destinationPage;// apply this after setting _pageItemParagraphColumn and _pageItemParagraph, to avoid running RecacheObjectIDChangedEvents twice
				result.Store();
				return result;
			}
			// ReSharper restore InconsistentNaming
			return null;
		}

		/// <summary>
		/// copy the version of the article over to a destination article (but only for inherited fields)
		/// </summary>
		/// <param name="destinationArticle"></param>
		/// <param name="copyFromArticle"></param>
		public static void CopyContent(WebArticle destinationArticle, WebArticle copyFromArticle)
		{
			if (destinationArticle==null)
				throw new ArgumentNullException("destinationArticle");
			if (copyFromArticle == null)
				throw new ArgumentNullException("copyFromArticle");
			// ReSharper disable RedundantEmptyObjectOrCollectionInitializer
			// ReSharper disable InconsistentNaming
			destinationArticle.Name = copyFromArticle.Name;
			destinationArticle.ActiveBegin = copyFromArticle.ActiveBegin;
			destinationArticle.ActiveEnd = copyFromArticle.ActiveEnd;
			destinationArticle.AlwaysBuild = copyFromArticle.AlwaysBuild;
			destinationArticle.AssignDynamicSettings(copyFromArticle.DynamicSettings);
			destinationArticle.StyleName = copyFromArticle.StyleName;
			destinationArticle.ArticleStyle = copyFromArticle.ArticleStyle;
			destinationArticle.AssignValues(copyFromArticle.Values);
			destinationArticle.Excerpt = copyFromArticle.Excerpt;
			destinationArticle.ItemTemplateName = copyFromArticle.ItemTemplateName;
			destinationArticle.Store();
			// ReSharper restore InconsistentNaming
			// ReSharper restore RedundantEmptyObjectOrCollectionInitializer
		}

	}
}
