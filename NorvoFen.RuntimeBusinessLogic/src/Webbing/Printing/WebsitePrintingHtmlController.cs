#region using

using System.Collections;
using System.Collections.Generic;
using HtmlAgilityPack;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using System.Text;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Printing;

/// <summary>
/// Prepares page HTML for printing: strips PHP and local links, numbers headlines and inserts a
/// cover page.
/// </summary>
internal sealed class WebsitePrintingHtmlController
{
    #region Constants

    private const string CoverPageDefaultHtml = @"
            <div style=""display: visible; page-break-before: avoid; page-break-after: auto"">
                <p><br />&nbsp;<br />&nbsp;<br />&nbsp;<br />&nbsp;<br />&nbsp;<br />&nbsp;<br />&nbsp;<br />&nbsp;<br />&nbsp;<br />&nbsp;<br />&nbsp;<br />&nbsp;<br />&nbsp;</p>
                <h1 style=""text-align:center; color: black; font-size:36pt; page-break-before: avoid; page-break-after: auto"">
                    {Title}
                </h1>
                <h2 style=""text-align:center; color: black; font-size:20pt; page-break-before: avoid; page-break-after: auto"">
                    {Subtitle}
                </h2>

                <p style=""text-align:center;"">{LogoImage}</p>
            </div>";

    #endregion

    #region Public Methods

    public string CleanupHtml(string html)
    {
        // Remove PHP.
        html = removePhpTags(html);

        // Remove an local URls. (This is done here but not when the HTML is processed initially, because the
        // mapper does not know about those links (to trigger html-file creation if needed).

        var doc = new HtmlDocument();
        doc.LoadHtml(html);

        // Remove all references to localhost or 127.0.0.1
        var nodes = doc.DocumentNode.SelectNodes(
            "//a[contains(@href,'http://localhost') or contains(@href,'http://127.0.0.1')]");

        if (nodes != null)
        {
            foreach (var node in nodes)
            {
                if (node.ParentNode == null)
                {
                    continue;
                }

                // The link element goes but its text and children stay in the page.
                node.ParentNode.RemoveChild(node, true);
            }
        }

        // Remove links with image inside.
        nodes = doc.DocumentNode.SelectNodes("//*/a/img");

        if (nodes != null)
        {
            foreach (var node in nodes)
            {
                var parentNode = node.ParentNode;
                if (parentNode == null)
                {
                    continue;
                }

                // Unwraps the enclosing link of each image and keeps the image itself.
                parentNode.ParentNode.RemoveChild(parentNode, true);
            }
        }

        return doc.DocumentNode.OuterHtml;
    }

    private static string removePhpTags(string html)
    {
        if (!string.IsNullOrEmpty(html))
        {
            // Singleline lets a block span lines; the "$" branch also removes an unclosed block up
            // to the end of the text.
            return Regex.Replace(html, @"<\?.*?(\?>|$)", string.Empty,
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        return html;
    }

    /// <summary>
    /// The stack and previousLevel are passed by ref so numbering carries on across pages; pass an
    /// empty stack and -1 to start over.
    /// </summary>
    public string EnumerateHeadlines(string html, int startingLevel, ref Stack<int> stack, ref int previousLevel)
    {
        var doc = new HtmlDocument();
        doc.LoadHtml(html);

        // Covers six levels from startingLevel upward; with startingLevel 2 the query uses h2 to
        // h7.
        string headlinePath = $"//*[self::h{startingLevel} or self::h{startingLevel + 1} or self::h{startingLevel + 2} or self::h{startingLevel + 3} or self::h{startingLevel + 4} or self::h{startingLevel + 5}]";

        var nodes = doc.DocumentNode.SelectNodes(headlinePath);

        if (nodes != null)
            foreach (var node in nodes)
            {
                // Reads the digit after "h"; with "h3" this gives 3.
                int headlineLevel = ConvertHelper.ToInt32(node.Name[1]);
                if (headlineLevel < startingLevel)
                    continue;

                if (previousLevel == -1)
                {
                    // First time. Let's fill the stack with starting value.
                    int diff = headlineLevel - startingLevel;
                    // The first headline fills in the levels above it; with startingLevel 1 and a
                    // first h3 the stack is 1,1,1, giving "1.1.1".
                    for (int i = 0; i <= diff; ++i)
                        stack.Push(1);
                }
                else if (headlineLevel > previousLevel)
                {
                    // We are deeper. We just add new bullet.
                    stack.Push(1);
                }
                else if (headlineLevel == previousLevel)
                {
                    // Same level.
                    stack.Push(stack.Pop() + 1);
                }
                else if (headlineLevel < previousLevel)
                {
                    // We are shallower. We have to start a new numbering at this level.
                    stack.Pop();
                    // Going shallower pops every level below this one, so a jump from h4 back to h2
                    // leaves no extra level on the stack.
                    while (stack.Count > headlineLevel - startingLevel + 1)
                        stack.Pop();
                    stack.Push(stack.Pop() + 1);
                }

                // Let's generate text for headline.
                StringBuilder sbHeadline = new StringBuilder();
                // The stack lists top first, so it is reversed to read from outermost to
                // innermost, e.g. "2.3".
                var l = stack.ToList();
                l.Reverse();
                foreach (var pathIndex in l)
                {
                    sbHeadline.Append(pathIndex);
                    sbHeadline.Append('.');
                }

                node.PrependChild(HtmlNode.CreateNode(sbHeadline.ToString().Trim('.') + " "));

                previousLevel = headlineLevel;
            }

        return doc.DocumentNode.OuterHtml;
    }

    public string InsertCoverPage(string html, string title, string subtitle, WebProject webProject,
        ILocalFilePathToHttpUrlMapper urlMapper, string absoluteUrl)
    {
        // Find the position to add cover-page html - after start of body and after idPrint div.
        const string find = ".*?<body[^>]*>(.*?)</body>";
        Regex regex = new Regex(find, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        Match match = regex.Match(html);
        if (match.Success)
        {
            // A project attribute can supply its own cover template; empty or missing falls back
            // to the default one.
            string? htmlToInsert = webProject.AttributeManager.GetAttributeValueByName("print_coverpage");
            if (string.IsNullOrEmpty(htmlToInsert))
            {
                htmlToInsert = CoverPageDefaultHtml;
            }

            htmlToInsert = htmlToInsert.Replace("{Title}", title);
            htmlToInsert = htmlToInsert.Replace("{Subtitle}", subtitle);
            // The logo placeholder is always cleared, so no logo is ever inserted.
            htmlToInsert = htmlToInsert.Replace("{LogoImage}", string.Empty);

            // Inserts right after the opening body tag, at the start of the captured body content.
            html = html.Insert(match.Groups[1].Index, htmlToInsert);
        }

        return html;
    }

    #endregion
}
