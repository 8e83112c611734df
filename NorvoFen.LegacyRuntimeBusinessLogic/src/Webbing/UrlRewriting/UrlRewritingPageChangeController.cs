/*
 * Keeps each page's rewrite records in step with page changes, so a URL the page once had can be
 * mapped to its current URL. Every Notify method returns at once unless the settings loaded in the
 * constructor mark rewriting as active. Storing an active page with a new URL or active state adds
 * a record from the previous URL to the new one. Storing an inactive page, or deleting one,
 * removes all of that page's records.
 */
using System;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting.DB;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting {

	public sealed class UrlRewritingPageChangeController {

		private readonly WebProject _project;
		private readonly UrlRewritingSettings _settings;

		public UrlRewritingPageChangeController( WebProject project) {
			_project = project;
			_settings = new UrlRewritingSettings( project);
			_settings.Load();
		}

		/// <summary>
		/// Write-only: it records the time of the last record change in the project's dynamic
		/// settings without flushing them.
		/// </summary>
		private DateTime LastChangeDate{
			set{
				_project.SettingsDynamic["UrlRewrite.LastChangeDate"] = value;
			}
		}

		/// <summary>
		/// Marks the last record in the page's collection, taken as the newest, as once live, so a
		/// later store keeps it instead of deleting it.
		/// </summary>
		public void NotifyPagePublished( int pageID) {
			if( !_settings.IsActive)
				return;
			var rwMgr = new PageRewriteDBManager( _project);
			PageRewriteInfoCollection rws = rwMgr.GetAllRewritesForPage( pageID, PageRewriteDBManager.PageByIDPublicMode.All);
			if( rws.Count > 0) {
				// we set the newest to WasLive=true
				PageRewriteInfo info = rws[ rws.Count-1];
				info.WasLive = true;
				info.Store();
			}
		}
		
		public void NotifyPageDeletedOnServer( int pageID) {
			NotifyPagePublished( pageID);
		}

		private void adjustInfos( int pageID) {
			var rwMgrInner = new PageRewriteDBManager( _project);
			PageRewriteInfoCollection rwsInner = rwMgrInner.GetAllRewritesForPage( pageID, PageRewriteDBManager.PageByIDPublicMode.All);
			// Collapses redirect chains. With records /a to /b and /b to /c, both older records
			// end up with UrlNew /c, so every old URL leads straight to the current one.
			if( rwsInner.Count > 1) {
				PageRewriteInfo recent = rwsInner[ rwsInner.Count-1];
				for( int i1 = 0; i1 < rwsInner.Count-1; i1++) {
					PageRewriteInfo info1 = rwsInner[ i1];
					info1.UrlNew = recent.UrlNew;
					info1.Store();
				}
			}
		}
		
		public void NotifyPageStored( WebPage page) {
			if( !_settings.IsActive)
				return;
			var rwMgr = new PageRewriteDBManager( _project);
			string url = UrlRewriteHelper.GetPageUrl( page);
			
			PageRewriteInfo info = rwMgr.GetNewestInfoForPage( page);
			// Nothing happens when the newest record already matches the page's URL and active
			// state, so repeated stores add no records.
			if( info == null || url != info.UrlNew || page.IsActive != info.PageActiveState) {
				if( page.IsActive) {
					removeOldSimilarInfos( rwMgr, page);

					PageRewriteInfoCollection rws = rwMgr.GetAllRewritesForPage( page.ID, PageRewriteDBManager.PageByIDPublicMode.All);
					if( rws.Count > 0) {
						// we have to adjust the last one
						PageRewriteInfo oldInfo = rws[ rws.Count-1];
						PageRewriteInfo newInfo = rwMgr.FactorizeInfo();
						newInfo.PageID = page.ID;
						newInfo.PageActiveState = page.IsActive;
						// Example: a page last recorded at /a and now stored at /b gets a new
						// record from /a to /b.
						newInfo.UrlOld = oldInfo.UrlNew;
						newInfo.UrlNew = UrlRewriteHelper.GetPageUrl( page);
						newInfo.Store();
						// now find all old infos and delete them
						foreach( PageRewriteInfo info1 in rws) {
							if( !info1.WasLive)
								info1.Delete();
						}
						adjustInfos( page.ID);
					} else {
						PageRewriteInfo info1 = rwMgr.FactorizeInfo();
						info1.PageID = page.ID;
						info1.PageActiveState = page.IsActive;
						info1.UrlNew = UrlRewriteHelper.GetPageUrl( page);
						info1.Store();
					}
					
					LastChangeDate = DateTime.Now;

				} else {
					NotifyPageDeleted( page);	
				}
				
			}
		}

		/// <summary>
		/// Deletes records of other pages that the Old lookup finds for this page's current URL, so
		/// that URL no longer points elsewhere. An empty URL skips the lookup.
		/// </summary>
		private static void removeOldSimilarInfos( PageRewriteDBManager mgr, WebPage page) {
			string url = UrlRewriteHelper.GetPageUrl( page);
			if( !String.IsNullOrEmpty( url)) {
				PageRewriteInfoCollection rws1 = mgr.GetRewritesByUrl( url, PageRewriteDBManager.PageByUrlGetMode.Old);
				if( rws1 != null) {
					foreach( PageRewriteInfo info1 in rws1) {
						if( info1.PageID != page.ID) {
							info1.Delete();	
						}
					}
				}
			}
		}
		
		public void NotifyPageDeleted( WebPage page) {
			if( !_settings.IsActive)
				return;
			var rwMgr = new PageRewriteDBManager( _project);
			rwMgr.DeleteAllRewritesForPage( page.ID);
			LastChangeDate = DateTime.Now;
		}
	}
}
