/*
 * Builds the prepared-page rows from the AgbPageOid, RevocationPageOid, ShipmentCostsPageOid and
 * PrivacyPageOid of every legal entity. Each referenced ID that is detected as a page gets one
 * row, holding a relative URL with the editing placeholders removed. PrepareAllPages points
 * GetDbConnection at a given database file while it runs and stores all rows with one StoreAll
 * call. DeleteAllByOids removes rows by page ID, either inside the caller's transaction or inside
 * one of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using MoreLinq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using SQLite;
using SQLiteNetExtensions.Extensions;
using ZetaShortPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Prepared;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Layouts;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Preparation.All
{
    public sealed class ShopPreparedPageController : LocalBaseController<ShopPreparedPageModel>
    {
        /// <summary>
        /// Non-null only during PrepareAllPages; otherwise the base connection is used.
        /// </summary>
        private FileInfo _alternativeDbFilePath;

        public ShopPreparedPageController(ShopContext context)
            : base(context, true, false, true)
        {
        }

        protected override SQLiteConnectionWrapperLock GetDbConnection()
        {
            if (_alternativeDbFilePath.SafeExists())
                return new SQLiteConnectionWrapperLock(ShopLocalStorageController.CoreGetDbConnection(_alternativeDbFilePath));
            else
                return base.GetDbConnection();
        }
        
        public void PrepareAllPages(FileInfo dbFilePath, Cancelable cancelable)
        {
            // While this is set, GetDbConnection opens dbFilePath; the finally block clears it
            // even when cancellation throws.
            this._alternativeDbFilePath = dbFilePath;
            try
            {
                corePrepareAllPages(cancelable);
            }
            finally
            {
                this._alternativeDbFilePath = null;
            }
		}

		private void corePrepareAllPages(Cancelable cancelable)
        {
            // The set is case-insensitive, so legal entities sharing one page, written in any
            // letter case, yield a single row.
            var oids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            new ShopLegalEntityController(Context).GetAll().ForEach(le =>
                {
                    // Only IDs detected as pages are added, and unlike the image IDs they are not
                    // trimmed.
                    if (WebHelper.DetectObjectType(le.AgbPageOid) == ObjectType.Page)
                        oids.Add(le.AgbPageOid);
                    if (WebHelper.DetectObjectType(le.RevocationPageOid) == ObjectType.Page)
                        oids.Add(le.RevocationPageOid);
                    if (WebHelper.DetectObjectType(le.ShipmentCostsPageOid) == ObjectType.Page)
                        oids.Add(le.ShipmentCostsPageOid);
                    if (WebHelper.DetectObjectType(le.PrivacyPageOid) == ObjectType.Page)
                        oids.Add(le.PrivacyPageOid);
                });

            var toStore = new List<ShopPreparedPageModel>();
            oids.Where(oid => !string.IsNullOrEmpty(oid)).ForEach(oid =>
                {
                    // Cancellation is checked before each page; because StoreAll runs only after
                    // the loop, a cancel stores nothing.
                    cancelable.CheckThrowCancel();
                    var content = PrepareOnePage(Context, oid);
                    if (content != null)
                        toStore.Add(content);
                });
            
            StoreAll(toStore, true);
        }

        /// <summary>
        /// Returns null when the page is not found; otherwise the URL is computed for the current
        /// layout, from a temporary in-memory root page to the page.
        /// </summary>
        internal static ShopPreparedPageModel PrepareOnePage(ShopContext context, string pageOid)
        {
            var webPage =
                context.Project.PageManager.GetPageByObjectIDLazy(pageOid);
            if (webPage == null)
                return null;

            string relativeUrlWorkingCopy = context.Project.PageManager.GetRelativeVirtualPageUrlFromTo(
                WebPageRootHelper.CreateInMemoryTemporaryRootPage(context.Project), webPage, context.Project.GetLayout(), StoreInformation.All, false, false);

            string checkedRelativeUrl = relativeUrlWorkingCopy;
            // Layout-editing placeholders and then inline-editing placeholders are removed from
            // the URL before it is stored.
            checkedRelativeUrl = LayoutPreviewManager.RemoveLayoutEditingPlaceholders(true, checkedRelativeUrl);
            checkedRelativeUrl = PreviewManager.RemoveInlineEditingPlaceholders(checkedRelativeUrl);

            return new ShopPreparedPageModel()
                {
                    PageOid = pageOid,
                    RelativeUrl = checkedRelativeUrl,
                };
        }

        /// <summary>
        /// Deletes rows whose PageOid exactly and case-sensitively matches an entry of oids,
        /// loading all rows and filtering them in memory. A row with a null Id is passed as 0, and
        /// a transaction is begun and committed here only when none is already active on the
        /// connection.
        /// </summary>
        public void DeleteAllByOids(List<string> oids)
        {
            using (var oConn = GetDbConnection())
            {
                var alreadyInTransaction = oConn.Conn.IsInTransaction;
                if (!alreadyInTransaction)
                    oConn.Conn.BeginTransaction();

                var toDelete =
                    oConn.Conn.GetAllWithChildren<ShopPreparedPageModel>()
                    .Where(m => oids.Any(n => n == m.PageOid)).Select(m => (object)m.Id.GetValueOrDefault());
                oConn.Conn.DeleteAllIds<ShopPreparedPageModel>(toDelete);
                CheckMarkDbAsDirty("Lösche DB-Models mit bestimmten Objekt-IDs vom Typ 'ShopPreparedPageModel'.");

                if (!alreadyInTransaction)
                    oConn.Conn.Commit();
            }
        }
    }
}
