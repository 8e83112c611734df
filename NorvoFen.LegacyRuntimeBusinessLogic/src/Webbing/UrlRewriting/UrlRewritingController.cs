/*
 * Holds a web project's URL-rewriting settings and can build rewrite records for every page.
 * CreateInitialRewriteRecords passes each page, active or inactive, dirty or clean, to a fresh
 * UrlRewritingPageChangeController as if the page had just been stored.
 */
using System.Collections.Generic;
using NorvoFen.LegacyRuntimeBase;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting.DB;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting {
	public sealed class UrlRewritingController {
		private readonly WebProject _project;
		public UrlRewritingController( WebProject project) {
			_project = project;
			Settings = new UrlRewritingSettings( project);
			Settings.Load();			
		}

		public UrlRewritingSettings Settings{get;private set;}

		public WebProject Project{get{return _project;}}

		public void CreateInitialRewriteRecords() {
			IEnumerable<WebPage> pages = _project.PageManager.GetAllPagesDeep(PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveDirtyMode.DirtyAndClean, StoreInformation.All);
			// The page change controller loads its own settings, so unsaved changes to Settings on
			// this instance do not decide whether records are built.
			var ctrl = new UrlRewritingPageChangeController(_project);
			foreach (var page in pages) {
				ctrl.NotifyPageStored(page);
			}
		}
	}
}
