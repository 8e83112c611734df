/*
 * Builds search index text for a tabs article. The number of tabs comes from the "tab-count"
 * value. Each tab is read from the one-based keys tab-title-N and tab-content-N. For each tab the
 * non-blank title and content are added, followed by image index text generated from both.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Indexing;
using Ralvenor.VoyagerLibrary.Common;


namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Tabs
{
    class WebArticleTabsIndexCreator
    {
        WebArticle _article;

        public WebArticleTabsIndexCreator(WebArticle article)
        {
            _article = article;
        }

        public IEnumerable<string> GetValues()
        {
            var list = new List<string>();
            int tabCount = ConvertHelper.ToInt32(_article.Values.GetValue("tab-count"));
            string title;
            string content;

            // The loop is one-based, so a tab-count of 3 reads tabs 1, 2 and 3. A count of zero or
            // less adds nothing.
            for (int i = 1; i <= tabCount; i++)
            {
                title = ConvertHelper.ToString(_article.Values.GetValue(string.Format("tab-title-{0}", i)));
                content = ConvertHelper.ToString(_article.Values.GetValue(string.Format("tab-content-{0}", i)));

                if (!string.IsNullOrWhiteSpace(title))
                {
                    list.Add(title);
                }
                if (!string.IsNullOrWhiteSpace(content))
                {
                    list.Add(content);
                }

                // Image index text is generated from the title and content joined by a space, even
                // when both are blank. Only a non-empty result is added.
                var imageValues = new WebArticleImageIndexCreator(_article).GenerateSingleImageIndex(title + " " + content);
                if (!string.IsNullOrEmpty(imageValues))
                {
                    list.Add(imageValues);
                }
            }

            return list;
        }
    }
}
