/*
 * Holds one imported paragraph column, with its values, dynamic settings and the articles it
 * contains.
 */
using System;
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;

public sealed class ParagraphColumnModel
{
    public int OrderPosition { get; set; }

    public string AreaName { get; set; }

    public IEnumerable<Tuple<string, string>> Values { get; set; }

    public IEnumerable<Tuple<string, string>> DynamicSettings { get; set; }

    /// <summary>
    /// Each entry becomes a WebArticle through ArticleModelExtensions.ToArticle.
    /// </summary>
    public IEnumerable<ArticleModel> Articles { get; set; }
}
