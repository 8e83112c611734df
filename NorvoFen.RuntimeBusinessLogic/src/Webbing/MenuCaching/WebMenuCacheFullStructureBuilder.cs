/*
 * Builds a tree of WebMenuCacheItemModel snapshots of the project's pages, with one root for each
 * project folder that the page manager returns. doBuild copies a page's identity, order, type,
 * visibility flags, name and active dates. It then recurses depth-first into ChildPages, so the
 * tree has the same shape as the page hierarchy at the moment of the call.
 */
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.MenuCaching;

internal sealed class WebMenuCacheFullStructureBuilder
{
    private WebProject project;


    public WebMenuCacheFullStructureBuilder(WebProject project)
    {
        this.project = project;
    }


    public WebMenuCacheItemModel[] BuildAll()
    {
        // ToArray builds the whole tree right away. The result is therefore a detached snapshot,
        // not a lazy query over live pages.
        var result = this.project.PageManager.GetAllProjectFolders()
                         .Select(doBuild)
                         .ToArray()
                         ;
        
        return result;
    }
    

    private static WebMenuCacheItemModel doBuild(WebPage page)
    {
        var result = new WebMenuCacheItemModel
                     {
                         ID              = page.ID,
                         ParentID        = page.ParentID,
                         ProjectFolderID = page.ProjectFolderID,
                         OrderPosition   = page.OrderPosition,
                         Type            = page.Type,
                         IsActive        = page.IsActive,
                         IsVisible       = page.IsVisible,
                         HideInTree      = page.HideInTree,
                         HasUrl          = page.HasUrl,
                         Name            = page.Name,
                         ActiveBegin     = page.ActiveBegin,
                         ActiveEnd       = page.ActiveEnd,
                     };

        var children = page.ChildPages;
        // A page without children keeps Children as null rather than an empty array, so anyone
        // walking the tree must test for null.
        if (children.Any())
        {
            result.Children = children.Select(doBuild).ToArray();
        }

        return result;
    }
}
