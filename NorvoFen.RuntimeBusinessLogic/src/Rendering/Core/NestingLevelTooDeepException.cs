/*
 * Reports that rendering or layout scripting nested deeper than RenderingHelper.MaxDepth allows,
 * and carries enough location data to say where it happened. One constructor takes article, page
 * and file from a RenderingContext, the other takes layout, variant and file from a
 * LayoutScriptingContext. Fields the chosen constructor does not set stay 0 or null. Message
 * builds its text on each read from whichever fields are filled, and the extension method recovers
 * this exception from another exception via GetInnermostExceptionOfType.
 */
using System;
using System.Text;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Core;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core;

[Serializable]
public class NestingLevelTooDeepException : Exception
{
    public NestingLevelTooDeepException(RenderingContext context)
    {
        // A null context leaves every location field unset, so Message then holds only the
        // formatted resource text.
        if (context != null)
        {
            // A missing article or page falls back to ID 0 and a null name, which Message treats
            // as absent.
            _articleID = context.Article?.ID ?? 0;
            _articleName = context.Article?.NameIntelligent;
            _pageID = context.Page?.ID ?? 0;
            _pageName = context.Page?.TitleOrName;
            FilePath = context.FilePath;
        }
    }

    public NestingLevelTooDeepException(LayoutScriptingContext context)
    {
        if (context != null)
        {
            _layoutName = context.Layout?.FolderNameIntelligent;
            _variantName = context.Variant?.FolderNameIntelligent;
            FilePath = context.FilePath;
        }
    }

    public string FilePath { get; }
    public override string Message
    {
        get
        {
            var sb = new StringBuilder();
            // The resource text is formatted with MaxDepth as its argument and is always the first
            // line.
            sb.AppendLine(string.Format(Resources.NestingLevelTooDeep, RenderingHelper.MaxDepth));
            // Article
            if (_articleID > 0 || !string.IsNullOrEmpty(_articleName))
            {
                sb.AppendLine();
                // Each section starts with a blank line; ID 5 with no name adds "Artikel 5", and a
                // name is appended in quotes after the ID, so a name with ID 0 still prints
                // "Artikel 0" plus the name.
                sb.AppendLine(string.IsNullOrEmpty(_articleName) ? $"Artikel {_articleID}" : $"Artikel {_articleID} „{_articleName}“");
            }
            // Page
            if (_pageID > 0 || !string.IsNullOrEmpty(_pageName))
            {
                sb.AppendLine();
                sb.AppendLine(string.IsNullOrEmpty(_pageName) ? $"Seite {_pageID}" : $"Seite {_pageID} „{_pageName}“");
            }
            // File
            if (!string.IsNullOrEmpty(FilePath))
            {
                sb.AppendLine();
                sb.AppendLine(FilePath);
            }
            // Layout
            if (!string.IsNullOrEmpty(_layoutName))
            {
                sb.AppendLine();
                sb.AppendLine($"Layout „{_layoutName}“");
            }
            // Variant
            if (!string.IsNullOrEmpty(_variantName))
            {
                sb.AppendLine();
                sb.AppendLine($"Variant „{_variantName}“");
            }

            // Trim removes the trailing newline left by the last AppendLine.
            return sb.ToString().Trim();
        }
    }

    private readonly int _articleID;
    private readonly string _articleName;
    private readonly int _pageID;
    private readonly string _pageName;
    private readonly string _layoutName;
    private readonly string _variantName;
}

public static class NestingLevelTooDeepExceptionExtensions
{
    public static NestingLevelTooDeepException GetNestingLevelTooDeepException(this Exception x)
    {
        // The as cast yields null when no matching exception of this type is returned.
        return x.GetInnermostExceptionOfType(typeof(NestingLevelTooDeepException)) as NestingLevelTooDeepException;
    }
}
