/*
 * Holds one imported paragraph, with its values, dynamic settings and columns.
 */
using System;
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;

public sealed class ParagraphModel
{
    public int OrderPosition { get; set; }

    public string AreaName { get; set; }

    public IEnumerable<Tuple<string, string>> Values { get; set; }

    public IEnumerable<Tuple<string, string>> DynamicSettings { get; set; }

    /// <summary>
    /// Middle level of the tree: each column holds its own articles.
    /// </summary>
    public IEnumerable<ParagraphColumnModel> Columns { get; set; }
}
