using System.Collections.Generic;
using System;
using ZetaShortPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Preview;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Sitemaps;

public static class WebPageFullUrlGenerator
{
    /// <summary>
    /// A null flavor becomes Output in the core, which for a local URL selects the external preview
    /// base rather than the internal one.
    /// </summary>
    public static string? GetFullLocalUrl(WebPage page, Rendering.Flavoring.OutputFlavor? outputFlavor = null)
    {
        var pro = new HashSet<int>();
        return coreGetFullUrl(page, pro, outputFlavor, fullPublicFinalUrl: false);
    }

    public static string? GetFullFinalPublicUrl(WebPage page)
    {
        // Public URLs always use the Output flavor and the project's web address, not a preview
        // server.
        var pro = new HashSet<int>();
        return coreGetFullUrl(page, pro, Rendering.Flavoring.OutputFlavor.Output, fullPublicFinalUrl: true);
    }



    /// <summary>
    /// Picks the base URL. For public URLs it is the project's web address with trailing slashes
    /// trimmed. Otherwise it is the preview server's internal base for Preview or its external base
    /// for Output. Any missing value throws instead of returning null.
    /// </summary>
    private static string getBaseUrl(WebProject webProject, OutputFlavor outputFlavor, bool fullPublicFinalUrl)
    {
        if (fullPublicFinalUrl)
        {
            var ret = webProject.SettingsGeneral.WwwAddressWithProtocol?.TrimEnd('/');
            return ret ?? throw new Exception("WwwAddressWithProtocol is null.");
        }
        else
        {
            var pros = webProject.Context?.PreviewOutputWebServerEnvironment;
            if (pros == null)
            {
                throw new Exception("PreviewOutputWebServerEnvironment is null.");
            }

            switch (outputFlavor)
            {
                case OutputFlavor.Preview:
                    return pros.InternalPreviewBaseFullAbsoluteUrl ?? throw new Exception("InternalPreviewBaseFullAbsoluteUrl is null.");
                case OutputFlavor.Output:
                    return pros.ExternalPreviewBaseFullAbsoluteUrl ?? throw new Exception("ExternalPreviewBaseFullAbsoluteUrl is null.");

                case OutputFlavor.None:
                case OutputFlavor.All:
                default:
                    throw new ArgumentOutOfRangeException(nameof(outputFlavor), outputFlavor, null);
            }
        }
    }

    // ReSharper disable once CyclomaticComplexity
    // ReSharper disable once MethodTooLong
    // ReSharper disable once S1006
    // ReSharper disable once S3776
    private static string coreGetFullUrl(WebPage page, ICollection<int> pro, OutputFlavor? outputFlavor, bool fullPublicFinalUrl)
    {
        string ret;

        if (page == null)
        {
            return null;
        }

        if (pro.Contains(page.ID))
        {
            // ReSharper disable once ExplicitCallerInfoArgument
            LogAndTraceHelper.LogWarn($"Twice-visiting page „{page.ID}“ while getting full page URL.");
            return null;
        }

        // Checked before the current ID is added, so the nth call sees n-1 IDs: a chain of 31
        // pages resolves, and the 32nd call throws.
        if (pro.Count > 30)
        {
            // ReSharper disable once ExceptionNotForNotApplicableType
            throw new ZpRuntimeBusinessLogicException(Resources.SitemapGenerator_coreGetFullUrl_TooNested);
        }

        pro.Add(page.ID);

        // An in-memory page at folder '/' acts as the site root, so the URL computed below is
        // relative to the root and can be appended to a base URL.
        var fromPage = new WebPage(page.ProjectFolder)
        {
            IsTemporaryInMemoryOnly = true, FolderName = "/", ProjectFolder = page.ProjectFolder
        };
        var proj = page.WebProject;
        var layout = proj.GetLayout();

        var oflavor = outputFlavor ?? OutputFlavor.Output;

        // StoreInformation carries the resolved flavor, which is Output when none was given.
        var s = proj?.PageManager.GetRelativeVirtualPageUrlFromTo(fromPage, page, layout, new StoreInformation(oflavor));

        if (s != null && s.StartsWith("oid://"))
        {
            var typ= WebHelper.DetectObjectType(s, out var tryObjectID);
            switch (typ)
            {
                case ObjectType.Page:
                    // The recursion shares the visited set and the original flavor argument, so
                    // the cycle and depth checks span the whole chain.
                    return coreGetFullUrl(proj.PageManager.GetPageByObjectIDLazy(tryObjectID), pro, outputFlavor, fullPublicFinalUrl);
                case ObjectType.Article:
                    var art = proj.ArticleManager.GetArticleByObjectID(tryObjectID);
                    // The article's anchor is appended to its page's full URL.
                    return coreGetFullUrl(art?.Page, pro, outputFlavor, fullPublicFinalUrl) + art.MakeAnchor();
                case ObjectType.File:
                    var fileAsset = proj.AssetManager.GetFileAssetByObjectID(tryObjectID);
                    if (fileAsset == null)
                    {
                        // ReSharper disable once ExceptionNotForNotApplicableType
                        throw new ZpRuntimeBusinessLogicException(string.Format(Resources.ObjectIdNotFound, tryObjectID));
                    }

                    var fileUrl =
                        new WebFileAssetController(fileAsset).GetFileAssetRelativeVirtualFilePath(layout, fromPage);

                    // A file URL that is already absolute is returned unchanged; otherwise it is
                    // joined to the flavor's base.
                    if (UrlAbsoluter.IsAbsoluteUrl(fileUrl))
                    {
                        return fileUrl;
                    }

                    return ZspPathHelper.CombineVirtual(
                            getBaseUrl(proj, oflavor, fullPublicFinalUrl),
                            fileUrl);

                case ObjectType.Image:
                    var imageAsset = proj.AssetManager.GetImageAssetByObjectID(tryObjectID);
                    if (imageAsset == null)
                    {
                        // ReSharper disable once ExceptionNotForNotApplicableType
                        throw new ZpRuntimeBusinessLogicException(string.Format(
                            Resources.SitemapGenerator_coreGetFullUrl_Image_asset_with_object_ID___0___was_not_found_during_sitemap_generation_,
                            tryObjectID));
                    }

                    // Need ContentCopy for link files!
                    var imageUrl =
                        WebImageAssetFileNameController.GetImageAssetRelativeVirtualFilePath(
                            imageAsset,
                            layout,
                            ImageFileVersion.ContentCopy,
                            fromPage);

                    if (UrlAbsoluter.IsAbsoluteUrl(imageUrl))
                    {
                        return imageUrl;
                    }

                    return ZspPathHelper.CombineVirtual(
                        getBaseUrl(proj, oflavor, fullPublicFinalUrl),
                        imageUrl);
                default:
                    // ReSharper disable once ExceptionNotForNotApplicableType
                    throw new ZpRuntimeBusinessLogicException(string.Format(Resources.SitemapGenerator_coreGetFullUrl_UnsupportedObjectID, s));
            }
        }
        else
        {
            if (UrlAbsoluter.IsAbsoluteUrl(s))
            {
                return s;
            }

            ret = ZspPathHelper.CombineVirtual(
                getBaseUrl(proj, oflavor, fullPublicFinalUrl),
                s);
        }

        return ret;
    }
}
