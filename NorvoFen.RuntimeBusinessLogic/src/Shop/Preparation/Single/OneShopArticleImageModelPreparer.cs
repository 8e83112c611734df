/*
 * Prepares the stored image data for a single article-image model, using the ShopContext held by
 * the base class. Its one image identifier enters a set only when DetectObjectType classifies it
 * as an image. That set goes to DeleteAllByOids, then to PrepareOneImage once per identifier, and
 * everything collected is handed to a single StoreAll call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using MoreLinq;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.All;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single
{
    internal sealed class OneShopArticleImageModelPreparer : OneShopModelPreparerBase<ShopArticleImageModel>
    {
        public OneShopArticleImageModelPreparer([NotNull] ShopContext context)
            : base(context)
        {
        }
        
        protected override void CorePrepare([NotNull] ShopArticleImageModel model)
        {
            // The set ignores letter case, so identifiers that differ only in case count once.
            // Here it ends up with zero or one entry.
            HashSet<string> oids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // If the identifier is not classified as an image, the set stays empty.
            // DeleteAllByOids then receives an empty list, and StoreAll an empty one.
            if (WebHelper.DetectObjectType(model.ImageOid) == ObjectType.Image)
            {
                oids.Add(model.ImageOid);
            }

            // The delete runs before any preparation, so the order is delete, prepare, store.
            new ShopPreparedImageController(this.Context).DeleteAllByOids(oids.ToList());

            List<Models.Prepared.ShopPreparedImageModel> toStore = new List<Models.Prepared.ShopPreparedImageModel>();
            // Null or empty identifiers are filtered out before preparation. A null result from
            // PrepareOneImage is skipped rather than added.
            oids.Where(oid => !String.IsNullOrEmpty(oid)).ForEach(oid =>
            {
                var things = ShopPreparedImageController.PrepareOneImage(this.Context, oid);
                if (things != null)
                {
                    toStore.AddRange(things);
                }

                return;
            });
            // All prepared items are stored in one call, with the false flag passed through as
            // written.
            new ShopPreparedImageController(this.Context).StoreAll(toStore, false);
        }
    }
}
