/*
 * Gives scripts get, set, remove and clear calls on page-lifetime storage. Each call forwards to
 * the PageLifetimeRenderStorage of RenderingContext.Shared, so every instance built on the same
 * Shared object reads and writes the same entries.
 */
#region Using Directives

using NorvoFen.RuntimeBusinessLogic.Rendering.Core;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
	public class InMemoryStorageScriptObject : BaseScriptObject
	{
		internal InMemoryStorageScriptObject(RenderingContext renderingContext)
			: base(renderingContext)
		{
		}

		#region Public Functions
		/// <summary>
		/// Passes null as the fallback when none is given, so a missing key and a stored null look
		/// the same to the caller.
		/// </summary>
		public string? get(string key, string? fallback = null) =>
			RenderingContext.Shared.PageLifetimeRenderStorage.Get(key, fallback);

		public void set(string key, string value) => RenderingContext.Shared.PageLifetimeRenderStorage.Set(key, value);

		public void remove(string key) => RenderingContext.Shared.PageLifetimeRenderStorage.Remove(key);

		public void clear() => RenderingContext.Shared.PageLifetimeRenderStorage.Clear();
		#endregion
	}
}
