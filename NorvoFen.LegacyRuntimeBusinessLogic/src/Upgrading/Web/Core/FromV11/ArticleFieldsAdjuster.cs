/*
 * Fills in missing field values on every article, active and inactive, of a non-widget project,
 * using the article style of the same name in the project's widgets project as the reference. For
 * each article whose style is found there, each field definition of that style without a matching
 * key among the article's element values gets its default value, and the article is stored once if
 * anything was added. The dependency manager is switched off for the whole loop and put back to
 * its previous state afterwards.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV11
{
    using System.Linq;
    using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;

    internal sealed class ArticleFieldsAdjuster
    {
        private readonly Webbing.Projects.WebProject _project;
        private readonly Webbing.Projects.WebProject _widgetsProject;

        public ArticleFieldsAdjuster(Webbing.Projects.WebProject project)
        {
            this._project = project;
            // The widgets project is read once here, so the lookups in processArticle all go to
            // the project that was linked when this instance was created.
            this._widgetsProject = project.WidgetsWebProject;
        }

        public void AdjustFields()
        {
            // Widget projects are skipped entirely and nothing is changed in them.
            if (!this._project.IsWidgetWebProject)
            {
                this.checkLoadProject();

                var articles = this._project.PageItemManager.GetAllArticles(
                    Webbing.PageItems.Common.PageItemRetrieveActiveMode.ActiveAndInactive);
                // The current state is saved so the finally block can restore it rather than force
                // it on, even if processArticle throws part way through the articles.
                var dependencyManagerEnabled = this._project.DependencyManager.Enabled;
                this._project.DependencyManager.Enabled = false;
                try
                {
                    if (articles != null)
                    {
                        foreach (var article in articles)
                        {
                            this.processArticle(article);
                        }
                    }
                }
                finally
                {
                    this._project.DependencyManager.Enabled = dependencyManagerEnabled;
                }
            }
        }

        private void checkLoadProject()
        {
        }

        private void processArticle(Webbing.PageItems.Articles.WebArticle article)
        {
            var styleName = article.StyleName;
            // The style is looked up by the article's own style name with Bubble lookup in the
            // widgets project, not in the article's project.
            var widgetStyle = this._widgetsProject.StyleManager
                .GetArticleStyleByName(
                styleName,
                Webbing.Styles.WebStyleLookupKind.Bubble);
            if (widgetStyle != null)
            {
                // The flag collects results over all fields so that Store runs at most once per
                // article, however many fields were added.
                bool somethingMissing = false;
                foreach (
                    var fieldDefinition in widgetStyle.GetFieldDefinitionsAllFlat())
                {
                    if (processFieldDefinition(fieldDefinition, article))
                    {
                        somethingMissing = true;
                    }
                }
                if (somethingMissing)
                {
                    article.Store();
                }
            }
        }

        private static bool processFieldDefinition(
                Webbing.Styles.FieldDefinitions.WebStyleFieldDefinitionBase fieldDefinition,
                Webbing.PageItems.Articles.WebArticle article)
        {
            // Keys are matched case-insensitively under the current culture, so an existing
            // "title" key counts as present for a field named "Title".
            var isPresent =
                article.ElementValues.Keys.Cast<string>()
                    .Any(
                        elementValue =>
                            string.Compare(
                                elementValue,
                                fieldDefinition.Name,
                                System.StringComparison.CurrentCultureIgnoreCase)
                            == 0);
            if (isPresent)
            {
                return false;
            }
            else
            {
                // Example: if the keys are "Title" and the style defines Title, Body and Image,
                // the loop adds Body and Image with their defaults, and this returns true for each
                // of those two.
                article.ElementValues[fieldDefinition.Name] = fieldDefinition.DefaultValue;
                return true;
            }
        }
    }
}
