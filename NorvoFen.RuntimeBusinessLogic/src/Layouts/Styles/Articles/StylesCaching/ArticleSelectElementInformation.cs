/*
 * Describes the entries of an article selection list: a category with a display name, and an
 * element that wraps a style or group object. ArticleSelectElementInformation reads its images,
 * area rules and names through that object and caches the image holders and byte arrays on first
 * access. Recalculate drops the cached image holders so that they are fetched again.
 */
using System;
using System.Diagnostics;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping;


namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StylesCaching;

public class ArticleSelectCategoryInformation
{
    public int OrderPosition { get; internal set; }

    string _CategoryInternalName;
    /// <summary>
    /// When the stored name equals WebStyleManager.StandardCategoryName, the getter returns the
    /// resource text instead, and ToString shows the same value.
    /// </summary>
    public string CategoryInternalName { get => _CategoryInternalName == WebStyleManager.StandardCategoryName
        ? Properties.Resources.PageItemSelectCategoryInformation_CategoryType_Articles
        : _CategoryInternalName;
        internal init => _CategoryInternalName = value; }

    public override string ToString() => CategoryInternalName;
}


[DebuggerDisplay("{Name}")]
public class ArticleSelectElementInformation
{
    public int OrderPosition { get; init; }
    public string Name { get; init; }
    public string UIName { get; init; }
    public string Description { get; init; }
    public string FilterAndSearchKeywords { get; init; }

    public string RootCategoryInternalName { get; init; }
    public string RootCategoryUIName { get; init; }

    public string CategoryInternalName { get; init; }
    public string CategoryUIName { get; init; }
    public object Element { private get; init; }

    /// <summary>
    /// Null when Element does not implement IOnPageInsertable. Then the image members return null,
    /// AllowedAreaNames is empty and IsAllowedForArea is false.
    /// </summary>
    public IOnPageInsertable ArticleStyle => Element as IOnPageInsertable;

    public bool IsArticleStyle => ArticleStyle is WebArticleStyle;
    public bool IsArticleGroup => ArticleStyle is ArticleGroup;

    MemoryStreamBitmapImageHolder _bitmapImage = null;
    MemoryStreamSvgImageHolder _svgImage = null;
    
    byte[] _BitmapImageBytes = null;
    byte[] _SvgImageBytes = null;

    /// <summary>
    /// Disposes both cached image holders and clears their fields, so the next BitmapImage or
    /// SvgImage access asks ArticleStyle again. Returns this so calls can be chained.
    /// </summary>
    public ArticleSelectElementInformation Recalculate()
    {
        if (_bitmapImage is not null)
        {
            // The field is cleared before Dispose, so the getter cannot hand out a holder that is
            // being disposed.
            var bitmapImage = _bitmapImage;
            _bitmapImage = null;
            ((IDisposable)bitmapImage).Dispose();
        }

        if (_svgImage is not null)
        {
            var svgImage = _svgImage;
            _svgImage = null;
            ((IDisposable)svgImage).Dispose();
        }

        return this;
    }

    /// <summary>
    /// With ??=, a null result is not kept, so while ArticleStyle yields null every access calls it
    /// again.
    /// </summary>
    public MemoryStreamBitmapImageHolder BitmapImage => _bitmapImage ??= ArticleStyle?.GetBitmapImage();
    public MemoryStreamSvgImageHolder SvgImage => _svgImage ??= ArticleStyle?.GetSvgImage();

    public byte[] BitmapImageBytes => _BitmapImageBytes ??= ArticleStyle?.GetBitmapImageBytes();
    public byte[] SvgImageBytes => _SvgImageBytes ??= ArticleStyle?.GetSvgImageBytes();

    public string[] AllowedAreaNames => ArticleStyle?.AllowedAreaNames ?? Array.Empty<string>();

    public bool IsAllowedForArea(string areaName)
    {
        return ArticleStyle?.IsAllowedForArea(areaName) ?? false;
    }

    /// <summary>
    /// Returns UIName unless it is null or empty, in which case Name is used; for example, UIName
    /// "" gives Name.
    /// </summary>
    public string NameIntelligent
    {
        get
        {
            if (!string.IsNullOrEmpty(UIName))
                return UIName;
            return Name;
        }
    }
}
