/*
 * Converts legacy articles with the style "News" to the "Text" style, but only when they hold
 * nothing beyond their text field. ConvertNewsArticles walks every article, active and inactive,
 * and checks for cancellation before each one. doProcessArticle vets every field other than the
 * text field and hands articles that qualify to transferArticle. transferArticle renames the
 * style, carries the text value over and stores the article.
 */
#region -using directives--------------------------------------------------------
using System;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;
#endregion ---------------------------------------------------------------------

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.DiscreteArticleConverters
{
    internal sealed class NewsArticleConverter
    {
        #region === Init's & Objs =======================================
        private readonly Cancelable _cancelable;
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebProject _project;
        private const string OldArticleStyleName = "News";
        private const string OldArticleStyleTextFieldName = "Text";
        private const string NewArticleStyle = "Text";
        private const string NewArticleStyleTextField = "Text";

        public NewsArticleConverter(
          IRuntimeBusinessLogicHost host,
          WebProject project,
          Cancelable cancelable
          )
        {
            _host = host;
            _project = project;
            _cancelable = cancelable;
        }
        #endregion ================================================================

        #region === Exposed Interfaces ==================================
        public void ConvertNewsArticles()
        {
            var allArticles = _project.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.ActiveAndInactive);
            foreach (var article in allArticles)
            {
                // Throws once cancellation is requested. Articles already converted stay
                // converted, because each one is stored on its own.
                CancelHelper.CheckThrowCancel(_cancelable, null);

                // The style match ignores case, so "news" or "NEWS" also qualify.
                if (string.Equals(article.StyleName, OldArticleStyleName, StringComparison.InvariantCultureIgnoreCase))
                {
                    doProcessArticle(article);
                }
            }
        }

        private static void doProcessArticle(WebArticle article)
        {
            // Each field except the text field must be null, empty or whitespace, or be accepted
            // by StandardArticleConverter.CheckIsBoolFalse. The first field that fails ends the
            // method and leaves the article untouched. For example, Text="Hello" with Image=" " is
            // converted. A non-blank field for which CheckIsBoolFalse returns false keeps the
            // article at "News".
            foreach (var key in article.Values.Keys)
            {
                if (!string.Equals(key, OldArticleStyleTextFieldName, StringComparison.InvariantCultureIgnoreCase))
                {
                    var val = article.Values[key];
                    // A null value becomes an empty string, so it counts as blank.
                    var valString = (val == null ? string.Empty : val.ToString());
                    if (!string.IsNullOrWhiteSpace(valString) && !StandardArticleConverter.CheckIsBoolFalse(article, key, valString))
                    {
                        return;
                    }
                }
            }

            transferArticle(article);
        }

        internal static void transferArticle(WebArticle article)
        {
            // Store is called last, after the new style name and the copied value are both set on
            // the article.
            article.StyleName = NewArticleStyle;
            article.Values[NewArticleStyleTextField] = article.Values[OldArticleStyleTextFieldName];
            article.Store();
        }
        #endregion ================================================================
    }
}
