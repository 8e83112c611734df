/*
 * Walks the page tree of every project folder depth-first and has each page recompute its parent
 * hierarchy IDs. Recalculate is the only public entry point; it takes the folders from the
 * project's page manager and recurses through ChildPages.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Hierarchy;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Preparing
{
    /// <summary>
    /// Recalculates all necessary values for old project. (page hierarchy id e.g.)
    /// </summary>
    public class ProjectRecalculator
    {
        private WebProject project;

        /// <summary>
        /// For general project settings.
        /// </summary>
        public ProjectRecalculator(WebProject project)
        {
            this.project = project;
        }

        /// <summary>
        /// Recalculates all needed values.
        /// </summary>
        public void Recalculate()
        {
            recalculatePageHierarchyIDs();
        }

        private void recalculatePageHierarchyIDs()
        {
            List<WebProjectFolder>? webProjectFolders = project.PageManager.GetAllProjectFolders();
            // A null folder list means nothing is recalculated and no error is raised.
            if (webProjectFolders != null)
                foreach (WebProjectFolder folder in webProjectFolders)
                    doProcessPage(folder);
        }

        /// <summary>
        /// Folders enter here as pages; each page is handled before its children, recursing once
        /// per tree level.
        /// </summary>
        private static void doProcessPage(WebPage page)
        {
            ((IHierarchy)page).RecalculateParentHierarchyIDs();
            WebPageCollection? webPageCollection = page.ChildPages;
            if (webPageCollection != null)
                foreach (WebPage child in webPageCollection)
                    doProcessPage(child);
        }
    }
}
