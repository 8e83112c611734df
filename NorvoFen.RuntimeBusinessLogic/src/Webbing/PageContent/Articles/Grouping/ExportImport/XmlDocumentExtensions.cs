/*
 * Visits every node of an XmlDocument depth-first in document order, each parent before its
 * children, using a recursive helper. A null document or visitor makes the call do nothing.
 * Attributes are not child nodes, so they are never passed to the visitor.
 */
using System;
using System.Xml;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.ExportImport
{
    public static class XmlDocumentExtensions
    {
        public static void IterateThroughAllNodes(this XmlDocument doc, Action<XmlNode> elementVisitor)
        {
            if (doc != null && elementVisitor != null)
            {
                foreach (var childNode in doc.ChildNodes)
                {
                    doIterateNode((XmlNode)childNode, elementVisitor);
                }
            }
        }

        private static void doIterateNode(XmlNode node, Action<XmlNode> elementVisitor)
        {
            // The visitor sees a node before its children are enumerated, so changes it makes to
            // the node's children are seen by the loop below.
            elementVisitor(node);

            foreach (var child in node.ChildNodes)
            {
                doIterateNode((XmlNode)child, elementVisitor);
            }
        }
    }
}
