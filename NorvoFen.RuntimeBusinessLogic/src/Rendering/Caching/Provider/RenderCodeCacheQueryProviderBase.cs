/*
 * Declares the operations a render code cache store must provide: reset, flush, storing an item,
 * reading a value by merged name, and deleting items by merged name, by type, or by type plus a
 * page or page item ID, with output information passed to the type-based deletes.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Caching.Provider
{
	internal abstract class RenderCodeCacheQueryProviderBase
	{
		internal abstract void Reset();

		internal abstract void Flush();

		internal abstract void StoreCodeCacheItem(RenderCodeCacheItem codeCacheItem);

		internal abstract object GetObjectValueByMergedName(string mergedName);

		internal abstract void DeleteAll();

		internal abstract void DeleteByTypeAndPageItemID(RenderCodeCacheItemType type, int pageItemID, OutputInformation outputInformation);

		internal abstract void DeleteByType(RenderCodeCacheItemType type, OutputInformation outputInformation);

		internal abstract void DeleteByMergedName(string mergedName);

		internal abstract void DeleteByTypeAndPageID(RenderCodeCacheItemType type, int pageID, OutputInformation outputInformation);

		internal abstract void DeleteByTypeAndTypeAndPageID(RenderCodeCacheItemType type1, RenderCodeCacheItemType type2, int pageID, OutputInformation outputInformation);

		internal RenderCodeCacheQueryProviderBase(WebProject webProject)
		{
			WebProject = webProject;
		}

		/// <summary>
		/// The constructor sets this once, and the private setter stops subclasses from replacing
		/// it.
		/// </summary>
		protected WebProject WebProject { get; private set; }
	}
}
