/*
 * Keeps a database of URL rewrite records per page current as pages are stored, published or
 * deleted, and can fill it once for an existing project. Both fill paths go through
 * UrlRewritingPageChangeController.NotifyPageStored. That method records a new URL only when it
 * differs from the page's newest record or the active state changed, so repeating it for an
 * unchanged page adds nothing. Records are treated oldest-first, with the last as the newest;
 * older records that were never live are dropped and the rest are pointed at the newest URL. Each
 * change stamps UrlRewrite.LastChangeDate, which the rendering generator reads when deciding on
 * regeneration.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting
{
    public sealed class UrlRewritingController
    {
        #region Fields

        private readonly WebProject _project;

        #endregion

        #region Setup

        public UrlRewritingController(WebProject project)
        {
            _project = project;
            Settings = new UrlRewritingSettings(project);
            Settings.Load();

        }
        #endregion

        #region Properties

        public UrlRewritingSettings Settings { get; }

        public WebProject Project
        {
            get { return _project; }
        }

        #endregion

        #region Methods


        /// <summary>
        /// Feeds every page, whatever its active or dirty state, through NotifyPageStored; pages
        /// already matching their newest record produce no new entry.
        /// </summary>
        public void CreateInitialRewriteRecords()
        {
            var pages = _project.PageManager.GetAllPagesDeep(PageActiveMode.All, PageDirtyMode.All, StoreInformation.All);
            var ctl = new UrlRewritingPageChangeController(_project);
            foreach (var page in pages)
            {
                ctl.NotifyPageStored(page);
            }

        }



        #endregion
    }

    public sealed class UrlRewritingInitialDBFiller
    {
        #region Fields.

        private WebProject _project;

        private const string settingsKey = "urlRewriteInitialDbFiller.everFilled";

        #endregion

        #region Setup

        public UrlRewritingInitialDBFiller(WebProject project)
        {
            _project = project;
        }

        #endregion

        #region P

        /// <summary>
        /// The setter flushes the dynamic settings at once so the done flag persists.
        /// </summary>
        private bool wasEverFilled
        {
            get
            {
                return ConvertHelper.ToBoolean(_project.SettingsDynamic[settingsKey]);
            }
            set
            {
                _project.SettingsDynamic[settingsKey] = value;
                _project.SettingsDynamic.Flush();
            }
        }

        public bool MustFill
        {
            get
            {
                // Filling needs a loaded project, active rewriting and a flag not yet set.
                return _project.IsLoaded && new UrlRewritingSettings(_project).IsActive && !wasEverFilled;
            }
        }

        #endregion

        #region Public

        public void CheckFill(Ralvenor.VoyagerLibrary.Common.IO.Cancelable cancelable)
        {
            if (MustFill)
            {
                coreFill(cancelable);
            }
        }

        private void coreFill(Ralvenor.VoyagerLibrary.Common.IO.Cancelable cancelable)
        {
            var upcc = new UrlRewritingPageChangeController(_project);
            foreach (int pageID in _project.PageManager.GetAllPageIDs(PageActiveMode.All, PageDirtyMode.All, StoreInformation.All))
            {
                // A cancel throws before the flag is set, so the next CheckFill walks all pages
                // again; pages already recorded are passed over by NotifyPageStored's change
                // check.
                NorvoFen.CommonInterfaces.CancelHelper.CheckThrowCancel(cancelable);
                var page = _project.PageManager.GetPageByID(pageID);
                upcc.NotifyPageStored(page);
            }

            wasEverFilled = true;
        }

        #endregion
    }

    public sealed class UrlRewritingPageChangeController
    {
        #region Fields.

        private readonly WebProject _project;
        private readonly UrlRewritingSettings _settings;

        #endregion

        #region Setup.

        public UrlRewritingPageChangeController(WebProject project)
        {
            _project = project;
            _settings = new UrlRewritingSettings(project);
            _settings.Load();
        }

        #endregion

        #region Helpers.

        private DateTime LastChangeDate
        {
            set
            {
                _project.SettingsDynamic["UrlRewrite.LastChangeDate"] = value;
            }
        }

        #endregion

        #region Methods.


        /// <summary>
        /// Marks the newest record as live so later moves keep it as a redirect source; with no
        /// records or inactive rewriting nothing happens.
        /// </summary>
        public void NotifyPagePublished(int pageID)
        {
            if (_settings.IsActive)
            {
                var mgr = new DB.PageRewriteDBManager(_project);
                var infos = mgr.GetAllRewritesForPage(pageID, DB.PageRewriteDBManager.PageByIDPublicMode.All);
                if (infos.Count > 0)
                {
                    var info = infos[infos.Count - 1];
                    info.WasLive = true;
                    info.Store();
                }
            }

        }


        /// <summary>
        /// Handled exactly like a publish: the newest record is marked live.
        /// </summary>
        public void NotifyPageDeletedOnServer(int pageID)
        {
            NotifyPagePublished(pageID);
        }

        /// <summary>
        /// Points every older record at the newest record's target URL, so old URLs redirect
        /// straight to the current one instead of through a chain.
        /// </summary>
        private void adjustInfos(int pageID)
        {
            var mgr = new DB.PageRewriteDBManager(_project);
            var infos = mgr.GetAllRewritesForPage(pageID, DB.PageRewriteDBManager.PageByIDPublicMode.All);

            if (infos.Count > 1)
            {
                var newest = infos[infos.Count - 1];



                for (int i = 0; i < infos.Count - 1; i++)
                {
                    var old = infos[i];
                    old.UrlNew = newest.UrlNew;
                    old.Store();
                }
            }
        }


        public void NotifyPageStored(WebPage page)
        {
            if (_settings.IsActive)
            {
                // Pages never published get no records, and a null page is ignored.
                if (page?.WasEverPublished() == true)
                {
                    var mgr = new DB.PageRewriteDBManager(_project);
                    var url = UrlRewriteHelper.GetPageUrl(page);
                    var latestInfo = mgr.GetNewestInfoForPage(page);
                    if (latestInfo == null || url != latestInfo.UrlNew || page.IsActive != latestInfo.PageActiveState)
                    {
                        if (page.IsActive)
                        {
                            removeOldSimilarInfos(mgr, page);
                            var infos = mgr.GetAllRewritesForPage(page.ID, DB.PageRewriteDBManager.PageByIDPublicMode.All);
                            // Example: a page stored at /a gets record R1 (new /a), and publishing
                            // makes R1 live. A move to /b adds R2 (old /a, new /b), and R1 now
                            // points to /b. Moving again to /c before publishing adds R3 (old /b,
                            // new /c); R2 is deleted as never live, and R1 now points to /c.
                            if (infos.Count > 0)
                            {
                                var info = infos[infos.Count - 1];
                                var added = mgr.FactorizeInfo();
                                added.PageID = page.ID;
                                added.PageActiveState = page.IsActive;
                                added.UrlOld = info.UrlNew;
                                added.UrlNew = UrlRewriteHelper.GetPageUrl(page);
                                added.Store();

                                // Only records loaded before the new one was stored are checked,
                                // so the new record survives even though it is not live yet.
                                foreach (var old in infos)
                                {
                                    if (!old.WasLive)
                                    {
                                        old.Delete();
                                    }
                                }

                                adjustInfos(page.ID);
                            }
                            else
                            {
                                var added = mgr.FactorizeInfo();
                                added.PageID = page.ID;
                                added.PageActiveState = page.IsActive;
                                added.UrlNew = UrlRewriteHelper.GetPageUrl(page);
                                added.Store();
                            }

                            // Feeds the rendering generator's check for changes made after the
                            // last build.
                            LastChangeDate = DateTime.Now;
                        }
                        else
                        {
                            // A page that has turned inactive loses all of its records.
                            NotifyPageDeleted(page);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes records of other pages found for this page's current URL in
        /// PageByUrlGetMode.Old; an empty URL or a null result skips this.
        /// </summary>
        private static void removeOldSimilarInfos(DB.PageRewriteDBManager mgr, WebPage page)
        {
            var url = UrlRewriteHelper.GetPageUrl(page);
            if (!string.IsNullOrEmpty(url))
            {
                var infos = mgr.GetRewritesByUrl(url, DB.PageRewriteDBManager.PageByUrlGetMode.Old);
                if (infos != null)
                {
                    foreach (var info in infos)
                    {
                        if (info.PageID != page.ID)
                        {
                            info.Delete();
                        }
                    }

                }
            }
        }

        public void NotifyPageDeleted(WebPage page)
        {
            if (_settings.IsActive)
            {
                var mgr = new DB.PageRewriteDBManager(_project);
                // Removes every record for the page, live or not, and then stamps the change date.
                mgr.DeleteAllRewritesForPage(page.ID);
                LastChangeDate = DateTime.Now;
            }
        }

        #endregion
    }
}
