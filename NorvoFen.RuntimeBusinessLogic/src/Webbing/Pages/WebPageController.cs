using System;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

/// <summary>
/// Used for member functions of Pages, which need to access the PageManager.
/// </summary>
public sealed class WebPageController
{
    private readonly WebProject _project;

    public WebPageController(WebProject project)
    {
        _project = project;
    }

    /// <summary>
    /// Builds the page URL relative to a temporary in-memory root page, then makes it absolute
    /// against the configured web address unless it is already absolute.
    /// </summary>
    public string GetAbsolutePageUrlOnWebServer(WebPage page, Layout layout, StoreInformation storeInformation)
    {
        // The page to get "from" queried by the manager includes an empty URI in "virtual root path" format.
        // We need to say true for isFolder, else we will get wrong results!
        // Also, we need to say false for "debugUseUriFromStructure" even though we use node.Uri in the (bottom)
        // initial page. That is because the calls to this page for getting the ancestors rely on "real" folders
        // and not on predefined URIs. Lastly, we want to consider ActiveMode.All in case we are trying to render
        // an "active" page as its non-active preview version. There may be data inconsistency for some reason,
        // like the page being moved between render dates. This is rather obscure and unlikely to happen, but shit
        // happens, and we want to be sure.

        // AlwaysUseAbsoluteUrls==false centrally because we apply our own logic here immdiately after this call.
        var archiveUrl = _project.PageManager.GetRelativeVirtualPageUrlFromTo(
            new WebPage(page.ProjectFolder)
            {
                IsTemporaryInMemoryOnly = true,
                FolderName = "/",
                ProjectFolder = page.ProjectFolder
            }
            , page, layout, storeInformation
            , true, false);

        // An already absolute result must be returned unchanged; combining it with the web address
        // would produce a broken URL.
        if (UrlAbsoluter.IsAbsoluteUrl(archiveUrl))
        {
            // True for archive mode.
            return archiveUrl;
        }

        // Here the relative URL is appended to the site address with protocol, giving a full URL
        // on the web server.
        return ZspPathHelper.CombineVirtual(_project.SettingsGeneral.WwwAddressWithProtocol, archiveUrl);
    }

    public string GetPathToRoot(WebPage page)
    {
        // Only the path back to the root is needed; the second output is discarded.
        RenderPageNew.GetRelativeTemplateAssetsPath(page,
            out var pathToRoot,
            out _);

        return pathToRoot;
    }
}
