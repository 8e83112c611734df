/*
 * Base class for script-facing wrappers. It holds the RenderingContext they were built with and
 * offers HTML encoding and access-statistics recording to subclasses.
 */
using System.Runtime.InteropServices;
using System.Diagnostics;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    [ComVisible(true)]
    public abstract class BaseScriptObject
    {
        private readonly RenderingContext _renderingContext;

        protected BaseScriptObject(RenderingContext renderingContext)
        {
            this._renderingContext = renderingContext;
        }

        protected RenderingContext RenderingContext
        {
            [DebuggerStepThrough]
            get { return _renderingContext; }
        }

        protected string HtmlEncode(string s)
        {
            // Null, empty and whitespace-only strings are returned unchanged rather than encoded.
            return !string.IsNullOrWhiteSpace(s) ? PathHelper.HtmlEncode(s) : s;
        }

        protected void RecordScriptDomAccess(string operationName, bool? cacheHit = null)
        {
            // Nothing is recorded when there is no context or no shared state.
            _renderingContext?.Shared?.Statistics.RecordScriptDomAccess(operationName, cacheHit);
        }
    }
}
