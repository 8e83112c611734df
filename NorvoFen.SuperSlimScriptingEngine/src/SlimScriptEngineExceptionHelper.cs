using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices.ComTypes;

namespace NorvoFen.SuperSlimScriptingEngine
{
    internal static class SlimScriptEngineExceptionHelper
    {
        /// <summary>
        /// Returns an empty string for an empty script, for lineNumber below 0, and when out of
        /// range. The lineNumber is zero-based, as the engine reports it, so lineNumber 2 with
        /// "a\nb\nc" gives "c".
        /// </summary>
        public static string GetSourceLine(string script, int lineNumber)
        {
            if (string.IsNullOrEmpty(script))
                return string.Empty;
            if (lineNumber<0)
                return string.Empty;
            var splitted = System.Text.RegularExpressions.Regex.Split(script, "\r\n|\r|\n");
            return splitted.Length <= lineNumber ? string.Empty : splitted[lineNumber];
        }
    }
}
