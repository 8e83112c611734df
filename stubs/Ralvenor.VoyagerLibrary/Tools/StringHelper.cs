// Stand-in for the maker's Ralvenor.VoyagerLibrary: the string helpers under their older namespace (they hand on to Tools.Text.StringHelper).
namespace Ralvenor.VoyagerLibrary.Tools
{
    public static class StringHelper
    {
        public static bool IsValidEMailAddress(string text) => Text.StringHelper.IsValidEMailAddress(text);

        public static string EscapeRXPattern(string text, char[] charactersToKeep) => Text.StringHelper.EscapeRXPattern(text, charactersToKeep);

        public static string EscapeRXReplacement(string text, char[] charactersToKeep) => Text.StringHelper.EscapeRXReplacement(text, charactersToKeep);
    }
}
