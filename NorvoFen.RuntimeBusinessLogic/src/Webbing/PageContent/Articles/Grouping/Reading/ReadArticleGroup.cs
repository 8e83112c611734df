/*
 * Pairs an article group, which may be null, with the folder scope it was read from. The debugger
 * display shows both values.
 */
using System.Diagnostics;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.Reading;

[DebuggerDisplay($"{{{nameof(ArticleGroup)}}}, {{{nameof(Scope)}}}")]
public sealed class ReadArticleGroup
{
    public ReadArticleGroup() { }
    public FolderScope Scope { get; set; }
    public ArticleGroup? ArticleGroup { get; set; }
}
