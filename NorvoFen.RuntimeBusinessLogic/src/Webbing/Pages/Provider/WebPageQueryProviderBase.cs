/*
 * Defines the page queries a storage-specific provider must answer, and gives every subclass the
 * WebProject it was created for. The project is stored once in the constructor and read through
 * the protected WebProject property, which is how subclasses reach the data querier and the page
 * factory.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages.Provider
{
	internal abstract class WebPageQueryProviderBase
	{
		#region Fields

		private readonly WebProject _webProject;

		#endregion

		#region Protected Constructors (1) 

		protected WebPageQueryProviderBase(WebProject webProject)
		{
			_webProject = webProject;
		}

		#endregion Constructors

		#region Protected Properties (1) 

		protected WebProject WebProject
		{
			get { return _webProject; }
		}

		#endregion Properties

		#region Public Methods (1) 

		public abstract void Reset();

		#endregion

		#region Internal Methods (8) 

		internal abstract WebProjectFolder GetProjectFolderByID(int id);
		internal abstract WebPage GetGlobalPageByPosition(WebProjectFolder projectFolder, int position);
		internal abstract IEnumerable<IWebPage> GetPageChildPages(
			IWebPage page,
			PageActiveMode activeMode,
			PageVisibleMode visibilityMode);
		internal abstract IEnumerable<IWebPage> GetPageChildPagesDeep(
			IWebPage page,
			PageActiveMode activeMode,
			PageVisibleMode visibilityMode);
		internal abstract int GetPageChildCount(
			IWebPage page,
			PageActiveMode activeMode,
			PageVisibleMode visibilityMode);
		internal abstract int GetPageChildCountDeep(
			IWebPage page,
			PageActiveMode activeMode,
			PageVisibleMode visibilityMode);
		/// <summary>
		/// In the OleDB provider, this lookup and the folder lookup both return null when no row
		/// matches the id.
		/// </summary>
		internal abstract WebPage GetPageByID(int id);
		internal abstract bool HasPageDontCacheItems(
			WebPage page,
			string areaName,
			PageActiveMode activeMode);

		#endregion Methods
	}
}
