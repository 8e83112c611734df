/*
 * Plain string key/value pair that the widget request and result types carry as AdditionalInfos.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;

public sealed class InfoValue
{
    public string Key { get; set; }

    public string Value { get; set; }
}
