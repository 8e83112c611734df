/*
 * Adds a regex Group's success flag and its captures to the capture view. Value, index and length
 * come from the base class, since a Group is a Capture.
 */
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public class RegexGroupScriptObject : RegexCaptureScriptObject
    {
        private readonly Group _group;

        internal RegexGroupScriptObject(RenderingContext renderingContext, Group group)
            : base(renderingContext, group)
        {
            _group = group;
        }

        public bool success => _group.Success;

        public RegexCaptureCollectionScriptObject captures
            => new RegexCaptureCollectionScriptObject(RenderingContext, _group.Captures.Cast<Capture>());
    }
}
