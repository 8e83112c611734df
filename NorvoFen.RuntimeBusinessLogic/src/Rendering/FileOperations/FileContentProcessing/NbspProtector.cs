/*
 * Replaces &nbsp; entities with a fixed digit string before HTML conversion and turns that string
 * back afterwards, so HtmlCleanupController can carry them through SGML and Tidy. Null or
 * whitespace-only input passes unchanged.
 */
namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing
{
    internal static class NbspProtector
    {
        private const string NbSpProtectMagic = "5743957439";

        public static string ProtectNbsp(string html)
        {
            return string.IsNullOrWhiteSpace(html)
                ? html
                : html.Replace("&nbsp;", NbSpProtectMagic);
        }

        public static string UnprotectNbsp(string html)
        {
            return string.IsNullOrWhiteSpace(html)
                ? html
                : html.Replace(NbSpProtectMagic, "&nbsp;");
        }
    }
}
