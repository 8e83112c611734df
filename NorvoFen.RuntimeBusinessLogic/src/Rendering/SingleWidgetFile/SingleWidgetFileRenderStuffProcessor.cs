/*
 * Renders a widget file's text for preview. It reads the file and runs the rendering dispatcher
 * over the text when it holds dispatchable code. It then applies the in-memory LESS transform if
 * the path ends in .less. Each step gets its own throwaway rendering central, and the result is
 * true only if at least one step ran.
 */
using System.IO;
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.TemplateFileProcessing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.SingleFile;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.SingleWidgetFile;

/// <summary>
/// Simple facade to render content of widgets.
/// </summary>
public sealed class SingleWidgetFileRenderStuffProcessor
{
    public SingleWidgetFileRenderStuffProcessor(WebProject project)
    {
        this._project = project;
    }

    public bool RenderContent(string filePath, out string rendered)
    {
        bool ret = false;
        // A null or empty path skips reading and yields null; otherwise ReadAllText throws if the
        // file can't be read.
        string strchen = string.IsNullOrEmpty(filePath) ? null : File.ReadAllText(filePath);
        rendered = strchen;
        // Empty or whitespace-only text returns false and leaves rendered holding the raw text.
        if (string.IsNullOrWhiteSpace(strchen))
        {
            return false;
        }

        if (RenderingDispatcherHelper.DoesContainDispatchableCode(rendered))
        {
            IRenderingCentral automaticRenderingCentral = this.generateRenderingCentral();
            var pa = WebPageRootHelper.CreateInMemoryTemporaryRootPage(this._project);

            var context = new RenderingContext
                {
                    Page = pa,
                    FilePath = null,
                    CurrentlyRenderedOutputFlavor = OutputFlavor.Preview,
                    MakeAllRenderedUrlsAbsolute = true,
                    Shared = { RenderingCentral = automaticRenderingCentral }
                };

            RenderingDispatcher render = new RenderingDispatcher(context);
            // The finally block cleans up the context even when Process throws; the exception
            // still propagates, and rendered keeps the unprocessed text.
            try
            {
                rendered = render.Process(rendered);
                ret = true;
            }
            finally
            {
                context.Cleanup();
            }
        }

        // Runs after dispatching, so a .less file with dispatchable code is transformed from the
        // dispatcher's output. For example, 'theme.LESS' matches, while 'a.css' with no
        // dispatchable code returns false with its raw text.
        if (ZspExtensions.EqualsNoCase(ZspPathHelper.GetExtension(filePath)?.ToLowerInvariant(), ".less"))
        {
            var central = this.generateRenderingCentral();
            rendered = LessInMemoryProcessor.Transform(rendered, OutputFlavor.Preview, central, filePath);
            ret = true;
        }

        return ret;
    }

    private readonly WebProject _project;

    private IRenderingCentral generateRenderingCentral()
    {
        return new MySimplySingleFilesDummyRenderingCentral(this._project, OutputFlavor.Preview);
    }
}
