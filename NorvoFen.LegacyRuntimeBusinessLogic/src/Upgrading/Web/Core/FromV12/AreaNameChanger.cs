/*
 * Rewrites area names across every page, whether active or inactive, dirty or clean. Names on page
 * items, paragraphs and paragraph columns are set to their beautified form when they match an area
 * of the page's primary template project, and other names are left unchanged. A record is stored
 * only when its name actually differs. Cancellation is checked for each page and for each record.
 */
using System;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
    public class AreaNameChanger
    {
        private readonly Cancelable _cancelable;
        private readonly WebProject _webProject;

        [DebuggerStepThrough]
        public AreaNameChanger(WebProject webProject, Cancelable cancelable)
        {
            _webProject = webProject;
            _cancelable = cancelable;
        }

        /// <summary>
        /// The full page list is loaded before any page is processed.
        /// </summary>
        public void ChangeAll()
        {
            var pages = _webProject.PageManager.GetAllPagesDeep(PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveDirtyMode.DirtyAndClean, LegacyRuntimeBusinessLogic.Rendering.Flavoring.StoreInformation.All);
            foreach (var page in pages)
            {
                CancelHelper.CheckThrowCancel(_cancelable);
                processPage(page);
            }
        }

        private void processPage(WebPage page)
        {
            // The area infos are loaded once per page and used by all three loops below.
            var areaInfos = _webProject.SettingsTemplateLink.PrimaryTemplateProject.GetAreaInfos(page);

            var pageItems = _webProject.PageManager.GetPageItems(page, PageRetrieveActiveMode.ActiveAndInactive);

            foreach (var pageItem in pageItems)
            {
                CancelHelper.CheckThrowCancel(_cancelable);
                string areaName = CheckChangeAreaName(areaInfos, pageItem.AreaName);
                // The plain != comparison is ordinal, so a change that differs only in letter case
                // is still stored.
                if (areaName != pageItem.AreaName)
                {
                    pageItem.AreaName = areaName;
                    pageItem.Store();
                }
            }

            var paragraphs = _webProject.ParagraphManager.GetParagraphsForPage(page.ID);
            foreach (var paragraph in paragraphs)
            {
                CancelHelper.CheckThrowCancel(_cancelable);
                string areaName = CheckChangeAreaName(areaInfos, paragraph.AreaName);
                if (areaName != paragraph.AreaName)
                {
                    paragraph.AreaName = areaName;
                    paragraph.Store();
                }
            }

            var paragraphColumns = _webProject.ParagraphManager.GetParagraphColumnsForPage(page.ID);
            foreach (var paragraphColumn in paragraphColumns)
            {
                CancelHelper.CheckThrowCancel(_cancelable);
                string areaName = CheckChangeAreaName(areaInfos, paragraphColumn.AreaName);
                if (areaName != paragraphColumn.AreaName)
                {
                    paragraphColumn.AreaName = areaName;
                    paragraphColumn.Store();
                }
            }
        }

        /// <summary>
        /// Two passes, all case-insensitive: first areaName against each Name, then areaName
        /// against NameIntelligent and the beautified name against Name and NameIntelligent. Every
        /// match returns the same beautified name, so the pass order only decides which check ends
        /// the search.
        /// </summary>
        private static string CheckChangeAreaName(WebPageAreaInfoCollection ais, string areaName)
        {
            string beautifiedAreaName = WebPageItem.BeautifyAreaName(areaName);

            foreach (var ai in ais.SortedValues)
            {
                if (string.Equals(areaName, ai.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return beautifiedAreaName;
                }
            }

            foreach (var ai in ais.SortedValues)
            {
                if (string.Equals(areaName, ai.NameIntelligent, StringComparison.InvariantCultureIgnoreCase))
                {
                    return beautifiedAreaName;
                }

                if (string.Equals(beautifiedAreaName, ai.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return beautifiedAreaName;
                }

                if (string.Equals(beautifiedAreaName, ai.NameIntelligent, StringComparison.InvariantCultureIgnoreCase))
                {
                    return beautifiedAreaName;
                }
            }

            // With no match the original string is returned, so the caller sees no difference and
            // stores nothing.
            return areaName;
        }
    }
}
