/*
 * Replaces each #attribute(name) or #attribute('name') macro in a text with the value of that
 * attribute for the context's page, read through the shared attributes cache. Process first looks
 * for the "#attribute(" substring, checks for cancellation through the GUI, and only then runs
 * doProcess over the regex matches. An attribute value that holds dispatchable code is rendered
 * again by a child RenderingDispatcher, so macros inside attribute values are expanded too. A
 * macro whose attribute cannot be found is logged as a warning and removed from the text.
 */
using System.Text.RegularExpressions;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Caching;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Macros;

/// <summary>
///     Diese enthält die Kernverarbeitung zum Rendering von Macros wie attribute().
/// </summary>
internal sealed class RenderingAttributeMacrosNew
{
    // hier sucht #attribute(name) oder #attribute('name')
    private const string Searchpattern = @"#attribute\(\s*\'?([^'\)]+)\'?\s*\)";

    /// <summary>
    /// Group 1 is everything after the optional quote up to the next quote or closing parenthesis,
    /// e.g. "#attribute('title')" gives "title".
    /// </summary>
    private static readonly Regex RX = new(Searchpattern);

    /// <summary>
    /// Can be null; every access below goes through null-conditional operators, so a null context
    /// leaves each macro without an attribute.
    /// </summary>
    private readonly RenderingContext? bat; // immutable sein!

    public RenderingAttributeMacrosNew(RenderingContext? context)
    {
        bat = context;
    }

    public string? Process(string? textToProcess)
    {
        if (textToProcess?.Contains("#attribute(") == true)
        {
            var gui = bat?.Shared?.RenderingCentral?.RenderEngineContext?.Gui;
            if (gui is not null)
            {
                CancelHelper.CheckThrowCancel(gui.Cancelable, null);
            }
            return doProcess(textToProcess);
        }

        return textToProcess;
    }

    private string? doProcess(string? textToProcess)
    {
        // Matches are taken from the text as it was before any replacement, and string.Replace
        // swaps every occurrence of a macro at once, so a second identical macro finds nothing
        // left to replace.
        foreach (Match mt in RX.Matches(textToProcess ?? string.Empty))
        {
            // was in der Klammer steht, ist der Attributname.
            var attributeName = mt.GetEffectiveMatchGroups()[1].Value;
            IWebAttribute? attrib = null;

            // Lookup runs only when a page is set; otherwise attrib stays null and the macro is
            // removed below.
            if (!string.IsNullOrEmpty(attributeName) && bat?.Page is not null)
            {
                attrib = coreGetAttribute(attributeName);
            }

            if (attrib == null)
            {
                // im Zweifelsfall ersetzen.
                bat?.Shared?.RenderingCentral?.RenderEngineContext?.Gui?.LogWarning(string.Format(Resources.CannotReplaceAttribute, attributeName));
                textToProcess = textToProcess?.Replace(mt.Value, string.Empty); // Temporäre Störungen entfernen.
            }
            else
            {
                // Rekursive Rücksicht auf Macros für Attribut!
                var textOut = doDispatch(attrib.Value);
                textToProcess = textToProcess?.Replace(mt.Value, textOut);
            }

        }

        return textToProcess;
    }

    private IWebAttribute? coreGetAttribute(string attributeName)
    {
        var ctx = bat;
        if (ctx is null)
        {
            return null;
        }

        var shared = ctx.Shared;
        if (shared is null)
        {
            return null;
        }

        var cache = shared.GetAttributesCache();
        // Falls back to page ID 0 when no page is set, although doProcess only calls this when
        // Page is non-null.
        var pageId = ctx.Page?.ID ?? 0;
        return cache.GetAttribute(pageId, attributeName);
    }

    private string? doDispatch(string? textToProcess)
    {
        if (RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess, bat?.Shared))
        {
            // The nested dispatch runs on CloneAsChild() of the context, not on the context
            // itself.
            RenderingDispatcher d = new(bat.CloneAsChild());
            return d.Process(textToProcess);
        }
        else
        {
            return textToProcess;
        }
    }
}
