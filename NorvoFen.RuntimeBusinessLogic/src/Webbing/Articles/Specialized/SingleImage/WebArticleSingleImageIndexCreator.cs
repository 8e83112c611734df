/*
 * Holds the WebArticle passed to its constructor and exposes GetValues, which builds a fresh list
 * of strings on every call.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.SingleImage
{
    internal class WebArticleSingleImageIndexCreator
    {
        private readonly WebArticle _article;

        public WebArticleSingleImageIndexCreator(WebArticle article)
        {
            _article = article;
        }

        public IEnumerable<string> GetValues()
        {
            var list = new List<string>();

            return list;
        }
    }
}
