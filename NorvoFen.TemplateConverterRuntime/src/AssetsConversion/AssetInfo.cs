/*
 * Holds one CSS or JavaScript reference found in a page template, with the exact tag text kept for
 * later replacement.
 */
namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.AssetsConversion;

internal sealed class AssetInfo
{
    public AssetType Type { get; set; }

    public string RawUrl { get; set; } = null!;

    public string? Media { get; set; }

    public string RawSourceValue { get; set; } = null!;
}

internal static class AssetInfoExtensions
{
    /// <summary>
    /// Removes every occurrence of "../_media", so "../_media/css/site.css" yields "/css/site.css"
    /// with its leading slash kept.
    /// </summary>
    public static string GetFileName(this AssetInfo info) => info.RawUrl.Replace("../_media", string.Empty);
}
