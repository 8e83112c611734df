/*
 * Exposes a regex Match to scripts through the group view, since a Match is a Group; all
 * script-visible members are inherited.
 */
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public sealed class RegexMatchScriptObject : RegexGroupScriptObject
    {
        private readonly Match _match;

        internal RegexMatchScriptObject(RenderingContext renderingContext, Match match) : base(renderingContext, match)
        {
            _match = match;
        }
    }
}
