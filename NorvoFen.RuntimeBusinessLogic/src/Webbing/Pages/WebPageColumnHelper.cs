using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

internal static class WebPageColumnHelper
{
    // We only include columns which are "simple" enough to be grouped.
    // TEXT / BLOB and some others cannot be grouped.
    // Also, columns like ContentChanged or CrcContentSaved are not to be included either, because we do
    // not want to ever overwrite these fields.
    private static readonly string[] GroupablePageColumnNames =
    [
        "ID", "ParentPageID", "BuildState", "Position", "ObjectID", "DateCreated", "Creator", "DateChanged",
        "LastEditor", "Active", "ActiveBegin", "ActiveEnd", "Visible", "Name", "Title", "Template", "TargetUrl",
        "TargetTarget", "FileName", "FileType", "Folder", "RootFolder", "CurrentEditor", "AlwaysBuild", "Type",
        "ProjectFolderID", "PageItemInheritanceRootPageID", "UniqueStoreID", "ExpirationDate",
        "ResponsibleUserSamName", "ResponsibleUserSamName2",

        // Sitemap data.
        "ParentPageIDs", "PreviewBuildState", "PreviewDelayedBuildState", "SitemapFlag", "HideInTree",
        "ProjectFolderTemplatePageID", "ProjectFolderAddNewArticleOnNewPage"
    ];

    /// <summary>
    /// An empty or null prefix yields the bare names; otherwise each name is prefixed, e.g. prefix
    /// "p." gives "p.ID, p.ParentPageID, ...".
    /// </summary>
    public static string JoinGroupableColumnNames(string prefix)
    {
        // The lambda parameter "c" shadows this separator only inside the Select; the outer "c" is
        // still the ", " used by Join.
        var c = ", ";
        return string.Join(c,
            string.IsNullOrEmpty(prefix)
                ? GroupablePageColumnNames
                : GroupablePageColumnNames.Select(c =>
                    prefix + c));
    }
}
