/*
 * A string key paired with a string value, used for extra information entries.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.Downloading
{
    public sealed class InfoValue
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
