/*
 * Helpers for System.Xml DOM trees: null-tolerant name, type and attribute tests, removal and
 * re-parenting of nodes, recursive emptiness checks, and string clean-up before or after parsing.
 * IsName and IsType are the building blocks for the list checks and for the emptiness and
 * self-content tests, and IsBlockElement drives GetBlockParentNode. RemoveChildNodesOfName and
 * RemoveNodesOfName run XPath queries through the context from XPathHelper, which supplies the
 * case-insensitive z:equals-ci function. The removal helpers copy node lists into arrays before
 * changing the tree, because a live XmlNodeList shifts as nodes leave it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using NorvoFen.RuntimeBase.Sys.Xslt;

namespace NorvoFen.RuntimeBase.Sys;

public static class NorvoFenXmlHelper
{
    /// <summary>
    /// A null action does nothing. When the callback is null the filter is false and the original
    /// OutOfMemoryException propagates unchanged; otherwise it is replaced by one that carries the
    /// callback's text.
    /// </summary>
    public static void ProtectOutOfMemoryException(Action? actionToProtect, Func<string>? additionalInfoWhenFailure)
    {
        try
        {
            actionToProtect?.Invoke();
        }
        catch (OutOfMemoryException exception) when (additionalInfoWhenFailure != null)
        {
            // The original exception becomes the InnerException, so its stack trace is kept; the
            // callback runs only after the failure, so its text is built only when needed.
            throw new OutOfMemoryException(exception.Message, exception)
            {
                Data = { ["Additional information"] = additionalInfoWhenFailure?.Invoke() }
            };
        }
    }

    /// <summary>
    /// Parses the string and writes it back with tab indentation and the platform newline;
    /// malformed input throws XmlException from LoadXml.
    /// </summary>
    public static string PrettyPrintXml(string xml)
    {
        var xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(xml);

        // UTF8Encoding(false) writes no byte order mark, so the decoded string does not begin with
        // U+FEFF.
        var xmlWriterSettings = new XmlWriterSettings
        {
            Indent = true,
            IndentChars = "\t",
            NewLineChars = Environment.NewLine,
            NewLineHandling = NewLineHandling.Replace,
            Encoding = new UTF8Encoding(false)
        };
        using var memoryStream = new MemoryStream();
        using var xmlWriter = XmlWriter.Create(memoryStream, xmlWriterSettings);

        xmlDoc.Save(xmlWriter);
        // The writer buffers its output and is disposed only when the method ends, so without this
        // flush ToArray could return truncated bytes.
        xmlWriter.Flush();

        return Encoding.UTF8.GetString(memoryStream.ToArray());
    }

    /// <summary>
    /// Compiled on first use by CleanInvalidXmlCharacters and reused by every later call.
    /// </summary>
    private static Regex? _rx;

    /// <summary>
    /// XML 1.0 valid character ranges:
    /// http://www.w3.org/TR/xml/#charsets
    /// #x9 | #xA | #xD | [#x20-#x7F] | [#x80-#xD7FF] | [#xE000-#xFFFD] | [#x10000-#x10FFFF]
    /// </summary>
    public static string CleanInvalidXmlCharacters(string xml)
    {
        // A null input is returned as null and an empty input as empty, without touching the
        // regex.
        if (string.IsNullOrEmpty(xml))
            return xml;

        // http://stackoverflow.com/questions/3213709/how-to-fix-invalid-chars-for-xml
        if (_rx == null)
            _rx = new(@"[\x01-\x08\x0B\x0C\x0E-\x1F]", RegexOptions.Compiled);

        // Removes control characters 0x01-0x08, 0x0B, 0x0C and 0x0E-0x1F; tab, LF and CR fall
        // outside the class and stay. Example: "a\x01b\x0Bc" becomes "abc".
        return _rx.Replace(xml, string.Empty);
    }

    /// <summary>
    /// The name match is exact and case-sensitive; only the attribute's presence counts, not its
    /// value.
    /// </summary>
    public static bool HasNameAndAttribute(this XmlNode? node, string nodeName, string attributeName)
    {
        if (node != null && node.Name == nodeName)
            return node.Attributes?[attributeName] != null;
        return false;
    }

    public static void RemoveAll(this XmlNodeList nodes)
    {
        // Copies the live list into an array, which binds to the IEnumerable overload below.
        if (nodes != null)
            RemoveAll(nodes.Cast<XmlNode>().ToArray());
    }

    public static void RemoveAll(this IEnumerable<XmlNode>? nodes)
    {
        if (nodes == null)
            return;
        // The snapshot keeps enumeration stable while nodes are detached; a node with no parent is
        // skipped.
        foreach (var node in nodes.ToArray())
            node.ParentNode?.RemoveChild(node);
    }

    /// <summary>
    /// An element is never empty here, even &lt;p/&gt;; only null, whitespace nodes and text that
    /// is empty or whitespace-only qualify. Because &amp;&amp; binds tighter than ||, the text test
    /// is grouped as one alternative.
    /// </summary>
    public static bool IsNodeEmpty(this XmlNode? node)
    {
        return node == null
               || node.NodeType == XmlNodeType.Whitespace
               || node.NodeType == XmlNodeType.Text && (string.IsNullOrEmpty(node.InnerText) || !(node.InnerText.Trim().Length > 0));
    }

    /// <summary>
    /// The order matters: empty leaves first, then self-content nodes count as content, then
    /// childless nodes are empty, and otherwise every child must be empty recursively. Example:
    /// &lt;div&gt;&lt;span&gt;&lt;/span&gt;&lt;/div&gt; is empty, but
    /// &lt;div&gt;&lt;br/&gt;&lt;/div&gt; is not, because br is self-content.
    /// </summary>
    public static bool IsNodeEmptyIncludingChilds(this XmlNode? node)
    {
        if (node.IsNodeEmpty())
            return true;

        if (isSelfContentNode(node))
            return false;

        if (node is { ChildNodes.Count: <= 0 })
            return true;

        return node != null && node.ChildNodes.Cast<XmlNode>().All(IsNodeEmptyIncludingChilds);
    }

    /// <summary>
    /// Text that got past IsNodeEmpty has real characters, so it counts as content, as does
    /// significant whitespace; the tag names are matched case-insensitively.
    /// </summary>
    private static bool isSelfContentNode(XmlNode? node)
    {
        if (node != null && node.IsType(XmlNodeType.Text, XmlNodeType.SignificantWhitespace))
            return true;
        return node != null && node.IsName("br", "hr", "img", "video", "iframe", "object", "embed", "area", "param", "input");
    }

    /// <summary>
    /// Starts at the parent, so the node itself is never returned even when it is a block. Returns
    /// null once the walk passes the document root, because the document node's name is not in the
    /// block list.
    /// </summary>
    public static XmlNode? GetBlockParentNode(this XmlNode? node)
    {
        if (node == null)
            return null;
        do
        {
            node = node.ParentNode;
            if (node == null)
                return null;
        } while (!node.IsBlockElement());

        return node;
    }

    #region XML Safe Functions

    public static string SafeGetInnerXml(this XmlNode? node)
    {
        // Null and childless nodes both give an empty string.
        if (node == null || node.ChildNodes.Count <= 0)
            return string.Empty;
        try
        {
            return node.InnerXml;
        }
        catch (XmlException)
        {
            // Falls back to plain text when serialization fails, so any markup is lost.
            return node.InnerText;
        }
    }

    /// <summary>
    /// Any node without children gives an empty string, so a lone &lt;br/&gt; yields empty here. On
    /// an XmlException it falls back to the inner markup and then to text, dropping the node's own
    /// tags.
    /// </summary>
    public static string SafeGetOuterXml(this XmlNode? node)
    {
        if (node == null || node.ChildNodes.Count <= 0)
            return string.Empty;
        try
        {
            return node.OuterXml;
        }
        catch (XmlException)
        {
            return node.SafeGetInnerXml();
        }
    }

    #endregion

    public static bool HasAttribute(this XmlNode? node, string attributeName)
    {
        // Nodes other than elements have null Attributes, so they report false.
        return node?.Attributes?[attributeName] != null;
    }

    public static bool HasAttributeWithValue(this XmlNode? node, string attributeName, string attributeValue)
    {
        // The value is compared with case-sensitive ordinal equality against the attribute's
        // InnerText.
        if (node?.Attributes?[attributeName] != null)
            return node.Attributes[attributeName]?.InnerText == attributeValue;
        return false;
    }

    public static bool HasAttributeWithValue(this XmlNode? rootNode, string nodeName, string attributeName, string attributeValue)
    {
        // Adds an exact, case-sensitive node-name check before the attribute value test.
        return rootNode != null
               && rootNode.Name == nodeName
               && rootNode.HasAttributeWithValue(attributeName, attributeValue);
    }

    public static void RemoveAttribute(this XmlNode? node, string attributeName)
    {
        // Does nothing when the attribute or the attribute collection is missing.
        if (node?.Attributes?[attributeName] != null)
            node.Attributes.Remove(node.Attributes[attributeName]!);
    }

    public static void Remove(this XmlNode? node)
    {
        var parent = node?.ParentNode;
        // Does nothing for null or detached nodes.
        if (node != null && parent != null)
            parent.RemoveChild(node);
    }

    public static bool IsBlockElement(this XmlNode? node)
    {
        if (string.IsNullOrEmpty(node?.Name))
            return false;
        // Lower-casing makes the lookup case-insensitive, so "DIV" matches; the list array is
        // rebuilt on each call.
        var name = node.Name.ToLowerInvariant();
        return new[]
        {
            "address", "blockquote", "center", "del", "dir", "div", "dl",
            "fieldset", "form", "h1-6", "h1", "h2", "h3", "h4", "h5", "h6",
            "hr", "ins", "isindex", "menu", "noframes", "noscript", "ol",
            "p", "pre", "table", "ul"
        }.Contains(name);
    }

    /// <summary>
    /// Each node is appended as the last child of its grandparent, after any existing children.
    /// Example: in &lt;root&gt;&lt;a&gt;&lt;b/&gt;&lt;/a&gt;&lt;/root&gt;, b moves to give
    /// &lt;root&gt;&lt;a/&gt;&lt;b/&gt;&lt;/root&gt;.
    /// </summary>
    public static bool MoveOneLevelUp(this IEnumerable<XmlNode>? nodes)
    {
        if (nodes == null)
            return false;
        var result = true;
        foreach (var node in nodes.ToArray())
        {
            var nextTarget = node.ParentNode?.ParentNode;
            // A node whose grandparent is missing or is the document stays put and makes the
            // result false; the other nodes still move. An empty sequence returns true.
            if (nextTarget == null || nextTarget is XmlDocument)
            {
                result = false;
                continue;
            }
            Remove(node);
            nextTarget.AppendChild(node);
        }

        return result;
    }

    public static bool moveOneLevelUp(this XmlNodeList? nodes)
    {
        // A null list returns false; otherwise the list is copied into an array before any node
        // moves.
        return nodes != null
               && nodes.Cast<XmlNode>().ToArray().MoveOneLevelUp();
    }

    public static bool AreName(this XmlNodeList? nodes, string name, params string[] otherNames)
    {
        // An empty list is false, not vacuously true.
        return nodes is { Count: > 0 }
               && nodes.Cast<XmlNode>().All(node => node.IsName(name, otherNames));
    }

    public static bool IsName(this XmlNode? node, string name, params string[] otherNames)
    {
        if (node == null)
            return false;
        // A node with an empty name matches an empty or null requested name.
        if (string.IsNullOrEmpty(node.Name) && string.IsNullOrEmpty(name))
            return true;
        {
            string nn = node.Name.ToLowerInvariant();
            // Both sides are lower-cased with the invariant culture, so "IMG" matches "img".
            return nn == name.ToLowerInvariant() || otherNames.Any(otherName => nn == otherName.ToLowerInvariant());
        }
    }

    public static bool AreType(this XmlNodeList? nodes, XmlNodeType type, params XmlNodeType[] otherTypes)
    {
        // Needs at least one node; every node must match one of the given types.
        return nodes is { Count: > 0 }
               && nodes.Cast<XmlNode>().All(node => node.IsType(type, otherTypes));
    }

    public static bool AreType(this XmlNode[]? nodes, XmlNodeType type, params XmlNodeType[] otherTypes)
    {
        // Same rule as the XmlNodeList overload, for arrays.
        return nodes is { Length: > 0 }
               && nodes.All(node => node.IsType(type, otherTypes));
    }

    public static bool IsType(this XmlNode? node, XmlNodeType type, params XmlNodeType[] otherTypes)
    {
        return node != null
               && (node.NodeType == type || otherTypes.Any(nt => node.NodeType == nt));
    }

    /// <summary>
    /// Returns non-empty attribute value, and if attribute does not exist, empty string.
    /// </summary>
    public static string GetAttributeValue(this XmlNode node, string attributeName)
    {
        // A null node, a node without attributes or a missing attribute gives an empty string; a
        // present attribute returns its InnerText as is, which can itself be empty.
        return node != null
               && node.Attributes != null
               && node.Attributes[attributeName] != null
            ? node.Attributes[attributeName]?.InnerText ?? string.Empty
            : string.Empty;
    }

    public static void RemoveChildNodesOfName(this XmlNode? node, string name)
    {
        // Matches descendants only, never the node itself, comparing names case-insensitively
        // through z:equals-ci. Matches come in document order, so an outer match is unwrapped
        // before the ones nested in it; nested matches are moved, not copied, so they are
        // unwrapped in their new place.
        var nodeList = node?.SelectNodes(
            ".//*[z:equals-ci(name(), '" + name + "')]",
            XPathHelper.GetCommonFunctionsContext());
        if (nodeList != null)
            foreach (var n in nodeList.Cast<XmlNode>().ToArray())
                doMoveChildsUp(n);
    }

    /// <summary>
    /// Replaces the node with its children in their original order. Example:
    /// &lt;p&gt;a&lt;b&gt;x&lt;i&gt;y&lt;/i&gt;&lt;/b&gt;&lt;/p&gt; with b unwrapped gives
    /// &lt;p&gt;ax&lt;i&gt;y&lt;/i&gt;&lt;/p&gt;. A detached node is left untouched.
    /// </summary>
    private static void doMoveChildsUp(XmlNode node)
    {
        var parent = node.ParentNode;
        if (parent != null)
        {
            var target = node;
            foreach (var child in node.ChildNodes.Cast<XmlNode>().ToArray())
            {
                child.Remove();
                // target tracks the last child inserted, so each child goes right after the one
                // before it rather than directly after the original node.
                target = parent.InsertAfter(child, target)!;
            }

            node.Remove();
        }
    }

    /// <summary>
    /// Collects matches depth-first in document order, including the start node; attributes are not
    /// visited because ChildNodes excludes them. A null node gives an empty array.
    /// </summary>
    public static XmlNode[] GetNodesOfType(this XmlNode? node, XmlNodeType nodeType, params XmlNodeType[] nodeTypes)
    {
        var result = new List<XmlNode>();
        doGetNodesOfType(result, node, nodeType, nodeTypes);
        return result.ToArray();
    }

    private static void doGetNodesOfType(
        ICollection<XmlNode> result,
        XmlNode? node,
        XmlNodeType nodeType,
        XmlNodeType[] nodeTypes)
    {
        if (node != null)
        {
            if (node.NodeType == nodeType || nodeTypes.Any(nt => nt == node.NodeType))
                result.Add(node);
            foreach (XmlNode child in node.ChildNodes)
                doGetNodesOfType(result, child, nodeType, nodeTypes);
        }
    }

    public static void RemoveNodesOfName(this XmlNode? node, string name)
    {
        // Unlike RemoveChildNodesOfName, deletes each matching descendant together with its whole
        // subtree.
        var nodeList = node?.SelectNodes(
            ".//*[z:equals-ci(name(), '" + name + "')]",
            XPathHelper.GetCommonFunctionsContext());
        if (nodeList != null)
            foreach (var n in nodeList.Cast<XmlNode>().ToArray())
                n.Remove();
    }

    public static string RemoveNamespacesHack(string input)
    {
        // Removes only default namespace declarations, matched case-insensitively; prefixed ones
        // such as xmlns:x="..." do not match because the pattern needs = right after xmlns.
        // Example: <html xmlns="u"> becomes <html >.
        return string.IsNullOrEmpty(input)
            ? input
            : Regex.Replace(input, @"xmlns=""[^""]*""", string.Empty, RegexOptions.IgnoreCase);
    }
}
