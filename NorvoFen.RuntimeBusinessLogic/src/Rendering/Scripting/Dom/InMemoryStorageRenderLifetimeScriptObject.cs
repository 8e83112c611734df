/*
 * Lets scripts get, set, remove and clear string values in the RenderLifetimeRenderStorage. That
 * store is reached through the shared RenderingCentral, not through the per-page storage used by
 * the page-lifetime wrapper.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public sealed class InMemoryStorageRenderLifetimeScriptObject : BaseScriptObject
    {
        internal InMemoryStorageRenderLifetimeScriptObject(RenderingContext renderingContext)
            : base(renderingContext)
        {
        }

        public string get(string key, string fallback = null)
        {
            // A missing context, shared state or storage makes get return null instead of fallback
            // and turns the other methods into no-ops.
            return RenderingContext?.Shared?.RenderingCentral.RenderLifetimeRenderStorage?.Get(key, fallback);
        }

        public void set(string key, string value)
        {
            RenderingContext?.Shared?.RenderingCentral.RenderLifetimeRenderStorage?.Set(key, value);
        }

        public void remove(string key)
        {
            RenderingContext?.Shared?.RenderingCentral.RenderLifetimeRenderStorage?.Remove(key);
        }

        public void clear()
        {
            RenderingContext?.Shared?.RenderingCentral.RenderLifetimeRenderStorage?.Clear();
        }
    }
}
