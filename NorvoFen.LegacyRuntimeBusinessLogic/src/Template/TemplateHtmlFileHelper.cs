/*
 * Reads template HTML files and builds TemplateHtmlFileInfo entries from a comment that precedes
 * the <html tag and holds Name:, Description:, Order: and Image: lines. Files without such a
 * comment get a name made from the file name. GetAllInfos takes the names from
 * GetIntersectTemplatesFileNames and resolves them in the primary template project's templates
 * folder. It then parses each file, drops missing ones, sorts them, and renumbers OrderPosition.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template
{
    public static class TemplateHtmlFileHelper
    {
        public static TemplateHtmlFileInfo ParseTemplateHtmlFile(ZlpFileInfo templateHtmlFilePath)
        {
            // A missing file yields null, which GetAllInfos filters out.
            if (templateHtmlFilePath == null || !templateHtmlFilePath.Exists)
                return null;
            String raw = UnicodeString.ReadTextFile(templateHtmlFilePath, null);
            // A blank file gets a name made from its file name, so "landing.html" becomes
            // "Landing".
            if (String.IsNullOrWhiteSpace(raw))
            {
                return new TemplateHtmlFileInfo()
                {
                    TemplateHtmlFilePath = templateHtmlFilePath,
                    EndUserName = makeFirstUpper(ZlpPathHelper.GetFileNameWithoutExtension(templateHtmlFilePath.Name))
                };
            }
            else
            {
                // Only the first "<!--" and the first "-->" are used, and only if the comment
                // closes before "<html". A file with no "<html" has htmlStart -1, so it falls
                // through to the file-name default.
                int start = raw.IndexOf("<!--", StringComparison.Ordinal);
                if (start >= 0)
                {
                    int end = raw.IndexOf("-->", StringComparison.Ordinal);
                    int htmlStart = raw.IndexOf("<html", StringComparison.InvariantCultureIgnoreCase);
                    if (end > start
                        && end < htmlStart
                        )
                    {
                        // so OK we have some comments to parse
                        String commentOnly = raw.Substring(start + "<!--".Length,
                            end - (start + "<!--".Length));
                        TemplateHtmlFileInfo result = parseRaw(commentOnly, templateHtmlFilePath);
                        result.TemplateHtmlFilePath = templateHtmlFilePath;
                        return result;
                    }
                }
                {
                    // This is the same fallback as for a blank file, used when there is no comment
                    // or the comment does not precede <html.
                    return new TemplateHtmlFileInfo()
                    {
                        TemplateHtmlFilePath = templateHtmlFilePath,
                        EndUserName = makeFirstUpper(ZlpPathHelper.GetFileNameWithoutExtension(templateHtmlFilePath.Name))
                    };
                }
            }
        }

        /// <summary>
        /// Uppercases only the first character and leaves the rest unchanged; null or whitespace is
        /// returned as it is.
        /// </summary>
        private static String makeFirstUpper(String input)
        {
            if (String.IsNullOrWhiteSpace(input))
                return input;

            return input.First().ToString(CultureInfo.InvariantCulture).ToUpper()
                   + String.Join(String.Empty, input.Skip(1));
        }

        /// <summary>
        /// Each key is matched once, at its first occurrence, ignoring case. Multiline makes $ end
        /// the value at the line end, and the value is trimmed. Keys that are absent leave their
        /// defaults, so "Order: 3" sets OrderPosition to 3 while a missing Order leaves 0.
        /// </summary>
        private static TemplateHtmlFileInfo parseRaw(String raw, ZlpFileInfo templateHtmlFilePath)
        {
            TemplateHtmlFileInfo result = new TemplateHtmlFileInfo();
            {
                // Name:
                System.Text.RegularExpressions.Match m = Regex.Match(raw, @"\bName:\s*(.*?)\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                if (m.Success)
                {
                    result.EndUserName = m.Groups[1].Value.Trim();
                }
            }

            {
                // Description:
                System.Text.RegularExpressions.Match m = Regex.Match(raw, @"\bDescription:\s*(.*?)\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                if (m.Success)
                {
                    result.Description = m.Groups[1].Value.Trim();
                }
            }

            {
                // Order:
                System.Text.RegularExpressions.Match m = Regex.Match(raw, @"\bOrder:\s*(.*?)\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                if (m.Success)
                {
                    result.OrderPosition = ConvertHelper.ToInt32(m.Groups[1].Value.Trim());
                }
            }

            {
                // Image:
                System.Text.RegularExpressions.Match m = Regex.Match(raw, @"\bImage:\s*(.*?)\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                if (m.Success)
                {
                    String value = m.Groups[1].Value.Trim();
                    if (!String.IsNullOrEmpty(value))
                    {

                        // is it a relative file path?
                        String combined = ZlpPathHelper.Combine(templateHtmlFilePath.DirectoryName, value);
                        // The Image value is first tried as a path relative to the template's
                        // folder. Only when no such file exists is it read as a stock image
                        // number.
                        if (ZlpSafeFileOperations.SafeFileExists(combined))
                        {
                            result.ImageFilePath = new ZlpFileInfo(combined);
                        }
                        else
                        {
                            result.StockImageNumber = ConvertHelper.ToInt32(value);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The primary template project must exist, because its TemplatesFolder is dereferenced
        /// without a check.
        /// </summary>
        public static TemplateHtmlFileInfo[] GetAllInfos(WebProject webProject)
        {
            string[] templateFileNames = webProject.TemplateProjectsManager.GetIntersectTemplatesFileNames(webProject, false);

            TemplateProject templateProject = webProject.TemplateProjectsManager.GetPrimaryTemplateProject(webProject);
            ZlpDirectoryInfo folderPath = templateProject.Settings.TemplatesFolder;
            var result = templateFileNames.Select(
                fileName =>
                {
                    String filePath = ZlpPathHelper.Combine(folderPath.FullName, fileName);
                    return new ZlpFileInfo(filePath);
                })
                .Select(ParseTemplateHtmlFile)
                .Where(i => i != null).ToList();

            // Sorts by OrderPosition, then by EndUserName ignoring case.
            result.Sort((x, y) =>
            {
                int xorderCompared = x.OrderPosition.CompareTo(y.OrderPosition);
                if (xorderCompared != 0)
                    return xorderCompared;
                return String.Compare(x.EndUserName, y.EndUserName, StringComparison.InvariantCultureIgnoreCase);
            });
            // Renumbers the entries 0..n-1 in sorted order, so orders 5, 5 and 10 become 0, 1 and
            // 2.
            for (int i = 0; i < result.Count; i++)
            {
                result[i].OrderPosition = i;
            }
            return result.ToArray();
        }
    }
}
