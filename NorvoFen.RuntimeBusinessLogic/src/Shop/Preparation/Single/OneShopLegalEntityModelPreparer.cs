/*
 * Rebuilds the prepared CMS content that one legal entity refers to. Each of the four page fields
 * may hold either a page OID or an article OID, so each field is routed by its detected object
 * type to the article step or the page step. The two attachment fields and the guarantee notice
 * field go to the file step. Every step follows the same pattern: collect OIDs in a
 * case-insensitive set, delete their prepared entries, prepare each one anew, and store whatever
 * was produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Prepared;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.All;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single
{
    internal sealed class OneShopLegalEntityModelPreparer : OneShopModelPreparerBase<ShopLegalEntityModel>
    {
        #region instance

        #region constructors

        public OneShopLegalEntityModelPreparer(ShopContext context)
            : base(context)
        {
        }

        #endregion

        #endregion

        #region implement base

        /// <summary>
        /// Runs articles, then files, then pages. Each step uses its own controller and its own OID
        /// set.
        /// </summary>
        protected override void CorePrepare(ShopLegalEntityModel model)
        {
            prepareCmsArticles(model);
            prepareCmsFiles(model);
            prepareCmsPages(model);
        }

        private void prepareCmsPages(ShopLegalEntityModel model)
        {
            // For example, if AgbPageOid and PrivacyPageOid hold the same page OID, differing only
            // in letter case, the set keeps one entry and the page is prepared once.
            var pageOids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // A field whose OID is detected as an article is skipped here and handled by
            // prepareCmsArticles instead.
            if (WebHelper.DetectObjectType(model.AgbPageOid) == ObjectType.Page)
            {
                pageOids.Add(model.AgbPageOid);
            }
            if (WebHelper.DetectObjectType(model.RevocationPageOid) == ObjectType.Page)
            {
                pageOids.Add(model.RevocationPageOid);
            }
            if (WebHelper.DetectObjectType(model.ShipmentCostsPageOid) == ObjectType.Page)
            {
                pageOids.Add(model.ShipmentCostsPageOid);
            }
            if (WebHelper.DetectObjectType(model.PrivacyPageOid) == ObjectType.Page)
            {
                pageOids.Add(model.PrivacyPageOid);
            }

            // Deletion comes first, so a page whose preparation returns null ends up with no
            // prepared entry at all rather than a stale one.
            new ShopPreparedPageController(Context).DeleteAllByOids(pageOids.ToList());

            var preparedPageModels = new List<ShopPreparedPageModel>();
            pageOids.Where(oid => !string.IsNullOrEmpty(oid))
                .ForEach(oid =>
                {
                    // A null result is dropped, so StoreAll receives only the pages that produced
                    // a model.
                    var prepPageModel = ShopPreparedPageController.PrepareOnePage(Context, oid);
                    if(prepPageModel != null)
                    {
                        preparedPageModels.Add(prepPageModel);
                    }
                });

            new ShopPreparedPageController(Context).StoreAll(preparedPageModels, false);
        }

        private void prepareCmsArticles(ShopLegalEntityModel model)
        {
            // Mirrors prepareCmsPages over the same four fields but keeps only OIDs detected as
            // articles, so each field lands in at most one of the two sets.
            var articleOids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (WebHelper.DetectObjectType(model.AgbPageOid) == ObjectType.Article)
            {
                articleOids.Add(model.AgbPageOid);
            }
            if (WebHelper.DetectObjectType(model.RevocationPageOid) == ObjectType.Article)
            {
                articleOids.Add(model.RevocationPageOid);
            }
            if (WebHelper.DetectObjectType(model.ShipmentCostsPageOid) == ObjectType.Article)
            {
                articleOids.Add(model.ShipmentCostsPageOid);
            }
            if (WebHelper.DetectObjectType(model.PrivacyPageOid) == ObjectType.Article)
            {
                articleOids.Add(model.PrivacyPageOid);
            }

            // Uses the same delete-then-rebuild order as for pages: an article that fails to
            // prepare is left with no prepared entry.
            new ShopPreparedArticleController(Context).DeleteAllByOids(articleOids.ToList());

            var preparedArticleModels = new List<ShopPreparedArticleModel>();
            articleOids.Where(oid => !string.IsNullOrEmpty(oid))
                        .ForEach(oid =>
                        {
                            var preparedArticleModel = ShopPreparedArticleController.PepareOneArticle(Context, oid);
                            if (preparedArticleModel != null)
                            {
                                preparedArticleModels.Add(preparedArticleModel);
                            }
                        });

            new ShopPreparedArticleController(Context).StoreAll(preparedArticleModels, false);
        }

        private void prepareCmsFiles(ShopLegalEntityModel model)
        {
            // Only the three file fields are checked here; the page fields are never routed to
            // this step.
            var fileOids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (WebHelper.DetectObjectType(model.EMailAttachment01FileOid) == ObjectType.File)
            {
                fileOids.Add(model.EMailAttachment01FileOid);
            }
            if (WebHelper.DetectObjectType(model.EMailAttachment02FileOid) == ObjectType.File)
            {
                fileOids.Add(model.EMailAttachment02FileOid);
            }
            if (WebHelper.DetectObjectType(model.LegalGuaranteeNoticeFileOid) == ObjectType.File)
            {
                fileOids.Add(model.LegalGuaranteeNoticeFileOid);
            }

            // If none of the three fields is detected as a file, the set is empty and StoreAll
            // receives an empty list.
            new ShopPreparedFileController(Context).DeleteAllByOids(fileOids.ToList());

            var preparedFileModels = new List<ShopPreparedFileModel>();
            fileOids.Where(oid => !string.IsNullOrEmpty(oid))
                   .ForEach(oid =>
                   {
                       // Each file OID yields at most one prepared model, unlike images, where
                       // PrepareOneImage returns a collection.
                       var preparedFileModel = ShopPreparedFileController.PrepareOneFile(Context, oid);
                       if (preparedFileModel != null)
                       {
                           preparedFileModels.Add(preparedFileModel);
                       }
                   });

            new ShopPreparedFileController(Context).StoreAll(preparedFileModels, false);
        }

        #endregion
    }
}
