using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Ralvenor.EnterpriseLibrary.Common.IO;
using Ralvenor.EnterpriseLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Rss
{
    internal static class UrlAbsoluter
    {
        /// <summary>
        /// Pairs a lowercase HTML element name with the attribute names that may hold a URL on it;
        /// looked up by isLinkElement.
        /// </summary>
        class LinkElement
        {
            public LinkElement(string name, params string[] attributes)
            {
                Name = name;
                Attributes = attributes;
            }

            public string Name { get; private set; }
            public string[] Attributes { get; private set; }
        }

        /// <summary>
        /// Decides whether findAllLinks also keeps absolute links; MakeUrlsAbsolute passes
        /// OnlyRelativeLinks.
        /// </summary>
        enum FindLinkMode
        {
            OnlyRelativeLinks,
            RelativeAndAbsoluteLinks
        }

        /// <summary>
        /// Element names must stay lowercase because isLinkElement lowercases the parsed name and
        /// then compares exactly; attribute names are compared case-insensitively in findAllLinks.
        /// </summary>
        static readonly LinkElement[] LinkElements = new[]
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

        /// <summary>
        /// True for a URL with a scheme ("https:", "mailto:", …) or a protocol-relative one ("//host/…").
        /// </summary>
        public static bool IsAbsoluteUrl(string url)
        {
            // A scheme is a letter followed by letters, digits, '+', '.' or '-' and a colon. For
            // example "mailto:a" and "//cdn/x.js" give true, while "img/a.png" and "" give false.
            // The private isAbsoluteUrl used inside this class follows different rules.
            return !string.IsNullOrEmpty(url) && (url.StartsWith("//") || Regex.IsMatch(url, @"^[a-zA-Z][a-zA-Z0-9+.\-]*:"));
        }

        public static string MakeUrlsAbsolute(string html, string basePrefixUrl)
        {
            // Null, empty or whitespace-only input is returned unchanged.
            if (string.IsNullOrEmpty(html) || html.Trim().Length <= 0)
            {
                return html;
            }

            // The adjusted prefix is used both as the parser's base URI and as the prefix for
            // rewritten links; the helpers below derive their own slash-terminated and slash-free
            // forms from it with TrimEnd('/').
            basePrefixUrl = PathHelper.SetForwardSlashEnd(basePrefixUrl, true);

            XmlReader xml = getDocReader(html, basePrefixUrl);
            // The reader is consumed here and the links come back as an array, so they are fixed
            // before any replacement begins.
            IEnumerable<string> links = findAllLinks(xml, FindLinkMode.OnlyRelativeLinks, basePrefixUrl);

            string rHtml = replaceAllLinks(html, links, basePrefixUrl);

            // @import targets are handled after attribute links, on the already rewritten text.
            rHtml = replaceSpecialLinks(rHtml, basePrefixUrl);

            // Any occurrence of this literal prefix is stripped, whether it came from the input or
            // was inserted above because it was the base, leaving only the text after it.
            rHtml = rHtml.Replace("http://non-absolute/", string.Empty);
            return rHtml;
        }

        /// <summary>
        /// Returns an unread reader over the string with an HTML doctype; the base URI is set only
        /// when one is given. The caller drives it with Read.
        /// </summary>
        static XmlReader getDocReader(string html, string baseUrl)
        {
            Sgml.SgmlReader r = new Sgml.SgmlReader();
            if (!string.IsNullOrEmpty(baseUrl))
            {
                r.SetBaseUri(baseUrl);
            }
            r.DocType = "HTML";
            r.InputStream = new StringReader(html);
            return r;
        }


        static IEnumerable<string> findAllLinks(XmlReader xml, FindLinkMode findLinkMode, string basePrefixUrl)
        {
            List<string> links = new List<string>();
            while (xml.Read())
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                        string[] linkAttributeNames;
                        // linkAttributeNames is null for other elements; the continue below keeps
                        // the foreach from running on it.
                        bool isLinkElement = UrlAbsoluter.isLinkElement(xml.Name, out linkAttributeNames);
                        // After this move the reader's Name and Value refer to the current
                        // attribute, not the element.
                        while (xml.MoveToNextAttribute())
                        {
                            // Style attributes are scanned on every element, before the
                            // link-element check, so inline url(...) values are found even on tags
                            // missing from the table.
                            checkAddStyleAttributeLinks(xml.Name, xml.Value, links, findLinkMode);
                            if (!isLinkElement)
                            {
                                continue;
                            }

                            foreach (string knownLinkAttributName in linkAttributeNames)
                            {
                                if (knownLinkAttributName.ToLowerInvariant() == xml.Name.ToLowerInvariant())
                                {
                                    string link = xml.Value;
                                    // Fragment-only links such as "#top" are never collected. In
                                    // relative mode, values with a valid scheme are skipped.
                                    if (!link.StartsWith("#") && (findLinkMode == FindLinkMode.RelativeAndAbsoluteLinks || !isAbsoluteUrl(link)))
                                    {
                                        links.Add(link);
                                    }
                                }
                            }
                        }
                        break;
                    case XmlNodeType.Comment:
                        // Comment text is parsed again as HTML with a fresh reader, and its links
                        // are merged in through recursion, so links inside commented-out markup
                        // are rewritten as well.
                        XmlReader xc = getDocReader(xml.Value, basePrefixUrl);
                        IEnumerable<string> linksInComment = findAllLinks(xc, findLinkMode, basePrefixUrl);
                        links.AddRange(linksInComment);
                        break;
                }
            }
            return links.ToArray();
        }

        /// <summary>
        /// Acts only on an attribute named "style" in any letter case, adding each url(...) token
        /// that passes the same relative filter as the link attributes.
        /// </summary>
        static void checkAddStyleAttributeLinks(string attributeName, string attributeValue, ICollection<string> links, FindLinkMode findLinkMode)
        {
            // May be improved to compare against a pre-known list of HTML attribute names, or the "style" atribute may be skipped:
            if (attributeName.ToLowerInvariant() == "style")
            {
                string[] styleUrls = extractStyleUrls(attributeValue);
                if (styleUrls != null && styleUrls.Length > 0)
                {
                    foreach (string styleUrl in styleUrls)
                    {
                        if (findLinkMode == FindLinkMode.RelativeAndAbsoluteLinks || !isAbsoluteUrl(styleUrl))
                        {
                            links.Add(styleUrl);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null rather than an empty array for null, blank or url-free input. The captured
        /// token excludes whitespace, quotes and ')', so "url(a b.png)" yields no match at all.
        /// </summary>
        static string[] extractStyleUrls(string styleValue)
        {
            if (styleValue == null || styleValue.Trim().Length <= 0) return (null);
            // Captures the token inside url(...) without its quotes, e.g. "img/bg.png" from
            // "url( 'img/bg.png' )".
            MatchCollection mts = Regex.Matches(styleValue, @"url\s*\(\s*['""]?([^\)\s'""]+)['""]?\s*\)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (mts.Count > 0)
            {
                List<string> extracted = new List<string>();
                foreach (Match m in mts)
                {
                    if (m != null && m.Success)
                    {
                        extracted.Add(m.Groups[1].Value);
                    }
                }
                return (extracted.Count <= 0 ? null : extracted.ToArray());
            }
            return null;
        }


        static bool isAbsoluteUrl(string url)
        {
            int i = url.IndexOf(":", StringComparison.Ordinal);
            if (i <= 0)
            {
                return false;
            }
            return System.Uri.CheckSchemeName(url.Substring(0, i));
        }

        static string replaceSpecialLinks(string html, string baseUrl)
        {
            string baseUrlEndSlash = baseUrl.TrimEnd('/') + '/';

            //case-insensitive search for @import... in a style field.
            MatchCollection importUrlRelativeMatches = Regex.Matches(html, @"<style.*?>(?:(?:(?!</style>).)*?@import\s*(?:url)?\s*[\('""]+\s*([^\s\);'""]+))+.*?</style>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (importUrlRelativeMatches.Count > 0)
            {
                // Keyed by the original text, so a target imported in several blocks is replaced
                // only once.
                Hashtable measuredLinks = new Hashtable();
                foreach (Match importRelMt in importUrlRelativeMatches)
                {
                    foreach (Capture importCapture in importRelMt.Groups[1].Captures)
                    {
                        string oldLink = importCapture.Value;
                        if (!isAbsoluteUrl(oldLink))
                        {
                            string newLink = oldLink.Trim();
                            newLink = newLink.TrimStart('/');
                            newLink = baseUrlEndSlash + newLink;
                            measuredLinks[oldLink] = newLink;
                        }
                    }
                }
                foreach (string oldLink in measuredLinks.Keys)
                {
                    // The replacement runs across the whole document, not only inside the style
                    // block, and is case-insensitive. It matches wherever the link is not directly
                    // preceded or followed by a letter, digit or underscore.
                    string search = string.Format(@"(?<!\w){0}(?!\w)", StringHelper.EscapeRXCharacters(oldLink));
                    html = Regex.Replace(html, search, measuredLinks[oldLink].ToString(), RegexOptions.IgnoreCase);
                }
            }

            return html;
        }

        static string replaceAllLinks(string html, IEnumerable<string> links, string baseUrl)
        {
            string baseUrlEndSlash = baseUrl.TrimEnd('/') + '/';

            string baseUrlNoEndSlash = baseUrl.TrimEnd('/');
            foreach (string link in links)
            {
                if (link.Length > 0)
                {
                    if (link[0] == '/')
                    {
                        html = Regex.Replace(html, string.Format("\"{0}\"", StringHelper.EscapeRXCharacters(link)), string.Format("\"{0}{1}\"", baseUrlNoEndSlash, link), RegexOptions.IgnoreCase | RegexOptions.Multiline);
                        html = Regex.Replace(html, string.Format("\'{0}\'", StringHelper.EscapeRXCharacters(link)), string.Format("\'{0}{1}\'", baseUrlNoEndSlash, link), RegexOptions.IgnoreCase | RegexOptions.Multiline);
                        html = Regex.Replace(html, string.Format(@"\(\s*{0}\s*\)", StringHelper.EscapeRXCharacters(link)), string.Format("({0}{1})", baseUrlNoEndSlash, link), RegexOptions.IgnoreCase | RegexOptions.Multiline);
                    }
                    else
                    {
                        html = Regex.Replace(html, string.Format("\"{0}\"", StringHelper.EscapeRXCharacters(link)), string.Format("\"{0}{1}\"", baseUrlEndSlash, link), RegexOptions.IgnoreCase | RegexOptions.Multiline);
                        html = Regex.Replace(html, string.Format("\'{0}\'", StringHelper.EscapeRXCharacters(link)), string.Format("\'{0}{1}\'", baseUrlEndSlash, link), RegexOptions.IgnoreCase | RegexOptions.Multiline);
                        html = Regex.Replace(html, string.Format(@"\(\s*{0}\s*\)", StringHelper.EscapeRXCharacters(link)), string.Format("({0}{1})", baseUrlEndSlash, link), RegexOptions.IgnoreCase | RegexOptions.Multiline);
                    }
                }
            }
            return html;
        }


        /// <summary>
        /// Lowercases the parsed element name and returns the attribute list of the first matching
        /// table entry. It returns false with a null list when there is no match.
        /// </summary>
        static bool isLinkElement(string name, out string[] linkAttributeNames)
        {
            name = name.ToLowerInvariant();
            foreach (LinkElement knownElement in LinkElements)
            {
                if (name == knownElement.Name)
                {
                    linkAttributeNames = knownElement.Attributes;
                    return (true);
                }
            }
            linkAttributeNames = null;
            return (false);
        }
    }
}
