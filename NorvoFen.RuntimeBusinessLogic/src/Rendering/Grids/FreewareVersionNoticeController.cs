/*
 * Produces the freeware notice paragraph for a rendered page. It does so only when the host's
 * license has the freeware feature, only for the grid area whose name equals a resource string,
 * and only on one chosen page per project. That page is the first active page whose ID, title,
 * file name or folder name contains one of the strings in SR_RenderAreaGrid_ImprintStrings.
 * Without such a page, a page ID remembered under "ad-page-id" in the project's dynamic settings
 * is used, and reset when needed. Link text and title are picked at random, independently, from
 * ten resource strings each. Every other case returns null.
 */
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.LicensingV12;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Grids
{
    internal sealed class FreewareVersionNoticeController
    {
        /// <summary>
        /// Compared with a resource string to pick the one area that receives the notice.
        /// </summary>
        private readonly string _areaName;

        private readonly IRuntimeBusinessLogicHost _host;

        private readonly RenderPage _page;

        private readonly WebProject _webProject;

        /// <summary>
        /// Filled once, when the type is initialized.
        /// </summary>
        private static readonly string[] RandomAdvertisingLinkTexts = new[]
                                                                          {
                                                                              Resources
                                                                                  .Str_RenderAreaGrid_FreewareVersionAddCode1,
                                                                              Resources
                                                                                  .Str_RenderAreaGrid_FreewareVersionAddCode2,
                                                                              Resources
                                                                                  .Str_RenderAreaGrid_FreewareVersionAddCode3,
                                                                              Resources
                                                                                  .Str_RenderAreaGrid_FreewareVersionAddCode4,
                                                                              Resources
                                                                                  .Str_RenderAreaGrid_FreewareVersionAddCode5,
                                                                              Resources
                                                                                  .Str_RenderAreaGrid_FreewareVersionAddCode6,
                                                                              Resources
                                                                                  .Str_RenderAreaGrid_FreewareVersionAddCode7,
                                                                              Resources
                                                                                  .Str_RenderAreaGrid_FreewareVersionAddCode8,
                                                                              Resources
                                                                                  .Str_RenderAreaGrid_FreewareVersionAddCode9,
                                                                              Resources
                                                                                  .Str_RenderAreaGrid_FreewareVersionAddCode10,
                                                                          };

        private static readonly string[] RandomAdvertisingLinkTitles = new[]
                                                                           {
                                                                               Resources
                                                                                   .Str_RenderAreaGrid_FreewareVersionAddTitle1,
                                                                               Resources
                                                                                   .Str_RenderAreaGrid_FreewareVersionAddTitle2,
                                                                               Resources
                                                                                   .Str_RenderAreaGrid_FreewareVersionAddTitle3,
                                                                               Resources
                                                                                   .Str_RenderAreaGrid_FreewareVersionAddTitle4,
                                                                               Resources
                                                                                   .Str_RenderAreaGrid_FreewareVersionAddTitle5,
                                                                               Resources
                                                                                   .Str_RenderAreaGrid_FreewareVersionAddTitle6,
                                                                               Resources
                                                                                   .Str_RenderAreaGrid_FreewareVersionAddTitle7,
                                                                               Resources
                                                                                   .Str_RenderAreaGrid_FreewareVersionAddTitle8,
                                                                               Resources
                                                                                   .Str_RenderAreaGrid_FreewareVersionAddTitle9,
                                                                               Resources
                                                                                   .Str_RenderAreaGrid_FreewareVersionAddTitle10,
                                                                           };

        public FreewareVersionNoticeController(IRuntimeBusinessLogicHost host, string areaName, RenderPage page)
        {
            _host = host;
            _webProject = page.WebProject;
            _areaName = areaName;
            _page = page;
        }

        public string GetFreewareVersionAddCode()
        {
            // The license check comes first, so non-freeware hosts never reach the page lookup or
            // its settings write.
            if (_host.LicenseManager.HasFeature(FeatureTypes.Freeware))
            {
                string matchName = Resources.Str_RenderAreaGrid_AreaMatchName;

                // The area name must equal the resource string exactly, using ordinal comparison.
                // The page check runs only after that.
                if (matchName == _areaName && isPageSuitableForAdvertisingCode())
                {
                    // The index comes from RandomHelper, with 0 and the array length as bounds.
                    string addLinkText = RandomAdvertisingLinkTexts[
                            RandomHelper.GetNextRandomNumber(0, RandomAdvertisingLinkTexts.Length)];

                    string addLinkTitle = RandomAdvertisingLinkTitles[
                            RandomHelper.GetNextRandomNumber(0, RandomAdvertisingLinkTitles.Length)];

                    // Placeholders: {0} link target, {1} link text, {2} title attribute, {3}
                    // resource text after the dash.
                    const string AddCode = @"<p class=""norvofen""><a title=""{2}"" href=""{0}"">{1}</a> - {3}</p>";
                    const string HomepageHref = "http://www.product-homepage.example";

                    return
                        string.Format(
                            AddCode,
                            HomepageHref,
                            addLinkText,
                            addLinkTitle,
                            Resources.RenderAreaGrid_freewareVersionAddCode_Created_with_the_Freeware_version
                            );
                }

                // Null when the area or page does not qualify.
                return null;
            }
            return null;
        }

        private bool isPageSuitableForAdvertisingCode()
        {
            // Without a page or its WebPage there is nothing to compare, so no notice is produced.
            if (_page == null)
            {
                return false;
            }

            if (_page.WebPage == null)
            {
                return false;
            }

            // An imprint page, when one exists, decides alone: the notice goes there, and the
            // stored ID is neither read nor updated.
            WebPage imprintPage = getImprintPage();
            if (imprintPage != null)
            {
                return imprintPage.ID == _page.WebPage.ID;
            }

            // Otherwise the remembered page is used. A stored value that converts to 0 means none
            // is remembered yet, and the current page claims the slot.
            int pageID = ConvertHelper.ToInt32(_page.WebProject.SettingsDynamic["ad-page-id"]);
            int origPageID = pageID;

            if (pageID == 0)
            {
                pageID = _page.WebPage.ID;
            }

            WebPage matchPage = _page.WebPage.PageManager.GetPageByID(pageID, DataCacheUsage.CacheClear);

            // If the remembered page no longer exists or is inactive, the current page takes over.
            if ((matchPage == null) || (matchPage.IsActive == false))
            {
                pageID = _page.WebPage.ID;
            }

            // The setting is written and flushed only when the ID changed. Example: with nothing
            // stored, rendering page 12 picks 12, saves it and returns true. A later render of
            // page 15 reads 12, finds page 12 active and returns false.
            if (pageID != origPageID)
            {
                _page.WebProject.SettingsDynamic["ad-page-id"] = pageID;
                _page.WebProject.SettingsDynamic.Flush();
            }

            return pageID == _page.WebPage.ID;
        }

        private WebPage getImprintPage()
        {
            // With no project, no pages or an empty page list there is no imprint page, and the
            // remembered-ID path is used.
            if (_webProject == null)
            {
                return null;
            }

            // Pages are scanned in the order the manager returns them, and the first active match
            // wins.
            var all = _webProject.PageManager.GetAllPages(PageRetrieveFilterMode.All);

            if (all == null || all.Count <= 0)
            {
                return null;
            }

            // The resource list is lowercased and split at commas and semicolons.
            var matchStrings = Resources.SR_RenderAreaGrid_ImprintStrings.ToLowerInvariant().Split(',', ';');

            foreach (WebPage page1 in all)
            {
                // Inactive pages are never chosen as the imprint page.
                if (page1.IsActive)
                {
                    // Fields are tried in this order: object ID, name or title, file name, folder
                    // name.
                    if (hasMatch(page1.ObjectID, matchStrings))
                    {
                        return page1;
                    }

                    if (hasMatch(page1.NameOrTitle, matchStrings))
                    {
                        return page1;
                    }

                    if (hasMatch(page1.FileName, matchStrings))
                    {
                        return page1;
                    }

                    if (hasMatch(page1.FolderName, matchStrings))
                    {
                        return page1;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A substring test after lowercasing and trimming both sides, so a title "Site Imprint "
        /// would match an entry "imprint". Null or empty text, or no entries, gives false.
        /// </summary>
        private static bool hasMatch(string text, ICollection<string> matches)
        {
            if (string.IsNullOrEmpty(text) || matches == null || matches.Count <= 0)
            {
                return false;
            }
            text = text.ToLowerInvariant().Trim();

            return matches.Select(match => match.ToLowerInvariant().Trim()).Any(m => text.Contains(m));
        }
    }
}
