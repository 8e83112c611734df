/*
 * Parses default definitions from raw text. MakeDefaultLines splits the text into non-empty lines.
 * MakeDefaults turns each line into a StyleDefault, either as a name := value pair or as a value
 * with no name.
 */
using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles
{
    internal class StyleDefaultHelper
    {
        /// <summary>
        /// Teilt den übergebenen String in Zeilen auf.
        /// </summary>
        public static string[] MakeDefaultLines(string raw)
        {
            // Trimming first removes leading and trailing blank lines. Only Environment.NewLine
            // separates lines, so other line breaks stay inside a line.
            return Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToString(raw, string.Empty).Trim().Split(new[] { Environment.NewLine },
                StringSplitOptions.RemoveEmptyEntries);
        }

        public static StyleDefault[] MakeDefaults(string[] rawTools)
        {
            var list = new List<StyleDefault>();

            if (rawTools.Length > 0)
            {
                foreach (var rawTool in rawTools)
                {
                    if (!string.IsNullOrEmpty(rawTool) && !string.IsNullOrEmpty(rawTool.Trim()))
                    {
                        // Because of RemoveEmptyEntries, "a:=" and ":=b" each give one part and
                        // fall to the unnamed branch, which keeps the whole trimmed line.
                        // "a:=b:=c" keeps only a as the name and b as the value.
                        var parts = rawTool.Split(new[] { ":=" }, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length > 1)
                        {
                            list.Add(new StyleDefault(parts[0].Trim(), parts[1].Trim()));
                        }
                        else
                        {
                            list.Add(new StyleDefault(null, rawTool.Trim()));
                        }
                    }
                }
            }

            return list.ToArray();
        }
    }
}
