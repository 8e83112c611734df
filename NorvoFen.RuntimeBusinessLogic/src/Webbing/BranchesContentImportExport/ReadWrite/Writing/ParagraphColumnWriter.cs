/*
 * Serializes a paragraph column into a "column" XML element: order position and area name as
 * attributes, its values and dynamic settings as value elements, then its articles in ascending
 * order position, each written by ArticleWriter. Assets referenced in the column's value and
 * setting texts are gathered and passed with the column to the optional
 * AfterProcessedParagraphColumn callback once the element is complete.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Writing;

internal static class ParagraphColumnWriter
{
    /// <summary>
    /// With null information every article is written with no article options and no callback runs.
    /// </summary>
    public static XmlNode WriteParagraphColumnToObject(WebParagraphColumn paragraphColumn, ParagraphColumnWriterInformation? information)
    {
        var columnNode = ReadWriteHelper.CreateNode("column");
        var assetsToExport = new List<WebAsset>();
        exportColumn(paragraphColumn, columnNode, information, assetsToExport);
        information?.AfterProcessedParagraphColumn?.Invoke(paragraphColumn, assetsToExport);
        return columnNode;
    }

    private static void exportColumn(WebParagraphColumn column, XmlNode columnNode, ParagraphColumnWriterInformation? columnWriterInfo, List<WebAsset> assetsToExport)
    {
        var document = columnNode.OwnerDocument;

        ReadWriteHelper.AddAttribute(columnNode, "orderPosition", column.OrderPosition.ToString(CultureInfo.InvariantCulture));
        ReadWriteHelper.AddAttribute(columnNode, "areaName", column.AreaName);

        foreach (var value in column.Values)
        {
            var valueNode = ReadWriteHelper.AddChildNode(columnNode, "value", value.Value.ToString() ?? "");
            ReadWriteHelper.AddAttribute(valueNode, "name", value.Key);
            // Value and setting texts are scanned for referenced assets; the list covers only this
            // column's own texts, not its articles.
            assetsToExport.AddRange(AssetUsageInTextController.CollectReferedAssets(column.WebProject, value.Value.ToString()!));
        }

        if (column.DynamicSettings is { Count: > 0 } columnNodeDynamicSettings && columnNode.OwnerDocument is not null)
        {
            var dynamicSettingsParagraphColumnNode = columnNode.OwnerDocument.CreateElement("dynamicSettings");
            columnNode.AppendChild(dynamicSettingsParagraphColumnNode);

            foreach (var pair in column.DynamicSettings)
            {
                var valueNode = ReadWriteHelper.AddChildNode(dynamicSettingsParagraphColumnNode, "value", pair.Value);
                ReadWriteHelper.AddAttribute(valueNode, "name", pair.Key);
                assetsToExport.AddRange(AssetUsageInTextController.CollectReferedAssets(column.WebProject, pair.Value));
            }
        }

        // exportArticles
        foreach (var article in column.WebProject.ParagraphColumnManager.GetArticlesForParagraphColumn(column.ID, NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common.ArticleActiveMode.All).OrderBy(m => m.OrderPosition))
        {
            // Articles are fetched with the All mode and ordered by order position; none are
            // written when the column node has no owner document.
            if (document is not null)
            {
                // A null filter accepts every article; otherwise only articles it returns true for
                // are written, and a null result from ArticleWriter is skipped.
                if (columnWriterInfo?.ShouldProcessArticle is null || columnWriterInfo.ShouldProcessArticle(article))
                {
                    var writtenArticle = ArticleWriter.WriteArticleToObject(article, columnWriterInfo?.ArticleWriterInformation);
                    if (writtenArticle != null)
                    {
                        ReadWriteHelper.ImportAndAppendChild(columnNode, writtenArticle);
                    }
                }
            }
        }
    }
}
