/*
 * Builds the HTML script and stylesheet tags for the bundle sources of one bundle mode, with URLs
 * made relative to the template assets path of the given page. Sources come from
 * BundleRenderSourceCollectionController for the search context and are filtered by mode. Outside
 * the Output flavor every source file gets its own tag. In Output flavor with bundling, one
 * bundle.js and one stylesheet per media value are linked instead. Each URL carries a ?v= query
 * taken from the newest write time of the matching sources, so the URL changes when such a file is
 * saved.
 */
using System.Text;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering
{
    internal sealed class BundleRenderUrlController
    {
        FolderScopeSearchContext _searchContext;

        public BundleRenderUrlController(FolderScopeSearchContext searchContext)
        {
            _searchContext = searchContext;
        }

        /// <summary>
        /// Returns the tags separated by line breaks and trimmed, or an empty string when no source
        /// has the requested bundle mode. contentMode is expanded through GetEffectives, and only
        /// its JavaScript and Css entries choose which kinds of tags are written.
        /// </summary>
        public string CreateBundleHtmlCode(BundleMode bundleMode, ContentMode contentMode, WebPage pageFrom, OutputFlavor @outputFlavor)
        {
            // ToArray fixes the filtered sources, so the later Any, Max and foreach passes all see
            // the same set.
            var bundleSourceInfos = new BundleRenderSourceCollectionController(_searchContext).
                GetBundles(null).Where(b => b.BundleMode == bundleMode).ToArray();
            if (bundleSourceInfos.Length == 0)
            {
                return string.Empty;
            }

            string relativeScriptsUrl; string srcPath;
            // relativeScriptsUrl is the prefix joined to every emitted URL, so the links resolve
            // from pageFrom's location.
            RenderPageNew.GetRelativeTemplateAssetsPath(pageFrom, out srcPath, out relativeScriptsUrl);

            var sb = new StringBuilder();
            var contentModes = contentMode.GetEffectives();
            // Bundled files are only produced for the Output flavor (see WantAndCanBundle), so
            // every other flavor falls back to Copy and links the individual sources even when
            // Bundle was requested.
            BundleMode renderBundleMode = outputFlavor == OutputFlavor.Output ? bundleMode : BundleMode.Copy;
            switch (renderBundleMode)
            {
                case BundleMode.Copy:
                    {
                        // Shared across all sources: when two sources expand to the same relative
                        // URL, only the first one's tag, version and media are written.
                        var createdRelativeUrls = new List<string>();
                        foreach (BundleSourceInfo bundleSource in bundleSourceInfos)
                        {
                            // One version per source, not per file: every file of this source gets
                            // the same ?v= value, the ticks of its newest file, or 0 when nothing
                            // matched.
                            var newestTimestamp = bundleSource.GetNewestSourceTimeStamp();
                            // Ordering by extension puts .css before .js before .less, so
                            // styles/site.css and styles/site.less in one source both map to
                            // styles/site.css and only one link is written.
                            foreach (var virtualFilePath in bundleSource.GetExpandedVirtualFilePaths().OrderBy(ZspPathHelper.GetExtension))
                            {
                                var relativeUrl = virtualFilePath;

                                // A .less source is linked under its .css name, e.g.
                                // theme/main.less becomes theme/main.css?v=... under the assets
                                // prefix.
                                if (relativeUrl.EndsWith(".less"))
                                {
                                    relativeUrl = ZspPathHelper.ChangeExtension(relativeUrl, ".css");
                                }

                                if (!createdRelativeUrls.Contains(relativeUrl))
                                {
                                    if (relativeUrl.EndsWithNoCase(".js") && contentModes.Contains(ContentMode.JavaScript))
                                    {
                                        createdRelativeUrls.Add(relativeUrl);
                                        sb.AppendLine($"<script src=\"{ZspPathHelper.CombineVirtual(relativeScriptsUrl, $"{relativeUrl}?v={newestTimestamp}")}\"></script>");
                                    }
                                    else if (relativeUrl.EndsWith(".css") && contentModes.Contains(ContentMode.Css))
                                    {
                                        createdRelativeUrls.Add(relativeUrl);
                                        // Without a Media value the link gets no media attribute.
                                        if (string.IsNullOrEmpty(bundleSource.Media))
                                        {
                                            sb.AppendLine($"<link rel=\"stylesheet\" href=\"{ZspPathHelper.CombineVirtual(relativeScriptsUrl, $"{relativeUrl}?v={newestTimestamp}")}\" />");
                                        }
                                        else
                                        {
                                            sb.AppendLine($"<link rel=\"stylesheet\" href=\"{ZspPathHelper.CombineVirtual(relativeScriptsUrl, $"{relativeUrl}?v={newestTimestamp}")}\" media=\"{bundleSource.Media}\" />");
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
                case BundleMode.Bundle:
                    {
                        if (contentModes.Contains(ContentMode.JavaScript))
                        {
                            // bundle.js is linked only if at least one source expanded to a .js
                            // file, so a mode holding only stylesheets emits no script tag.
                            if (bundleSourceInfos.Any(b => b.GetExpandedSourceFilePaths().Any(p => p.Extension.EndsWithNoCase(".js"))))
                            {
                                // The version is the newest timestamp over every source in this
                                // mode, including stylesheet-only ones, so saving a CSS file also
                                // changes the bundle.js URL.
                                var newestTimestamp = bundleSourceInfos.Max(bundle => bundle.GetNewestSourceTimeStamp());

                                // html supports this, so use it (so there is no need to honor DocumentOutputType here
                                sb.Append($"<script src=\"{ZspPathHelper.CombineVirtual(relativeScriptsUrl, $"bundle.js?v={newestTimestamp}")}\"></script>");
                            }
                        }

                        if (contentModes.Contains(ContentMode.Css))
                        {
                            // Media values are lower-cased and de-duplicated, with null folded
                            // into empty, so Print and print share one link; only sources whose
                            // files include .css or .less count here.
                            foreach (var media in bundleSourceInfos.Where(p => p.GetExpandedSourceFilePaths().Any(q =>
                                q.Extension.EndsWithNoCase(".css") || q.Extension.EndsWithNoCase(".less"))).Select(b => (b.Media ?? string.Empty).ToLowerInvariant()).Distinct())
                            {
                                // Sources without media share the single bundle.css link.
                                if (string.IsNullOrEmpty(media))
                                {
                                    var newestTimestamp = bundleSourceInfos.Where(p => p.GetExpandedSourceFilePaths().Any(q =>
                                        (q.Extension.EndsWithNoCase(".css") || q.Extension.EndsWithNoCase(".less")) &&
                                         string.IsNullOrEmpty(media))).Max(b => b.GetNewestSourceTimeStamp());

                                    // html supports self-closing
                                    sb.AppendFormat("<link rel=\"stylesheet\" href=\"{0}\" />",
                                        ZspPathHelper.CombineVirtual(relativeScriptsUrl, $"bundle.css?v={newestTimestamp}"));
                                    sb.AppendLine();
                                }
                                else
                                {
                                    // A media source links bundle-{media}.css, e.g. media Print
                                    // gives bundle-print.css?v=... with media="print", versioned
                                    // by the newest source with that media.
                                    var newestTimestamp = bundleSourceInfos.Where(p => p.Media.EqualsNoCase(media) &&
                                        p.GetExpandedSourceFilePaths().Any(q => q.Extension.EndsWithNoCase(".css") || q.Extension.EndsWithNoCase(".less"))).Max(b => b.GetNewestSourceTimeStamp());

                                    // html supports self-closing
                                    sb.AppendFormat("<link rel=\"stylesheet\" href=\"{0}\" media=\"{1}\" />",
                                        ZspPathHelper.CombineVirtual(relativeScriptsUrl, $"bundle-{media}.css?v={newestTimestamp}"), media);
                                    sb.AppendLine();
                                }
                            }
                        }
                    }
                    break;
                default:
                    // Any other mode value reaching the switch is rejected with an exception.
                    throw new ArgumentOutOfRangeException(nameof(bundleMode));
            }
            // Trim drops the trailing line break left by AppendLine.
            return sb.ToString().Trim();
        }
    }
}
