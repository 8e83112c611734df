/*
 * Serializes a WebParagraph into a "paragraph" XML node. The node gets the paragraph's order and
 * area, its values and its dynamic settings. Each qualifying paragraph column is then written
 * through ParagraphColumnWriter and imported into the node. While values and settings are written,
 * their text is scanned for referenced assets. That list is passed to the optional
 * AfterProcessedParagraph callback once the node is complete. ParagraphWriterInformation controls
 * which columns are written and carries the settings forwarded to the column writer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Writing;

internal static class ParagraphWriter
{
    /// <summary>
    /// A null information object writes every column that has articles and calls no callback.
    /// </summary>
    public static XmlNode WriteParagraphToObject(WebParagraph paragraph, ParagraphWriterInformation information)
    {
        var thisParagraphNode = ReadWriteHelper.CreateNode("paragraph");
        var assetsToExport = new List<WebAsset>();
        exportParagraph(paragraph, thisParagraphNode, information, assetsToExport);
        // The asset list holds only assets referenced from the paragraph's own values and
        // settings; column contents do not add to it here, and the same asset can appear more than
        // once.
        information?.AfterProcessedParagraph?.Invoke(paragraph, assetsToExport);
        return thisParagraphNode;
    }

    /// <summary>
    /// Values are written as "value" children named by key. Dynamic settings go under a
    /// "dynamicSettings" element. Columns are appended last.
    /// </summary>
    private static void exportParagraph(WebParagraph paragraph, XmlNode paragraphNode, ParagraphWriterInformation paragraphWriterInfo, List<WebAsset> assetsToExport)
    {
        var nodeParagraphXmlDocument = paragraphNode.OwnerDocument;
        // The invariant culture keeps the number format independent of the machine's locale.
        ReadWriteHelper.AddAttribute(paragraphNode, "orderPosition", paragraph.OrderPosition.ToString(CultureInfo.InvariantCulture));
        ReadWriteHelper.AddAttribute(paragraphNode, "areaName", paragraph.AreaName);

        foreach (var valuesKeyValue in paragraph.Values)
        {
            var thisEntry = ReadWriteHelper.AddChildNode(paragraphNode, "value", valuesKeyValue.Value.ToString());
            ReadWriteHelper.AddAttribute(thisEntry, "name", valuesKeyValue.Key);
            // Each value's text is scanned separately, so an asset used in two values is added
            // twice.
            assetsToExport.AddRange(AssetUsageInTextController.CollectReferedAssets(paragraph.WebProject, valuesKeyValue.Value.ToString()));
        }

        // The "dynamicSettings" element is only created when there is at least one setting and the
        // node belongs to a document.
        if (paragraph.DynamicSettings?.Count > 0 && paragraphNode.OwnerDocument != null)
        {
            var dynamicSettingsXmlElement = paragraphNode.OwnerDocument.CreateElement("dynamicSettings");
            paragraphNode.AppendChild(dynamicSettingsXmlElement);
            foreach (var dynamicSettingKeyValue in paragraph.DynamicSettings)
            {
                var thisEntry = ReadWriteHelper.AddChildNode(dynamicSettingsXmlElement, "value", dynamicSettingKeyValue.Value);
                ReadWriteHelper.AddAttribute(thisEntry, "name", dynamicSettingKeyValue.Key);
                assetsToExport.AddRange(AssetUsageInTextController.CollectReferedAssets(paragraph.WebProject, dynamicSettingKeyValue.Value));
            }
        }

        // Columns without any article, in any active mode, are skipped; the rest are written in
        // ascending OrderPosition.
        foreach (var column in paragraph.WebProject.ParagraphColumnManager.GetParagraphColumns(paragraph.ID)
                     .Where(c => c.GetArticles(ArticleActiveMode.All).Count > 0).OrderBy(m => m.OrderPosition))
        {
            // Without an owner document, no columns are written at all.
            if (nodeParagraphXmlDocument != null)
            {
                // A missing predicate means every remaining column is written.
                if (paragraphWriterInfo?.ShouldProcessParagraphColumn == null || paragraphWriterInfo.ShouldProcessParagraphColumn(column))
                {
                    // The column writer produces its own node, which is imported into this node's
                    // document before it is appended.
                    var columnNode = ParagraphColumnWriter.WriteParagraphColumnToObject(column, paragraphWriterInfo?.ParagraphColumnWriterInformation);
                    ReadWriteHelper.ImportAndAppendChild(paragraphNode, columnNode);
                }
            }
        }
    }
}

/// <summary>
/// Optional settings for ParagraphWriter; every member may be left null.
/// </summary>
internal sealed class ParagraphWriterInformation
{
    public Func<WebParagraphColumn, bool> ShouldProcessParagraphColumn { get; set; }

    public ParagraphColumnWriterInformation ParagraphColumnWriterInformation { get; set; }

    /// <summary>
    /// Receives the paragraph and the assets referenced from its values and dynamic settings, after
    /// its node is built.
    /// </summary>
    public Action<WebParagraph, IList<WebAsset>> AfterProcessedParagraph { get; set; }
}
