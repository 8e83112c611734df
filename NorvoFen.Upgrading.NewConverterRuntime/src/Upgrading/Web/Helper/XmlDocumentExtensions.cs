/*
 * Extension method that deletes every node an XPath selects and returns the same document, so
 * calls can be chained.
 */
using System.Xml;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Helper
{
    internal static class XmlDocumentExtensions
    {
        public static XmlDocument RemoveNode(this XmlDocument xml, string xpath)
        {
            var nodes = xml.SelectNodes(xpath);
            if (nodes != null && nodes.Count > 0)
            {
                foreach (XmlNode node in nodes)
                {
                    // Attribute nodes have no parent node, so the null check skips them instead of
                    // removing them.
                    node.ParentNode?.RemoveChild(node);
                }
            }

            return xml;
        }
    }
}
