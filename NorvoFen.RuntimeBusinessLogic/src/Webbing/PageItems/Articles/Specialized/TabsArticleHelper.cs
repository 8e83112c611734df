/*
 * Key names for a tabs article's settings: display mode, its option list, five colours and the
 * per-tab entries. The {0} keys are format strings filled with a tab index; for example,
 * string.Format(KeyTabDescription, 3) gives "tab-content-3".
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles.Specialized
{
    public static class TabsArticleHelper
    {
        public const string KeyDisplayAs = "display";

        public const string KeyDisplayAsValues = "_display_values";

        public const string KeyColorBackActive = "color_back_active";
        public const string KeyColorBackInactive = "color_back_inactive";
        public const string KeyColorTextActive = "color_text_active";
        public const string KeyColorTextInactive = "color_text_inactive";
        public const string KeyColorBorder = "color_border";
        public const string KeyTabCount = "tab-count";
        public const string KeyTabTitle = "tab-title-{0}";
        public const string KeyTabDescription = "tab-content-{0}";
    }
}
