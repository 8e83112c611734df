/*
 * Converts an imported ArticleModel into a WebArticle that is placed on a page. The model supplies
 * the article's own settings. The placement IDs come either from an existing paragraph column or
 * from optional page, paragraph and column arguments. Both overloads then copy the model's Values
 * and DynamicSettings pairs into the new article's dictionaries.
 */
using System;
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModelExtensions;

internal static class ArticleModelExtensions
{
    /// <summary>
    /// Places the article in an existing column, taking the page, container, paragraph and area
    /// from that column rather than from the model.
    /// </summary>
    public static WebArticle ToArticle(this ArticleModel model, WebParagraphColumn column)
    {
        // A null column and a column without a page both end here, because the article cannot be
        // constructed without a page.
        if (column?.Page == null)
        {
            throw new ArgumentNullException(nameof(WebParagraphColumn.Page));
        }

        var article = new WebArticle(column.Page)
        {
            ContainerID = column.ContainerID,
            ParagraphColumnID = column.ID,
            ParagraphID = column.ParagraphID,
            Name = model.Name,
            ActiveBegin = model.ActiveBegin,
            ActiveEnd = model.ActiveEnd,
            AlwaysBuild = model.AlwaysBuild,
            AreaName = column.AreaName,
            IsActive = model.IsActive,
            ObjectID = model.ObjectID,
            RssFlag = model.RssFlag,
            StyleName = model.StyleName,
            EditorType = model.EditorType,
            OrderPosition = model.OrderPosition,
            Excerpt = model.Excerpt,
            ItemTemplateName = model.ItemTemplateName,
        };
        // Each Item1/Item2 pair is written through the indexer, so a repeated key keeps its last
        // value; a null sequence adds nothing.
        model.Values?.ForEach(cm => article.Values[cm.Item1] = cm.Item2);
        model.DynamicSettings?.ForEach(cm => article.DynamicSettings[cm.Item1] = cm.Item2);
        return article;
    }

    /// <summary>
    /// Placement details are optional here: with no column or paragraph given, ContainerID,
    /// ParagraphColumnID and ParagraphID become 0, and AreaName is the argument (null by default).
    /// </summary>
    public static WebArticle ToArticle(this ArticleModel model,
        WebPage page, string areaName = null, WebParagraph paragraph = null, WebParagraphColumn column = null)
    {
        // ParagraphID comes from the paragraph argument, not from column.ParagraphID, so the two
        // arguments are read independently.
        var article = new WebArticle(page)
        {
            ContainerID = column?.ContainerID ?? 0,
            ParagraphColumnID = column?.ID ?? 0,
            ParagraphID = paragraph?.ID ?? 0,
            Name = model.Name,
            ActiveBegin = model.ActiveBegin,
            ActiveEnd = model.ActiveEnd,
            AlwaysBuild = model.AlwaysBuild,
            AreaName = areaName,
            IsActive = model.IsActive,
            ObjectID = model.ObjectID,
            RssFlag = model.RssFlag,
            StyleName = model.StyleName,
            EditorType = model.EditorType,
            OrderPosition = model.OrderPosition,
            Excerpt = model.Excerpt,
            ItemTemplateName = model.ItemTemplateName,
        };
        // Same merge as the column-based overload: a missing sequence is skipped and a duplicate
        // key overwrites the earlier one.
        model.Values?.ForEach(cm => article.Values[cm.Item1] = cm.Item2);
        model.DynamicSettings?.ForEach(cm => article.DynamicSettings[cm.Item1] = cm.Item2);
        return article;
    }
}
