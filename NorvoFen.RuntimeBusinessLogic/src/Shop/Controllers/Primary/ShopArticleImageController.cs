/*
 * Keeps the article-image rows of the shop database in step with the image assets they point to.
 * Storing runs the base store and then prepares the single model. Deleting removes the row at once
 * and queues removal of the referenced images on the thread pool, so the call returns before those
 * images are gone. DeleteInvalidArticleImageReferences sends each row whose asset lookup fails
 * through that same Delete. GetAllArticleImageOids reads the distinct image OIDs straight from the
 * table.
 */
using System.Linq;
using System.Collections.Generic;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Optimized;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary
{
    public sealed class ShopArticleImageController : LocalBaseController<ShopArticleImageModel>
    {
        public ShopArticleImageController(ShopContext context) : base(context, true, true, true)
        {            
        }

        /// <summary>
        /// Bilder löschen, die in der Datenbank referenziert sind, aber die Bilder nicht als
        /// Assets existieren.
        /// </summary>
        public void DeleteInvalidArticleImageReferences(ShopArticleModel model, Cancelable cancelable)
        {
            // Keeps only the images whose asset lookup by ImageOid returns null. A null model or a
            // null Images list yields null here instead of a list, and the method then returns
            // early.
            List<ShopArticleImageModel> obsoleteImageModels = model?.Images?.Where(i => Context.Project.AssetManager.GetImageAssetByObjectIDLazy(i.ImageOid) == null)?.ToList();
            if(obsoleteImageModels == null) { return; }

            // Each row goes through the overridden Delete, so each one also logs and queues its
            // own image clean-up.
            obsoleteImageModels.ForEach(c => Delete(c, cancelable));
        }

        public override void Store(ShopArticleImageModel model)
        {
            base.Store(model);                
            // Runs only after base.Store has returned, so if storing throws, no preparation
            // happens.
            new OneShopArticleImageModelPreparer(Context).Prepare(model);            
        }

        public void StoreForAutomation(ShopArticleImageModel model)
        {
            StoreCore(model, true, false);
        }

        public override void Delete(ShopArticleImageModel model, Cancelable cancelable = null)
        {
            LogAndTraceHelper.LogInfo($"Lösche Shop-Artikel-Bild mit ID „{model.Id.GetValueOrDefault()}“ für Artikel-ID „{model.ArticleId}“, Bild-OID „{model.ImageOid}“.");

            // The row is deleted without the caller's cancelable; that cancelable is used only by
            // the queued image deletion below.
            base.Delete(model, null);

            // Lösche die referenzierten Bilder verzögert.
            ThreadPoolManager.Instance.QueueWorkItem("Lösche Bilder von Shop-Artikel-Bild nach dessen Löschen.", p =>
            {
                // Runs later on a pool thread with the captured model and cancelable, after Delete
                // has already returned.
                ImageAssetDeletionHelper.DeleteReferedImages(this.Context.Project, model, cancelable);
            });           
        }

        public void DeleteForAutomation(ShopArticleImageModel model)
        {
            DeleteCore(model, true, false);
        }

        public IEnumerable<string> GetAllArticleImageOids()
        {
            using(var conn = GetDbConnection())
            {
                // ToList runs inside the using block, so the query finishes before the connection
                // is disposed; null and empty OIDs are dropped.
                return conn.Conn.Query<ShopCategoryController.ImageOidModel>("SELECT DISTINCT(ImageOid) FROM ArticleImages")?.Select(i => i?.ImageOid).Where(i => !string.IsNullOrEmpty(i)).ToList();
            }
        }
    }
}
