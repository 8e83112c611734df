using System;
using System.Collections.Generic;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.ArticleHeadlineConverter
{
    /// <summary>
    /// Sets the headline level on page items of the Standard area that have none yet; items that
    /// already carry a level are left as they are.
    /// </summary>
    internal sealed class ArticleHeadlineLevelChanger
    {
        #region methods

        public void ProcessArticles()
        {
            // NOTE: we need to know what headline level applies to local layout pages
            string hLevel = ArticleHeadlineLevelHelper.GetHLevel(this._project);

            var allWebPageItems = new List<Webbing.PageItems.Common.WebPageItem>();
            // Inactive items are included as well, so they get the same level if they are made
            // active later.
            var articles = this._project.PageItemManager.GetAllArticles(Webbing.PageItems.Common.PageItemRetrieveActiveMode.ActiveAndInactive);
            if (articles!=null)
            {
                allWebPageItems.AddRange(articles);
            }
            var databases = this._project.PageItemManager.GetAllDatabases(Webbing.PageItems.Common.PageItemRetrieveActiveMode.ActiveAndInactive);
            if (databases!=null)
            {
                allWebPageItems.AddRange(databases);
            }

            foreach (Webbing.PageItems.Common.WebPageItem webPageItem in allWebPageItems)
            {
                // Cancellation is checked once per item, so an item that is already stored stays
                // stored when the run stops partway.
                CancelHelper.CheckThrowCancel(this._cancelable);

                // The area name is matched ignoring case, so "standard" and "STANDARD" count the
                // same as "Standard".
                if (webPageItem!=null && !webPageItem.HasNameLevel && !string.IsNullOrEmpty(webPageItem.AreaNameIntelligent)
                    && string.Equals(webPageItem.AreaNameIntelligent, AreaName, StringComparison.InvariantCultureIgnoreCase))
                {
                    // NOTE: basicly, local layout pages are mapped to the Standard area
                    // and will now get the detected hLevel
                    webPageItem.NameLevel = hLevel;
                    // Stores each changed item at once, so the work is not one transaction and a
                    // cancel leaves some items changed and others not.
                    webPageItem.Store();
                }
            }
        }

        #endregion

        #region fields & consts

        // NOTE: representative for the Standard area == local layout pages
        private const string AreaName = "Standard";
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebProject _project;
        private readonly Ralvenor.VoyagerLibrary.Common.IO.Cancelable _cancelable;

        #endregion

        #region constructor

        [System.Diagnostics.DebuggerStepThrough]
        public ArticleHeadlineLevelChanger(IRuntimeBusinessLogicHost host, WebProject project, Cancelable cancelable)
        {
            this._host = host;
            this._project = project;
            this._cancelable = cancelable;
        }

        #endregion
    }
}
