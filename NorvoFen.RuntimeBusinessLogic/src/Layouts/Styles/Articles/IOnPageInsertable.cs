/*
 * Describes an item that can be placed on a page: bitmap and SVG images as holders or raw bytes,
 * the area names it allows, a per-area, per-page instance limit, an inline editing flag and a
 * style name; the extension class decides whether an area is allowed.
 */
using System;
using System.Linq;
using NorvoFen.RuntimeBase.Images;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;

public interface IOnPageInsertable
{
    MemoryStreamBitmapImageHolder GetBitmapImage();

    MemoryStreamSvgImageHolder GetSvgImage();

    byte[] GetBitmapImageBytes();
    byte[] GetSvgImageBytes();
    
    string[] AllowedAreaNames { get; }

    bool IsExplicitInlineEditingStyle { get; }

    int MaxInstanceCountPerAreaPerPage { get; }
    
    string StyleName { get; }
}

/// <summary>
/// The area check that every insertable item shares (net48 runs no default interface members).
/// </summary>
public static class OnPageInsertableExtensions
{
    /// <summary>
    /// A null or empty AllowedAreaNames allows every area; otherwise one name must match ignoring
    /// case under the invariant culture, so "Main" matches "main".
    /// </summary>
    public static bool IsAllowedForArea(this IOnPageInsertable item, string areaName)
    {
        var allowedAreaNames = item.AllowedAreaNames;
        return allowedAreaNames == null || allowedAreaNames.Length <= 0 ||
               allowedAreaNames.Any(a => string.Equals(areaName, a, StringComparison.InvariantCultureIgnoreCase));
    }
}
