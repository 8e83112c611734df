/*
 * Exposes a regex Capture's matched text, its start position in the input and its length to
 * scripts; a null capture makes each property throw.
 */
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public class RegexCaptureScriptObject : BaseScriptObject
    {
        private readonly Capture _capture;

        internal RegexCaptureScriptObject(RenderingContext renderingContext, Capture capture) : base(renderingContext)
        {
            _capture = capture;
        }

        public string value => _capture.Value;

        public int index => _capture.Index;

        public int length => _capture.Length;
    }
}
