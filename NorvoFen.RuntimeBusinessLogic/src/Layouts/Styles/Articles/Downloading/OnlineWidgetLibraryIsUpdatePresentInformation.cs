/*
 * Same shape as the download information without the API key: environment details, per-widget
 * infos and extra key/value pairs.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;

public sealed class OnlineWidgetLibraryIsUpdatePresentInformation
{
    public InfoValue[] AdditionalInfos { get; set; }

    public SafeApplicationEnvironmentInformation EnvironmentInfo { get; set; }

    public OnlineWidgetLibrarySingleWidgetInfo[] WidgetInfos { get; set; }
}
