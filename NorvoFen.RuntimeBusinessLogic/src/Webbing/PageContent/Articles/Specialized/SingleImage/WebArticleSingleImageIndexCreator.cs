/*
 * Collects image index text for a single-image article. Each entry of the article's Values is cast
 * to string and passed to WebArticleImageIndexCreator.GenerateSingleImageIndex, and only non-empty
 * results are kept.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Indexing;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.SingleImage
{
    class WebArticleSingleImageIndexCreator
    {
        WebArticle _article;

        public WebArticleSingleImageIndexCreator(WebArticle article)
        {
            _article = article;
        }

        public IEnumerable<string> GetValues()
        {
            var list = new List<string>();

            foreach (string key in _article.Values.Keys)
            {
                // A new index creator is built for every key. Values that are not strings reach it
                // as null because of the as cast.
                string imageValues = new WebArticleImageIndexCreator(_article).GenerateSingleImageIndex(_article.Values[key] as string);
                
                if (!string.IsNullOrEmpty(imageValues))
                {
                    list.Add(imageValues);
                }
            }

            return list;
        }
    }
}
