using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Storage;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StyleCompatibilityAdapters;

internal sealed class WidgetStyleCompatibilityChecker
{
    /// <summary>
    /// Version(16, 8) leaves build and revision at -1 and so compares below this value; a style
    /// stating 16.8 still counts as too old.
    /// </summary>
    private static readonly Version minimumAppVersion = new(16, 8, 0, 0);

    public static bool ShouldRunAdapter => !WidgetStyleCompatibilityConfiguration.ShouldCheckWidgetVersionTooOld;

    public bool NeedRunCompatibilityAdapter(WebArticleStyle style)
    {
        // A file-based style without a version has 0.0, which is below the minimum, so it goes on
        // to the setting check.
        if (style.MinAppVersion == new Version() && isFileBasedWidget(style) == false)
        {
            // Widgets without a MinAppVersion statement need no adaption, unless they are file based widgets.
            return false;
        }

        bool result = style.MinAppVersion < minimumAppVersion;

        if (result)
        {
            // It seems we need to perform a Widget version adaption.
            return ShouldRunAdapter;
        }

        return false;
    }

    private static bool isFileBasedWidget(WebArticleStyle style)
    {
        return string.IsNullOrEmpty(style.LoadedFromJsonFilePath) == false && File.Exists(style.LoadedFromJsonFilePath);
    }
}

public static class WidgetStyleCompatibilityConfiguration
{
    /// <summary>
    /// Reads the stored setting on each access. When it is true, ShouldRunAdapter is false and no
    /// style is adapted.
    /// </summary>
    public static bool ShouldCheckWidgetVersionTooOld => ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("WidgetVersion.WarnAndDenyUsageIfTooOld"));
}
