/*
 * Converts a container XML element into a ContainerModel. The order position and area name come
 * from attributes, while values and dynamic settings become deferred sequences of name and text
 * pairs. The paragraphs are loaded through ParagraphLoader and sorted by their order position.
 * Paragraph elements may sit directly under the container or be wrapped in a paragraphs element.
 */
using System.Globalization;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading
{
    static class ContainerLoader
    {
        public static ContainerModel LoadContainer(XmlNode containerNode, ContainerLoaderInformation information)
        {
            CultureInfo culture = CultureInfo.InvariantCulture;

            ContainerModel container = new ContainerModel()
                                           {
                                               OrderPosition = 
                                                    ConvertHelper.ToInt32(ReadWriteHelper.ReadAttribute(containerNode, "orderPosition"), culture),
                                               AreaName = ReadWriteHelper.ReadAttribute(containerNode, "areaName")
                                           };

            container.Values =
                containerNode.SelectNodes("value")?.Cast<XmlNode>().Select(
                    node => new global::System.Tuple<string, string>(ReadWriteHelper.ReadAttribute(node, "name"),
                                                                     node.InnerText));

            container.DynamicSettings = (
                containerNode.SelectNodes("dynamicSettings/value")?.Cast<XmlNode>().Select(
                    node => new global::System.Tuple<string, string>(ReadWriteHelper.ReadAttribute(node, "name"),
                                                                     node.InnerText)));

            // Direct paragraph children take precedence. NodeListOrNull turns an empty list into
            // null, so the ?? falls through to the wrapped form. Example: with no direct paragraph
            // and three under <paragraphs>, the first list has zero entries, becomes null, and the
            // three wrapped nodes are loaded. If both forms exist, only the direct ones are used;
            // if neither exists, Paragraphs is null. The loading and the stable OrderBy run lazily
            // on each enumeration, so equal positions keep document order. A null information is
            // tolerated here.
            container.Paragraphs = (
                NodeListOrNull(containerNode.SelectNodes("paragraph")) ??
                NodeListOrNull(containerNode.SelectNodes("paragraphs/paragraph")))?
                       .Cast<XmlNode>().Select(node => ParagraphLoader.LoadParagraph(node, information?.ParagraphLoaderInformation))
                       .OrderBy(m => m.OrderPosition);

            return container;
        }

        /// <summary>
        /// Maps both null and a list with zero nodes to null, so callers can chain alternative
        /// queries with ??.
        /// </summary>
        internal static XmlNodeList NodeListOrNull(XmlNodeList list)
        {
            return (list != null && list.Count > 0) ? list : null;
        }
    }
}
