/*
 * Pairs a loaded article group with its folder scope, and bundles two arrays of such pairs for
 * unique groups and all groups.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Grouping.Reading
{
    [System.Diagnostics.DebuggerDisplay("{ArticleGroup}, {Scope}")]
    public sealed class ReadArticleGroup
    {
        public FolderScope Scope { get; set; }
        public ArticleGroup ArticleGroup { get; set; }
    }

    public sealed class ReadArticleGroupInformation
    {
        public ReadArticleGroup[] UniqueArticleGroups { get; set; }
        public ReadArticleGroup[] AllArticleGroups { get; set; }
    }
}
