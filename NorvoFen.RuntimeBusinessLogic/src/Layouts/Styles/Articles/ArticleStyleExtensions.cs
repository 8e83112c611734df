/*
 * Reads style values from a string-to-object dictionary, falling back to a style's defaults, and
 * picks the folder scope a style is shown under in the UI. A style counts as a layout when the
 * folder its JSON was loaded from starts, ignoring case, with the project's "layouts" folder or
 * with the global or user layouts folder. Otherwise its own loaded scope is used, or Global when
 * the style is null.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;

public static class ArticleStyleExtensions
{
    /// <summary>
    /// The style default is used only when the key is absent; a key stored with a null value
    /// returns null, not the default. A null style also yields null.
    /// </summary>
    public static string GetValueOrDefault(this StringObjectDictionary values, string key, WebArticleStyle style)
    {
        if (!values.TryGetValue(key, out var v))
        {
            return style?.GetDefault(key);
        }

        return v?.ToString();
    }

    /// <summary>
    /// Same lookup without any fallback: an absent key and a stored null both give null.
    /// </summary>
    public static string GetValueOrDefault(this StringObjectDictionary values, string key)
    {
        if (!values.TryGetValue(key, out var v))
        {
            return null;
        }

        return v?.ToString();
    }

    public static FolderScope GetScopeIntelligentForUIOnly(
        this WebArticleStyle style, WebProject project)
    {
        if (isLayout(style, project))
        {
            return FolderScope.Layout;
        }

        return style?.LoadedFromScope ?? FolderScope.Global;
    }

    /// <summary>
    /// A style with no recorded JSON folder, null or empty, is never treated as a layout.
    /// </summary>
    private static bool isLayout(IArticleStyleLike style, WebProject project)
    {
        var loadedFromFolder = style?.LoadedFromJsonFolderPath;
        if(string.IsNullOrEmpty(loadedFromFolder))
            return false;

        if (loadedFromFolder.StartsWithNoCase(
            project.BaseFolderPath.CombineDirectory("layouts").FullName ))
            return true;

        if (loadedFromFolder.StartsWithNoCase(
                project.Context.GlobalFolderEnvironment.FolderStorageManager.GlobalLayoutsFolder?.FullName ))
            return true;

        if (loadedFromFolder.StartsWithNoCase(
                project.Context.GlobalFolderEnvironment.FolderStorageManager.UserLayoutsFolder?.FullName ))
            return true;

        return false;
    }
}
