/*
 * Normalizes CSS-style font-family lists. EnsureQuotes turns „ and “ into single quotes and wraps
 * names that contain spaces in single quotes. ExtractPrimaryFamily uses that result to return the
 * first family without quotes.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core
{
    public static class WebFontsQuotationHelper
    {
        #region methods

        /// <summary>
        /// For example, "„Open Sans“, Arial" becomes "'Open Sans', Arial", and its first item
        /// "'Open Sans'" is stripped to "Open Sans". Whitespace-only input gives an empty string.
        /// </summary>
        public static string ExtractPrimaryFamily(string families)
        {
            if (string.IsNullOrWhiteSpace(families))
            {
                return string.Empty;
            }

            // Normalize quotes and split CSV: assume first item is primary.
            var fixedList = EnsureQuotes(families).Trim();
            if (string.IsNullOrWhiteSpace(fixedList))
            {
                return string.Empty;
            }

            return fixedList.Split([","], StringSplitOptions.RemoveEmptyEntries)
                       .Select(s => s.Trim())
                       .FirstOrDefault()
                   ?.Trim(['\'', '"'])
                   .Trim()
                   ?? string.Empty;
        }

        public static string EnsureQuotes(string families)
        {
            if (string.IsNullOrEmpty(families))
            {
                return string.Empty;
            }

            families = families.Trim();
            if (string.IsNullOrEmpty(families))
            {
                return families;
            }

            if (families.Contains('„'))
            {
                families = families.Replace('„', '\'');
            }

            if (families.Contains('“'))
            {
                families = families.Replace('“', '\'');
            }

            // A list without any space is returned unchanged, for example "Arial,Helvetica".
            if (!families.Contains(" "))
            {
                return families;
            }

            // For example, "Open Sans,Arial" becomes "'Open Sans', Arial". Only single quotes are
            // stripped before re-quoting, and empty items are dropped.
            if (families.Contains(","))
            {
                var items = families.Split([","], StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => s.Trim())
                    .Where(s => !string.IsNullOrEmpty(s))
                    .ToArray();
                if (items.None())
                {
                    return families;
                }

                var quotedItems = new List<string>();
                foreach (var item in items)
                {
                    var unquotedItem = item.Trim('\'');
                    if (unquotedItem.Contains(' '))
                    {
                        quotedItems.Add("'" + unquotedItem + "'");
                    }
                    else
                    {
                        quotedItems.Add(unquotedItem);
                    }
                }

                return string.Join(", ", quotedItems);
            }

            // A single family with a space, such as "Open Sans", becomes "'Open Sans'".
            return "'" + families.Trim('\'') + "'";
        }

        #endregion
    }
}
