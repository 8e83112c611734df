/*
 * Reports a group as incomplete only when its JSON folder exists but has no content.xml. A null
 * group, a missing path or a missing folder yields false.
 */
using System.IO;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping;

public static class IncompleteArticleGroupHelper
{
    public static bool IsArticleGroupIncomplete(ArticleGroup? articleGroup)
    {
        if (articleGroup?.LoadedFromJsonFolderPath == null)
        {
            return false;
        }

        if (!Directory.Exists(articleGroup.LoadedFromJsonFolderPath))
        {
            return false;
        }

        return !new DirectoryInfo(articleGroup.LoadedFromJsonFolderPath).CombineFile("content.xml").SafeExists();
    }
}
