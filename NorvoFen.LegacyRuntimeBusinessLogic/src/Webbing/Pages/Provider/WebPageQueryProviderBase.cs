/*
 * Declares the lookups both page providers implement: page or folder by ID, the nth active visible
 * child of a folder, direct and deep children filtered by active and visibility mode, their
 * counts, and a check for DontCache items in an area. It keeps the WebProject given at
 * construction for the subclasses.
 */
using System.Collections.Generic;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages.Provider
{
	internal abstract class WebPageQueryProviderBase
	{
		#region Fields (1) 

		private readonly WebProject _webProject;
	
		#endregion Fields 

		#region Constructors (1) 

		protected WebPageQueryProviderBase(WebProject webProject)
		{
			_webProject = webProject;
		}

		#endregion Constructors 

		#region Properties (1) 

		protected WebProject WebProject
		{
		
			get { return _webProject; }
		}

		#endregion Properties 

		#region Methods (9) 

		/// <summary>
		/// Drops whatever a provider holds between calls: the DataTable provider clears its
		/// snapshots, and the query provider holds none.
		/// </summary>
		public abstract void Reset();

		internal abstract WebProjectFolder GetProjectFolderByID(int id);
	
		internal abstract WebPage GetGlobalPageByPosition(WebProjectFolder projectFolder, int position);

		internal abstract IEnumerable<IWebPage> GetPageChildPages(
			IWebPage page, 
			PageRetrieveActiveMode activeMode,
			PageRetrieveVisibilityMode visibilityMode);

		internal abstract IEnumerable<IWebPage> GetPageChildPagesDeep(
			IWebPage page, 
			PageRetrieveActiveMode activeMode,
			PageRetrieveVisibilityMode visibilityMode);

		internal abstract int GetPageChildCount(
			IWebPage page, 
			PageRetrieveActiveMode activeMode,
			PageRetrieveVisibilityMode visibilityMode);

		internal abstract int GetPageChildCountDeep(
			IWebPage page, 
			PageRetrieveActiveMode activeMode,
			PageRetrieveVisibilityMode visibilityMode);

		internal abstract WebPage GetPageByID(int id);

		internal abstract bool HasPageDontCacheItems(WebPage page, string areaName,
			PageRetrieveActiveMode activeMode);
		
		#endregion Methods 
	}
}
