/*
 * Groups an API key, environment details, one info entry per widget and extra key/value pairs into
 * one settable object with no logic of its own.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;

public sealed class OnlineWidgetLibraryDownloadWidgetInformation
{
    public InfoValue[] AdditionalInfos { get; set; }

    public string ApiKey { get; set; }

    public SafeApplicationEnvironmentInformation EnvironmentInfo { get; set; }

    public OnlineWidgetLibrarySingleWidgetInfo[] WidgetInfos { get; set; }
}
