using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Sgml;
using NorvoFen.CommonInterfaces;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Tools.Text;

namespace NorvoFen.RuntimeBase.Sys
{
    public static class UrlAbsoluter
    {
        private enum FindLinkMode
        {
            /// <summary>
            /// MakeUrlsAbsolute only uses OnlyRelativeLinks. RelativeAndAbsoluteLinks also collects
            /// absolute URLs.
            /// </summary>
            OnlyRelativeLinks,
            RelativeAndAbsoluteLinks
        }

        public static string MakeUrlsAbsolute(string html, string basePrefixUrl)
        {
            // Empty or whitespace-only HTML is returned as it came, without parsing.
            if (string.IsNullOrEmpty(html) || html.Trim().Length <= 0)
                return html;

            // This value is the prefix for every rewritten link. A null result falls back to an
            // empty prefix.
            basePrefixUrl = ZspPathHelper.SetForwardSlashEnd(basePrefixUrl, true) ?? string.Empty;

            // Directives of the form <%@ ... %> are removed only from the copy given to the
            // parser. All replacements below run on the unmodified html.
            XmlReader xml = getDocReader(removeAspNetPageDirectivesForParsing(html), basePrefixUrl);

            IEnumerable<string> links = findAllLinks(html, xml, FindLinkMode.OnlyRelativeLinks, basePrefixUrl);

            // Links are found in the parsed copy but replaced as text in the original. A link
            // therefore changes only where its exact text appears there in quotes or parentheses.
            string processedHtml0 = replaceAllLinks(html, links, basePrefixUrl);

            string processedHtml = replaceSpecialLinks(processedHtml0, basePrefixUrl);
            processedHtml = processedHtml.Replace("http://non-absolute/", string.Empty);

            return processedHtml;
        }

        /// <summary>
        /// The reader comes back unread, and callers pull its nodes with Read. An invalid base URL
        /// is only logged, and the reader still works without a base URI.
        /// </summary>
        private static XmlReader getDocReader(string html, string baseUrl)
        {
            SgmlReader docReader = new SgmlReader();

            if (!string.IsNullOrWhiteSpace(baseUrl))
            {
                if (Uri.TryCreate(baseUrl.Trim(), UriKind.Absolute, out Uri baseUri))
                {
                    LogAndTraceHelper.LogInfo($"Setting SGML read base URL to '{baseUri}'.");
                    docReader.SetBaseUri(baseUri.ToString());
                }
                else
                {
                    LogAndTraceHelper.LogWarn($"Skipping SGML base URL '{baseUrl}' because it is not a valid absolute URI.");
                }
            }

            // The DTD is not loaded and the document type is forced to HTML, so any input,
            // fragments included, is read as HTML.
            docReader.IgnoreDtd = true;
            docReader.DocType = @"HTML";

            docReader.InputStream = new StringReader(html ?? string.Empty);

            return docReader;
        }

        private static string removeAspNetPageDirectivesForParsing(string html)
        {
            // The pattern is non-greedy and uses Singleline, so each directive is removed up to
            // its own %>, even across lines. For example, <%@ Page Language="C#" %> disappears
            // while <% code %> stays.
            return Regex.Replace(html, @"<%@.*?%>", string.Empty, RegexOptions.Singleline | RegexOptions.CultureInvariant);
        }

        /// <summary>
        /// Maps each lower-case element name to the attributes whose values count as links.
        /// isLinkElement lowers the parsed name before comparing it with these entries.
        /// </summary>
        private static readonly LinkElement[] LinkElements =
        {
            new LinkElement("a", "href"),
            new LinkElement("applet", "archive", "codebase", "code"),
            new LinkElement("area", "href"),
            new LinkElement("base", "href"),
            new LinkElement("bgsound", "src"),
            new LinkElement("blockquote", "cite"),
            new LinkElement("body", "background"),
            new LinkElement("del", "cite"),
            new LinkElement("embed", "pluginspage", "src"),
            new LinkElement("form", "action"),
            new LinkElement("frame", "src", "longdesc"),
            new LinkElement("iframe", "src", "longdesc"),
            new LinkElement("ilayer", "background"),
            new LinkElement("img", "src", "lowsrc", "longdesc", "usemap"),
            new LinkElement("input", "src", "usemap"),
            new LinkElement("ins", "cite"),
            new LinkElement("isindex", "action"),
            new LinkElement("head", "profile"),
            new LinkElement("layer", "background", "src"),
            new LinkElement("link", "href"),
            new LinkElement("object", "classid", "codebase", "data", "archive", "usemap"),
            new LinkElement("q", "cite"),
            new LinkElement("script", "src", "for"),
            new LinkElement("table", "background"),
            new LinkElement("td", "background"),
            new LinkElement("th", "background"),
            new LinkElement("tr", "background"),
            new LinkElement("xmp", "href")
        };

        private sealed class LinkElement
        {
            public LinkElement(string name, params string[] attributes)
            {
                Name = name;
                Attributes = attributes;
            }

            public string Name { get; }

            public string[] Attributes { get; }
        }

        /// <summary>
        /// The method is recursive: the text of a comment is parsed again with a new reader, and
        /// its links are added too, so links in commented-out markup are rewritten as well. An
        /// error on a single node is logged and reading goes on. An error thrown by Read itself
        /// ends the scan, and the links found so far are still returned.
        /// </summary>
        private static IEnumerable<string> findAllLinks(string html, XmlReader xml, FindLinkMode findLinkMode, string basePrefixUrl)
        {
            List<string> links = new List<string>();

            try
            {
                while (xml.Read())
                {
                    try
                    {
                        switch (xml.NodeType)
                        {
                            case XmlNodeType.Element:
                                {
                                    // An element missing from LinkElements still has its style
                                    // attribute scanned for url(...) values.
                                    if (!isLinkElement(xml.Name, out string[] linkAttributeNames))
                                    {
                                        while (xml.MoveToNextAttribute())
                                            checkAddStyleAttributeLinks(xml.Name, xml.Value, links, findLinkMode);
                                        break;
                                    }

                                    while (xml.MoveToNextAttribute()) // Read the attributes.
                                    {
                                        checkAddStyleAttributeLinks(xml.Name, xml.Value, links, findLinkMode);

                                        foreach (string linkAttributeName in linkAttributeNames ?? Array.Empty<string>())
                                        {
                                            if (linkAttributeName.EqualsNoCase(xml.Name))
                                            {
                                                string link = xml.Value;

                                                // Fragment links such as #top are skipped. Absolute
                                                // links are kept only in RelativeAndAbsoluteLinks
                                                // mode. Duplicates stay in the list, but a repeated
                                                // link finds nothing to replace on its second round,
                                                // because its quotes now enclose the prefixed URL.
                                                if (!link.StartsWith("#") && (findLinkMode == FindLinkMode.RelativeAndAbsoluteLinks || !IsAbsoluteUrl(link)))
                                                    links.Add(link);
                                            }
                                        }
                                    }

                                    break;
                                }
                            case XmlNodeType.Comment:
                                {
                                    // The comment text gets its own reader, so markup inside
                                    // comments is scanned with the same rules.
                                    XmlReader commentXml = getDocReader(xml.Value, basePrefixUrl);
                                    IEnumerable<string> commentReferences = findAllLinks(xml.Value, commentXml, findLinkMode, basePrefixUrl);

                                    links.AddRange(commentReferences);
                                    break;
                                }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogAndTraceHelper.LogError(ex, $"Ignoriere Fehler [1] beim Parsen von HTML während der Link-Prüfung. Setze fort. " +
                            $"XML-Knotentyp: '{xml.NodeType}', " +
                            $"XML-Knotenname: '{xml.Name}', " +
                            $"XML-Knotenwert: '{xml.Value}', " +
                            $"XML-Knotenwerttyp: '{xml.ValueType}', " +
                            $"HTML: {html}");
                    }
                }
            }
            catch (Exception ex)
            {
                LogAndTraceHelper.LogError(ex, $"Ignoriere Fehler [2] beim Parsen von HTML während der Link-Prüfung. Setze fort. HTML: {html}");
            }
            return links.ToArray();
        }

        private static void checkAddStyleAttributeLinks(string attributeName, string attributeValue,
            ICollection<string> links, FindLinkMode findLinkMode)
        {
            // Only an attribute named style, in any letter case, is searched for url(...) values.
            if (string.Equals(attributeName, "style", StringComparison.OrdinalIgnoreCase))
            {
                string[] styleUrls = extractStyleUrls(attributeValue);
                if (styleUrls != null && styleUrls.Length > 0)
                    foreach (string link in styleUrls)
                    {
                        if (findLinkMode == FindLinkMode.RelativeAndAbsoluteLinks || !IsAbsoluteUrl(link))
                            links.Add(link);
                    }
            }
        }

        /// <summary>
        /// Returns null, not an empty array, when there is no url(...). Quotes are dropped: for
        /// url('a.png') the result is a.png.
        /// </summary>
        private static string[] extractStyleUrls(string? styleValue)
        {
            if (styleValue == null || styleValue.Trim().Length <= 0)
                return null;

            // Group 1 takes the URL without its surrounding quotes or spaces. For example, url(
            // "bg.png" ) yields bg.png, while a URL with a space inside it is not matched at all.
            MatchCollection matches = Regex.Matches(styleValue, @"url\s*\(\s*['""]?([^\)\s'""]+)['""]?\s*\)",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (matches.Count > 0)
            {
                List<string> urls = matches.Cast<Match>()
                    .Where(match => match?.Success == true)
                    .Select(match => match.Groups[1].Value)
                    .ToList();

                if (urls.Count > 0)
                    return urls.ToArray();
            }
            return null;
        }

        public static bool IsAbsoluteUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return false;

            // Protokollrelativ
            if (url.StartsWith("//"))
                return true;

            int index = url.IndexOf(":", StringComparison.Ordinal);
            if (index > 0 && Uri.CheckSchemeName(url.Substring(0, index)))
                return true;

            return false;
        }

        private static string replaceSpecialLinks(string html, string baseUrl)
        {
            baseUrl = baseUrl.TrimEnd('/') + "/";

            // Each @import of a style block is one capture of group 1.
            MatchCollection matches = Regex.Matches(html,
                @"<style.*?>(?:(?:(?!</style>).)*?@import\s*(?:url)?\s*[\('""]+\s*([^\s\);'""]+))+.*?</style>",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (matches.Count > 0)
            {
                // The table is keyed by the raw capture, so an import that appears in several
                // blocks gets only one entry.
                Hashtable findAndReplace = new Hashtable();

                foreach (Match match in matches)
                {
                    foreach (Capture capture in match.Groups[1].Captures)
                    {
                        string group = capture.Value;

                        if (!IsAbsoluteUrl(group))
                        {
                            string href = group.Trim();
                            href = href.TrimStart('/');
                            href = baseUrl + href;

                            findAndReplace[group] = href;
                        }
                    }
                }

                foreach (string key in findAndReplace.Keys)
                {
                    // No word character may touch the key on either side, so it does not match
                    // inside a longer word, even when it starts or ends with a non-word character.
                    string pattern = @"(?<!\w)" + key.EscapeRXPattern() + @"(?!\w)";
                    // Each key is replaced throughout the whole document, ignoring case, and not
                    // only inside style blocks.
                    html = Regex.Replace(html, pattern,
                        findAndReplace[key]?.ToString() ?? string.Empty,
                        RegexOptions.IgnoreCase);
                }
            }
            return html;
        }

        private static string replaceAllLinks(string html, IEnumerable<string> links, string baseUrl)
        {
            string? prefixUrl = baseUrl.TrimEnd('/') + "/";
            string? absoluteBaseUrl = baseUrl.TrimEnd('/');

            foreach (string link in links)
            {
                // Empty links are skipped, which also protects the link[0] check below.
                if (link.Length > 0)
                {
                    if (link[0] == '/') // Root links
                    {
                        html = Regex.Replace(html, "\"" + link.EscapeRXPattern() + "\"",
                            "\"" + absoluteBaseUrl + link + "\"",
                            RegexOptions.IgnoreCase | RegexOptions.Multiline);

                        html = Regex.Replace(html, "„" + link.EscapeRXPattern() + "“",
                            "„" + absoluteBaseUrl + link + "“",
                            RegexOptions.IgnoreCase | RegexOptions.Multiline);

                        html = Regex.Replace(html, @"\(\s*(['""]?)" + link.EscapeRXPattern() + @"\1\s*\)",
                            "(${1}" + absoluteBaseUrl + link + "${1})",
                            RegexOptions.IgnoreCase | RegexOptions.Multiline);
                    }
                    else
                    {
                        html = Regex.Replace(html, "\"" + link.EscapeRXPattern() + "\"",
                            "\"" + prefixUrl + link + "\"",
                            RegexOptions.IgnoreCase | RegexOptions.Multiline);

                        html = Regex.Replace(html, "„" + link.EscapeRXPattern() + "“",
                            "„" + prefixUrl + link + "“",
                            RegexOptions.IgnoreCase | RegexOptions.Multiline);

                        html = Regex.Replace(html, @"\(\s*(['""]?)" + link.EscapeRXPattern() + @"\1\s*\)",
                            "(${1}" + prefixUrl + link + "${1})",
                            RegexOptions.IgnoreCase | RegexOptions.Multiline);
                    }
                }
            }

            return html;
        }

        private static bool isLinkElement(string name, out string[] linkAttributeNames)
        {
            // Lower-casing the name makes the lookup case-insensitive against the lower-case table
            // entries. When the result is false, the out value is null.
            name = name.ToLowerInvariant();

            foreach (LinkElement repr in LinkElements)
            {
                if (name == repr.Name)
                {
                    linkAttributeNames = repr.Attributes;
                    return true;
                }
            }

            linkAttributeNames = null!;
            return false;
        }
    }
}
