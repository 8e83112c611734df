/*
 * Rebuilds shop-wide prepared data when the settings model is prepared. It handles the referenced
 * guarantee notice file, all option values and all texts, then the invoice logo image. The
 * optional rendering central is passed only to the option values step. The image step follows the
 * same delete, prepare and store sequence as the other single-model preparers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Prepared;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.All;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single
{
    internal sealed class OneShopSettingsModelPreparer: OneShopModelPreparerBase<ShopSettingsModel>
    {
        /// <summary>
        /// Null when the caller supplies none. It is stored unchanged and handed to
        /// ShopPreparedOptionValuesController.
        /// </summary>
        private readonly IRenderingCentral? _central;

        #region instance

        #region constructors

        public OneShopSettingsModelPreparer(ShopContext context, IRenderingCentral? central = null)
            : base(context)
        {
            _central = central;
        }

        #endregion

        #endregion

        #region implement base

        protected override void CorePrepare(ShopSettingsModel model)
        {
            new ShopPreparedFileController(Context).PrepareReferencedFiles(
                model.LegalGuaranteeNoticeFileOid);

            new ShopPreparedOptionValuesController(Context, _central).PrepareAllOptionValues(null, null);

            new ShopPreparedTextController(Context).PrepareAllTexts(null, null);

            var imageOids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // The logo is prepared only when its value is detected as an image OID; otherwise the
            // set stays empty.
            if (WebHelper.DetectObjectType(model.ShopInvoiceLogoImage) == ObjectType.Image)
            {
                imageOids.Add(model.ShopInvoiceLogoImage);
            }

            // Deletion comes before rebuilding. If the logo OID produces no models, its earlier
            // prepared images stay removed.
            new ShopPreparedImageController(Context).DeleteAllByOids(imageOids.ToList());

            var preparedImageModels = new List<ShopPreparedImageModel>();
            imageOids.Where(oid => !string.IsNullOrEmpty(oid))
                .ForEach(oid =>
                {
                    var models = ShopPreparedImageController.PrepareOneImage(Context, oid);
                    if (models != null)
                    {
                        preparedImageModels.AddRange(models);
                    }
                });

            new ShopPreparedImageController(Context).StoreAll(preparedImageModels, false);
        }

        #endregion
    }
}
