/*
 * Computes a page's relative URL with the value calculation controller in object context;
 * UrlRewritingPageChangeController compares and stores this value in its rewrite records.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting
{
    internal static class UrlRewriteHelper
    {
        public static string GetPageUrl(WebPage page)
        {
            var ctl = new WebPageValueCalculationController(page.WebProject);
            var info = new WebPageValueCalculationInformation { ElementToEdit = page, CalculationContext = WebPageValueCalculationContext.Object };
            return ctl.CalculateRelativeUrl(info);
        }
        
    }
}
