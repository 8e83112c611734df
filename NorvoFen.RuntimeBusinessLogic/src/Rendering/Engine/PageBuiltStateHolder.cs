using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Engine;

/// <summary>
/// Collects the IDs of the pages built during one render run and writes their built state in one
/// call at the end of the run; a page built twice is written once.
/// </summary>
internal sealed class PageBuiltStateHolder
{
    private readonly WebProject _webProject;
    private readonly StoreInformation _storeInformation;
    private readonly HashSet<int> _pageIDs = new();

    public PageBuiltStateHolder(WebProject webProject, StoreInformation storeInformation)
    {
        _webProject = webProject;
        _storeInformation = storeInformation;
    }

    public void Add(WebPage page)
    {
        lock (_pageIDs)
        {
            _pageIDs.Add(page.ID);
        }
    }

    public void Flush(string reason)
    {
        int[] pageIDs;
        lock (_pageIDs)
        {
            pageIDs = _pageIDs.ToArray();
            _pageIDs.Clear();
        }
        _webProject.DependencyManager.SetPagesBuilt(pageIDs, _storeInformation, reason);
    }
}
