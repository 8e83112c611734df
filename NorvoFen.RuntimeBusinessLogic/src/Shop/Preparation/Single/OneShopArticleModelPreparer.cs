/*
 * Prepares an article model in three stages that share the base class's Context. First, the label
 * and terms file identifiers of the article and of each language go to PrepareReferencedFiles.
 * Second, the identifiers of the article's images go through the same delete, prepare and store
 * sequence used for a single article image. Third, when WantRender is true, every language is
 * rendered once for each output flavour, and one shared dirty flag decides whether the
 * article-language database is marked afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using MoreLinq;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Prepared;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.All;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single
{
    using ShopArticleModel = Models.Primary.ShopArticleModel;

    internal sealed class OneShopArticleModelPreparer : OneShopModelPreparerBase<ShopArticleModel>
    {
        //
        //  Properties
        //
        public bool WantRender
        {
            get;
            set;
        } = true;

        public OneShopArticleModelPreparer([NotNull] ShopContext context)
            : base(context)
        {
        }
        
        //
        //  Non-public
        //
        protected override void CorePrepare([NotNull] ShopArticleModel model)
        {
            var filePreparer = new ShopPreparedFileController(this.Context);
            // Nothing is filtered here, so null or empty identifiers reach PrepareReferencedFiles
            // as they are. With null Languages, only the article's own two identifiers are passed.
            var koids = new[] { model.GaranLabelFileOid, model.GaranTermsFileOid }.ToList();
            koids.AddRange((model.Languages ?? new List<Models.Primary.ShopArticleLanguageModel>()).SelectMany(l => new[] { l.LocalizedGaranLabelFileOid, l.LocalizedGaranTermsFileOid }));
            filePreparer.PrepareReferencedFiles(koids.ToArray());

            var oids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // A null Images list leaves the set empty. The set ignores letter case, so the same
            // image referenced by several entries is prepared once.
            model.Images?.ForEach(imageModel => {
                if (WebHelper.DetectObjectType(imageModel.ImageOid) == ObjectType.Image)
                {
                    oids.Add(imageModel.ImageOid);
                }

                return;
            });

            // The delete for the collected identifiers runs before any preparation or storing.
            new ShopPreparedImageController(this.Context).DeleteAllByOids(oids.ToList());

            var toStore = new List<ShopPreparedImageModel>();
            // Null or empty identifiers are skipped. Images for which PrepareOneImage returns null
            // add nothing.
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

            // WantRender starts as true, so rendering runs unless a caller sets it to false before
            // preparation.
            if (this.WantRender)
            {
                // The flag is passed by reference to every Render call across all flavours and
                // languages. After the loops, its final value alone decides whether the database
                // is marked. With no languages, it stays false.
                bool dirty = false;
                foreach (OutputFlavor outputFlavor in OutputFlavor.All.AsArray())
                {
                    // A new rendering central and renderer are built for each flavour. That one
                    // renderer then serves every language of the flavour.
                    MySimplyShopDummyRenderingCentral mySimplyShopDummyRenderingCentral = new MySimplyShopDummyRenderingCentral(this.Context, outputFlavor);
                    OneShopArticleLanguageRenderer renderer = new OneShopArticleLanguageRenderer(mySimplyShopDummyRenderingCentral, outputFlavor, this.Context);
                    model.Languages?.ForEach(l => {
                        renderer.Render(l.ToSimpleLanguageModel(), ref dirty);
                        return;
                    });
                }

                // The database is marked at most once per preparation, however many render calls
                // reported a change.
                if (dirty)
                {
                    new ShopArticleLanguageController(this.Context).CheckMarkDbAsDirty("ArticleLanguages rendered.");
                }
            }
        }
    }
}
