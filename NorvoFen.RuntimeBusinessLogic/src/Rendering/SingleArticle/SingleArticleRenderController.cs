/*
 * Entry point for rendering one article with timing. A null article gives null. Otherwise a
 * SingleArticleRenderer with the default Preview flavor renders it, and the elapsed milliseconds
 * are logged to the "Timing" channel, for example "[RenderSingleArticle]\t'-'\t42\tms\t'-'".
 */
using System.Diagnostics;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.SingleArticle;

public static class SingleArticleRenderController
{
    public static SingleArticleRenderResult RenderSingleArticle(WebArticle article)
    {
        if (article is null)
        {
            return null;
        }

        var sw = new Stopwatch();
        sw.Start();

        var renderer = new SingleArticleRenderer(article);
        var result = renderer.Render();

        sw.Stop();
        Ralvenor.VoyagerLibrary.Logging.LogCentral.Current["Timing"].Info($"[{nameof(RenderSingleArticle)}]\t'-'\t"
                                                                           + sw.ElapsedMilliseconds + "\tms\t'-'");

        return result;
    }
}
