/*
 * Settable options with defaults: URL mode off, no extra valid characters, and rewriting, end
 * trimming and lower-casing on. The class only carries these values and checks nothing.
 */
using System;

namespace NorvoFen.RuntimeBase.Sys
{
    public class ValidFileOrFolderNameParameters
    {
        public bool ForUrl { get; set; } = false;

        public char[] AdditionalValidChars { get; set; } = Array.Empty<char>();

        public bool AllowRewrite { get; set; } = true;

        public bool AllowEndTrim { get; set; } = true;

        public bool ForceLowerCase { get; set; } = true;
    }
}
