/*
 * Lists lowercase URL fragments that name legal-entity pages, such as imprint.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

public static class PageDetector
{
    public static readonly string[] LegalEntityUrlFragments =
    [
        "impressum",
        "imprint",
        "legal"
    ];
}
