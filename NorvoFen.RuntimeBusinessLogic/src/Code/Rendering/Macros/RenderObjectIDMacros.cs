using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets.Directors;
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using System;
using System.IO;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Tools;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Macros
{

    /// <summary>
    /// Renders several macros with OIDs
    /// </summary>
    public class RenderObjectIDMacros : RenderMacrosBase
    {
        public RenderObjectIDMacros(RenderDispatcher dispatcher, RenderingContext context) : base(dispatcher, context)
        {
        }

        #region class properties
        /// <summary>
        /// matches all OIDs (e.g. oid://image/xyz.jpg)
        /// </summary>
        public const string OID_PATTERN = @"\boid://(?:([^\./]+?)\.)?(\w+?)/([\w/$ÖÄÜöäüß\.\{\}\-]+)";
        /// <summary>
        /// matches all image OIDs (e.g. oid://image/xyz.jpg)
        /// </summary>
        public const string OID_IMAGE_PATTERN = @"\boid://image/([\w/$ÖÄÜöäüß\.\{\}\-]+)";
        /// <summary>
        /// matches all file OIDs (e.g. oid://file/xyz.jpg)
        /// </summary>
        public const string OID_FILE_PATTERN = @"\boid://file/([\w/$ÖÄÜöäüß\.\{\}\-]+)";
        /// <summary>
        /// Internal regex for RenderOIDs.
        /// </summary>
        private static readonly Regex _rx = new Regex(
            OID_PATTERN, RegexOptions.Compiled);
        /// <summary>
        /// Checks, whether the OID might have been generated befor so that we need a negative lookahead after the OID...
        /// </summary>
        public static string CheckAddGeneratedOidRX(string oid)
        {
            if (!string.IsNullOrEmpty(oid))
            {
                if (ProducerStringHelper.IsValidIdentifier(
                    oid.Substring(oid.Length - 1)) || ConvertHelper.IsNumeric(
                    oid.Substring(oid.Length - 1)))
                {
                    // Chosen when the single last character of the address passes
                    // ProducerStringHelper.IsValidIdentifier or ConvertHelper.IsNumeric on its
                    // own.
                    return @"\b(?!-)";
                }
                // Nothing is appended for any other last character. \b directly after a non-word
                // character such as } would require a word character to follow, so such a pattern
                // would not match before a space or at the end of the text.
                return string.Empty;
            }
            // A null or empty address still gets the full boundary tail.
            return @"\b(?!-)";
        }
        #endregion
        #region DoProcess (actual implementation, abstract override)
        /// <summary>
        /// Implements the actual rendering.
        /// </summary>
        protected override string DoProcess(string textToProcess)
        {
            // Replaces all OIDs (to files, to pages, to texts, to relatedTexts).
            if (textToProcess.IndexOf("oid://") >= 0)
            {
                Engine.Gui.CheckAsyncStopProcessing();
                // Matches are collected once from the text as it stands now. Each replacement
                // below rebuilds textToProcess, and later matches are used only for their Value. A
                // match whose text was already replaced through an earlier identical OID therefore
                // finds nothing left to replace.
                MatchCollection mc = _rx.Matches(textToProcess);
                foreach (Match m in mc)
                {
                    string symArea = null;
                    List<Group> groups = ProducerStringHelper.GetEffectiveMatchGroups(m);
                    string targetType;
                    string addr;
                    if (groups.Count == 3)
                    {
                        targetType = groups[1].Value;
                        addr = groups[2].Value;
                    }
                    else
                    {
                        symArea = groups[1].Value;
                        targetType = groups[2].Value;
                        addr = groups[3].Value;
                    }
                    targetType = targetType.ToLowerInvariant();
                    // Without a prefix, six type words are handled: image, file, text, page, form
                    // and article. Any other type word leaves the OID in the text unchanged.
                    if (string.IsNullOrEmpty(symArea))
                    {
                        if (targetType == "image")
                        {
                            // Image and file lookups take the address plus VersioningVersion. The
                            // relative path is then computed by a director against
                            // TemplateProject, WebPage and Engine.VersioningVersion.
                            WebImageAsset theImageAsset =
                                WebProject.AssetManager
                                .GetImageAssetByObjectID(
                                addr, VersioningVersion);

                            string referenceFileName = null;
                            // A missing image is only logged. referenceFileName stays null and is
                            // turned into an empty string below, so the OID is removed from the
                            // text.
                            if (theImageAsset.IsNullOrEmpty())
                            {
                                if (Log != null)
                                {
                                    Log.LogWarning(
                                        string.Format(
                                        Resources.Str_RenderObjectIDMacros_CannotReplaceImagelink,
                                        addr, TemplateProject.Settings.Title,
                                            Path.GetFileName(Page.TemplateFileName),
                                            Page.FrameFileName));
                                }
                            }
                            else
                            {
                                referenceFileName =
                                    new WebImageAssetDirector(theImageAsset)
                                    .GetImageAssetRelativeVirtualFilePath(
                                        TemplateProject, WebPage,
                                        Engine.VersioningVersion);
                            }
                            string pattern =
                                StringHelper.EscapeRXCharacters(
                                m.Value) + CheckAddGeneratedOidRX(addr);
                            if (string.IsNullOrEmpty(referenceFileName))
                            {
                                referenceFileName = string.Empty;
                            }
                            // Regex.Replace rewrites every occurrence of the pattern in the
                            // current text, not only the position where this match was found.
                            textToProcess =
                                Regex.Replace(textToProcess,
                                    pattern, referenceFileName);
                        }
                        else if (targetType == "file")
                        {
                            string referenceFileName = null;
                            WebFileAsset theFileAsset =
                                WebProject.AssetManager.GetFileAssetByObjectID(
                                addr, VersioningVersion);
                            // File OIDs follow the same steps as images, using the file asset
                            // lookup, its own warning text and WebFileAssetDirector.
                            if (theFileAsset.IsNullOrEmpty())
                            {
                                if (Log != null)
                                {
                                    Log.LogWarning(
                                        string.Format(
                                        Resources.Str_RenderObjectIDMacros_CannotReplaceFilelinkToTemplate,
                                        addr, TemplateProject.Settings.Title,
                                            Path.GetFileName(Page.TemplateFileName),
                                            Page.FrameFileName));
                                }
                            }
                            else
                            {
                                referenceFileName =
                                    new WebFileAssetDirector(theFileAsset)
                                    .GetFileAssetRelativeVirtualFilePath(
                                        TemplateProject, WebPage,
                                        Engine.VersioningVersion);
                            }
                            string pattern =
                                StringHelper.EscapeRXCharacters(
                                m.Value) + CheckAddGeneratedOidRX(addr);
                            if (string.IsNullOrEmpty(referenceFileName))
                            {
                                referenceFileName = string.Empty;
                            }
                            textToProcess =
                                Regex.Replace(textToProcess, pattern,
                                    referenceFileName);
                        }
                        else if (targetType == "text")
                        {
                            // Text assets are looked up by address alone, without any versioning
                            // version.
                            WebTextAsset theText =
                                WebProject.AssetManager.GetTextAssetByObjectID(addr);
                            if (theText.IsNullOrEmpty())
                            {
                                if (Log != null)
                                {
                                    Log.LogWarning(
                                        string.Format(
                                        Resources.Str_RenderObjectIDMacros_CannotReplaceTextlinkTemplate,
                                        addr, TemplateProject.Settings.Title,
                                            Path.GetFileName(Page.TemplateFileName),
                                            Page.FrameFileName));
                                }
                            }
                            else
                            {
                                // The asset's content is rendered by a nested RenderDispatcher
                                // through a ref copy, and the result is written back to
                                // theText.Content. The asset object itself therefore holds the
                                // rendered text afterwards.
                                string copyContent = theText.Content;

                                new RenderDispatcher(Dispatcher, Context, ref copyContent);
                                theText.Content = copyContent;
                            }
                            string pattern =
                                StringHelper.EscapeRXCharacters(
                                m.Value) + CheckAddGeneratedOidRX(addr);
                            // theText is checked again because the warning branch above falls
                            // through to this point with a missing asset, which then yields an
                            // empty replacement.
                            string textContent = theText.IsNullOrEmpty() ? null : theText.Content;
                            if (string.IsNullOrEmpty(textContent))
                            {
                                textContent = string.Empty;
                            }
                            textToProcess =
                                Regex.Replace(textToProcess, pattern,
                                textContent);
                        }
                        else if (targetType == "page")
                        {
                            // A missing page is logged but not skipped: thePage is handed on, as
                            // it is, to the URL computation below.
                            WebPage thePage = WebProject.PageManager.GetPageByObjectID(
                                addr);
                            if (thePage.IsNullOrEmpty())
                            {
                                if (Log != null)
                                {
                                    Log.LogWarning(
                                        string.Format(
                                        Resources.Str_RenderObjectIDMacros_PageWasNotFoundOrIsCurrentlyInactive,
                                        addr, TemplateProject.Settings.Title,
                                            Path.GetFileName(Page.TemplateFileName),
                                            Page.FrameFileName));
                                }
                            }
                            // Source and target template project are the same here, whereas the
                            // prefixed branch further down uses the linked template's project as
                            // target.
                            string content =
                                        WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(
                                        WebPage, thePage,
                                        TemplateProject, TemplateProject,
                                        Engine.VersioningVersion);
                            if (string.IsNullOrEmpty(content))
                            {
                                content = string.Empty;
                            }
                            else
                            {
                                // When MakeAllRenderedUrlsAbsolute is set,
                                // PathHelper.CombineVirtual prefixes the relative URL with the
                                // site address including its protocol.
                                if (MakeAllRenderedUrlsAbsolute)
                                {
                                    content = PathHelper.CombineVirtual(
                                        WebProject.Settings.WwwAddressWithProtocol,
                                        content);
                                }
                                // The finished URL goes through a nested RenderDispatcher by ref,
                                // like text and include content; the prefixed page branch does not
                                // do this.
                                new RenderDispatcher(Dispatcher, Context, ref content);
                            }
                            string pattern =
                                StringHelper.EscapeRXCharacters(
                                m.Value) + CheckAddGeneratedOidRX(addr);
                            if (string.IsNullOrEmpty(content))
                            {
                                content = string.Empty;
                            }
                            textToProcess =
                                Regex.Replace(textToProcess, pattern,
                                content);
                        }
                        else if (targetType == "form")
                        {
                            string content = null;
                            WebFormAsset theForm =
                                WebProject.AssetManager.GetFormAssetByObjectID(addr);
                            if (theForm.IsNullOrEmpty())
                            {
                                if (Log != null)
                                {
                                    Log.LogWarning(
                                        string.Format(
                                        Resources.Str_RenderObjectIDMacros_CannotReplaceFormlinkTemplate,
                                        addr, TemplateProject.Settings.Title,
                                            Path.GetFileName(Page.TemplateFileName),
                                            Page.FrameFileName));
                                }
                            }
                            else
                            {
                                // A found form is rendered by FormAssetRenderer, which receives
                                // this macro renderer together with the dispatcher and context. A
                                // missing form leaves content null, which becomes an empty
                                // replacement.
                                FormAssetRenderer ffa =
                                    new FormAssetRenderer(this, Dispatcher, Context);
                                content = ffa.RenderFormAsset(theForm);
                            }
                            string pattern =
                                StringHelper.EscapeRXCharacters(
                                m.Value) + CheckAddGeneratedOidRX(addr);
                            if (string.IsNullOrEmpty(content))
                            {
                                content = string.Empty;
                            }
                            textToProcess =
                                Regex.Replace(textToProcess, pattern,
                                content);
                        }
                        else if (targetType == "article")
                        {
                            // A freshly factored page serves as the link target when the item
                            // cannot be used. In the WebIntegral or Database branch it is replaced
                            // by the page that holds the item.
                            WebPage thePage = WebProject.PageManager.FactorNewPage();

                            WebPageItem thePageItem = WebProject.PageItemManager.GetPageItemByObjectID(
                                addr, Engine.VersioningVersion);

                            // An item counts as unusable when the lookup finds nothing or
                            // IsItemActive rejects it for Engine.PageItemsGetReleaseKind. In that
                            // case the OID is replaced by the URL to the factored page rather than
                            // removed.
                            if (thePageItem.IsNullOrEmpty() ||
                                (!WebProject.PageItemManager.IsItemActive(
                                thePageItem, Engine.PageItemsGetReleaseKind)))
                            {
                                if (Log != null)
                                {
                                    Log.LogWarning(
                                        string.Format(
                                        Resources.Str_RenderObjectIDMacros_ArticledatabaseWasNotFoundOrItIsCurrentlyInactive,
                                        addr, TemplateProject.Settings.Title,
                                            Path.GetFileName(Page.TemplateFileName),
                                            Page.FrameFileName));
                                }

                                string pattern =
                                    StringHelper.EscapeRXCharacters(
                                    m.Value) + CheckAddGeneratedOidRX(addr);
                                string content = WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(
                                        WebPage, thePage,
                                        TemplateProject, TemplateProject,
                                        Engine.VersioningVersion);
                                if (string.IsNullOrEmpty(content))
                                {
                                    content = string.Empty;
                                }
                                else if (MakeAllRenderedUrlsAbsolute)
                                {
                                    content = PathHelper.CombineVirtual(
                                        WebProject.Settings.WwwAddressWithProtocol,
                                        content);
                                }
                                textToProcess =
                                Regex.Replace(textToProcess, pattern,
                                content);
                            }
                            else if ((thePageItem.Type == PageItemType.WebIntegral) ||
                                thePageItem.Type == PageItemType.Database)
                            {
                                // For WebIntegral and Database items, the link target is the page
                                // named by thePageItem.PageID. An active item of any other type
                                // matches neither branch, and its OID stays in the text.
                                thePage = WebProject.PageManager.GetPageByID(
                                    thePageItem.PageID);

                                string area;
                                // Inside a frame, the page URL is made absolute first, before
                                // CheckAddress combines it with the area's root file name. Outside
                                // a frame, the raw relative URL is passed and the absolute prefix
                                // is added only after the anchor, which is why the later step
                                // checks !Page.IsRenderingFrame.
                                if (Page.IsRenderingFrame)
                                {
                                    string rootURL =
                                        WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(
                                        WebPage, thePage,
                                        TemplateProject, TemplateProject,
                                        Engine.VersioningVersion);
                                    if (string.IsNullOrEmpty(rootURL))
                                    {
                                        rootURL = string.Empty;
                                    }
                                    else if (MakeAllRenderedUrlsAbsolute)
                                    {
                                        rootURL = PathHelper.CombineVirtual(
                                            WebProject.Settings.WwwAddressWithProtocol,
                                            rootURL);
                                    }
                                    WebPageAreaInfo rootArea =
                                        WebProject.PageItemManager.GetPageItemAreaInfo(
                                        thePageItem, TemplateProject);
                                    // A null area info gives an empty root file name, so
                                    // CheckAddress then works from the page URL alone.
                                    area = Page.CheckAddress(
                                        rootURL, rootArea != null ?
                                        rootArea.RootFileName : string.Empty, thePage);
                                }
                                else
                                {
                                    WebPageAreaInfo area0 =
                                        WebProject.PageItemManager.GetPageItemAreaInfo(
                                        thePageItem, TemplateProject);
                                    area = Page.CheckAddress(
                                        WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(
                                        WebPage, thePage,
                                        TemplateProject, TemplateProject,
                                        Engine.VersioningVersion),
                                        area0 != null ?
                                        area0.RootFileName : string.Empty, thePage);
                                }
                                if (area.IndexOf("oid://") == -1 ||
                                    area.IndexOf("oid://page/") == 0)
                                {
                                    string hashpart =
                                        string.Format("#a{0}", thePageItem.ID);
                                    area += hashpart;
                                }
                                string pattern =
                                    StringHelper.EscapeRXCharacters(
                                    m.Value) + CheckAddGeneratedOidRX(addr);
                                // The absolute prefix is applied here only outside frame
                                // rendering, because the frame branch has already applied it to
                                // rootURL before CheckAddress.
                                if (string.IsNullOrEmpty(area))
                                {
                                    area = string.Empty;
                                }
                                else if (MakeAllRenderedUrlsAbsolute && !Page.IsRenderingFrame)
                                {
                                    area = PathHelper.CombineVirtual(
                                        WebProject.Settings.WwwAddressWithProtocol,
                                        area);
                                }
                                textToProcess =
                                Regex.Replace(textToProcess, pattern,
                                area);
                            }
                        }
                    }
                    else
                    {
                        // With a symbolic prefix only the page type is handled; any other type
                        // word with a prefix leaves the OID unchanged.
                        if (targetType == "page")
                        {
                            WebPage thePage = WebProject.PageManager.GetPageByObjectID(
                                addr);

                            if (thePage.IsNullOrEmpty())
                            {
                                if (Log != null)
                                {
                                    Log.LogWarning(
                                        string.Format(
                                        Resources.Str_RenderObjectIDMacros_PageWasNotFoundOrIsCurrentlyInactive,
                                        addr, TemplateProject.Settings.Title,
                                            Path.GetFileName(Page.TemplateFileName),
                                            Page.FrameFileName));
                                }
                            }
                            string pattern =
                                StringHelper.EscapeRXCharacters(
                                m.Value) + CheckAddGeneratedOidRX(addr);
                            // The prefix is resolved to an active template link by its symbolic
                            // name, and that link's TemplateProject becomes the target project of
                            // the URL.
                            WebSettingsTemplateLink wwl = WebProject.Settings.GetTemplateLinkBySymbolicName(
                                symArea, PageRetrieveActiveMode.OnlyActive);
                            if (wwl == null)
                            {
                                if (Log != null)
                                {
                                    Log.LogWarning(
                                        string.Format(
                                        Resources.Str_RenderObjectIDMacros_SymbolicNameWasNotFoundTemplate,
                                        symArea, targetType, addr, symArea, TemplateProject.Settings.Title,
                                            Path.GetFileName(Page.TemplateFileName),
                                            Page.FrameFileName));
                                }
                                // When no such link is found, this match is skipped without any
                                // replacement, so unlike the unprefixed failures the OID stays in
                                // the output.
                                continue;
                            }
                            // Unlike the unprefixed page branch, this URL is not passed through a
                            // nested RenderDispatcher before it is inserted.
                            string content =
                                        WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(
                                        WebPage, thePage,
                                        TemplateProject, wwl.TemplateProject,
                                        Engine.VersioningVersion);
                            if (string.IsNullOrEmpty(content))
                            {
                                content = string.Empty;
                            }
                            else
                            {
                                if (MakeAllRenderedUrlsAbsolute)
                                {
                                    content = PathHelper.CombineVirtual(
                                        WebProject.Settings.WwwAddressWithProtocol,
                                        content);
                                }
                            }
                            textToProcess =
                                Regex.Replace(textToProcess, pattern,
                                content);
                        }
                    }
                }
            }
            return textToProcess;
        }
        #endregion
        /// <summary>
        /// can be overrided: Initializes the instance...
        /// </summary>
        protected override void DoInitialize()
        {
        }
    }
}
