namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering {
    using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
    using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Grids;

    /// <summary>
    /// Rendering plug-in hooks. The text hooks receive rendered text with its grid or page and
    /// return the text to use, while the start and end hooks frame the whole engine run and each
    /// page.
    /// </summary>
    public interface IRenderPlugIn {
        string OnRenderArticle(string text, RenderGrid grid);
        string OnRenderDatabase(string text, RenderGrid grid);
        string OnRenderDatabaseItem(string text, RenderGrid grid);
        string OnRenderMenuEntry(string text, RenderGrid grid);
        string OnRenderPage(string text, RenderPage page);
        string OnRenderGrid(string text, RenderGrid grid);
        void OnRenderStart(RenderEngine engine);
        void OnRenderEnd(RenderEngine engine);
        void OnRenderStartPage(RenderPage page);
        void OnRenderEndPage(RenderPage page);
    }
}
