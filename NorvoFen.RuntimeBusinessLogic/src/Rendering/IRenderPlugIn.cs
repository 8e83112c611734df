/*
 * Connects a plug-in to rendering. Each OnRender method receives the rendered text of an article,
 * database, database item, menu entry, page or grid and returns a string. The start and end
 * methods mark whole renders and single pages.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Grids;

namespace NorvoFen.RuntimeBusinessLogic.Rendering
    {
    public interface IRenderPlugIn
        {
        String OnRenderArticle(String text, RenderGrid grid);

        String OnRenderDatabase(String text, RenderGrid grid);

        String OnRenderDatabaseItem(String text, RenderGrid grid);

        String OnRenderMenuEntry(String text, RenderGrid grid);

        String OnRenderPage(String text, RenderPage page);

        String OnRenderGrid(String text, RenderGrid grid);


        void OnRenderStart();

        void OnRenderEnd();

        void OnRenderStartPage();

        void OnRenderEndPage();
        }
    }
