/*
 * Maps a paragraph element to a ParagraphModel. It reads the order position and area name, the
 * value and dynamic setting pairs, and the columns, which ParagraphColumnLoader loads and which
 * are then ordered by their OrderPosition.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading;

internal static class ParagraphLoader
{
    public static ParagraphModel LoadParagraph(XmlNode paragraphNode, ParagraphLoaderInformation? information)
    {
        CultureInfo culture = CultureInfo.InvariantCulture;

        var result = new ParagraphModel
        {
            OrderPosition = ReadWriteHelper.ReadAttribute(paragraphNode, "orderPosition").ToInt32(culture),
            AreaName = ReadWriteHelper.ReadAttribute(paragraphNode, "areaName")
        };
        result.Values = paragraphNode.SelectNodes("value")?.Cast<XmlNode>().Select(node => new Tuple<string, string>(ReadWriteHelper.ReadAttribute(node, "name"), node.InnerText));
        result.DynamicSettings = paragraphNode.SelectNodes("dynamicSettings/value")?.Cast<XmlNode>().Select(node => new Tuple<string, string>(ReadWriteHelper.ReadAttribute(node, "name"), node.InnerText));

        // Direct column children are used, and columns/column is read only when that lookup gives
        // null. A null information object passes null settings to each column, and the lazy query
        // reruns on every enumeration.
        result.Columns =
            (ContainerLoader.NodeListOrNull(paragraphNode.SelectNodes("column")) ?? ContainerLoader.NodeListOrNull(paragraphNode.SelectNodes("columns/column")))
            ?.Cast<XmlNode>().Select(node => ParagraphColumnLoader.LoadParagraphColumn(node, information?.ParagraphColumnLoaderInformation)).OrderBy(m => m.OrderPosition);

        return result;
    }

}

/// <summary>
/// Holds the settings for the column level. ParagraphLoader reads it with a null-conditional, so
/// the object itself may be absent.
/// </summary>
internal sealed class ParagraphLoaderInformation
{
    public ParagraphColumnLoaderInformation ParagraphColumnLoaderInformation { get; set; }
}
