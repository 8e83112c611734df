using System.Globalization;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Macros;

/// <summary>
/// Renders OID (ObjectID - OIDs) references 'oid://page/69' into proper virtual paths.
/// </summary>
/// <seealso cref="RenderingDispatcher"/>
/// <seealso cref="RenderingContext"/>
public sealed partial class RenderingObjectIDMacrosNew
{
    /// <summary>
    /// Source of the project, current page, flavor, GUI, store information and absolute-URL switch;
    /// cloned as a child for nested dispatches.
    /// </summary>
    private readonly RenderingContext context;

    public RenderingObjectIDMacrosNew(RenderingContext context)
    {
        this.context = context;
    }

    /// <summary>
    /// Built once per type, so every instance shares one compiled
    /// matcher.
    /// </summary>
    private static readonly Regex OidRx = GetOidRegex();
    
    public const string OidPattern = @"\boid://(?:([^\./]+?)\.)?(\w+?)/([\w/$ÖÄÜöäüß\.\{\}\-]+)(?:\?[^#\s\"">']+)?";
    /// <summary>
    /// Same ID character set as the general pattern, but with the type fixed and no prefix or query
    /// part.
    /// </summary>
    public const string OidImagePattern = @"\boid://image/([\w/$ÖÄÜöäüß\.\{\}\-]+)";
    public const string OidFilePattern = @"\boid://file/([\w/$ÖÄÜöäüß\.\{\}\-]+)";
    /// <summary>
    /// Asset category IDs may only be digits.
    /// </summary>
    public const string OidAssetCategoryPattern = @"\boid://assetcategory/([0-9]+)";

    /// <summary>
    /// Extracts the optional URL query string (without the leading question mark).
    /// </summary>
    /// <param name="match">OID match.</param>
    /// <returns>
    /// The stripped query string or <see langword="null"/> when no query is present.
    /// </returns>
    private static string? ExtractQueryString(Match match)
    {
        var matchedValue = match.Value;
        var questionMarkIndex = matchedValue.IndexOf('?');

        if (questionMarkIndex < 0)
        {
            return null;
        }

        var queryString = matchedValue[(questionMarkIndex + 1)..];
        var anchorIndex = queryString.IndexOf('#');

        if (anchorIndex >= 0)
        {
            queryString = queryString[..anchorIndex];
        }

        queryString = queryString.Trim().TrimStart('?', '&').TrimEnd('&');

        return string.IsNullOrWhiteSpace(queryString)
            ? null
            : queryString;
    }

    /// <summary>
    /// Appends an OID query string to the resolved URL.
    /// </summary>
    /// <param name="path">Resolved URL.</param>
    /// <param name="queryString">Query string to append.</param>
    /// <returns>The URL with the query string appended.</returns>
    private static string ApplyQueryString(string path, string? queryString)
    {
        // A URL that resolved to nothing stays empty, so it never receives a dangling query.
        if (string.IsNullOrEmpty(path))
        {
            return string.Empty;
        }

        if (string.IsNullOrWhiteSpace(queryString))
        {
            return path;
        }

        // The query gets the same trimming as in ExtractQueryString, because callers may pass any
        // string.
        var sanitizedQuery = queryString.Trim().TrimStart('?', '&').TrimEnd('&');

        if (sanitizedQuery.Length == 0)
        {
            return path;
        }

        // The query goes before the first hash so that a fragment stays last. E.g. /a.html#art5
        // with x=1 becomes the combined /a.html and x=1, followed by #art5.
        var anchorIndex = path.IndexOf('#');
        var anchor = anchorIndex >= 0 ? path[anchorIndex..] : string.Empty;
        var baseUrl = anchorIndex >= 0 ? path[..anchorIndex] : path;

        return QueryString.Combine(baseUrl, sanitizedQuery) + anchor;
    }

    /// <summary>
    /// Returns store information for the current render pass.
    /// Only preview and output renders get store information cloned for their flavor.
    /// </summary>
    private static StoreInformation? getStoreInformationForCurrentRenderPass(
        StoreInformation? storeInformation,
        OutputFlavor outputFlavor)
    {
        // Only Preview and Output get a flavor-specific clone. Other flavors, including the None
        // used when the context has no flavor, pass the input through unchanged, and a null input
        // stays null.
        var isPreviewOrOutput = outputFlavor is OutputFlavor.Preview or OutputFlavor.Output;

        if (!isPreviewOrOutput)
        {
            return storeInformation;
        }

        return storeInformation?.CloneAsOutputFlavor(outputFlavor);
    }

    /// <summary>
    /// Entry point for processing input p.
    /// </summary>
    /// <param name="textToProcess">Text to process.</param>
    /// <returns>Processed text.</returns>
    public string Process(string textToProcess)
    {
        // A cheap substring test skips regex work for text without references; null text comes
        // back as null.
        if(textToProcess?.Contains("oid://") == true)
        {
            // Cancellation is checked once per text that holds references, before any lookup.
            context?.Shared?.RenderingCentral?.RenderEngineContext?.Gui?.Cancelable.CheckThrowCancel();

            return doProcess(textToProcess);
        }

        return textToProcess;
    }

    /// <summary>
    /// Returns the suffix pattern that is appended when matching a generated OID.
    /// </summary>
    /// <param name="oid">Valid identifier.</param>
    /// <returns>Valid RegEx pattern for a word boundary suffix, or an empty string.</returns>
    public static string CheckAddGeneratedOidRX(string oid)
    {
        if (!string.IsNullOrEmpty(oid))
        {
            var lastChar = oid[^1].ToString();
            if (!ProducerStringHelper.IsValidIdentifier(lastChar) &&
                !ConvertHelper.IsNumeric(
                    lastChar,
                    NumberStyles.Float | NumberStyles.AllowTrailingSign | NumberStyles.AllowThousands))
            {
                return string.Empty;
            }
        }

        return @"\b(?!-)";
    }

    /// <summary>
    /// Performs the actual processing of replacing OID values into their VPs.
    /// 
    /// Very dynamic program code ahead!
    /// </summary>
    /// <param name="textToProcess">Text to process.</param>
    /// <returns>Processed text.</returns>
    private string doProcess(string textToProcess)
    {
        // These values are read once and shared by every match below; store information is the
        // flavor-adjusted copy.
        var project = context?.Shared?.RenderingCentral?.RenderEngineContext?.WebProject;
        var layout = project.GetLayout()!;
        var page = context?.Page;
        var gui = context?.Shared?.RenderingCentral?.RenderEngineContext?.Gui;
        var storeInformation = getStoreInformationForCurrentRenderPass(
            context?.Shared?.RenderingCentral?.StoreInformation,
            context?.CurrentlyRenderedOutputFlavor ?? OutputFlavor.None);

        // The matches come from the string as it was when the loop started, while textToProcess is
        // reassigned on each pass. Since each replacement rewrites every copy of a reference, a
        // repeated reference finds nothing left on later passes, though its lookup and any warning
        // run again.
        foreach (Match match in OidRx.Matches(textToProcess ?? string.Empty))
        {
            var matchItemsEffective = ProducerStringHelper.GetEffectiveMatchGroups(match);

            // The type is compared case-insensitively; a type not handled below leaves the
            // reference in the text untouched.
            var oidType = matchItemsEffective[1].Value.ToLowerInvariant();
            var oidID = matchItemsEffective[2].Value;
            var oidQueryString = ExtractQueryString(match);
            
            // We got something like oid://image/coolie
            switch(oidType)
            {
                case "image":
                    {
                        // A missing image logs a warning naming the page's template file and keeps
                        // the URL null. Absolute mode joins the site address, /media/images/ and
                        // the content-copy file name; otherwise the path is relative to the
                        // current page.
                        var image = project?.AssetManager.GetImageAssetByObjectID(oidID);

                        string? replacementUrl = null;

                        if(image is null)
                        {
                            context?.Shared?.RenderingCentral?.RenderEngineContext?.Gui?.LogWarning(string.Format(Resources.CannotReplaceImageLink, oidID, PageTemplateFileManager.GetPageTemplateFilePath(context.Page, layout).Name));
                        }
                        else if(context?.MakeAllRenderedUrlsAbsolute == true)
                        {
                            replacementUrl = ZetaShortPaths.ZspPathHelper.CombineVirtual(
                                project?.SettingsGeneral.WwwAddressWithProtocol,
                                ZetaShortPaths.ZspPathHelper.CombineVirtual("/media/images/", image.GetVisualOutputFileName(ImageFileVersion.ContentCopy)));
                        }
                        else
                        {
                            replacementUrl = WebImageAssetFileNameController.GetImageAssetRelativeVirtualFilePath(
                                image,
                                layout,
                                ImageFileVersion.ContentCopy,
                                page);
                        }

                        // The escaped literal reference plus the boundary suffix; matching by
                        // pattern rather than by position replaces every copy of this reference at
                        // once.
                        var matchPattern = 
                            Ralvenor.VoyagerLibrary.Tools.Text.StringHelper.EscapeRXPattern(match.Value)
                            + CheckAddGeneratedOidRX(oidID);

                        // Nested macros in the resolved URL are expanded before the query is
                        // appended, so the query lands on the final URL.
                        replacementUrl = doDispatch(replacementUrl);

                        replacementUrl = ApplyQueryString(replacementUrl, oidQueryString);

                        textToProcess = Regex.Replace(textToProcess ?? string.Empty, matchPattern, replacementUrl);

                        break;
                    }

                case "file":
                    {
                        // Same flow as images: a found file asset gets either an absolute URL
                        // under the site address or a path relative to the current page, and a
                        // missing one is logged through the GUI when there is one.
                        var webFile = project?.AssetManager.GetFileAssetByObjectID(oidID);

                        string? replacementUrlTemp = null;

                        if(webFile != null)
                        {
                            var webFileController = new WebFileAssetController(webFile);
                                        
                            if(context?.MakeAllRenderedUrlsAbsolute == true)
                            {
                                replacementUrlTemp = ZetaShortPaths.ZspPathHelper.CombineVirtual(project?.SettingsGeneral.WwwAddressWithProtocol, webFileController.GetFileAssetAbsoluteVirtualFilePath());
                            }
                            else
                            {
                                replacementUrlTemp = webFileController.GetFileAssetRelativeVirtualFilePath(layout, page);
                            }
                        }
                        else
                        {
                            if(gui != null)
                            {
                                gui.LogWarning(string.Format(Resources.CannotReplaceFilelink, oidID, PageTemplateFileManager.GetPageTemplateFilePath(page, layout).Name));
                            }
                        }
                        
                        var replacementUrl = replacementUrlTemp;
                        var matchPattern =
                            Ralvenor.VoyagerLibrary.Tools.Text.StringHelper.EscapeRXPattern(match.Value)
                            + CheckAddGeneratedOidRX(oidID);

                        replacementUrl = doDispatch(replacementUrl);

                        replacementUrl = ApplyQueryString(replacementUrl, oidQueryString);

                        textToProcess = Regex.Replace(textToProcess ?? string.Empty, matchPattern, replacementUrl);

                        break;
                    }

                case "page":
                    {
                        // Parsing for links such as: 
                        // virtualPath="/experiments/wordpresslink-benchmark/hallo-welt/" -- OID-based link to another page:
                        // href="oid://page/MyCoolWorldPage"
                        var targetPage = project?.PageManager.GetPageByObjectIDLazy(oidID);

                        if(targetPage is null)
                        {
                            gui?.LogWarning(string.Format(Resources.PageNotFoundOrInactive, oidID, PageTemplateFileManager.GetPageTemplateFilePath(context?.Page, layout).Name));
                        }

                        var replacementUrl = project?.PageManager.GetRelativeVirtualPageUrlFromTo(
                            page, 
                            targetPage,
                            layout,
                            storeInformation);

                        // An empty URL removes the reference from the text, and no dispatch runs
                        // for it.
                        if(string.IsNullOrEmpty(replacementUrl))
                        {
                            // E.g.: When the target page is hidden, the link should be deleted thus replaced with string.Empty.
                            replacementUrl = string.Empty;
                        }
                        else
                        {
                            // Absolute mode throws away the relative URL and rebuilds it from the
                            // site address and the page's output path, and only when a target page
                            // was found.
                            if(context?.MakeAllRenderedUrlsAbsolute == true && targetPage != null)
                            {
                                replacementUrl = ZetaShortPaths.ZspPathHelper.CombineVirtual(project?.SettingsGeneral.WwwAddressWithProtocol, WebPageManager.GetVirtualRelativePageOutputFilePath(targetPage, layout, true));
                            }

                            // Recursive call by means of recursively calling the dispatcher to detect
                            // further usage of macros within links to pages etc.
                            // Example: 
                            // <link href="oid://page/TechnologyPage" target=""/>
                            // -> <link href="?v=$ffo(...)%files/content/page-home.html" target=""/>
                            replacementUrl = doDispatch(replacementUrl);
                        }
                        
                        var matchPattern = 
                            Ralvenor.VoyagerLibrary.Tools.Text.StringHelper.EscapeRXPattern(match.Value) 
                            + CheckAddGeneratedOidRX(oidID);

                        // Applied after dispatch; an empty URL stays empty, so a removed link
                        // loses its query too.
                        replacementUrl = ApplyQueryString(replacementUrl, oidQueryString);

                        textToProcess = Regex.Replace(textToProcess ?? string.Empty, matchPattern, replacementUrl);

                        break;
                    }

                case "article":
                    {
                        // FactorNewPage creates a new page object that is used as the link target
                        // only when the article is missing or inactive.
                        var targetPage = project?.PageManager.FactorNewPage();

                        var article = project?.ArticleManager.GetArticleByObjectID(oidID);

                        if(article == null || !WebArticleManager.IsItemActive(article))
                        {
                            gui?.LogWarning(string.Format(Resources.ArticleNotFoundOrInactive, oidID, PageTemplateFileManager.GetPageTemplateFilePath(page, layout).Name));

                            var matchPattern =
                                Ralvenor.VoyagerLibrary.Tools.Text.StringHelper.EscapeRXPattern(match.Value)
                                + CheckAddGeneratedOidRX(oidID);

                            // For a missing or inactive article, the reference becomes the URL
                            // towards the newly created page, or nothing when that URL is empty.
                            var replacementUrl1 = project?.PageManager.GetRelativeVirtualPageUrlFromTo(
                                                      context?.Page,
                                                      targetPage,
                                                      layout,
                                                      storeInformation);

                            if(string.IsNullOrEmpty(replacementUrl1))
                            {
                                // E.g. when the target page is hidden then the link shall be deleted thus replaced with string.Empty
                                replacementUrl1 = string.Empty;
                            }
                            else if(context?.MakeAllRenderedUrlsAbsolute == true)
                            {
                                replacementUrl1 = ZetaShortPaths.ZspPathHelper.CombineVirtual(project?.SettingsGeneral.WwwAddressWithProtocol, WebPageManager.GetVirtualRelativePageOutputFilePath(targetPage, layout, true));
                            }

                            replacementUrl1 = doDispatch(replacementUrl1);

                            replacementUrl1 = ApplyQueryString(replacementUrl1, oidQueryString);

                            textToProcess = Regex.Replace(textToProcess ?? string.Empty, matchPattern, replacementUrl1);
                        }
                        else
                        {
                            // An active article links to its owning page, found through the
                            // article's PageID.
                            targetPage = project?.PageManager.GetPageByID(article.PageID);
                            var replacementUrl2 = project?.PageManager.GetRelativeVirtualPageUrlFromTo(
                                                         context?.Page, 
                                                         targetPage,
                                                         layout,
                                                         storeInformation);

                            if(context?.MakeAllRenderedUrlsAbsolute == true)
                            {
                                replacementUrl2 = ZetaShortPaths.ZspPathHelper.CombineVirtual(project?.SettingsGeneral.WwwAddressWithProtocol, WebPageManager.GetVirtualRelativePageOutputFilePath(targetPage, layout, true));
                            }

                            if(replacementUrl2?.Contains("oid://") != true || replacementUrl2.StartsWith("oid://page/"))
                            {
                                // If we have a page here first page check whether it contains OIDs.
                                // E.g. when they could not have been resolved, the link nust be deleted.
                                replacementUrl2 += RenderingHelper.MakeAnchor(article);

                                // Recursive call by means of recursively calling the dispatcher to 
                                // detect further usage of macros within links to pages etc.
                                replacementUrl2 = doDispatch(replacementUrl2);

                                replacementUrl2 = ApplyQueryString(replacementUrl2, oidQueryString);

                                var matchPattern =
                                    Ralvenor.VoyagerLibrary.Tools.Text.StringHelper.EscapeRXPattern(match.Value)
                                    + CheckAddGeneratedOidRX(oidID);

                                textToProcess = Regex.Replace(textToProcess ?? string.Empty, matchPattern, replacementUrl2);
                            }
                        }

                        break;
                    }
            }
        }

        // Returns the text with every handled reference replaced; references of unknown type, and
        // skipped article links, remain as written.
        return textToProcess;
    }

    /// <summary>
    /// When the string holds further macros, a new RenderingDispatcher runs on a child clone of the
    /// context, so a resolved URL can itself carry macros; otherwise the input is returned as it
    /// is.
    /// </summary>
    private string doDispatch(string textToProcess)
    {
        if(RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess, context?.Shared))
        {
            var dispatcher = new RenderingDispatcher(context!.CloneAsChild());

            return dispatcher.Process(textToProcess);
        }

        return textToProcess;
    }

    // [GeneratedRegex] needs .NET 7; on net48 the pattern is compiled at run time.
    private static Regex GetOidRegex() => new Regex(OidPattern, RegexOptions.Compiled);
}
