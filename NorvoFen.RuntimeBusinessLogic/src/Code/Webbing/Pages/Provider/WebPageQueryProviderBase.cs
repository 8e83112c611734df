/*
 * Defines the lookups a page query provider offers for one WebProject: a page or project folder by
 * ID, a folder's page by position, and a page's direct or deep children and their counts, each
 * filtered by active and visibility mode.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages.Provider {
	#region Using Directives
	using System.Collections.Generic;
	using NorvoFen.RuntimeBase.Code.Model;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement;
	#endregion

	internal abstract class WebPageQueryProviderBase {
		private readonly WebProject _webProject;

		public WebPageQueryProviderBase(WebProject webProject) {
			this._webProject = webProject;
		}

		protected WebProject WebProject {
			get { return this._webProject; }
		}

		/// <summary>
		/// Discards whatever a subclass has cached so later lookups read current data.
		/// </summary>
		public abstract void Reset();
		internal abstract WebProjectFolder GetProjectFolderByID(int id);
		internal abstract WebPage GetGlobalPageByPosition(WebProjectFolder projectFolder, int position);
		internal abstract List<IWebPage> GetPageChildPages(IWebPage page, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode);
		internal abstract List<IWebPage> GetPageChildPagesDeep(IWebPage page, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode);
		internal abstract int GetPageChildCount(IWebPage page, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode);
		internal abstract int GetPageChildCountDeep(IWebPage page, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode);
		internal abstract WebPage GetPageByID(int id);
	}
}
