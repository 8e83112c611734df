/*
 * Text kinds for shop texts: single-line, HTML, plain, HTML source.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Texts
{
    public enum ShopTextKind
    {
        SingleLine,
        MultiLineHtml,
        MultiLineText,
        MultiLineTextHtmlSourceCode,
    }
}
