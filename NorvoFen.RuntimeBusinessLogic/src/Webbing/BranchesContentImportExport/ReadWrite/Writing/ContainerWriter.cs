/*
 * Turns a WebContainer into a "container" XML node holding its order position, area name, values
 * and optional dynamic settings. It then appends one node per paragraph that has at least one
 * article, in ascending OrderPosition. Each paragraph is written by ParagraphWriter with the
 * nested ParagraphWriterInformation, and a ShouldProcessParagraph filter can skip it. Only assets
 * referenced from the container's own value and dynamic-setting text are collected and handed to
 * AfterProcessedContainer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using static NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper.ReadWriteHelper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Writing;

internal static class ContainerWriter
{
    public static XmlNode? WriteContainerToObject(
        WebContainer container,
        ContainerWriterInformation? information)
    {
        var nodeStructurePage = CreateNode("container");

        var assetsToExport = new List<WebAsset>();

        exportContainer(container, nodeStructurePage, information, assetsToExport);

        // The callback runs after all paragraphs have been appended, so the node is complete by
        // then.
        information?.AfterProcessedContainer?.Invoke(container, assetsToExport);

        return nodeStructurePage;
    }

    private static void exportContainer(
        WebContainer container,
        XmlNode containerNode,
        ContainerWriterInformation? containerWriterInfo,
        List<WebAsset> assetsToExport)
    {
        // If there is no owner document, the paragraph loop writes nothing and the dynamic
        // settings block is skipped.
        var sourceDocument = containerNode.OwnerDocument;

        AddAttribute(containerNode, "orderPosition", container.OrderPosition.ToString(CultureInfo.InvariantCulture));
        AddAttribute(containerNode, "areaName", container.AreaName);

        foreach (var item in container.Values)
        {
            // A null value is written as empty text, so it still produces an empty "value" element
            // and is scanned as an empty string.
            var itemText = item.Value?.ToString() ?? string.Empty;

            var attribNode = AddChildNode(containerNode, "value", itemText);
            AddAttribute(attribNode, "name", item.Key);

            assetsToExport.AddRange(
                AssetUsageInTextController.CollectReferedAssets(container.WebProject, itemText));
        }

        // Export dynamic settings (per-container path template dynamic settings override)
        if (container.DynamicSettings?.Count > 0 && containerNode.OwnerDocument != null)
        {
            var dynamicSettingsNode = containerNode.OwnerDocument.CreateElement("dynamicSettings");
            containerNode.AppendChild(dynamicSettingsNode);

            foreach (var item in container.DynamicSettings)
            {
                // Null settings become empty text, the same as container values.
                var valueText = item.Value ?? string.Empty;

                var attribNode = AddChildNode(dynamicSettingsNode, "value", valueText);
                AddAttribute(attribNode, "name", item.Key);

                assetsToExport.AddRange(
                    AssetUsageInTextController.CollectReferedAssets(container.WebProject, valueText));
            }
        }

        // A paragraph is dropped only when it has no articles at all. Inactive articles count too,
        // because ArticleActiveMode.All is used.
        var paragraphs =
            container
                .WebProject
                .ContainerManager
                .GetParagraphsForContainer(container.ID)
                .Where((c) =>
                {
                    return c.GetArticles(ArticleActiveMode.All).Count > 0;
                });

        // OrderBy is a stable sort, so paragraphs with the same OrderPosition keep the order the
        // container manager returned them in.
        var orderedParagraphs =
            paragraphs
                .OrderBy(
                    (m) =>
                    {
                        return m.OrderPosition;
                    });

        foreach (var paragraph in orderedParagraphs)
        {
            if (sourceDocument != null)
            {
                // With no filter set, every paragraph that passed the article check is written.
                if (containerWriterInfo?.ShouldProcessParagraph == null ||
                    containerWriterInfo.ShouldProcessParagraph(paragraph))
                {
                    var paragraphNode
                        = ParagraphWriter.WriteParagraphToObject(
                            paragraph,
                            containerWriterInfo?.ParagraphWriterInformation);

                    // Paragraphs are appended in sorted order, so their order in the document
                    // follows OrderPosition.
                    containerNode.ImportAndAppendChild(paragraphNode);
                }
            }
        }
    }
}

internal sealed class ContainerWriterInformation
{
    /// <summary>
    /// Returning false skips that paragraph, and nothing is written for it.
    /// </summary>
    public Func<WebParagraph, bool>? ShouldProcessParagraph { get; set; }

    public ParagraphWriterInformation? ParagraphWriterInformation { get; set; }

    /// <summary>
    /// Gets the container and only the assets found in its own values and dynamic settings.
    /// </summary>
    public Action<WebContainer, IList<WebAsset>>? AfterProcessedContainer { get; set; }
}
