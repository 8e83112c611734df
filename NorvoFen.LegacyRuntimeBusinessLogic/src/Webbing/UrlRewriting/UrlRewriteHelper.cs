/*
 * Gives a page's URL relative to its project. The URL is computed by a
 * WebPageValueCalculationController for the page's own project, with the page as the element and
 * the Object calculation context.
 */
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting
{
    internal static class UrlRewriteHelper
    {
        public static string GetPageUrl(WebPage page)
        {
            // A new controller is built on each call, and it is read from page.WebProject, so the
            // page must carry its project.
            var rel = new WebPageValueCalculationController(page.WebProject).CalculateRelativeUrl(new WebPageValueCalculationInformation
                                                                                            {
                                                                                                ElementToEdit = page,
                                                                                                CalculationContext = WebPageCalculationContext.Object
                                                                                            });
            return rel;
        }
    }
}
