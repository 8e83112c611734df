/*
 * Rewrites the stored ParentPageIDs of every page in a web project. It walks each project folder
 * and then, depth first, every child page, whether active or inactive and visible or invisible.
 * Each node is updated before its children are visited. Cancellation is checked before every
 * folder and page, so a cancel stops the walk between updates.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Hierarchy;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
    public sealed class WebProjectUpgradeHelper
    {
        private readonly Cancelable _cancelable;
        private readonly Webbing.Projects.WebProject _webProject;

        public WebProjectUpgradeHelper(Webbing.Projects.WebProject webProject, Cancelable cancelable)
        {
            _webProject = webProject;
            _cancelable = cancelable;
        }

        /// <summary>
        /// Project folders are the roots of the walk, so only pages reachable below some folder get
        /// updated.
        /// </summary>
        public void RecalculateAllPageHierachyPaths()
        {
            WebProjectFolderCollection projectFolders = _webProject.PageManager.GetAllProjectFolders();

            foreach (WebProjectFolder projectFolder in projectFolders)
            {
                // Checked per folder as well as per page, so a cancel takes effect before the
                // folder's own update.
                CancelHelper.CheckThrowCancel(_cancelable, null);

                coreCalculate(projectFolder);

                WebPageCollection pages = _webProject.PageManager.GetPageChildPages(projectFolder, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);

                foreach(WebPage page in pages)
                {
                    doRecalculateAllPageHierachyPaths(page);
                }
            }
        }

        /// <summary>
        /// Recursion depth equals page nesting depth, and each page's row is written before any of
        /// its children.
        /// </summary>
        private void doRecalculateAllPageHierachyPaths(WebPage page)
        {
            CancelHelper.CheckThrowCancel(_cancelable, null);

            coreCalculate(page);

            WebPageCollection pages = _webProject.PageManager.GetPageChildPages(page, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);

            foreach (WebPage p in pages)
            {
                doRecalculateAllPageHierachyPaths(p);
            }
        }

        private void coreCalculate(WebPage page)
        {
            string ids = HierarchyHelper.RecalculateParentHierarchyIDs(page);

            // A null or empty result leaves the row unchanged rather than writing an empty value.
            if (!string.IsNullOrEmpty(ids))
            {
                // Single quotes are doubled so the ID list stays inside its SQL string literal,
                // and the statement is tagged with the Page table for the data cache.
                _webProject.DataQuerier.ExecuteNonQuery(string.Format("UPDATE [Page] SET [ParentPageIDs]='{0}' WHERE [ID]={1}",
                    ids.Replace("'", "''"), page.ID), new DataCacheInformation(new string[] { "Page" }));
            }
        }
    }
}
