/*
 * Refreshes the derived data for one shop category: the prepared entries for the category image
 * are deleted and rebuilt, and, unless WantRender is off, every language of the category is
 * rendered once per output flavor. Each flavor gets its own dummy rendering central and renderer,
 * but all renders share one dirty flag. That flag is checked once, after every render, to decide
 * whether the category language store is marked dirty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Prepared;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.All;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering.Categories;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single
{
    internal sealed class OneShopCategoryModelPreparer : OneShopModelPreparerBase<ShopCategoryModel>
    {
        #region properties

        /// <summary>
        /// Defaults to true. Setting it to false limits CorePrepare to the image step.
        /// </summary>
        public bool WantRender { get; set; } = true;

        #endregion

        #region instance

        #region constructors

        public OneShopCategoryModelPreparer(ShopContext context)
            : base(context)
        { }

        #endregion

        #endregion

        #region implement base

        protected override void CorePrepare(ShopCategoryModel model)
        {
            // This is a case-insensitive set, so the OID is kept at most once. It holds the image
            // OID only when that OID is detected as an image.
            var imageOids = new HashSet<string> (StringComparer.OrdinalIgnoreCase);
            if (WebHelper.DetectObjectType(model.ImageOid) == ObjectType.Image)
            {
                imageOids.Add(model.ImageOid);
            }

            // Deletion comes before preparation. If PrepareOneImage returns null for the OID, its
            // old prepared entries stay removed and nothing replaces them.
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

            if (WantRender)
            {
                var dirty = false;
                // With two flavors and three languages, Render runs six times, and every call
                // writes into the same dirty variable.
                foreach (var outputFlavor in OutputFlavor.All.AsArray())
                {
                    var dummyRenderingCentral = new MySimplyShopDummyRenderingCentral(Context, outputFlavor);

                    var categoryRenderer = new OneShopCategoryLanguageRenderer(dummyRenderingCentral, outputFlavor, Context);

                    model.Languages.ForEach(l => categoryRenderer.Render(l.ToSimpleLanguageModel(), ref dirty));
                }

                if (dirty)
                {
                    new ShopCategoryLanguageController(Context)
                        .CheckMarkDbAsDirty(
                            "CategoryLanguages rendered.");
                }
            }
        }

        #endregion
    }
}
