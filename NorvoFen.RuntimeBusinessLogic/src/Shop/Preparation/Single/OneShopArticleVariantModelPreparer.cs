/*
 * Prepares the stored assets of one article variant when the base class calls CorePrepare. It
 * first prepares the warranty label and terms files, both global and per language, and then the
 * variant's single image. The image's old prepared copies are deleted before new ones are built
 * from the OID and stored in one batch, so a failure between the two steps leaves the image
 * without prepared copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using MoreLinq;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.All;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single
{
    using ShopArticleVariantModel = Models.Primary.ShopArticleVariantModel;

    internal sealed class OneShopArticleVariantModelPreparer : OneShopModelPreparerBase<ShopArticleVariantModel>
    {
        public OneShopArticleVariantModelPreparer([NotNull] ShopContext context)
            : base(context)
        {
        }
        
        protected override void CorePrepare([NotNull] ShopArticleVariantModel model)
        {
            var filePreparer = new ShopPreparedFileController(this.Context);
            // The warranty files come first, so the referenced files are prepared before the
            // images are replaced.
            var koids = new[] { model.GaranLabelFileOid, model.GaranTermsFileOid }.ToList();
            // A null Languages list adds nothing, and each language adds two OIDs that may be
            // null; for example, two languages give six entries in all.
            koids.AddRange((model.Languages ?? new List<Models.Primary.ShopArticleVariantLanguageModel>()).SelectMany(l => new[] { l.LocalizedGaranLabelFileOid, l.LocalizedGaranTermsFileOid }));
            filePreparer.PrepareReferencedFiles(koids.ToArray());

            var oids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // A variant has one image; non-image OIDs are skipped, so only the deletion step runs,
            // with an empty list.
            if (WebHelper.DetectObjectType(model.ImageOid) == ObjectType.Image)
            {
                oids.Add(model.ImageOid);
            }

            new ShopPreparedImageController(this.Context).DeleteAllByOids(oids.ToList());

            var toStore = new List<Models.Prepared.ShopPreparedImageModel>();
            // Null or empty OIDs are dropped here, and a null result from PrepareOneImage adds
            // nothing to the batch.
            oids.Where(oid => !String.IsNullOrEmpty(oid)).ForEach(oid =>
            {
                var things = ShopPreparedImageController.PrepareOneImage(this.Context, oid);
                if (things != null)
                {
                    toStore.AddRange(things);
                }

                return;
            });
            new ShopPreparedImageController(this.Context).StoreAll(toStore, false);
        }
    }
}
