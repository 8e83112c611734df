namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Macros
{
    using System;
    using System.Text.RegularExpressions;
    using LegacyRuntimeBase.Logging;
    using LegacyRuntimeBase.Model;
    using LegacyRuntimeBase.Sys;
    using LegacyRuntimeBusinessLogic.AppHost;
    using LegacyRuntimeBusinessLogic.Rendering.Contexts;
    using LegacyRuntimeBusinessLogic.Rendering.Core;
    using LegacyRuntimeBusinessLogic.Webbing.Assets.Files;
    using LegacyRuntimeBusinessLogic.Webbing.Assets.Forms;
    using LegacyRuntimeBusinessLogic.Webbing.Assets.Images;
    using LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
    using LegacyRuntimeBusinessLogic.Webbing.Pages;
    using Ralvenor.VoyagerLibrary.Common;
    using Ralvenor.VoyagerLibrary.Data.Caching;
    using Ralvenor.VoyagerLibrary.Tools;
    using ZetaLongPaths;

    public class RenderObjectIDMacros : RenderMacrosBase
    {
        #region Constants

        public const string OidPattern = @"\boid://(?:([^\./]+?)\.)?(\w+?)/([\w/$ÖÄÜöäüß\.\{\}\-]+)";

        /// <summary>
        /// Narrower patterns for a single object type, each with the ID in group 1; the asset
        /// category pattern accepts digits only.
        /// </summary>
        public const string OidImagePattern = @"\boid://image/([\w/$ÖÄÜöäüß\.\{\}\-]+)";

        public const string OidAssetCategoryPattern = @"\boid://assetcategory/([0-9]+)";

        public const string OidFilePattern = @"\boid://file/([\w/$ÖÄÜöäüß\.\{\}\-]+)";

        #endregion

        #region Fields

        private readonly IRuntimeBusinessLogicHost _host;

        private readonly Regex _rx = new Regex(OidPattern);

        #endregion

        #region Constructors

        public RenderObjectIDMacros(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context,
                                    IRenderingInputOutputContexts inputOutputContexts)
            : base(dispatcher, context, inputOutputContexts)
        {
            _host = host;
        }

        #endregion

        public static string CheckAddGeneratedOidRX(string oid)
        {
            if (!string.IsNullOrEmpty(oid))
            {
                if (!ProducerStringHelper.IsValidIdentifier(oid.Substring(oid.Length - 1)))
                {
                    if (!ConvertHelper.IsNumeric(oid.Substring(oid.Length - 1)))
                    {
                        return string.Empty;
                    }
                }
            }

            return "\\b(?!-)";
        }

        protected override string DoProcess(string textToProcess)
        {
            // An ordinal search skips the stop check and the regex when the text holds no
            // reference at all.
            if (textToProcess.IndexOf("oid://", StringComparison.Ordinal) >= 0)
            {
                // Check if the user has requested to stop the thread.
                Engine.Gui.CheckAsyncStopProcessing();

                // Matches come from the text before any replacement. Each replacement rewrites all
                // fitting occurrences at once, so a later duplicate match usually finds nothing
                // left.
                MatchCollection rxResultOid = this._rx.Matches(textToProcess);

                foreach (Match rxMatch in rxResultOid)
                {
                    // Stays null unless the match carries a project name, which decides between
                    // the two top-level branches below.
                    string optionalSymbolicProjectName = null;
                    string objectType2;
                    string objectID2;
                    var rxMatchGroups = ProducerStringHelper.GetEffectiveMatchGroups(rxMatch);
                    // A group count of 3 is treated as a reference without a project name and 4 as
                    // one with it; any other count throws.
                    if (rxMatchGroups.Count == 3)
                    {
                        objectType2 = rxMatchGroups[1].Value;
                        objectID2 = rxMatchGroups[2].Value;
                    }
                    else if (rxMatchGroups.Count == 4)
                    {
                        optionalSymbolicProjectName = rxMatchGroups[1].Value;
                        objectType2 = rxMatchGroups[2].Value;
                        objectID2 = rxMatchGroups[3].Value;
                    }
                    else
                    {
                        throw new Exception(String.Format(Properties.Resources.RenderObjectIDMacros_DoProcess_Group_count_of__0__is_unexpected_, rxMatchGroups.Count));
                    }

                    objectType2 = objectType2.ToLowerInvariant();
                    // Without a project name, five types are resolved against this web project; a
                    // reference of any other type falls through and stays in the text unchanged.
                    if (string.IsNullOrEmpty(optionalSymbolicProjectName))
                    {
                        if (objectType2 == "image")
                        {
                            // An unknown image ID logs a warning naming the ID, the template
                            // project title and the page's template file name, and the reference
                            // is then replaced by an empty string.
                            var imageAsset = WebProject.AssetManager.GetImageAssetByObjectID(objectID2);
                            string replacementUrl = null;
                            if (EmptyHelper.IsNullOrEmpty(imageAsset))
                            {
                                if (Log != null)
                                {
                                    Log.LogWarning(String.Format(Properties.Resources.Str_RenderObjectIDMacros_CannotReplaceImagelink,
                                                                 objectID2,
                                                                 TemplateProject.Settings.Title,
                                                                 ZlpPathHelper.GetFileNameFromFilePath(this.Page.TemplateFileName)));
                                }
                            }
                            else
                            {
                                // The URL points to the content-copy version of the image,
                                // relative to the current web page.
                                replacementUrl = WebImageAssetFileNameController.GetImageAssetRelativeVirtualFilePath(imageAsset, TemplateProject, ImageFileVersion.ContentCopy, WebPage);
                            }
                            // Each branch builds its pattern the same way, from the escaped match
                            // text followed by the boundary suffix.
                            string generateOidRX = StringHelper.EscapeRXPattern(rxMatch.Value) + CheckAddGeneratedOidRX(objectID2);
                            if (string.IsNullOrEmpty(replacementUrl))
                            {
                                replacementUrl = string.Empty;
                            }
                            // Regex.Replace rewrites every occurrence that fits the pattern, not
                            // only the current match.
                            textToProcess = Regex.Replace(textToProcess, generateOidRX, replacementUrl);
                        }
                        else if (objectType2 == "file")
                        {
                            string replacementUrl2 = null;
                            // File assets follow the image logic: a warning and an empty
                            // replacement when the asset is missing, otherwise a path relative to
                            // the current page that also uses the engine's store information.
                            var fileAsset = WebProject.AssetManager.GetFileAssetByObjectID(objectID2);
                            if (EmptyHelper.IsNullOrEmpty(fileAsset))
                            {
                                if (Log != null)
                                {
                                    Log.LogWarning(String.Format(Properties.Resources.Str_RenderObjectIDMacros_CannotReplaceFilelinkToTemplate,
                                                                 objectID2,
                                                                 TemplateProject.Settings.Title,
                                                                 ZlpPathHelper.GetFileNameFromFilePath(this.Page.TemplateFileName)));
                                }
                            }
                            else
                            {
                                replacementUrl2 = new WebFileAssetController(fileAsset).GetFileAssetRelativeVirtualFilePath(TemplateProject, WebPage, Engine.StoreInformation);
                            }
                            string generateOidRX2 = StringHelper.EscapeRXPattern(rxMatch.Value) + CheckAddGeneratedOidRX(objectID2);
                            if (string.IsNullOrEmpty(replacementUrl2))
                            {
                                replacementUrl2 = string.Empty;
                            }
                            textToProcess = Regex.Replace(textToProcess, generateOidRX2, replacementUrl2);
                        }
                        else if (objectType2 == "page")
                        {
                            // A missing page only logs; the URL is still requested with whatever
                            // page value came back, and an empty result becomes an empty
                            // replacement.
                            var page = WebProject.PageManager.GetPageByObjectID(objectID2);
                            if (EmptyHelper.IsNullOrEmpty(page))
                            {
                                if (Log != null)
                                {
                                    Log.LogWarning(String.Format(Properties.Resources.Str_RenderObjectIDMacros_PageWasNotFoundOrIsCurrentlyInactive,
                                                                 objectID2,
                                                                 TemplateProject.Settings.Title,
                                                                 ZlpPathHelper.GetFileNameFromFilePath(this.Page.TemplateFileName)));
                                }
                            }
                            string replacementUrl3 = WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(WebPage, page, TemplateProject, TemplateProject, Engine.StoreInformation, false);
                            if (string.IsNullOrEmpty(replacementUrl3))
                            {
                                replacementUrl3 = string.Empty;
                            }
                            else
                            {
                                // because this URL now can be in RSS feeds or e.g. Newsletter mails
                                // it may be necessary to make such URLs absolute
                                if (MakeAllRenderedUrlsAbsolute && page != null)
                                {
                                    // With MakeAllRenderedUrlsAbsolute set and a page found, the
                                    // relative URL is replaced by the site address with protocol
                                    // joined to the page's output file path.
                                    replacementUrl3 = ZlpPathHelper.CombineVirtual(WebProject.SettingsGeneral.WwwAddressWithProtocol,
                                                                                   WebProject.PageManager.GetVirtualRelativePageOutputFilePath(page, TemplateProject, true));
                                }
                                // check if replacement contains a macro
                                new RenderDispatcher(_host, this.Dispatcher, this.Context, this.InputOutputContexts, ref replacementUrl3);
                            }
                            // The nested dispatcher above may have emptied or nulled the URL,
                            // hence the second empty check before the replacement.
                            string generateOidRX3 = StringHelper.EscapeRXPattern(rxMatch.Value) + CheckAddGeneratedOidRX(objectID2);
                            if (string.IsNullOrEmpty(replacementUrl3))
                            {
                                replacementUrl3 = string.Empty;
                            }
                            textToProcess = Regex.Replace(textToProcess, generateOidRX3, replacementUrl3);
                        }
                        else if (objectType2 == "form")
                        {
                            string formHtml = null;
                            var formAsset = WebProject.AssetManager.GetFormAssetByObjectID(objectID2);
                            if (EmptyHelper.IsNullOrEmpty(formAsset))
                            {
                                if (Log != null)
                                {
                                    Log.LogWarning(String.Format(Properties.Resources.Str_RenderObjectIDMacros_CannotReplaceFormlinkTemplate,
                                                                 objectID2,
                                                                 TemplateProject.Settings.Title,
                                                                 ZlpPathHelper.GetFileNameFromFilePath(this.Page.TemplateFileName)));
                                }
                            }
                            else
                            {
                                // The form renderer receives this macro instance as well as the
                                // shared dispatcher and contexts; a missing form logs a warning
                                // and leaves an empty replacement.
                                var renderer = new FormAssetRenderer(_host, this, this.Dispatcher, this.Context, this.InputOutputContexts);
                                formHtml = renderer.RenderFormAsset(formAsset);
                            }
                            string generateOidRX4 = StringHelper.EscapeRXPattern(rxMatch.Value) + CheckAddGeneratedOidRX(objectID2);
                            if (string.IsNullOrEmpty(formHtml))
                            {
                                formHtml = string.Empty;
                            }
                            textToProcess = Regex.Replace(textToProcess, generateOidRX4, formHtml);
                        }
                        else if (objectType2 == "article")
                        {
                            // A fresh page is created first and becomes the link target only when
                            // the article item is missing or inactive; for a valid item it is
                            // replaced by the page that owns the item.
                            var articleOverviewPage = WebProject.PageManager.FactorNewPage();
                            var articleOverviewPageItem = WebProject.PageItemManager.GetPageItemByObjectID(objectID2);
                            // A missing or inactive item logs a warning, and the reference becomes
                            // the fresh page's URL, made absolute when required, or an empty
                            // string when no URL results.
                            if (EmptyHelper.IsNullOrEmpty(articleOverviewPageItem) || !WebPageItemManager.IsItemActive(articleOverviewPageItem))
                            {
                                if (Log != null)
                                {
                                    Log.LogWarning(String.Format(Properties.Resources.Str_RenderObjectIDMacros_ArticledatabaseWasNotFoundOrItIsCurrentlyInactive, objectID2,
                                                                 TemplateProject.Settings.Title,
                                                                 ZlpPathHelper.GetFileNameFromFilePath(this.Page.TemplateFileName)));
                                }
                                string generateOidRX5 = StringHelper.EscapeRXPattern(rxMatch.Value) + CheckAddGeneratedOidRX(objectID2);
                                string overviewPage = WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(WebPage, articleOverviewPage, TemplateProject, TemplateProject, Engine.StoreInformation, false);
                                if (string.IsNullOrEmpty(overviewPage))
                                {
                                    overviewPage = string.Empty;
                                }
                                else if (MakeAllRenderedUrlsAbsolute)
                                {
                                    overviewPage = ZlpPathHelper.CombineVirtual(WebProject.SettingsGeneral.WwwAddressWithProtocol,
                                                                                WebProject.PageManager.GetVirtualRelativePageOutputFilePath(articleOverviewPage, TemplateProject, true));
                                }
                                textToProcess = Regex.Replace(textToProcess, generateOidRX5, overviewPage);
                            }
                            else if (articleOverviewPageItem.Type == PageItemType.Article || articleOverviewPageItem.Type == PageItemType.Database)
                            {
                                // The target is the page that owns the item, looked up by its page
                                // ID with default cache usage.
                                articleOverviewPage = WebProject.PageManager.GetPageByID(articleOverviewPageItem.PageID, DataCacheUsage.Default);
                                string articleOverviewUrl = WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(WebPage, articleOverviewPage, TemplateProject, TemplateProject, Engine.StoreInformation, false);
                                if (MakeAllRenderedUrlsAbsolute && articleOverviewPage != null)
                                {
                                    articleOverviewUrl = ZlpPathHelper.CombineVirtual(WebProject.SettingsGeneral.WwwAddressWithProtocol,
                                                                                      WebProject.PageManager.GetVirtualRelativePageOutputFilePath(articleOverviewPage, TemplateProject, true));
                                }
                                if (!string.IsNullOrEmpty(articleOverviewUrl) && (articleOverviewUrl.IndexOf("oid://", StringComparison.Ordinal) == -1 || articleOverviewUrl.IndexOf("oid://page/", StringComparison.Ordinal) == 0))
                                {
                                    string anchor = RenderingHelper.MakeAnchor(articleOverviewPageItem);
                                    articleOverviewUrl += anchor;
                                }

                                string generateOidRX6 = StringHelper.EscapeRXPattern(rxMatch.Value) + CheckAddGeneratedOidRX(objectID2);
                                if (string.IsNullOrEmpty(articleOverviewUrl))
                                {
                                    articleOverviewUrl = string.Empty;
                                }
                                textToProcess = Regex.Replace(textToProcess, generateOidRX6, articleOverviewUrl);
                            }
                        }
                    }
                    else if (objectType2 == "page")
                    {
                        var page = WebProject.PageManager.GetPageByObjectID(objectID2);
                        // A missing page logs a warning but does not stop the template link lookup
                        // below.
                        if (EmptyHelper.IsNullOrEmpty(page))
                        {
                            if (Log != null)
                            {
                                Log.LogWarning(String.Format(Properties.Resources.Str_RenderObjectIDMacros_PageWasNotFoundOrIsCurrentlyInactive,
                                                             objectID2,
                                                             TemplateProject.Settings.Title,
                                                             ZlpPathHelper.GetFileNameFromFilePath(this.Page.TemplateFileName)));
                            }
                        }

                        string generateOidRX7 = StringHelper.EscapeRXPattern(rxMatch.Value) + CheckAddGeneratedOidRX(objectID2);

                        // The symbolic name selects a template link; when none exists a warning is
                        // logged and no replacement is made, so the reference stays in the text.
                        var templateLink = WebProject.SettingsTemplateLink.GetTemplateLinkBySymbolicName(optionalSymbolicProjectName);
                        if (templateLink == null)
                        {
                            if (Log != null)
                            {
                                Log.LogWarning(String.Format(Properties.Resources.Str_RenderObjectIDMacros_SymbolicNameWasNotFoundTemplate,
                                                             optionalSymbolicProjectName, objectType2, objectID2, optionalSymbolicProjectName,
                                                             TemplateProject.Settings.Title,
                                                             ZlpPathHelper.GetFileNameFromFilePath(this.Page.TemplateFileName)));
                            }
                        }
                        else
                        {
                            // The URL is computed with this template project as source and the
                            // linked project's template as target. Unlike the unqualified page
                            // branch, the result is not passed through a nested dispatcher.
                            string replacementUrl7 = WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(WebPage, page, TemplateProject, templateLink.GetTemplateProject(), Engine.StoreInformation, false);
                            if (string.IsNullOrEmpty(replacementUrl7))
                            {
                                replacementUrl7 = string.Empty;
                            }
                            else
                            {
                                // because this URL now can be in RSS feeds or e.g. Newsletter mails
                                // it may be necessary to make such URLs absolute
                                if (MakeAllRenderedUrlsAbsolute && page != null)
                                {
                                    // The absolute form uses this project's address and, like
                                    // the relative one, the linked project's template.
                                    replacementUrl7 = ZlpPathHelper.CombineVirtual(WebProject.SettingsGeneral.WwwAddressWithProtocol,
                                                                                   WebProject.PageManager.GetVirtualRelativePageOutputFilePath(page, templateLink.GetTemplateProject(), true));
                                }
                            }
                            // Every occurrence that fits the escaped reference plus its suffix is
                            // replaced, including an empty replacement when no URL resulted.
                            textToProcess = Regex.Replace(textToProcess, generateOidRX7, replacementUrl7);
                        }
                    }
                }
            }

            return textToProcess;
        }

        /// <summary>
        /// Nothing to prepare; the regex is created together with the instance.
        /// </summary>
        protected override void DoInitialize()
        {
        }
    }
}
