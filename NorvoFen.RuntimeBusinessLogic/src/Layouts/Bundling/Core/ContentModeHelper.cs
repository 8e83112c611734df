using System;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Core;

/// <summary>
/// Reads the content mode that the layout scripts name ("css", "js").
/// </summary>
public static class ContentModeHelper
{
    public static ContentMode Convert(string contentMode)
    {
        switch (contentMode?.Trim().ToLowerInvariant())
        {
            case "css":
                return ContentMode.Css;
            case "js":
            case "javascript":
                return ContentMode.JavaScript;
            case null:
            case "":
            case "all":
                return ContentMode.All;
            default:
                throw new ArgumentOutOfRangeException(nameof(contentMode), contentMode, null);
        }
    }
}
