/*
 * Assigns a heading level to every legacy article whose style is "Überschrift", matched without
 * regard to case, across active and inactive articles. ConvertUeberschriftArticles checks for
 * cancellation before each article and passes matches to transferArticle. transferArticle derives
 * NameLevel from the article's item template name and stores the article. The style name itself is
 * left as it is.
 */
#region -using directives--------------------------------------------------------
using System;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
#endregion ---------------------------------------------------------------------

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.DiscreteArticleConverters
{
    internal sealed class UeberschriftArticleConverter
    {
        #region === Init's & Objs =======================================
        private readonly Cancelable _cancelable;
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebProject _project;
        private const string OldArticleStyleName = "Überschrift";

        public UeberschriftArticleConverter(
          IRuntimeBusinessLogicHost host,
          WebProject webProject,
          Cancelable cancelable
          )
        {
            _host = host;
            _project = webProject;
            _cancelable = cancelable;
        }
        #endregion ================================================================

        #region === Exposed Interfaces ==================================
        public void ConvertUeberschriftArticles()
        {
            var allArticles = _project.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.ActiveAndInactive);
            foreach (var article in allArticles)
            {
                CancelHelper.CheckThrowCancel(_cancelable, null);

                if (string.Equals(article.StyleName, OldArticleStyleName, StringComparison.InvariantCultureIgnoreCase))
                {
                    transferArticle(article);
                }
            }
        }

        /// <summary>
        /// Returns true only for text that bool.TryParse accepts and that parses to false. "False"
        /// gives true and "true" gives false. "no", "0", empty or null also give false, because
        /// parsing fails. The article and key arguments do not affect the result.
        /// </summary>
        internal static bool CheckIsBoolFalse(WebArticle article, string key, string value)
        {
            bool valBool;
            return
              (
                bool.TryParse(value, out valBool) && !valBool
              );
        }

        internal static void transferArticle(WebArticle article)
        {
            // Lowercasing with the invariant culture lets "Überschrift 1" or "ÜBERSCHRIFT 1" hit
            // the lower-case cases below. Any other template name, such as "Überschrift 4", falls
            // to the default and gets h2.
            switch (article.ItemTemplateName.ToLowerInvariant())
            {
                case "überschrift 1":
                    article.NameLevel = "h1";
                    break;
                case "überschrift 2":
                    article.NameLevel = "h2";
                    break;
                case "überschrift 3":
                    article.NameLevel = "h3";
                    break;
                default:
                    article.NameLevel = "h2";
                    break;
            }

            // Store runs for every matched article, including one that already had this level.
            article.Store();
        }
        #endregion ================================================================
    }
}
