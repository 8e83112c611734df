/*
 * Moves each child of a node in front of it under the same parent, then removes the node, lifting
 * its content one level.
 */
using System.Collections.Generic;
using HtmlAgilityPack;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Printing
{
    static class HtmlAgilityPackExtensions
    {
        public static void RemoveNodeKeepChildren(this HtmlNode node)
        {
            foreach (var child in node.ChildNodes)
            {
                node.ParentNode.InsertBefore(child, node);
            }

            node.Remove();
        }
    }
}
