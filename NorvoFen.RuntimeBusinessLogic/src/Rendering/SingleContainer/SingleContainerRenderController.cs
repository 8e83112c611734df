/*
 * Entry point for rendering one container with timing. It renders with a SingleContainerRenderer
 * at the default Preview flavor and logs the elapsed milliseconds to the "Timing" channel. A null
 * container is not checked here; the renderer's constructor dereferences it.
 */
using System.Diagnostics;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.SingleContainer;

public static class SingleContainerRenderController
{
    public static SingleContainerRenderResult RenderSingleContainer(WebContainer container)
    {
        var sw = new Stopwatch();
        sw.Start();

        var renderer = new SingleContainerRenderer(container);
        var result = renderer.Render();

        sw.Stop();
        Ralvenor.VoyagerLibrary.Logging.LogCentral.Current["Timing"].Info($"[{nameof(RenderSingleContainer)}]\t'-'\t"
                                                                           + sw.ElapsedMilliseconds + "\tms\t'-'");

        return result;
    }
}
