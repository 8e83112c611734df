/*
 * Rewrites the stored values of every article with the veranstaltungsuebersicht style, active or
 * not, replacing the old numbered date filter options with their plain names. AdjustAll selects
 * these articles and doProcessArticle scans each of their values. checkReplace performs the text
 * change. An article is stored only when at least one of its values changed.
 */
using System.Linq;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125.MiscConversions {
    /// <summary>
    /// Since "1 - Standard" and "2 - News" parameters of the "date filter mode" of
    /// "Veranstaltungsübersicht" are not allowed anymore, we must convert them to
    /// "Standard" and "News"
    /// </summary>
    internal static class VeranstaltungsArticleAdjuster {

        private const string VeranstaltungsStyle = "veranstaltungsuebersicht";


        private static bool isVeranstaltungsArticle(WebArticle article) {
            // The style name comparison ignores case.
            return article.StyleName.EqualsNoCase(VeranstaltungsStyle);
        }


        public static void AdjustAll(WebProject project) {
            foreach (WebArticle article in project.ArticleManager.GetAllArticles(ArticleActiveMode.All).Where(isVeranstaltungsArticle)) {
                doProcessArticle(article);
            }
        }

        private static void doProcessArticle(WebArticle article) {
            bool changed = false;

            // The keys are copied first because values are written back inside the loop.
            foreach (string key in article.Values.Keys.ToArray()) {
                string value = article.Values[key]?.ToString();

                // Null and whitespace-only values are skipped and left as they are.
                if (!string.IsNullOrWhiteSpace(value)) {
                    var res = checkReplace(value);
                    if (res != value) {
                        article.Values[key] = res;
                        changed = true;
                    }
                }
            }

            if (changed) {
                article.Store();
            }
        }

        private static string checkReplace(string value) {
            // At most one pattern is replaced per value. "1 - Standard" is checked first and
            // becomes "Standard", so a value holding both patterns keeps its "2 - News".
            if (value.ContainsNoCase("1 - Standard")) {
                return value.ReplaceNoCase("1 - Standard", "Standard");
            } else if (value.ContainsNoCase("2 - News")) {
                return value.ReplaceNoCase("2 - News", "News");
            }
            return value;
        }
    }

}
