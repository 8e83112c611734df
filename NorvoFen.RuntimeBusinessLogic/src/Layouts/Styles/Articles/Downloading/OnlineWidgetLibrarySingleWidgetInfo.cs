/*
 * Describes one widget by WidgetID and folder name, with its held version as a string, an
 * incomplete flag and extra key/value pairs.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;

public sealed class OnlineWidgetLibrarySingleWidgetInfo
{
    public InfoValue[] AdditionalInfos { get; set; }

    public string HaveWidgetVersionNumber { get; set; }

    public bool IsIncomplete { get; set; }

    public string WidgetFolderName { get; set; }

    public string WidgetID { get; set; }
}
