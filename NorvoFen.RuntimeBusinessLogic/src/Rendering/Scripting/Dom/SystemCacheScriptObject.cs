/*
 * Lets scripts get, set, remove and clear string entries through the SystemCacheController of the
 * shared RenderingCentral.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public sealed class SystemCacheScriptObject : BaseScriptObject
    {
        internal SystemCacheScriptObject(RenderingContext renderingContext) : base(renderingContext)
        {
        }

        public string get(string key, string fallback = null)
        {
            // With no context, shared state or controller, get returns null instead of fallback
            // and the other methods do nothing.
            return RenderingContext?.Shared?.RenderingCentral.SystemCacheController?.Get(key, fallback);
        }

        public void set(string key, string value)
        {
            RenderingContext?.Shared?.RenderingCentral.SystemCacheController?.Set(key, value);
        }

        public void remove(string key)
        {
            RenderingContext?.Shared?.RenderingCentral.SystemCacheController?.Remove(key);
        }

        public void clear()
        {
            // The fixed reason string tells ClearCache that the call came from script.
            RenderingContext?.Shared?.RenderingCentral.SystemCacheController?.ClearCache("Called 'clear()' from scripting.");
        }
    }
}
