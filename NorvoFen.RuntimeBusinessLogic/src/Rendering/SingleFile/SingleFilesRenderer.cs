/*
 * Holds the file assets and the output flavor, which defaults to Preview, for a single-files
 * render pass. SingleFilesRenderController constructs it with only the files and then calls
 * Render, timing the call.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.SingleFile;

using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;

internal sealed class SingleFilesRenderer
{
    private readonly WebFileAsset[] _files;
    private readonly OutputFlavor _outputFlavor;

    public SingleFilesRenderer(WebFileAsset[] files, OutputFlavor outputFlavor = OutputFlavor.Preview)
    {
        this._files = files;
        this._outputFlavor = outputFlavor;
    }

    public void Render()
    {
    }
}
