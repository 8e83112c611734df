/*
 * Finds self-closing link and script tags whose URL starts with "../_media/", records them in the
 * layout assets JSON and collapses them into bundle placeholders. Convert detects all assets,
 * splits them by type and passes both groups to the JSON creator before any text is rewritten.
 * Within each type, the first detected tag becomes a bundle expression and every later one is
 * deleted. The page therefore ends up with at most one CSS and one JavaScript reference.
 */
using System.Text.RegularExpressions;
using NorvoFen.TemplateConverterRuntime.TemplateConversion.AssetsConversion;
using ZetaShortPaths;

namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.PageTemplateConversion;

internal static class AssetDetectorAndConverter
{
    public static string Convert(string content, string assetsOutputFolderPath)
    {
        var assets = detectAssets(content);

        var cssAssets = assets.Where(asset => asset.Type == AssetType.Css).ToArray();
        var javaScriptAssets = assets.Where(asset => asset.Type == AssetType.JavaScript).ToArray();

        // The JSON target is the parent of the assets output folder; for example, "out/_media"
        // resolves to the full path of "out".
        LayoutAssetsJsonCreator.CreateOrAddAssetsToJson(Directory.GetParent(assetsOutputFolderPath)!.FullName, cssAssets, javaScriptAssets);

        // Both rewrites work by plain text replacement of the captured tag text, so they need the
        // exact RawSourceValue strings recorded during detection.
        content = replaceCssAssetReferencesByScript(content, cssAssets);
        content = replaceJsAssetReferencesByScript(content, javaScriptAssets);

        return content;
    }

    private static string replaceCssAssetReferencesByScript(string content, AssetInfo[] cssAssets)
    {
        // With three CSS tags A, B and C, tags B and C are deleted and A becomes the bundleCss
        // placeholder.
        if (cssAssets.Length > 1)
        {
            for (var i = 1; i < cssAssets.Length; i++)
            {
                content = content.Replace(cssAssets[i].RawSourceValue, string.Empty);
            }
        }

        if (cssAssets.Length != 0)
        {
            content = content.Replace(cssAssets[0].RawSourceValue, "<$= project.bundleCss() $>");
        }

        return content;
    }

    private static string replaceJsAssetReferencesByScript(string content, AssetInfo[] jsAssets)
    {
        // Mirrors the CSS step: later script tags are deleted and the first becomes the bundleJs
        // placeholder.
        if (jsAssets.Length > 1)
        {
            for (var i = 1; i < jsAssets.Length; i++)
            {
                content = content.Replace(jsAssets[i].RawSourceValue, string.Empty);
            }
        }

        if (jsAssets.Length != 0)
        {
            content = content.Replace(jsAssets[0].RawSourceValue, "<$= project.bundleJs() $>");
        }

        return content;
    }

    private static AssetInfo[] detectAssets(string content)
    {
        List<AssetInfo> infos = [];

        // The match stays within a single tag, so only self-closing link tags are captured
        // whole.
        var linkMatches = Regex.Matches(content, "<link[^>]*?/>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        // A script tag must contain a src attribute and end with "/>" inside the same tag, so
        // <script src="..."></script> is not matched.
        var scriptMatches = Regex.Matches(content, @"<script[^>]*?\bsrc\b[^>]*?/>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        // All link matches are added before script matches, and each type keeps document order,
        // which decides which tag becomes the placeholder.
        foreach (Match? linkMatch in linkMatches)
        {
            var assetInfo = doProcessCssLink(linkMatch!.Value);
            if (assetInfo is not null)
            {
                infos.Add(assetInfo);
            }
        }

        foreach (Match? scriptMatch in scriptMatches)
        {
            var assetInfo = doProcessJavaScriptLink(scriptMatch!.Value);
            if (assetInfo is not null)
            {
                infos.Add(assetInfo);
            }
        }

        return infos.ToArray();
    }

    private static AssetInfo? doProcessCssLink(string value)
    {
        // The lazy group reads the href value up to the next double quote; single-quoted or
        // unquoted attributes are not found.
        var hrefMatch = Regex.Match(value, @"href=""(.*?)""", RegexOptions.IgnoreCase);
        if (hrefMatch.Success &&
            hrefMatch.Groups[1].Value.StartsWithNoCase("../_media/"))
        {
            // Media is kept only when its value is exactly "print"; "screen", "PRINT" or a missing
            // attribute all leave Media null.
            var mediaMatch = Regex.Match(value, @"media=""(.*?)""", RegexOptions.IgnoreCase);

            return new AssetInfo
            {
                RawSourceValue = value,
                Type = AssetType.Css,
                RawUrl = hrefMatch.Groups[1].Value,
                Media = mediaMatch.Success && mediaMatch.Groups[1].Value == "print"
                    ? "print"
                    : null
            };
        }

        // Links whose href does not start with "../_media/", such as external stylesheets or
        // icons, are not treated as assets.
        return null;
    }

    private static AssetInfo? doProcessJavaScriptLink(string value)
    {
        var srcMatch = Regex.Match(value, @"src=""(.*?)""", RegexOptions.IgnoreCase);
        if (srcMatch.Success &&
            srcMatch.Groups[1].Value.StartsWithNoCase("../_media/"))
        {
            // JavaScript assets never carry a media value.
            return new AssetInfo
            {
                RawSourceValue = value,
                Type = AssetType.JavaScript,
                RawUrl = srcMatch.Groups[1].Value
            };
        }

        return null;
    }
}
