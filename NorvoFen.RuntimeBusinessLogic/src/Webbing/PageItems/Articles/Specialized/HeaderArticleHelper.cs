/*
 * Key names for a sliding header article's settings. The {0} keys are format strings filled with
 * an element index; for example, string.Format(KeyHeaderTitle, 2) gives "header-title-2".
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles.Specialized
{
    public static class HeaderArticleHelper
    {
        public const string KeyDuration = "duration";

        public const string KeyEffect = "effect";

        public const string KeyAutoPlay = "autoplay";

        public const string KeyHeaderCount = "header-count";
        public const string KeyHeaderTitle = "header-title-{0}";
        public const string KeyHeaderDescription = "header-description-{0}";
        public const string KeyHeaderImageOid = "header-image-{0}";
    }
}
