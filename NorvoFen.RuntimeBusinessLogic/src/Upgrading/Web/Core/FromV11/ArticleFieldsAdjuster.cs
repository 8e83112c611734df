/*
 * For every article, active or inactive, of a project that is not itself a widgets project, this
 * adds each field that the same-named article style in the widgets project defines but the article
 * lacks, using the field definition's default value. The style is looked up by the article's style
 * name with the Bubble lookup kind. Only articles that actually gained a value are stored. The
 * project's dependency manager is switched off for the whole pass and its previous state is
 * restored afterwards, even when processing throws.
 */
using System;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV11
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
    sealed class ArticleFieldsAdjuster
    {
        readonly WebProject _project;
        readonly WebProject _widgetsProject;

        public ArticleFieldsAdjuster(WebProject project)
        {
            _project = project;
            // The widgets project is captured once here and used for every style lookup in
            // processArticle.
            _widgetsProject = project.WidgetsWebProject;
        }

        public void AdjustFields()
        {
            // A widgets project is left untouched, and its dependency manager state is never
            // changed.
            if (_project.IsWidgetWebProject)
                return;

            checkLoadProject();

            var articles = _project.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.ActiveAndInactive);

            // The current Enabled value is saved so the finally block restores whatever the caller
            // had, rather than forcing it to true.
            bool oldDependencyManagerEnabled = _project.DependencyManager.Enabled;
            _project.DependencyManager.Enabled = false;
            try {
                // A null article list processes nothing, but the finally block still restores the
                // dependency manager flag.
                if (articles != null) {
                    foreach (var article in articles) {
                        processArticle(article);
                    }
                }
            } finally {
                _project.DependencyManager.Enabled = oldDependencyManagerEnabled;
            }
        }

        private void checkLoadProject()
        {
        }

        private void processArticle(WebArticle article)
        {
            var articleStyleName = article.StyleName;
            var widgetArticleStyle = _widgetsProject.StyleManager.GetArticleStyleByName(articleStyleName,
                                                                                        WebStyleLookupKind.Bubble);

            // If no style with that name is found, the article is neither changed nor stored.
            if (widgetArticleStyle != null) {
                // The flag collects results across all fields, so Store runs at most once per
                // article and not at all when every field already existed.
                bool wantSave = false;

                foreach (var fieldDefinition in widgetArticleStyle.GetFieldDefinitionsAllFlat()) {
                    if (processFieldDefinition(fieldDefinition, article)) {
                        wantSave = true;
                    }
                }

                if (wantSave) {
                    article.Store();
                }
            }
        }

        private static bool processFieldDefinition(WebStyleFieldDefinitionBase fieldDefinition, WebArticle article)
        {
            // Keys are compared case-insensitively with the current culture, so an existing key
            // "Title" counts as present for a definition named "title" and nothing is added.
            if (article.ElementValues.Keys
                .Cast<string>().Any(elementValue => string.Compare(elementValue, fieldDefinition.Name, StringComparison.CurrentCultureIgnoreCase) == 0))
                return false;

            // The new key uses the definition's exact Name; e.g. keys {"Title"} with definitions
            // Title and Teaser add only Teaser, set to its default value, and the method returns
            // true.
            article.ElementValues[fieldDefinition.Name] = fieldDefinition.DefaultValue;
            return true;
        }
    }
}
