/*
 * Holds one result entry per widget plus extra key/value pairs, all as plain settable properties.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;

public sealed class OnlineWidgetLibraryDownloadWidgetResult
{
    public InfoValue[] AdditionalInfos { get; set; }

    public OnlineWidgetLibrarySingleWidgetResult[] WidgetResults { get; set; }
}
