/*
 * Recalculates the parent hierarchy IDs of every page in a web project. It starts from the project
 * folders returned by the page manager and descends recursively through child pages, handling each
 * parent before its children.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Hierarchy;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Preparing
{
    public class ProjectRecalculator
    {
        private readonly WebProject _webProject;
        public ProjectRecalculator(WebProject webProject)
        {
            _webProject = webProject;
        }

        public void Recalculate()
        {
            recalculatePageHierarchyIDs();
        }

        private void recalculatePageHierarchyIDs()
        {
            WebProjectFolderCollection pageAll = _webProject.PageManager.GetAllProjectFolders();

            if (pageAll != null)
            {
                foreach (WebProjectFolder page in pageAll)
                {
                    doProcessPage(page);
                }
            }
        }

        /// <summary>
        /// Recursion depth equals the nesting depth of the page tree; a null ChildPages collection
        /// ends that branch.
        /// </summary>
        private static void doProcessPage(WebPage page)
        {
            ((IHierarchy)page).RecalculateParentHierarchyIDs();

            WebPageCollection pageChildPages = page.ChildPages;

            if (pageChildPages != null)
            {
                foreach (WebPage childPage in pageChildPages)
                {
                    doProcessPage(childPage);
                }
            }
        }
    }
}
