namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125.FormAssetsConversion
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using ZetaLongPaths;
    using NorvoFen.RuntimeBase.Html;
    using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
    using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
    using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

    /// <summary>
    /// WebProjectFormConverter
    /// </summary>
    internal sealed class WebProjectFormConverter
    {
        /// <summary>
        /// Project that supplies the articles, styles and DataQuerier used throughout.
        /// </summary>
        private readonly WebProject _webProject;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="webProject"></param>
        [DebuggerStepThrough]
        public WebProjectFormConverter(WebProject webProject)
        {
            _webProject = webProject;
        }

        /// <summary>
        /// Convert
        /// </summary>
        public void Convert()
        {
            foreach (var article in _webProject.ArticleManager.GetAllArticles(ArticleActiveMode.All))
            {
                var formOid = isFormArticle(article);
                if (!string.IsNullOrEmpty(formOid))
                {
                    doProcessFormArticle(article, formOid);
                }
            }
        }

        private void doProcessFormArticle(WebArticle article, string formOid)
        {
            // write out optional text article
            var counter = 0;
            // The text is trimmed, and it is null when the article's text value is null.
            var text = getText(article);
            if (!ProducerHtmlHelper.IsHtmlEmpty(text))
            {
                var textStyle = getTextArticleStyle();
                // Positions follow the old article: with the old article at 5, the text article
                // goes to 6 and the form article to 7; without text, the form article goes to 6.
                var textArticle = new WebArticle(article.Page)
                {
                    PageID = article.PageID,
                    AreaName = article.AreaName,
                    StyleName = textStyle.Name,
                    EditorType = textStyle.EditorType,
                    ParagraphID = article.ParagraphID,
                    ParagraphColumnID = article.ParagraphColumnID,
                    OrderPosition = article.OrderPosition + counter + 1,
                    Name = article.Name,
                    NameLevel = article.NameLevel,
                    NameAlign = article.NameAlign,
                };
                // The item template is set before the style fields are copied and before the
                // style's default values are filled in below.
                textArticle.SetDefaultItemTemplate();
                textArticle.FillThingsFromStyle(textStyle);

                // fill values (but use no overridden style as we have replaced it)
                WebArticleManager.FillDefaultValuesFromStyle(textArticle, null);

                // write out text
                textArticle.Values[@"text"] = text;

                // This is stored before the asset lookup, so it stays even when no asset row is
                // found.
                textArticle.Store(null);
                // Counter is 1 once a text article exists; this moves the form article one
                // position down and tells it not to take the heading.
                counter++;
            }

            // process form
            formOid = formOid.Replace(@"oid://form/", string.Empty);
            var legacyFormAssetRow = _webProject.DataQuerier.ExecuteRow(
                @"SELECT *
				FROM [Asset] 
				WHERE [ObjectID]=@ObjectID AND [Type]=@Type",
                _webProject.DataQuerier.CreateParameterCollection(
                    _webProject.DataQuerier.CreateParameter(@"@ObjectID", formOid),
                    _webProject.DataQuerier.CreateParameter(@"@Type", 2)),
                new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation(new [] { @"Asset", }));
            // With no matching asset, the old article is kept, and a text article stored above is
            // not removed.
            if (legacyFormAssetRow == null)
                return;
            var legacyFormAsset = LegacyFormAssetController.LoadAsset(legacyFormAssetRow);

            // resort for next article after an added text article
            var formArticleStyle = getFormArticleStyle();
            var formArticle = new WebArticle(article.Page)
            {
                PageID = article.PageID,
                AreaName = article.AreaName,
                StyleName =  formArticleStyle.Name,
                EditorType = formArticleStyle.EditorType,
                ParagraphID = article.ParagraphID,
                ParagraphColumnID = article.ParagraphColumnID,
                OrderPosition = article.OrderPosition + counter + 1,
            };
            formArticle.SetDefaultItemTemplate();
            formArticle.FillThingsFromStyle(formArticleStyle);

            // fill values (but use no overridden style as we have replaced it)
            WebArticleManager.FillDefaultValuesFromStyle(formArticle, null);

            // The heading moves to the form article only when no text article took it.
            if (counter <= 0)
            {
                formArticle.Name = article.Name;
                formArticle.NameLevel = article.NameLevel;
                formArticle.NameAlign = article.NameAlign;
            }

            // The old article is deleted only after the new one is filled and stored; if either
            // step throws, the old article remains.
            doMigrate(legacyFormAsset, formArticle);
            formArticle.Store(null);
            article.Delete();
        }

        private static void doMigrate(LegacyFormAssetModel legacyFormAsset, WebArticle newArticle)
        {
            WebProjectCoreFormConverter.CoreConvert(legacyFormAsset, newArticle);
        }

        /// <summary>
        /// getFormArticleStyle
        /// </summary>
        /// <returns></returns>
        private WebArticleStyle getFormArticleStyle()
        {
            // First throws when the project has no article style with the HtmlForm editor type.
            var style = _webProject.StyleManager.GetAllArticleStyles().First(s=>s.EditorType == ArticleEditorType.HtmlForm);
            return style;
        }

        private WebArticleStyle getTextArticleStyle()
        {
            // Needs a style named text (any case) with editor type None; First throws if none
            // exists.
            var style = _webProject.StyleManager.GetAllArticleStyles().First(s => s.EditorType == ArticleEditorType.None && s.Name.EqualsNoCase(@"text"));
            return style;
        }

        /// <summary>
        /// isFormArticle
        /// </summary>
        /// <param name="article"></param>
        /// <returns></returns>
        private static string isFormArticle(IDynamicDialogPartProvider article)
        {
            // Values are checked in key order, and the first whose string form contains the marker
            // wins.
            foreach (var key in article.Values.Keys)
            {
                var val = article.Values[key];
                if (val != null && val.ToString().Contains("oid://form/"))
                    return val.ToString();
            }
            return null;
        }

        private static string getText(IDynamicDialogPartProvider article)
        {
            // The text key is read from Values and its string form is trimmed.
            var text = article.Values[@"text"];
            return text?.ToString().Trim();
        }
    }
}
