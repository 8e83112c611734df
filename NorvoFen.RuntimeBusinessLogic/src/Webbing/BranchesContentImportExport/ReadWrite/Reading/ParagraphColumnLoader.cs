/*
 * Builds a ParagraphColumnModel from a column element. The order position and area name come from
 * attributes, name/value pairs come from value and dynamicSettings/value children, and articles
 * come from pageItem elements loaded by ArticleLoader.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading;

internal static class ParagraphColumnLoader
{
    /// <summary>
    /// information may be null, and ArticleLoader then receives null settings.
    /// </summary>
    public static ParagraphColumnModel LoadParagraphColumn(XmlNode paragraphColumnNode, ParagraphColumnLoaderInformation? information)
    {
        CultureInfo culture = CultureInfo.InvariantCulture;

        var result = new ParagraphColumnModel
        {
            OrderPosition = ReadWriteHelper.ReadAttribute(paragraphColumnNode, "orderPosition").ToInt32(culture),
            AreaName = ReadWriteHelper.ReadAttribute(paragraphColumnNode, "areaName")
        };
        result.Values = paragraphColumnNode.SelectNodes("value")?.Cast<XmlNode>().Select(node => new Tuple<string, string>(ReadWriteHelper.ReadAttribute(node, "name"), node.InnerText));
        result.DynamicSettings = paragraphColumnNode.SelectNodes("dynamicSettings/value")?.Cast<XmlNode>().Select(node => new Tuple<string, string>(ReadWriteHelper.ReadAttribute(node, "name"), node.InnerText));

        // Direct pageItem children win over the pageItems/pageItem form, which is consulted only
        // when the first lookup gives null. Loaded articles are sorted by OrderPosition. Because
        // OrderBy is stable, items with equal positions keep their document order, for example
        // positions 2, 1, 2 come out as 1, 2, 2.
        result.Articles =
            (ContainerLoader.NodeListOrNull(paragraphColumnNode.SelectNodes("pageItem")) ?? ContainerLoader.NodeListOrNull(paragraphColumnNode.SelectNodes("pageItems/pageItem")))
            ?.Cast<XmlNode>()
            .Select(node => ArticleLoader.LoadArticle(node, information?.ArticleLoaderInformation)).OrderBy(m => m.OrderPosition);

        return result;
    }

}

/// <summary>
/// Optional settings for the article level.
/// </summary>
internal sealed class ParagraphColumnLoaderInformation
{
    public ArticleLoaderInformation? ArticleLoaderInformation { get; set; }
}
