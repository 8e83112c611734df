using System;
using System.Linq;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.RuntimeBusinessLogic.Template
{
    /// <summary>
    /// Contains parsed elements from a template HTML file
    /// </summary>
    public class TemplateHtmlFileInfo
    {
        /// <summary>
        /// Gets or sets the name of the end user.
        /// </summary>
        /// <value>
        /// The name of the end user.
        /// </value>
        public string EndUserName { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Is this template the default template?  It is when the template file
        /// name is default.html or the path is null
        /// </summary>
        public bool IsDefault
        {
            // A file named "Default.htm" counts as the default because the extension is dropped
            // and case is ignored.
            get
            {
                return
                    TemplateHtmlFilePath == null || 
                    string.IsNullOrEmpty(TemplateHtmlFilePath.Name) ||
                    string.Equals(
                        ZlpPathHelper.GetFileNameWithoutExtension(TemplateHtmlFilePath.Name), "default",
                        StringComparison.InvariantCultureIgnoreCase);
            }
        }

        /// <summary>
        /// The path to the HTML file
        /// </summary>
        public ZlpFileInfo TemplateHtmlFilePath { get; set; }

        /// <summary>
        /// If specified, sets the path to a template image file
        /// </summary>
        public ZlpFileInfo ImageFilePath { get; set; }

        /// <summary>
        /// If specified, sets the number of the stock image that comes with VoyagerCMS
        /// </summary>
        /// <remarks>
        /// This property is by definition populated last, on demand, since the stock images folder
        /// may not be itself ready at the time the template HTML file was first loaded.
        /// Hence it is not provided as <see cref="ImageFilePath"/> during HTML file parsing.
        /// </remarks>
        public int StockImageNumber { get; set; }

        /// <summary>
        /// Gets or sets the position of order in which one template HTML file
        /// is presented before another.
        /// </summary>
        /// <value>
        /// The order in which one template HTML file
        /// is presented before another.
        /// </value>
        public int OrderPosition { get; set; }

        /// <summary>
        /// Name of template
        /// </summary>
        /// <remarks>
        /// This follows VoyagerCMS convention for how a template
        /// HTML file maps to a template</remarks>
        public string TemplateName
        {
            get
            {
                // The default template has no name of its own, so callers get null for it.
                if (IsDefault)
                {
                    return null;
                }

                return ZlpPathHelper.GetFileNameWithoutExtension(TemplateHtmlFilePath.Name);
            }
        }
    }

    /// <summary>
    /// Helper methods for processing template HTML files
    /// </summary>
    public static class TemplateHtmlFileHelper
    {
        /// <summary>
        /// Parse a template HTML file
        /// </summary>
        /// <param name="templateHtmlFilePath">The template HTML file</param>
        /// <returns>Parsed information from the template HTML file, or null if
        /// file does not exist or is not recognized</returns>
        public static TemplateHtmlFileInfo ParseTemplateHtmlFile(ZlpFileInfo templateHtmlFilePath)
        {
            if (templateHtmlFilePath == null || !templateHtmlFilePath.Exists)
            {
                return null;
            }

            // Whitespace-only files get the same fallback as files without a header comment.
            string raw = UnicodeString.ReadTextFile(templateHtmlFilePath);

            // does this template have no meta tags?
            if (string.IsNullOrWhiteSpace(raw))
            {
                // create default info for template that has no meta tags
                return new TemplateHtmlFileInfo { TemplateHtmlFilePath = templateHtmlFilePath, EndUserName = makeFirstUpper(ZlpPathHelper.GetFileNameWithoutExtension(templateHtmlFilePath.Name)) };
            }

            // find beginning and end of the first comment tag
            // VoyagerCMS' convention is that the first thing in the template is the
            // comment tag with the end-user's template name and where
            // to find an image for it
            int indexBeginComment = raw.IndexOf("<!--", StringComparison.Ordinal);
            // Only the first "<!--" and the first "-->" in the file are used, so a header must be
            // the first comment.
            int indexEndComment = raw.IndexOf("-->", StringComparison.Ordinal);

            int indexOfHtmlBeginTag = raw.IndexOf("<html", StringComparison.InvariantCultureIgnoreCase);

            // note, we only allow comments to be before the opening HTML tag
            if ((indexBeginComment >= 0) && indexEndComment > indexBeginComment && indexEndComment < indexOfHtmlBeginTag)
            {
                // The text between the markers is taken without them; "<!-- Name: Home -->" gives
                // " Name: Home ".
                string userComment = raw.Substring(
                    indexBeginComment + ("<!--".Length),
                    indexEndComment - (indexBeginComment + ("<!--".Length)));

                TemplateHtmlFileInfo returnValue = parseRaw(userComment, templateHtmlFilePath);
                returnValue.TemplateHtmlFilePath = templateHtmlFilePath;

                return returnValue;
            }
            
            // create default info for template that has no meta tags
            return new TemplateHtmlFileInfo { TemplateHtmlFilePath = templateHtmlFilePath, EndUserName = makeFirstUpper(ZlpPathHelper.GetFileNameWithoutExtension(templateHtmlFilePath.Name)) };
        }

        /// <summary>
        /// Only the first character is upper-cased; "about us" becomes "About us".
        /// </summary>
        private static string makeFirstUpper(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return input;
            }

            return input.First().ToString(System.Globalization.CultureInfo.InvariantCulture).ToUpper() + String.Join(String.Empty, input.Skip(1));
        }

        private static TemplateHtmlFileInfo parseRaw(
            string raw, ZlpFileInfo templateHtmlFilePath)
        {
            var returnValue = new TemplateHtmlFileInfo();

            // Multiline makes $ match at each line end, so each key takes the rest of its own line
            // with the spaces trimmed.
            Match m = Regex.Match(raw,
                @"\bName:\s*(.*?)\s*$",
                RegexOptions.Multiline | RegexOptions.IgnoreCase);

            if (m.Success)
            {
                returnValue.EndUserName = m.Groups[1].Value.Trim();
            }

            Match m2 = Regex.Match(raw,
                @"\bDescription:\s*(.*?)\s*$",
                RegexOptions.Multiline | RegexOptions.IgnoreCase);

            if (m2.Success)
            {
                returnValue.Description = m2.Groups[1].Value.Trim();
            }
            
            Match m3 = Regex.Match(raw, 
                @"\bOrder:\s*(.*?)\s*$",
                RegexOptions.Multiline | RegexOptions.IgnoreCase);

            if (m3.Success)
            {
                // OrderPosition stays 0 when there is no Order key, so unordered templates sort
                // together at the front.
                returnValue.OrderPosition = ConvertHelper.ToInt32(m3.Groups[1].Value.Trim());
            }

            Match m4 = Regex.Match(raw,
                @"\bImage:\s*(.*?)\s*$",
                RegexOptions.Multiline | RegexOptions.IgnoreCase);

            if (m4.Success)
            {
                // first see if Image is a file relative to the HTML file
                string maybeImageFile = m4.Groups[1].Value.Trim();
                if (!string.IsNullOrEmpty(maybeImageFile))
                {
                    // A relative image path is resolved against the HTML file's folder, not the
                    // working directory.
                    string possibleImageAbsoluteFilePath = ZlpPathHelper.Combine(
                        templateHtmlFilePath.DirectoryName,
                        maybeImageFile);

                    if (ZlpSafeFileOperations.SafeFileExists(possibleImageAbsoluteFilePath))
                    {
                        returnValue.ImageFilePath = new ZlpFileInfo(possibleImageAbsoluteFilePath);
                    }
                    else
                    {
                        // assume the image refers to a stock image number
                        // and defer setting ImageFilePath until the stock
                        // image folder is known
                        returnValue.StockImageNumber = ConvertHelper.ToInt32(maybeImageFile);
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Return TemplateHtmlFileInfo for all template HTML files
        /// from a web project's _templates folder and primary template
        /// ordered by the Order specifier on each TemplateHtmlFileInfo
        /// followed by the EndUserName specifier on each TemplateHtmlFileInfo
        /// </summary>
        /// <param name="webProject">The web project to interrogate for info</param>
        public static TemplateHtmlFileInfo[] GetAllInfos(WebProject webProject)
        {
            // Only the names are merged; every file is read from the primary template project's
            // templates folder.
            string[] mergedTemplateHtmlFileNames = webProject.TemplateProjectsManager.GetIntersectTemplatesFileNames(webProject, false);
            TemplateProject projectPrimary = webProject.TemplateProjectsManager.GetPrimaryTemplateProject(webProject);
            ZlpDirectoryInfo folderPath = projectPrimary.Settings.TemplatesFolder;

            var infos = mergedTemplateHtmlFileNames
                .Select(fileName => new ZlpFileInfo(ZlpPathHelper.Combine(folderPath.FullName, fileName)))
                .Select(ParseTemplateHtmlFile)
                .Where(i => i != null)
                .ToList();

            infos.Sort((x, y) =>
                        {
                            // Ties in Order are broken by display name, ignoring case, so the
                            // order does not depend on the order of the files.
                            int orderPositionComparison = x.OrderPosition.CompareTo(y.OrderPosition);
                            if (orderPositionComparison != 0)
                            {
                                return orderPositionComparison;
                            }

                            return String.Compare(x.EndUserName, y.EndUserName, StringComparison.InvariantCultureIgnoreCase);
                        });

            // since info may have been added or removed along the way,
            // make sure to iterate again and re-issue correct OrderPosition values
            for (int ixInfo = 0; ixInfo < infos.Count; ixInfo++)
            {
                // The positions are renumbered from 0 with no gaps; Orders 5, 5 and 20 become 0, 1
                // and 2.
                infos[ixInfo].OrderPosition = ixInfo;
            }

            return infos.ToArray();
        }
    }
}
