// Stand-in for the maker's Ralvenor.VoyagerLibrary: how PathHelper.UrlEncode writes a URL (flags, combinable).
namespace Ralvenor.VoyagerLibrary.Common.IO
{
    using System;

    public static partial class PathHelper
    {
        [Flags]
        public enum UrlEncoding
        {
            /// <summary>Everything but letters, digits and "-_.~!*'()" is escaped; blanks as %20.</summary>
            Default = 0,
            XUrlEncode = Default,
            UrlEncodeSpacesAsPercent = Default,
            UrlEncodeSpacesAsPercent20 = Default,
            EncodeSpace = Default,

            /// <summary>Slashes stay: each path segment is escaped.</summary>
            PathOnly = 1,
            OnlyPath = PathOnly,
            Path = PathOnly,
            UrlPathEncode = PathOnly,

            /// <summary>Slashes and colons stay.</summary>
            KeepSlashsAndDoublePoints = 2,

            /// <summary>Slashes, colons and existing escapes ("%") stay.</summary>
            PartialUrlEncode = 4,

            /// <summary>Blanks become "+", as in query strings.</summary>
            SpacesAsPlusForQueryStrings = 8,

            /// <summary>Dots are escaped too.</summary>
            EncodeDot = 16,

            /// <summary>Only letters, digits and "-_.~" stay (like Uri.EscapeDataString).</summary>
            ASCIIOnlyDataStrings = 32,

            /// <summary>The parts of a path are escaped, slashes stay; non-ASCII characters are written as UTF-8 bytes.</summary>
            Unicode = 64,
            Utf = Unicode,

            /// <summary>The parts of a path are escaped, slashes stay; non-ASCII characters are written in the encoding that the caller gives.</summary>
            NonUnicode = 128,

            /// <summary>Only blanks are escaped (as %20).</summary>
            BlankOnly = 256
        }
    }
}
