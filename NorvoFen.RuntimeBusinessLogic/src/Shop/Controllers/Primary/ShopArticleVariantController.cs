/*
 * Manages article variants in the same way as article images. Lookups load all variants with their
 * children. Storing prepares the single model after the base store. Deleting removes the row, then
 * queues deletion of the variant's referenced images on the thread pool. GetAllVariantImageOids
 * collects the distinct image OIDs held by variant rows.
 */
using System.Linq;
using System.Collections.Generic;
using SQLiteNetExtensions.Extensions;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Optimized;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary
{
    public sealed class ShopArticleVariantController : LocalBaseController<ShopArticleVariantModel>
    {
        public ShopArticleVariantController(ShopContext context) : base(context, true, true, true)
        {            
        }        

        public ShopArticleVariantModel GetArticleVariantById(int articleVariantId)
        {
            using(var conn = GetDbConnection())
            {
                // All variants are loaded and filtered in memory. A null Id compares as 0, and no
                // match gives null.
                return conn.Conn.GetAllWithChildren<ShopArticleVariantModel>(recursive: RecursiveSelect).Where(b => b.Id.GetValueOrDefault() == articleVariantId).FirstOrDefault();
            }
        }

        public override void Store(ShopArticleVariantModel model)
        {
            base.Store(model);                
            // Runs only after the base store returns; an exception there skips preparation.
            new OneShopArticleVariantModelPreparer(Context).Prepare(model);            
        }

        public void StoreForAutomation(ShopArticleVariantModel model)
        {
            StoreCore(model, true, false);
        }

        public override void Delete(ShopArticleVariantModel model, Cancelable cancelable = null)
        {
            // The cancelable is passed both to the row deletion and to the later image deletion.
            base.Delete(model, cancelable);

            // Lösche die referenzierten Bilder verzögert.
            ThreadPoolManager.Instance.QueueWorkItem("Lösche Bilder von Shop-Artikel-Variante nach dessen Löschen.", p =>
            {
                // Runs on a pool thread after Delete has returned, using the captured model and
                // cancelable.
                ImageAssetDeletionHelper.DeleteReferedImages(this.Context.Project, model, cancelable);
            });            
        }

        public void DeleteForAutomation(ShopArticleVariantModel model)
        {
            DeleteCore(model, true, false);
        }

        public IEnumerable<string> GetAllVariantImageOids()
        {
            using(var conn = GetDbConnection())
            {
                // Falls back to an empty list when the connection or the query gives null. ToList
                // runs before the connection is disposed, and null or empty OIDs are dropped.
                return conn?.Conn?.Query<ShopCategoryController.ImageOidModel>("SELECT DISTINCT(ImageOid) FROM ArticleVariants")?.Select(i => i?.ImageOid).Where(i => !string.IsNullOrEmpty(i)).ToList() ?? new List<string>();
            }
        }
    }
}
