using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Sgml;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBase.Sys
{
  /// <summary>
  /// Absolutes the relative URLs in HTML to absolute ones.
  /// </summary>
  public static class UrlAbsoluter
  {
    /// <summary>
    /// Makes the urls absolute.
    /// </summary>
    /// <param name="html">The HTML to improve.</param>
    /// <param name="basePrefixUrl">The valid base url prefix. Include http:// as well. Ends with forward slash unless just domain.</param>
    /// <returns>The absolutized HTML.</returns>
    public static string MakeUrlsAbsolute(string html, string basePrefixUrl)
    {
      // Null, empty and whitespace-only HTML come back unchanged, without parsing.
      if (string.IsNullOrEmpty(html) || html.Trim().Length <= 0)
      {
        return html;
      }

      basePrefixUrl = ZlpPathHelper.SetForwardSlashEnd(basePrefixUrl);
      // Links are collected from an SGML parse but replaced in the raw text, so the markup around
      // the rewritten URLs stays as it was.
      var xml = getDocReader(html, basePrefixUrl);
      var links = findAllLinks(xml, FindLinkMode.OnlyRelativeLinks, basePrefixUrl);
      var pageHtml = replaceAllLinks(html, links, basePrefixUrl);

      // @import links inside style blocks are not attribute values, so the parse above misses them
      // and they get their own pass.
      pageHtml = replaceSpecialLinks(pageHtml, basePrefixUrl);
      pageHtml = pageHtml.Replace("http://non-absolute/", string.Empty);

      return pageHtml;
    }

    /// <summary>
    /// Gets the document reader for XML parsing.
    /// </summary>
    /// <param name="html">The HTML to read.</param>
    /// <param name="baseUrl"> The optional base url prefix. Include http:// as well. Ends with forward slash unless just domain.</param>
    /// <returns>XML reader instance.</returns>
    private static XmlReader getDocReader(string html, string baseUrl)
    {
      // SgmlReader with the HTML doctype reads unclosed and malformed tags as XML nodes.
      var reader = new SgmlReader();
      if (!string.IsNullOrEmpty(baseUrl))
      {
        reader.SetBaseUri(baseUrl);
      }

      reader.DocType = "HTML";
      reader.InputStream = new StringReader(html);
      return reader;
    }

    /// <summary>
    /// Finds all links.
    /// </summary>
    /// <param name="xml">The XML.</param>
    /// <param name="findLinkMode">The find link mode.</param>
    /// <param name="basePrefixUrl">The base prefix URL.</param>
    /// <returns>A list with links found.</returns>
    private static IEnumerable<string> findAllLinks(
      XmlReader xml, 
      FindLinkMode findLinkMode, 
      string basePrefixUrl)
    {
      var links = new List<string>();
      // Collects attribute values in document order and keeps duplicates.
      while (xml.Read())
      {
        string[] attrs;
        switch (xml.NodeType)
        {
          case XmlNodeType.Element:
            if (isLinkElement(xml.Name, out attrs))
            {
              // Every attribute is also checked as a style value, so url(...) links in style
              // attributes of link elements are found too.
              while (xml.MoveToNextAttribute())
              {
                // check style attribute values
                checkAddStyleAttributeLinks(xml.Name, xml.Value, links, findLinkMode);

                foreach (string attr in attrs)
                {
                  // Attribute names match the table in any letter case.
                  if (string.Equals(attr, xml.Name, StringComparison.InvariantCultureIgnoreCase))
                  {
                    string value = xml.Value;
                    // Empty values count as relative and are added; replaceAllLinks skips them.
                    if (findLinkMode == FindLinkMode.RelativeAndAbsoluteLinks || !IsAbsoluteUrl(value))
                    {
                      links.Add(value);
                    }
                  }
                }
              }
            }
            else
            {
              while (xml.MoveToNextAttribute())
              {
                // check style attribute values
                checkAddStyleAttributeLinks(xml.Name, xml.Value, links, findLinkMode);
              }
            }

            break;
          case XmlNodeType.Comment:
            // Comment text is parsed again as HTML, so links inside commented-out markup are
            // collected and rewritten as well.
            var commentReader = getDocReader(xml.Value, basePrefixUrl);
            var commentLinks = findAllLinks(commentReader, findLinkMode, basePrefixUrl);
            links.AddRange(commentLinks);
            break;
        }
      }

      return links.ToArray();
    }

    /// <summary>
    /// Checks the and adds links in style attribute value (url(...)).
    /// </summary>
    /// <param name="attributeName">Name of the attribute.</param>
    /// <param name="attributeValue">The attribute value.</param>
    /// <param name="links">The links.</param>
    /// <param name="findLinkMode">The find link mode.</param>
    private static void checkAddStyleAttributeLinks(
      string attributeName,
      string attributeValue, 
      ICollection<string> links, 
      FindLinkMode findLinkMode)
    {
      // Only the style attribute, in any letter case, is searched for url(...) values.
      if (attributeName.ToLowerInvariant() == "style")
      {
        var urls = extractStyleUrls(attributeValue);
        if (urls != null && urls.Length > 0)
        {
          foreach (string u in urls)
          {
            if (findLinkMode == FindLinkMode.RelativeAndAbsoluteLinks || !IsAbsoluteUrl(u))
            {
              links.Add(u);
            }
          }
        }
      }
    }

    /// <summary>
    /// Extracts the style URLs from the style value.
    /// </summary>
    /// <param name="styleValue">The style value.</param>
    /// <returns>URLs extracted from the style attribute value.</returns>
    private static string[] extractStyleUrls(string styleValue)
    {
      // Returns null, never an empty array, when nothing is found; callers check for both.
      if (styleValue == null || styleValue.Trim().Length <= 0)
      {
        return null;
      }

      // Captures the token between "url(" and ")" without the surrounding whitespace or quotes.
      const string pattern = @"url\s*\(\s*['""]?([^\)\s'""]+)['""]?\s*\)";

      var matches = Regex.Matches(
        styleValue,
        pattern,
        RegexOptions.IgnoreCase | RegexOptions.Singleline
        );

      if (matches.Count > 0)
      {
        var urls = (from Match match in matches where (match != null && match.Success) select match.Groups[1].Value).ToList();
        if (urls.Count > 0)
        {
          return urls.ToArray();
        }

        return null;
      }

      return null;
    }

    /// <summary>
    /// Checks whether the URL is absolute.
    /// </summary>
    /// <param name="url">The URL to check.</param>
    /// <returns>True if URL is absolute.</returns>
    public static bool IsAbsoluteUrl(string url)
    {
      // Empty counts as relative. A leading "//" counts as absolute; otherwise the text before the
      // first colon must be a valid scheme name. Examples: "mailto:a" is absolute; "img/a.png",
      // ":x" and "a b:c" are not.
      if (string.IsNullOrEmpty(url))
      {
        return false;
  }

      if (url.StartsWith("//"))
      {
        return true;
      }

      var colonIdx = url.IndexOf(":", StringComparison.Ordinal);
      return colonIdx > 0 && Uri.CheckSchemeName(url.Substring(0, colonIdx));
    }

    /// <summary>
    /// Replaces the special links (e.g. style import urls) in HTML text.
    /// </summary>
    /// <param name="html">The HTML to replace in.</param>
    /// <param name="baseUrl">The base URL.</param>
    /// <returns>Replaced HTML text.</returns>
    private static string replaceSpecialLinks(string html, string baseUrl)
    {
      // Leading slashes of an @import link are dropped before the base is prepended, so
      // "/css/a.css" and "css/a.css" both become the base plus "css/a.css".
      string outerHttpBase = baseUrl.TrimEnd('/') + '/';
      const string importSectionStyleLinksPattern =
        @"<style.*?>(?:(?:(?!</style>).)*?@import\s*(?:url)?\s*[\('""]+\s*([^\s\);'""]+))+.*?</style>";

      var matches = Regex.Matches(
        html,
        importSectionStyleLinksPattern,
        RegexOptions.IgnoreCase | RegexOptions.Singleline
        );

      if (matches.Count > 0)
      {
        // Keyed by the matched text, so a link imported more than once is replaced in a single
        // pass.
        var links = new Hashtable();
        foreach (Match m in matches)
        {
          foreach (Capture c in m.Groups[1].Captures)
          {
            var matchedLink = c.Value;
            if (!IsAbsoluteUrl(matchedLink))
            {
              var absolutizedLink = matchedLink.Trim();
              absolutizedLink = absolutizedLink.TrimStart('/');
              absolutizedLink = outerHttpBase + absolutizedLink;
              links[matchedLink] = absolutizedLink;
    }
    }
    }

        foreach (string link in links.Keys)
    {
          var escLink = string.Format(@"(?<!\w){0}(?!\w)", StringHelper.EscapeRXPattern(link));
          html = Regex.Replace(html, escLink, links[link].ToString(), RegexOptions.IgnoreCase);
        }
      }

      return html;
    }

    /// <summary>
    /// Replace link found in HTML text.
    /// </summary>
    /// <param name="html">The HTML to perform replacement operation on.</param>
    /// <param name="links">The links found.</param>
    /// <param name="baseUrl">The HTTP base URL. Ends with forward slash unless just domain.</param>
    /// <returns>A copy of the HTML text with replaced links.</returns>
    private static string replaceAllLinks(string html, IEnumerable<string> links, string baseUrl)
    {
      string outerHttpBase = baseUrl.TrimEnd('/') + '/';
      string innerHttpBase = baseUrl.TrimEnd('/');
      foreach (var strUrl in links)
      {
        // Empty values are skipped.
        if (strUrl.Length > 0)
        {
          // A link is replaced only where it stands alone inside double quotes, single quotes or
          // parentheses, so the same text inside a longer URL is left alone.
          if (strUrl[0] == '/')
          {
            html = Regex.Replace(
              html,
              string.Format("\"{0}\"", StringHelper.EscapeRXPattern(strUrl)),
              string.Format("\"{0}{1}\"", innerHttpBase, strUrl),
              RegexOptions.IgnoreCase | RegexOptions.Multiline
              );

            html = Regex.Replace(
              html,
              string.Format("'{0}'", StringHelper.EscapeRXPattern(strUrl)),
              string.Format("'{0}{1}'", innerHttpBase, strUrl),
              RegexOptions.IgnoreCase | RegexOptions.Multiline
              );

            html = Regex.Replace(
              html,
              string.Format(@"\(\s*{0}\s*\)", StringHelper.EscapeRXPattern(strUrl)),
              string.Format("({0}{1})", innerHttpBase, strUrl),
              RegexOptions.IgnoreCase | RegexOptions.Multiline
              );
          }
          else
          {
            html = Regex.Replace(
              html,
              string.Format("\"{0}\"", StringHelper.EscapeRXPattern(strUrl)),
              string.Format("\"{0}{1}\"", outerHttpBase, strUrl),
              RegexOptions.IgnoreCase | RegexOptions.Multiline
              );

            html = Regex.Replace(
              html,
              string.Format("'{0}'", StringHelper.EscapeRXPattern(strUrl)),
              string.Format("'{0}{1}'", outerHttpBase, strUrl),
              RegexOptions.IgnoreCase | RegexOptions.Multiline
              );

            html = Regex.Replace(
              html,
              string.Format(@"\(\s*{0}\s*\)", StringHelper.EscapeRXPattern(strUrl)),
              string.Format("({0}{1})", outerHttpBase, strUrl),
              RegexOptions.IgnoreCase | RegexOptions.Multiline
              );
          }
        }
      }

      return html;
    }

    /// <summary>
    /// Determines whether the specified element name is link element.
    /// </summary>
    /// <param name="name">The element name.</param>
    /// <param name="linkAttributeNames">The corresponding link attribute names.</param>
    /// <returns>True if the element is a link element.</returns>
    private static bool isLinkElement(string name, out string[] linkAttributeNames)
    {
      // The table holds lowercase names, so the element name is lowercased before the linear scan.
      name = name.ToLowerInvariant();
      foreach (var le in LinkElements)
      {
        if (name == le.Name)
        {
          linkAttributeNames = le.Attributes;
          return true;
        }
      }

      linkAttributeNames = null;
      return false;
    }

    /// <summary>List of link elements.</summary>
    private static readonly LinkElement[] LinkElements = new[] {
                                                                 // Defines hyperlinks.
                                                                 new LinkElement("a", "href"),

                                                                 // Embeds a Java applet in the page.
                                                                 new LinkElement("applet", "archive", "codebase", "code"),

                                                                 // Defines the clickable regions in an image map.
                                                                 new LinkElement("area", "href"),

                                                                 // Defines a base URL for all the links in the page.
                                                                 new LinkElement("base", "href"),

                                                                 // Plays a sound file when the page is opened.
                                                                 new LinkElement("bgsound", "src"),

                                                                 // Contains a quotation.
                                                                 new LinkElement("blockquote", "cite"),

                                                                 // Defines a background image for the page.
                                                                 new LinkElement("body", "background"),

                                                                 // Indicates deleted text.
                                                                 new LinkElement("del", "cite"),

                                                                 // Embeds data that requires a plug-in.
                                                                 new LinkElement("embed", "pluginspage", "src"),

                                                                 // Defines a form.
                                                                 new LinkElement("form", "action"),

                                                                 // Defines a frame within a frameset.
                                                                 new LinkElement("frame", "src", "longdesc"),

                                                                 // Defines an inline frame.
                                                                 new LinkElement("iframe", "src", "longdesc"),

                                                                 // Defines a layer.
                                                                 new LinkElement("ilayer", "background"),

                                                                 // Defines an image.
                                                                 new LinkElement("img", "src", "lowsrc", "longdesc", "usemap"),

                                                                 // Defines any kind of input control.
                                                                 new LinkElement("input", "src", "usemap"),

                                                                 // Indicates inserted text.
                                                                 new LinkElement("ins", "cite"),

                                                                 // Defines a form with a single text field.
                                                                 new LinkElement("isindex", "action"),

                                                                 // Contains information about the document.
                                                                 new LinkElement("head", "profile"),

                                                                 // Defines a layer.
                                                                 new LinkElement("layer", "background", "src"),

                                                                 // Defines the relationship between a document and an external resource.
                                                                 new LinkElement("link", "href"),

                                                                 // Embeds an object in the page.
                                                                 new LinkElement("object", "classid", "codebase", "data", "archive", "usemap"),

                                                                 // Contains a 'short' quotation.
                                                                 new LinkElement("q", "cite"),

                                                                 // Defines a script.
                                                                 new LinkElement("script", "src", "for"),

                                                                 // Defines a table.
                                                                 new LinkElement("table", "background"),

                                                                 // Defines a cell in a table.
                                                                 new LinkElement("td", "background"),

                                                                 // Defines a header cell in a table.
                                                                 new LinkElement("th", "background"),

                                                                 // Defines a row in the table.
                                                                 new LinkElement("tr", "background"),

                                                                 // Renders preformatted text.
                                                                 new LinkElement("xmp", "href"),
                                                        };

    /// <summary>
    /// Represents a link element.
    /// </summary>
    private class LinkElement
    {
      /// <summary>
      /// Initializes a new instance of the <see cref="LinkElement"/> class.
      /// </summary>
      /// <param name="name">The element name.</param>
      /// <param name="attributes">The attributes for the element.</param>
      public LinkElement(string name, params string[] attributes)
      {
        Name = name;
        Attributes = attributes;
      }

      /// <summary>Gets the name.</summary>
      public string Name { get; private set; }

      /// <summary>Gets the attributes.</summary>
      public string[] Attributes { get; private set; }
    }

    /// <summary>
    /// Specify the link find mode.
    /// </summary>
    private enum FindLinkMode
    {
      /// <summary>
      /// Mode flag finds only relative links in the HTML.
      /// </summary>
      OnlyRelativeLinks,

      /// <summary>
      /// Mode flag finds all (absolute and relative) links in the HTML.
      /// </summary>
      RelativeAndAbsoluteLinks,
    }
  }
}
