/*
 * Expands #include("file") and #include('file') macros by replacing each with the text of a
 * partial file. For each match, the path is completed by the web project and the partial is looked
 * up in the shared cache, keyed by path, current layout, article ID and a true flag. On a miss it
 * is read through ScopedPartialsReadController and stored in that cache. The partial text goes
 * through a child RenderingDispatcher that carries the partial's file path when it holds
 * dispatchable code, so macros nested in included files are expanded.
 */
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Partials;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Macros;

internal sealed class RenderingIncludeMacrosNew
{
    /// <summary>
    /// Either quote type may open or close, and the name may be empty, e.g. #include( "footer.html"
    /// ) gives group 1 "footer.html".
    /// </summary>
    private const string SearchPattern = @"#include\(\s*['""]([^'""]*)['""]\s*\)";
    private static readonly Regex RX = new(SearchPattern);
    /// <summary>
    /// Unlike the attribute macro, the members below dereference this context without null checks.
    /// </summary>
    private readonly RenderingContext? bau; // immutable sein!
    public RenderingIncludeMacrosNew(RenderingContext? context)
    {
        bau = context;
    }

    public string Process(string textToProcess)
    {
        if (textToProcess.Contains("#include("))
        {
            var gui = bau.Shared.RenderingCentral.RenderEngineContext.Gui;
            if (gui is not null)
            {
                CancelHelper.CheckThrowCancel(gui.Cancelable, null);
            }
            return doProcess(textToProcess);
        }

        return textToProcess;
    }

    private string doProcess(string textToProcess)
    {
        foreach (Match mt in RX?.Matches(textToProcess))
        {
            var collGroups = mt.GetEffectiveMatchGroups();
            // was in der Klammer steht, ist der Dateiname.
            var path = bau.Shared.RenderingCentral.RenderEngineContext.WebProject.CompletePaths(collGroups[1].Value);
            // Article is set on the result of Clone(), not on the shared FolderScopeSearchContext.
            var searchContext = bau.Shared.RenderingCentral.FolderScopeSearchContext.Clone();
            searchContext.Article = bau.Article;
            var layout = bau.Shared.RenderingCentral.RenderEngineContext.WebProject.GetLayout(false);
            // Without an article, 0 is used as the article part of the cache key.
            var articleId = searchContext.Article?.ID ?? 0;
            
            // A cache miss and a cached null both lead to a fresh read; the read result is cached
            // even when it is null.
            if (!bau.Shared.TryGetPartial(path, layout, articleId, true, out var foundPartial) || foundPartial is null)
            {
                foundPartial = new ScopedPartialsReadController(searchContext).ReadRelativeFilePath(path, layout, true);
                bau.Shared.SetPartial(path, layout, articleId, true, foundPartial);
            }
            
            var partialText = foundPartial?.Text;

            var includeContent = doDispatch(partialText, foundPartial?.FilePath);

            // Replaces every occurrence of this macro text; if includeContent is null,
            // string.Replace removes the macro.
            textToProcess = textToProcess.Replace(mt.Value, includeContent);
        }

        return textToProcess;
    }

    private string doDispatch(string textToProcess, string? filePath)
    {
        if (RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess, bau?.Shared))
        {
            RenderingDispatcher d = new(bau.CloneAsChild().SetFilePath(filePath));
            return d.Process(textToProcess);
        }
        else
        {
            return textToProcess;
        }
    }
}
