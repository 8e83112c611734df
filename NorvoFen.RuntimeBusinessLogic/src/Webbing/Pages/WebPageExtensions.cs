/*
 * Page helpers that accept null: short log labels, where a null page gives "null", and checks for
 * publishing and PHP file type that return false for a null page.
 */
using System;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

public static class WebPageExtensions
{
    public static string ToShortLogInfo(this WebPage? page)
    {
        return page == null ? "null" : $"„{page.TitleOrName}“, ID {page.ID}";
    }

    public static string ToShortLogInfo(this IWebPage? page)
    {
        return page == null ? "null" : $"„{page.Name}“, ID {page.ID}";
    }

    public static bool WasEverPublished(this WebPage? page)
    {
        // A publish date earlier than 1 January 2000 counts as never published.
        return page is { DatePublished: var datePublished, } && datePublished >= new DateTime(2000, 1, 1);
    }

    public static bool WantPhp(this WebPage? page)
    {
        return page is { FileType: var fileType, } && fileType.EndsWithNoCase(".php");
    }
}
