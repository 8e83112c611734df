/*
 * Builds a small HTML paragraph with an advertising link only when three conditions hold: the
 * license has the PoweredByLink feature, the area name equals a resource string, and the page
 * being rendered is the chosen ad page. The ad page is an active page whose object ID, name or
 * title, file name or folder name contains one of the resource imprint terms. Without such a page,
 * a page ID kept in the project's dynamic settings is used and renewed there when needed. The link
 * text and title are each picked at random from two ten-entry resource arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LicensingV12;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids
{
    internal sealed class FreewareVersionNoticeController
    {
        private readonly string _areaName;
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly RenderPage _page;
        private readonly WebProject _webProject;

        /// <summary>
        /// Reads page.WebProject at once, so page must not be null here.
        /// </summary>
        public FreewareVersionNoticeController(IRuntimeBusinessLogicHost host, string areaName, RenderPage page)
        {
            _host = host;
            _webProject = page.WebProject;
            _areaName = areaName;
            _page = page;
        }

        /// <summary>
        /// Returns null whenever a condition fails. Otherwise it returns markup where format slot 0
        /// is the link target, 1 the random text, 2 the random title and 3 a resource suffix after
        /// a dash.
        /// </summary>
        public string GetFreewareVersionAddCode()
        {
            if (!_host.LicenseManager.HasFeature(FeatureTypes.PoweredByLink))
            {
                return null;
            }
            string matchName = Resources.Str_RenderAreaGrid_AreaMatchName;
            if (matchName != _areaName)
            {
                return null;
            }

            // Advertisement should be displayed only on one single page
            if (!isPageSuitableForAdvertisingCode())
            {
                return null;
            }

            // Randomly generate a advertising link
            string text = RandomAdvertisingLinkTexts[RandomHelper.GetNextRandomNumber(0, RandomAdvertisingLinkTexts.Length)];
            string title = RandomAdvertisingLinkTitles[RandomHelper.GetNextRandomNumber(0, RandomAdvertisingLinkTitles.Length)];

            string ret = string.Format("<p class=\"norvofen\"><a title=\"{2}\" href=\"{0}\">{1}</a> - {3}</p>",
                "http://www.norvofen.com",
                text,
                title,
                Resources.RenderAreaGrid_freewareVersionAddCode_Created_with_the_Freeware_version);

            // Return
            return ret;
        }

        /// <summary>
        /// An imprint page, when found, decides alone, and the stored setting is neither read nor
        /// written.
        /// </summary>
        private bool isPageSuitableForAdvertisingCode()
        {
            if (_page == null)
            {
                return false;
            }

            var currentPage = _page.WebPage;
            if (currentPage == null)
            {
                return false;
            }

            // First, check imprint page
            var imprintPage = getImprintPage();
            if (imprintPage != null)
            {
                return imprintPage.ID == currentPage.ID;
            }

            // Legacy code if no imprint could be found
            int adPageId = ConvertHelper.ToInt32(_page.WebProject.SettingsDynamic["ad-page-id"]);
            // Keeps the stored value to tell later whether it changed and must be saved.
            int saveOldAdPage = adPageId;
            // A stored value of 0 lets the current page claim the ad slot.
            if (adPageId == 0)
            {
                adPageId = currentPage.ID;
            }

            // If the page does not exist anymore or is disabled
            // Renew ad page
            WebPage adPage = _page.WebPage.PageManager.GetPageByID(adPageId, DataCacheUsage.UseCache);
            // A stored page that no longer exists or is inactive also hands the slot to the
            // current page.
            if (adPage == null || !adPage.IsActive)
            {
                adPageId = currentPage.ID;
            }

            // Example: stored 0, current page 7, page 7 active. adPageId becomes 7, differs from
            // 0, is saved and flushed, and page 7 gets the ad. A later render of page 9 finds 7
            // active, saves nothing and returns false.
            if (adPageId != saveOldAdPage)
            {
                _page.WebProject.SettingsDynamic["ad-page-id"] = adPageId;
                _page.WebProject.SettingsDynamic.Flush();
            }

            // Advertisement only on the stored ad page
            return adPageId == currentPage.ID;
        }

        /// <summary>
        /// Returns the first active page, in GetAllPages order, that matches any imprint term; the
        /// resource string is lowercased and split on commas and semicolons.
        /// </summary>
        private WebPage getImprintPage()
        {
            var allPages = _webProject == null
                ? null
                : _webProject.PageManager.GetAllPages(PageRetrieveFilterMode.All);
            if (allPages == null || allPages.Count <= 0)
            {
                return null;
            }

            // Imprint strings are used to find a page, which may be used for advertising
            var imprints = Resources.SR_RenderAreaGrid_ImprintStrings
                .ToLowerInvariant()
                .Split(new[] { ',', ';' });

            // Find a page by name
            foreach (var page in allPages)
            {
                if (!page.IsActive)
                {
                    continue;
                }
                // By Object ID
                if (hasMatch(page.ObjectID, imprints))
                {
                    return page;
                }

                // Check for imprint
                if (hasMatch(page.NameOrTitle, imprints))
                {
                    return page;
                }
                if (hasMatch(page.FileName, imprints))
                {
                    return page;
                }
                if (hasMatch(page.FolderName, imprints))
                {
                    return page;
                }
            }

            return null;
        }

        /// <summary>
        /// A substring test after lowercasing and trimming both the text and each term, so a term
        /// matches anywhere inside an ID, title, file name or folder name.
        /// </summary>
        private static bool hasMatch(string text, ICollection<string> matches)
        {
            if (string.IsNullOrEmpty(text)
                || matches == null
                || matches.Count <= 0)
            {
                return false;
            }

            text = text.ToLowerInvariant().Trim();
            return matches.Select(match => match.ToLowerInvariant().Trim())
                .Any(m => text.Contains(m));
        }

        /// <summary>
        /// Indexed by a random number drawn with bounds 0 and the array length. Both arrays hold
        /// ten entries, and text and title are chosen independently.
        /// </summary>
        private static readonly string[] RandomAdvertisingLinkTexts =
        {
            Resources.Str_RenderAreaGrid_FreewareVersionAddCode1,
            Resources.Str_RenderAreaGrid_FreewareVersionAddCode2,
            Resources.Str_RenderAreaGrid_FreewareVersionAddCode3,
            Resources.Str_RenderAreaGrid_FreewareVersionAddCode4,
            Resources.Str_RenderAreaGrid_FreewareVersionAddCode5,
            Resources.Str_RenderAreaGrid_FreewareVersionAddCode6,
            Resources.Str_RenderAreaGrid_FreewareVersionAddCode7,
            Resources.Str_RenderAreaGrid_FreewareVersionAddCode8,
            Resources.Str_RenderAreaGrid_FreewareVersionAddCode9,
            Resources.Str_RenderAreaGrid_FreewareVersionAddCode10
        };

        private static readonly string[] RandomAdvertisingLinkTitles =
        {
            Resources.Str_RenderAreaGrid_FreewareVersionAddTitle1,
            Resources.Str_RenderAreaGrid_FreewareVersionAddTitle2,
            Resources.Str_RenderAreaGrid_FreewareVersionAddTitle3,
            Resources.Str_RenderAreaGrid_FreewareVersionAddTitle4,
            Resources.Str_RenderAreaGrid_FreewareVersionAddTitle5,
            Resources.Str_RenderAreaGrid_FreewareVersionAddTitle6,
            Resources.Str_RenderAreaGrid_FreewareVersionAddTitle7,
            Resources.Str_RenderAreaGrid_FreewareVersionAddTitle8,
            Resources.Str_RenderAreaGrid_FreewareVersionAddTitle9,
            Resources.Str_RenderAreaGrid_FreewareVersionAddTitle10,
        };
    }
}
