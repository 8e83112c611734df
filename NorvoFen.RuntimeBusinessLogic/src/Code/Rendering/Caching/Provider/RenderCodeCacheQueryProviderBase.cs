using System.Data.Common;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using Ralvenor.EnterpriseLibrary.Data.Common;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using Ralvenor.EnterpriseLibrary.Data.Caching;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Caching.Provider
{
	/// <summary>
	/// Storage for rendered code cache entries, keyed by merged name and also deletable by type,
	/// page, page item and version.
	/// </summary>
	internal abstract class RenderCodeCacheQueryProviderBase
	{
		#region Fields (1) 

		private readonly WebProject _webProject;

		#endregion Fields 

		#region Constructors (1) 

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderCodeCacheQueryProviderBase"/> class.
		/// </summary>
		/// <param name="webProject">The web project.</param>
		internal RenderCodeCacheQueryProviderBase(WebProject webProject)
		{
			_webProject = webProject;
		}

		#endregion Constructors 

		#region Properties (1) 

		/// <summary>
		/// Gets the web project.
		/// </summary>
		/// <value>The web project.</value>
		protected WebProject WebProject
		{
			get
			{
				return _webProject;
			}
		}

		#endregion Properties 

		#region Methods (12) 

		/// <summary>
		/// Resets this instance.
		/// </summary>
		internal abstract void Reset();

		/// <summary>
		/// Flushes this instance.
		/// </summary>
		internal abstract void Flush();

		/// <summary>
		/// Stores the code cache item.
		/// </summary>
		/// <param name="codeCacheItem">The code cache item.</param>
		internal abstract void StoreCodeCacheItem(RenderCodeCacheItem codeCacheItem);

		/// <summary>
		/// Gets the object value by merged name.
		/// </summary>
		/// <param name="mergedName">Name of the merged.</param>
		/// <returns></returns>
		internal abstract object GetObjectValueByMergedName(string mergedName);

		/// <summary>
		/// Deletes all.
		/// </summary>
		internal abstract void DeleteAll();

		/// <summary>
		/// Deletes the by type and page item ID.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="pageItemID">The page item ID.</param>
		/// <param name="version">The version.</param>
		internal abstract void DeleteByTypeAndPageItemID(RenderCodeCacheItemType type, int pageItemID, VersioningVersion version);

		/// <summary>
		/// Deletes the by type.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="version">The version.</param>
		internal abstract void DeleteByType(RenderCodeCacheItemType type, VersioningVersion version);

		/// <summary>
		/// Deletes the by merged name.
		/// </summary>
		/// <param name="mergedName">Name of the merged.</param>
		internal abstract void DeleteByMergedName(string mergedName);

		/// <summary>
		/// Deletes the merged name by type and page ID.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="pageID">The page ID.</param>
		/// <param name="version">The version.</param>
		internal abstract void DeleteByTypeAndPageID(RenderCodeCacheItemType type, int pageID, VersioningVersion version);

		/// <summary>
		/// Deletes the by type and type and page ID.
		/// </summary>
		/// <param name="type1">The type1.</param>
		/// <param name="type2">The type2.</param>
		/// <param name="pageID">The page ID.</param>
		/// <param name="version">The version.</param>
		internal abstract void DeleteByTypeAndTypeAndPageID(RenderCodeCacheItemType type1, RenderCodeCacheItemType type2, int pageID, VersioningVersion version);

		#endregion Methods
	}
}
