using System;
namespace NorvoFen.Printing.MainConsole.Shared
{
    /// <summary>
    /// Contains helper methods for printing.
    /// </summary>
    public static class PrintingHelper
    {
        /// <summary>
        /// Encodes the text so that saving to a single-line entry is possible.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>Single-line text.</returns>
        public static string EncodeMultiLine(string text)
        {
            // Null and empty text are returned unchanged.
            if (!String.IsNullOrEmpty(text))
            {
                // Only Environment.NewLine (CRLF on Windows) is escaped; a lone LF is left as it
                // is.
                return text.Replace(Environment.NewLine, "\\n");
            }

            return text;
        }

        /// <summary>
        /// Decodes multi-line escapes back to multi-line text in order
        /// to pass it as one string to zpprint.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="doIt">TRUE to execute decoding; FALSE to return the text unmodified.</param>
        /// <returns>The decoded text.</returns>
        public static string DecodeMultiLine(string text, bool doIt)
        {
            // With doIt false the text is returned unchanged, even if it holds escapes.
            if (doIt && !String.IsNullOrEmpty(text))
            {
                // Is escaping done?
                if (text.Contains("\\n"))
                {
                    // Any literal backslash-n in the original text also turns into a line break,
                    // so encoding and decoding do not always round-trip.
                    return text.Replace("\\n", Environment.NewLine);
                }
            }

            // Don't do anything.
            return text;
        }

        /// <summary>
        /// Replaces escape symbols with replacement functions in the
        /// given text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The replaced string.</returns>
        public static string ReplaceRandom(string text)
        {
            if (!String.IsNullOrEmpty(text))
            {
                // Every "{rnd}" in one call gets the same value, because the number is read only
                // once.
                return text.Replace("{rnd}", getRandomNumber().ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            return text;
        }

        /// <summary>
        /// Gets a random number.
        /// </summary>
        /// <returns>The ticks of the current time.</returns>
        private static long getRandomNumber()
        {
            // Not random: two calls within the same tick return the same value.
            return DateTime.Now.Ticks;
        }
    }
}
