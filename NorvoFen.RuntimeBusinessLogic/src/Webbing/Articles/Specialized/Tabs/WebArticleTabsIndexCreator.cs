/*
 * Gathers the text values of a tabs article. For tab indices 1 through the "tab-count" value it
 * reads "tab-title-N" and "tab-content-N" and adds each non-blank one, title before content.
 */
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.Tabs
{
    internal class WebArticleTabsIndexCreator
    {
        private readonly WebArticle _article;

        public WebArticleTabsIndexCreator(WebArticle article)
        {
            _article = article;
        }

        public IEnumerable<string> GetValues()
        {
            var list = new List<string>();

            // A count of zero or less skips the loop and yields an empty list; a count of 2 reads
            // tab-title-1, tab-content-1, tab-title-2 and tab-content-2 in that order.
            var count = ConvertHelper.ToInt32(_article.Values.GetValue("tab-count"));
            for (var tabIndex = 1; tabIndex <= count; tabIndex++)
            {
                var rawTitle = ConvertHelper.ToString(
                    _article.Values.GetValue(string.Format("tab-title-{0}", tabIndex)));
                var rawContent = ConvertHelper.ToString(
                    _article.Values.GetValue(string.Format("tab-content-{0}", tabIndex)));

                if (string.IsNullOrWhiteSpace(rawTitle) is false)
                    list.Add(rawTitle);

                if (string.IsNullOrWhiteSpace(rawContent) is false)
                    list.Add(rawContent);
            }

            return list;
        }
    }
}
