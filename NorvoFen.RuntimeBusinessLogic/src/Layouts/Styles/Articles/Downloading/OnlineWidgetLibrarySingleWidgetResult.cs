/*
 * Per-widget answer keyed by WidgetID, with room for package bytes and their folder name, a direct
 * download URL, the version as a string, and flags for the up-to-date and not-allowed cases.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;

public sealed class OnlineWidgetLibrarySingleWidgetResult
{
    public InfoValue[] AdditionalInfos { get; set; }

    public byte[] ContentBytes { get; set; }

    public string ContentFolderName { get; set; }

    public string DirectDownloadFromUrl { get; set; }

    public string IsVersionNumber { get; set; }

    public bool NotAllowedToSelectWidget { get; set; }

    public string WidgetID { get; set; }

    public bool YourVersionIsUpToDate { get; set; }
}
