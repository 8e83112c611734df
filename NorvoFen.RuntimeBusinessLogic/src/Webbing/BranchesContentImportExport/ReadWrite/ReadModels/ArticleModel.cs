/*
 * Holds one imported article: its settings, its object identifiers, and key/value pairs for Values
 * and DynamicSettings, which ToArticle copies into a WebArticle.
 */
using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;

public sealed class ArticleModel
{
    public string Name { get; set; }

    public DateTime ActiveBegin { get; set; }

    public DateTime ActiveEnd { get; set; }

    public bool AlwaysBuild { get; set; }

    public string AreaName { get; set; }

    public bool IsActive { get; set; }

    public string ObjectID { get; set; }

    public bool RssFlag { get; set; }

    public string StyleName { get; set; }

    public ArticleEditorType EditorType { get; set; }

    public int OrderPosition { get; set; }

    public string Excerpt { get; set; }

    public string ItemTemplateName { get; set; }

    public string TargetArticleObjectID { get; set; }

    public string WasCopiedFromArticleObjectID { get; set; }

    /// <summary>
    /// Each tuple is a name (Item1) and value (Item2); ToArticle applies them in order, so a later
    /// duplicate name overwrites an earlier one.
    /// </summary>
    public IEnumerable<Tuple<string, string>> Values { get; set; }

    public IEnumerable<Tuple<string, string>> DynamicSettings { get; set; }
}
