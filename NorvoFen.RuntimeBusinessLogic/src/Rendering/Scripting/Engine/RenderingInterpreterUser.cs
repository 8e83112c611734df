/*
 * Supplies include-file text to script include expansion. ReadIncludeFileContent looks up the
 * partial in the shared cache under its path, the project layout, the article ID and the
 * replacements flag. On a miss, or a cached null, it reads the partial through
 * ScopedPartialsReadController with a search context whose Article is this context's article, and
 * then stores it. Without a folder scope search context it returns null.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Partials;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Engine;

public class RenderingInterpreterUser
{
    #region fields

    private readonly RenderingContext? context;

    #endregion

    #region constructor

    public RenderingInterpreterUser(RenderingContext context)
    {
        this.context = context;
    }

    #endregion

    #region public members

    /// <summary>
    /// Each access builds a new list, and these names become script variables in
    /// RenderingInterpreterBuilderInitial.
    /// </summary>
    public static IList<string> Shortcuts => new List<string> { "article", "page", "projectFolder", "project", "system", "shop" };

    public string? ReadIncludeFileContent(string? relativeFilePath)
    {
        FolderScopeSearchContext? searchContext = context?.Shared?.RenderingCentral.FolderScopeSearchContext?.Clone();

        if (searchContext != null)
        {
            searchContext.Article = context?.Article;

            Layout? layout = context?.Shared?.RenderingCentral.RenderEngineContext?.WebProject.GetLayout(false);
            // A missing article uses ID 0 in the cache key.
            int articleId = searchContext.Article?.ID ?? 0;

            const bool withReplacements = true;
            Partial partial;
            if (context?.Shared?.TryGetPartial(relativeFilePath, layout, articleId, withReplacements, out partial) != true || partial is null)
            {
                partial = new ScopedPartialsReadController(searchContext).ReadRelativeFilePath(relativeFilePath, layout, withReplacements);

                context?.Shared?.SetPartial(relativeFilePath, layout, articleId, withReplacements, partial);
            }

            return partial.Text;
        }

        return null;
    }

    #endregion
}
