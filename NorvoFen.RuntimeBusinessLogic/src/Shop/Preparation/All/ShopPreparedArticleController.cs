/*
 * Builds the shop's prepared-article table, which holds the relative URL of each article that a
 * legal entity uses as a terms, revocation, shipment-costs or privacy page. PrepareAllArticles
 * points the controller at a caller-supplied SQLite file for the length of the run.
 * corePrepareAllArticles gathers the distinct article OIDs, turns each into a model through
 * PepareOneArticle and writes the list in one StoreAll call. DeleteAllByOids removes rows for
 * given OIDs on the same connection choice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Prepared;
using static NorvoFen.CommonInterfaces.CancelHelper;
using static MoreLinq.Extensions.ForEachExtension;
using System.Linq;
using JetBrains.Annotations;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using SQLiteNetExtensions.Extensions;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Preparation.All
{
    public sealed class ShopPreparedArticleController : LocalBaseController<ShopPreparedArticleModel>
    {
        #region Fields

        /// <summary>
        /// Database file to use in place of the default one; it is set only while
        /// PrepareAllArticles runs and is null otherwise.
        /// </summary>
        private FileInfo _alternativeDbFilePath;

        #endregion Fields

        #region Constructors

        public ShopPreparedArticleController([NotNull] ShopContext context)
            : base(context, true, false, true)
        {
        }

        #endregion Constructors

        #region Methods

        #region Bases

        /// <summary>
        /// While an alternative file is set and exists, rows go to that file; otherwise the base
        /// connection is used.
        /// </summary>
        protected override SQLiteConnectionWrapperLock GetDbConnection()
        {
            return _alternativeDbFilePath.SafeExists()
                ? new SQLiteConnectionWrapperLock(ShopLocalStorageController.CoreGetDbConnection(_alternativeDbFilePath))
                : base.GetDbConnection();
        }

        #endregion Bases

        public void PrepareAllArticles(FileInfo dbFilePath, [CanBeNull] Cancelable cancelable)
        {
            _alternativeDbFilePath = dbFilePath;
            try
            {
                corePrepareAllArticles(cancelable);
            }
            finally
            {
                // Clearing the path in finally means later calls, including those after a
                // cancellation exception, fall back to the default database.
                _alternativeDbFilePath = null;
            }
        }

        private void corePrepareAllArticles([CanBeNull] Cancelable cancelable)
        {
            // Case-insensitive set: two legal entities that name the same article as "AbC" and
            // "abc" produce a single entry and a single row.
            var oids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            new ShopLegalEntityController(Context).GetAll().ForEach(le =>
            {
                // An OID is collected only when it is detected as an article; page OIDs of other
                // object types are skipped here.
                if (le.AgbPageOid.DetectObjectType() == ObjectType.Article)
                {
                    oids.Add(le.AgbPageOid);
                }
                if (le.RevocationPageOid.DetectObjectType() == ObjectType.Article)
                {
                    oids.Add(le.RevocationPageOid);
                }
                if (le.ShipmentCostsPageOid.DetectObjectType() == ObjectType.Article)
                {
                    oids.Add(le.ShipmentCostsPageOid);
                }
                if (le.PrivacyPageOid.DetectObjectType() == ObjectType.Article)
                {
                    oids.Add(le.PrivacyPageOid);
                }
            });

            var toStore = new List<ShopPreparedArticleModel>();

            // Empty OIDs are dropped, and cancellation is checked before each article, so a cancel
            // stops the loop before anything is stored.
            oids.Where(oid => !string.IsNullOrEmpty(oid)).ForEach(oid =>
            {
                cancelable.CheckThrowCancel();
                var one = PepareOneArticle(Context, oid);
                if (one != null)
                {
                    toStore.Add(one);
                }
            });

            // Storing happens once, after every article has been prepared.
            StoreAll(toStore, true);
        }

        /// <summary>
        /// Returns null when the article cannot be found, so callers must skip null results.
        /// </summary>
        internal static ShopPreparedArticleModel PepareOneArticle(ShopContext context, string articleOid)
        {
            var article = context.Project.ArticleManager.GetArticleByIDLazy(articleOid);
            if (article == null) return null;
            // The URL is computed from a temporary in-memory root page to the article's page under
            // the project layout, so it is relative to the site root.
            var relUrlA = context.Project.PageManager.GetRelativeVirtualPageUrlFromTo(
                WebPageRootHelper.CreateInMemoryTemporaryRootPage(context.Project),
                article.Page,
                context.Project.GetLayout(),
                StoreInformation.All,
                false,
                false);

            // Editor placeholders from layout and inline editing are stripped so that only the
            // published URL is kept.
            var relUrlB = LayoutPreviewManager.RemoveLayoutEditingPlaceholders(true, relUrlA, false);
            var relUrlC = PreviewManager.RemoveInlineEditingPlaceholders(relUrlB, false);
            var anchor = RenderingHelper.MakeAnchor(article);

            // Example: a cleaned URL "a/b.html" plus the anchor from MakeAnchor gives the stored
            // RelativeUrl.
            var ret = new ShopPreparedArticleModel
            {
                ArticleOid = articleOid,
                RelativeUrl = relUrlC + anchor
            };
            return ret;
        }

        /// <summary>
        /// Deletes the rows whose ArticleOid equals one of the given OIDs using exact,
        /// case-sensitive string comparison.
        /// </summary>
        public void DeleteAllByOids(List<string> oids)
        {
            using (var connLock = GetDbConnection())
            {
                // Joins a transaction that the caller has already opened; it begins and commits
                // its own transaction only when none is active.
                bool preExist = connLock.Conn.IsInTransaction;
                if (!preExist)
                {
                    connLock.Conn.BeginTransaction();
                }

                // Every stored row is loaded and filtered in memory; a null Id is passed on as 0.
                var ids = connLock.Conn.GetAllWithChildren<ShopPreparedArticleModel>()
                    .Where(m => oids.Any(n => n == m.ArticleOid)).Select(m => (object)m.Id.GetValueOrDefault());
                connLock.Conn.DeleteAllIds<ShopPreparedArticleModel>(ids);
                CheckMarkDbAsDirty("Lösche DB-Models mit bestimmten Objekt-IDs vom Typ 'ShopPreparedArticleModel'.");
                if (!preExist)
                {
                    connLock.Conn.Commit();
                }
            }
        }

        #endregion Methods
    }
}
