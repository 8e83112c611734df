using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.LegacyRuntimeBase.Caching
{
	/// <summary>
	/// Defines an interface for an cache that can
	/// be activated and deactivated by a central
	/// cache manager instance at runtime.
	/// </summary>
	public interface IActivatableCache
	{
		/// <summary>
		/// Determines if this cache is active.
		/// </summary>
		bool IsCacheActive
		{
			// While this is false the cache is expected to be bypassed.
			get;
			// Turning a cache off does not itself clear it; call ClearCache for that.
			set;
		}

		/// <summary>
		/// Clears the cache of this instance.
		/// </summary>
		void ClearCache();
	}
}
