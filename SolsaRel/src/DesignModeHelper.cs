/*
 * Design mode is read from a named per-thread data slot, and an empty slot counts as design mode,
 * so each thread that builds affected controls must call TurnOffDesignMode first. It also checks
 * whether a font family is installed.
 */
using System;
using System.Drawing;
using System.Threading;

namespace SolsaRel
{
    /// <summary>
    ///     Check whether we are in the designer.
    /// </summary>
    public static class DesignModeHelper
    {
        public static bool IsDesignMode { get { return GetDesignMode(); } }

        /// <summary>
        /// The flag is stored for the calling thread only; every other thread still reports design
        /// mode.
        /// </summary>
        public static void TurnOffDesignMode()
        {
            Thread
                .SetData(Thread.GetNamedDataSlot("isDesignMode"),
                    false); // see element.designer.cs of every element which is affected.
        }

        private static bool GetDesignMode()
        {
            LocalDataStoreSlot localDataStoreSlot = Thread.GetNamedDataSlot("isDesignMode");
            object o = Thread.GetData(localDataStoreSlot);
            // Nothing stored means the flag was never turned off, so the answer defaults to true.
            if (o == null) return true;
            // Any stored value other than "false" in any casing counts as design mode. The stored
            // bool false prints as "False" and lowers to "false".
            return o.ToString().ToLowerInvariant() != "false";
        }

        /// <summary>
        ///     LOW PERFORMANCE!
        /// </summary>
        public static bool IsFontInstalled(string fontName)
        {
            using (var testFont = new Font(fontName, 8))
            {
                // GDI+ substitutes another family for an unknown name, so a mismatched Name means
                // the font is missing.
                return 0 == string.Compare(fontName, testFont.Name, StringComparison.InvariantCultureIgnoreCase);
            }
        }
    }
}
