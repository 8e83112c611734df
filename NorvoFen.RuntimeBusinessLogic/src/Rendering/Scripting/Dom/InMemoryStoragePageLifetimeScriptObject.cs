/*
 * Lets scripts get, set, remove and clear string values in the shared PageLifetimeRenderStorage of
 * the current rendering context.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public sealed class InMemoryStoragePageLifetimeScriptObject : BaseScriptObject
    {
        internal InMemoryStoragePageLifetimeScriptObject(RenderingContext renderingContext)
            : base(renderingContext)
        {
        }

        public string get(string key, string fallback = null)
        {
            // When the context or its shared state is null, get returns null rather than fallback,
            // and the other methods do nothing.
            return RenderingContext?.Shared?.PageLifetimeRenderStorage.Get(key, fallback);
        }

        public void set(string key, string value)
        {
            RenderingContext?.Shared?.PageLifetimeRenderStorage.Set(key, value);
        }

        public void remove(string key)
        {
            RenderingContext?.Shared?.PageLifetimeRenderStorage.Remove(key);
        }

        public void clear()
        {
            RenderingContext?.Shared?.PageLifetimeRenderStorage.Clear();
        }
    }
}
