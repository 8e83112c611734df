/*
 * Turns one WebArticle into a "pageItem" XML node: scalar properties go in as attributes, and the
 * excerpt, values and optional dynamic settings go in as child nodes. Before anything is written,
 * WriteArticleToObject runs a pre-processing hook. The hook can swap the article through a Ref
 * wrapper or cancel the export. If no custom hook is set and the default is allowed,
 * ArticleWriterInformationHelper swaps a symlink for its effective target. Assets referenced from
 * value and dynamic-setting text are collected while writing. That list, together with the
 * possibly swapped article, is passed to the after-processing callback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using NorvoFen.RuntimeBase;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper;
using static NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper.ReadWriteHelper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Writing
{
internal static class ArticleWriter
{
    public static XmlNode? WriteArticleToObject(WebArticle? article, ArticleWriterInformation? information)
    {
        // The node is created before the hook runs. If the hook returns false, the node is thrown
        // away and the method returns null.
        var articleNode = CreateNode("pageItem");

        // A custom hook takes precedence, and the default is considered only when none is set.
        // With null information neither hook runs, so a symlink article is written as itself.
        if (information?.BeforeProcessingArticle != null)
        {
            // The Ref wrapper lets the hook replace the article, and the replacement is read back
            // from Value afterwards.
            var articleRef = new RuntimeBase.Sys.Ref<WebArticle?>(article);
            if (!information.BeforeProcessingArticle(articleRef))
            {
                return null;
            }

            article = articleRef.Value;
        }
        else if (information is
            {
                AllowDefaultBeforeProcessingArticle: true,
            })
        {
            var articleRef = new RuntimeBase.Sys.Ref<WebArticle?>(article);
            // AllowDefaultBeforeProcessingArticle starts as true, so a new information object with
            // no hook still resolves symlinks.
            if (!ArticleWriterInformationHelper.DefaultBeforeProcessingArticle(articleRef))
            {
                return null;
            }

            article = articleRef.Value;
        }

        // One list is shared by values and dynamic settings and nothing is deduplicated, so an
        // asset referenced twice is listed twice.
        var referedAssets = new List<WebAsset>();
        // If the article is null, whether passed in or produced by the hook, an empty "pageItem"
        // element is still returned rather than null.
        exportArticle(article, articleNode, referedAssets);

        // The callback gets the article as it stands after the hook, which may differ from the one
        // passed in.
        information?.AfterProcessedArticle?.Invoke(article, referedAssets);

        return articleNode;
    }

    private static void exportArticle(
        WebArticle? article,
        XmlNode articleNode,
        List<WebAsset> assetsToExport)
    {
        if (article == null)
        {
            return;
        }

        // Culture-sensitive values are formatted with the invariant culture, so the output does
        // not depend on the machine's locale. EditorType is written with a plain ToString.
        AddAttribute(articleNode, "name", article.Name);
        AddAttribute(articleNode, "activeBegin", article.ActiveBegin.ToString(CultureInfo.InvariantCulture));
        AddAttribute(articleNode, "activeEnd", article.ActiveEnd.ToString(CultureInfo.InvariantCulture));
        AddAttribute(articleNode, "alwaysBuild", article.AlwaysBuild.ToString(CultureInfo.InvariantCulture));
        AddAttribute(articleNode, "areaName", article.AreaName);
        AddAttribute(articleNode, "isActive", article.IsActive.ToString(CultureInfo.InvariantCulture));
        AddAttribute(articleNode, "objectID", article.ObjectID);
        AddAttribute(articleNode, "rssFlag", article.RssFlag.ToString(CultureInfo.InvariantCulture));
        AddAttribute(articleNode, "styleName", article.StyleName);
        AddAttribute(articleNode, "editorType", article.EditorType.ToString());
        AddAttribute(articleNode, "orderPosition", article.OrderPosition.ToString(CultureInfo.InvariantCulture));
        AddChildNode(articleNode, "excerpt", article.Excerpt);
        AddAttribute(articleNode, "itemTemplateName", article.ItemTemplateName);

        // Symlink support: Export target article's object ID
        var targetArticleObjectID = article.TargetArticleID > 0
            ? article.WebProject.ArticleManager.GetArticleByID(article.TargetArticleID)?.ObjectID
            : null;
        // The attribute is left out when TargetArticleID is zero or negative, when no article has
        // that ID, or when the target's ObjectID is empty.
        if (!string.IsNullOrEmpty(targetArticleObjectID))
        {
            AddAttribute(articleNode, "targetArticleObjectID", targetArticleObjectID);
        }

        // Content origin support: Export WasCopiedFromArticle's object ID
        var sourceArticleObjectID = article.WasCopiedFromArticleID > 0
            ? article.WebProject.ArticleManager.GetArticleByID(article.WasCopiedFromArticleID)?.ObjectID
            : null;
        // The same omission rules as for the target apply to the article this one was copied from.
        if (!string.IsNullOrEmpty(sourceArticleObjectID))
        {
            AddAttribute(articleNode, "wasCopiedFromArticleObjectID", sourceArticleObjectID);
        }

        foreach (var item in article.Values)
        {
            // Each entry becomes a child such as <value name="key">text</value>. The same text is
            // then scanned for asset references.
            var attribNode = AddChildNode(articleNode, "value", item.Value.ToString()!);
            AddAttribute(attribNode, "name", item.Key);
            assetsToExport.AddRange(
                AssetUsageInTextController.CollectReferedAssets(article.WebProject, item.Value.ToString()!));
        }

        // Export dynamic settings (per-element template dynamic settings override)
        if (article.DynamicSettings?.Count > 0 && articleNode.OwnerDocument != null)
        {
            // This block only runs when the node has an owner document; without one, dynamic
            // settings are skipped.
            var dynamicSettingsNode = articleNode.OwnerDocument.CreateElement("dynamicSettings");
            articleNode.AppendChild(dynamicSettingsNode);

            foreach (var item in article.DynamicSettings)
            {
                var attribNode = AddChildNode(dynamicSettingsNode, "value", item.Value);
                AddAttribute(attribNode, "name", item.Key);
                assetsToExport.AddRange(
                AssetUsageInTextController.CollectReferedAssets(article.WebProject, item.Value!));
            }
        }
    }
}

/// <summary>
/// Options for WriteArticleToObject. Every member is optional.
/// </summary>
internal sealed class ArticleWriterInformation
{
    public bool AllowDefaultBeforeProcessingArticle { get; set; } = true;

    /// <summary>
    /// Returning false cancels the export of this article. Setting the Ref's Value replaces the
    /// article that gets written.
    /// </summary>
    public Func<RuntimeBase.Sys.Ref<WebArticle?>, bool>? BeforeProcessingArticle { get; set; }

    /// <summary>
    /// Called after writing with the article actually written and the assets found in its text.
    /// </summary>
    public Action<WebArticle?, IList<WebAsset>>? AfterProcessedArticle { get; set; }
}

internal static class ArticleWriterInformationHelper
{
    #region common

    /// <summary>
    /// Each get returns a new delegate. It always returns true, so it never cancels the export; it
    /// only replaces the article with the result of GetEffectiveTargetArticle.
    /// </summary>
    public static Func<RuntimeBase.Sys.Ref<WebArticle?>, bool> DefaultBeforeProcessingArticle
    {
        get
        {
            return (article) =>
            {
                var targetArticle =
                    ArticleSymlinkHelper.GetEffectiveTargetArticle(article.Value);
                article.Value = targetArticle;

                return true;
            };
        }
    }

    #endregion

}
}
