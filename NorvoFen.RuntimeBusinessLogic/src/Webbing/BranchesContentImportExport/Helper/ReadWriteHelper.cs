/*
 * Small XML helpers for building and reading import/export nodes, all working through
 * XmlNode.OwnerDocument. Attribute and child helpers reject a node without an owner document, and
 * so also reject an XmlDocument itself. CreateNode returns an element that already sits in a fresh
 * document, so its result can go straight into the other helpers.
 */
using System;
using System.Linq;
using System.Xml;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;

internal static class ReadWriteHelper
{
    /// <summary>
    /// The new element becomes the document element of its own XmlDocument, so the returned node
    /// has a non-null OwnerDocument.
    /// </summary>
    public static XmlNode CreateNode(string name)
    {
        var document = new XmlDocument();
        XmlElement result = document.CreateElement(name);
        document.AppendChild(result);
        return result;
    }

    public static XmlNode ImportAndAppendChild(this XmlNode appendToAsChild, XmlNode foreignNodeToImport)
    {
        // An XmlDocument has no OwnerDocument, so it is allowed as its own import target; any
        // other node without an owner cannot import.
        if (appendToAsChild.OwnerDocument == null && !(appendToAsChild is XmlDocument))
        {
            throw new System.NullReferenceException("XML-Dokument ist null.");
        }

        // A node from another document cannot be appended directly, so ImportNode with deep set to
        // true clones it and its subtree into this document. The clone is appended and returned,
        // not the argument.
        XmlNode importedNode = (appendToAsChild.OwnerDocument ?? (XmlDocument)appendToAsChild).ImportNode(foreignNodeToImport, true);
        appendToAsChild.AppendChild(importedNode);
        return importedNode;
    }

    public static void AddAttribute(XmlNode node, string name, string value)
    {
        if (node.OwnerDocument == null)
        {
            throw new ArgumentOutOfRangeException(nameof(node));
        }
        XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
        attribute.Value = value;
        // Attributes is null for nodes that are not elements, and in that case the attribute is
        // created but not attached.
        node.Attributes?.Append(attribute);
    }
    public static XmlElement AddChildNode(XmlNode node, string name, string? value = null)
    {
        if (node.OwnerDocument == null)
        {
            throw new ArgumentOutOfRangeException(nameof(node));
        }
        XmlElement result = node.OwnerDocument.CreateElement(name);
        // A null or empty value leaves the element without a text child.
        if (!string.IsNullOrEmpty(value))
        {
            result.InnerText = value;
        }
        node.AppendChild(result);
        return result;
    }

    public static string? ReadAttribute(XmlNode node, string name)
    {
        if (node.OwnerDocument == null)
        {
            throw new ArgumentOutOfRangeException(nameof(node));
        }
        XmlNode? attribute = node.Attributes?.GetNamedItem(name);
        return attribute?.Value;
    }

    public static string? ReadChildNode(XmlNode node, string name)
    {
        if (node.OwnerDocument == null)
        {
            throw new ArgumentOutOfRangeException(nameof(node));
        }
        // Only direct children are searched, with an exact, case-sensitive name match. The text of
        // the first match is returned, or null when none matches.
        return node.ChildNodes.Cast<XmlNode>().Where(childNode => childNode.Name == name).Select(childNode => childNode.InnerText).FirstOrDefault();
    }
}
