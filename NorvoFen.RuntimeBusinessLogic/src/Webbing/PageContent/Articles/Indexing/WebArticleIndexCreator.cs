/*
 * Collects index values for an article by switching on the editor type of the article's style. The
 * Tabs, SingleImage and ImageAlbum editors hand off to a dedicated index creator, and its values
 * are added. The other listed editor types add nothing.
 */
using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.ImageAlbum;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.SingleImage;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Tabs;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Indexing;

internal sealed class WebArticleIndexCreator
{
   private WebArticle _article;

   // Constructor

   public WebArticleIndexCreator(WebArticle article)
   {
      _article = article;
   }

   public IEnumerable<string> GetValues()
   {
      var result = new List<string>();

      // When GetStyle returns null, the ?? maps the editor type to None, so an article without a
      // style yields an empty list.
      var editorType = _article.GetStyle()?.EditorType ?? ArticleEditorType.None;
      switch (editorType)
      {
         case ArticleEditorType.Tabs:
            result.AddRange(new WebArticleTabsIndexCreator(_article).GetValues());
            // C# does not allow falling through after a statement, so goto case jumps to the
            // shared break.
            goto case ArticleEditorType.None;

         case ArticleEditorType.SingleImage:
            result.AddRange(new WebArticleSingleImageIndexCreator(_article).GetValues());
            goto case ArticleEditorType.None;

         case ArticleEditorType.ImageAlbum:
            result.AddRange(new WebArticleImageAlbumIndexCreator(_article).GetValues());
            goto case ArticleEditorType.None;

         case ArticleEditorType.None:
         case ArticleEditorType.SlidingPageHeader:
         case ArticleEditorType.HtmlForm:
         case ArticleEditorType.GenericListArticleEditForm:
         case ArticleEditorType.ShopArticleDetailsWidget:
         case ArticleEditorType.ShopBasketWidget:
         case ArticleEditorType.ShopCategoryWidget:
         case ArticleEditorType.ShopSearchResultsWidget:
         case ArticleEditorType.ShopPromotedArticleWidget:
         case ArticleEditorType.ShopRevocationButtonWidget:
            break;

         // Any editor type not listed above throws. A new enum member therefore needs a case here.
         default:
            throw new ArgumentOutOfRangeException(nameof(editorType), editorType, null);
      }

      return result;
   }
}
