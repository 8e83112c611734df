/*
 * Holds one imported container, with its values, dynamic settings and nested paragraphs.
 */
using System;
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;

public sealed class ContainerModel
{
    public int OrderPosition { get; set; }

    public string AreaName { get; set; }

    public IEnumerable<Tuple<string, string>> Values { get; set; }

    public IEnumerable<Tuple<string, string>> DynamicSettings { get; set; }

    /// <summary>
    /// Child level of the import tree: container, then paragraphs, then columns, then articles.
    /// </summary>
    public IEnumerable<ParagraphModel> Paragraphs { get; set; }
}
