/*
 * Collects the index strings for one article by switching on the editor type of the article's
 * style. Tabs and SingleImage articles add the values from their own index creator. Every other
 * listed editor type adds nothing, so the result is an empty list, and an unlisted editor type
 * throws.
 */
using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.SingleImage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.Tabs;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Indexing
{
    class WebArticleIndexCreator
    {
        readonly WebArticle _article;

        public WebArticleIndexCreator(WebArticle article)
        {
            _article = article;
        }

        public IEnumerable<string> GetValues()
        {
            List<string> result = new List<string>();

            switch (_article.GetStyle().EditorType)
            {
                case ArticleEditorType.Tabs:
                    result.AddRange(new WebArticleTabsIndexCreator(_article).GetValues());
                    // Jumping to case None reaches the shared return, so Tabs and SingleImage
                    // finish through the same return as the types that add nothing.
                    goto case ArticleEditorType.None;

                case ArticleEditorType.SingleImage:
                    result.AddRange(new WebArticleSingleImageIndexCreator(_article).GetValues());
                    goto case ArticleEditorType.None;

                case ArticleEditorType.None:
                case ArticleEditorType.SlidingPageHeader:
                case ArticleEditorType.ImageAlbum:
                case ArticleEditorType.Inherited:
                case ArticleEditorType.HtmlForm:
                case ArticleEditorType.GenericHtmlArticleEditForm:
                case ArticleEditorType.GenericListArticleEditForm:
                    return result;

                // Any editor type not listed here throws ArgumentOutOfRangeException, and this
                // includes enum members added later, so each new editor type needs its own case.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
