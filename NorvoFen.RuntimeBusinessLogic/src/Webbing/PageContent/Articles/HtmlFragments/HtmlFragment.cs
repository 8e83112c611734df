/*
 * Holds one fragment's title and HTML; only code in the same assembly can set them.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.HtmlFragments
{
   public sealed class HtmlFragment
   {
      public string Title { get; internal set; }

      public string Html { get; internal set; }
   }
}
