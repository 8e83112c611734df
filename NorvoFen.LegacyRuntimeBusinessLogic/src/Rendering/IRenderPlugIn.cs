/*
 * Rendering hooks: six methods take text together with a grid or page and return a string, while
 * four void calls mark the start and end of a render and of each page.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering
{    
    public interface IRenderPlugIn
    {
        string OnRenderArticle(string text, RenderGrid grid);
        string OnRenderDatabase(string text, RenderGrid grid);
        string OnRenderDatabaseItem(string text, RenderGrid grid);
        string OnRenderMenuEntry(string text, RenderGrid grid);
        string OnRenderPage(string text, RenderPage page);
        
        string OnRenderGrid(string text, RenderGrid grid);

        void OnRenderStart();
        void OnRenderEnd();

        void OnRenderStartPage ();
        void OnRenderEndPage ();                
    }
}
