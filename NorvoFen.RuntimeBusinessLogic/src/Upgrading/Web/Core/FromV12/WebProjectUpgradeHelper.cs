/*
 * Rewrites the stored ParentPageIDs of every page in a web project.
 * RecalculateAllPageHierachyPaths updates each project folder, then recurses depth-first through
 * all of its child pages, active or not and visible or not. Cancellation is checked at every node.
 */
using System;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.DataQuerying;
using NorvoFen.RuntimeBusinessLogic.Hierarchy;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
	public sealed class WebProjectUpgradeHelper
	{
		private readonly Cancelable _cancelable;
		private readonly WebProject _webProject;

		public WebProjectUpgradeHelper(WebProject webProject, Cancelable cancelable)
		{
			this._webProject=webProject;
			this._cancelable=cancelable;
		}

		public void RecalculateAllPageHierachyPaths()
		{
			var projectFolders=_webProject.PageManager.GetAllProjectFolders();

			foreach(var folder in projectFolders) {
				CancelHelper.CheckThrowCancel(_cancelable, null);
				coreCalculate(folder);
				var items=_webProject.PageManager.GetPageChildPages(folder, PageActiveMode.All, PageVisibleMode.All);

				foreach(var item in items) {
					doRecalculateAllPageHierachyPaths(item);
				}
			}
		}

		private void doRecalculateAllPageHierachyPaths(WebPage page)
		{
			CancelHelper.CheckThrowCancel(_cancelable, null);
			coreCalculate(page);

			var items=_webProject.PageManager.GetPageChildPages(page, PageActiveMode.All, PageVisibleMode.All);

			// Recursion goes as deep as the pages are nested.
			foreach(var chlPage in items) {
				doRecalculateAllPageHierachyPaths(chlPage);
			}
		}

		private void coreCalculate(WebPage page)
		{
			var calculatedHierachy=HierarchyHelper.RecalculateParentHierarchyIDs(page);
				// A null or empty result skips the update and leaves the stored value unchanged.
				if(!String.IsNullOrEmpty(calculatedHierachy)) {
					// Single quotes in the value are doubled so the value stays inside the SQL
					// string literal. The page ID is formatted straight into the WHERE clause.
					_webProject.DataQuerier.ExecuteNonQuery(string.Format(@"UPDATE [Page] SET [ParentPageIDs]='{0}' WHERE [ID]={1}", calculatedHierachy.Replace("'", "''"), page.ID),
						new DataCacheInformation("Page"));
				}
		}
	}
}
