/*
 * Runs a timed preview copy of image assets. It builds a SingleImagesRenderer with the Preview
 * flavor, awaits it, and logs the elapsed milliseconds to the Timing logger.
 */
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.RuntimeBusinessLogic.Rendering.SingleContainer;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

// ReSharper disable ForCanBeConvertedToForeach

// ReSharper disable All

// ReSharper disable UnusedVariable

namespace NorvoFen.RuntimeBusinessLogic.Rendering.SingleImage;

using System.Threading;
using System.Threading.Tasks;

public static class SingleImagesRenderController
{
    public static async Task RenderImagesAsync(
        WebImageAsset[] images,
        CancellationToken cancellationToken = default)
    {
        var sw = new Stopwatch();
        sw.Start();

        SingleImagesRenderer sfr =
            new SingleImagesRenderer(
                images,
                Flavoring.OutputFlavor.Preview);
        await sfr.RenderAsync(cancellationToken).ConfigureAwait(false);

        // Reached only when rendering finishes; if RenderAsync throws or is cancelled, no timing
        // line is logged.
        sw.Stop();
        LogCentral.Current["Timing"].Info(
            $"[{nameof(SingleImagesRenderController)}]\t'-'\t{sw.ElapsedMilliseconds}\tms\t'-'");
    }
}
