/*
 * Converts every legacy database article in a web project into a tabular data article. Convert
 * loads all legacy articles through LegacyDatabaseArticleController. For each one, it fetches the
 * live article with the same ID and hands both to a new OneDatabaseConverter. That converter fills
 * the tabular values, stores the article and resets its PageItem Type to 0. Articles are handled
 * one at a time in query order, and an exception ends the run for the rest.
 */
using System.Diagnostics;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125.DatabaseArticleConversions.Legacy;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125.DatabaseArticleConversions
{
    /// <summary>
    /// WebProjectDatabaseConverter
    /// </summary>
    internal sealed class WebProjectDatabaseConverter
    {
        private readonly WebProject _webProject;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="webProject"></param>
        [DebuggerStepThrough]
        public WebProjectDatabaseConverter(WebProject webProject)
        {
            _webProject = webProject;
        }

        /// <summary>
        /// Convert
        /// </summary>
        public void Convert()
        {
            var controller = new LegacyDatabaseArticleController(_webProject);
            // The full list is read before any conversion, so the Type updates made while
            // converting do not change what this run processes.
            var legacyDatabases = controller.GetAllDatabaseArticles();
            foreach (var legacyDatabase in legacyDatabases)
            {
                doConvertOneLegacyDatabaseArticle(legacyDatabase);
            }
        }

        /// <summary>
        /// doConvertOneLegacyDatabaseArticle
        /// </summary>
        /// <param name="legacyDatabase"></param>
        private void doConvertOneLegacyDatabaseArticle(LegacyDatabaseArticleModel legacyDatabase)
        {
            // The legacy ID is the PageItem ID, so it also identifies the live article.
            var article = _webProject.ArticleManager.GetArticleByID(legacyDatabase.ID);
            new OneDatabaseConverter(_webProject).Convert(legacyDatabase, article);
        }
    }
}
