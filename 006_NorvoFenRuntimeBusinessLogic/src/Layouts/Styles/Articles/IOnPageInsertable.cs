using NorvoFen.RuntimeBase.Images;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;

/// <summary>
/// An item that can be placed on a page, with a bitmap or SVG preview.
/// </summary>
public interface IOnPageInsertable
{
    MemoryStreamBitmapImageHolder GetBitmapImage();

    MemoryStreamSvgImageHolder GetSvgImage();

    byte[] GetBitmapImageBytes();
    byte[] GetSvgImageBytes();
    
    bool IsAllowedForArea(string areaName);

    string[] AllowedAreaNames { get; }

    bool IsExplicitInlineEditingStyle { get; }

    /// <summary>
    /// Upper limit on instances of this item in one area of one page.
    /// </summary>
    int MaxInstanceCountPerAreaPerPage { get; }
    
    string StyleName { get; }
}
