/*
 * Looks up, stores and deletes article variants on the shop's SQLite connection. Storing runs a
 * variant preparer after the row is saved. Deleting removes the row first and then queues removal
 * of the images the variant refers to as a thread pool work item.
 */
using MoreLinq;

using ZetaLongPaths;

using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single;
using System.Linq;
using SQLiteNetExtensions.Extensions;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers {

    //---------------------------------------------------------------------------------------------

    /// <summary>
    /// The article variant controller.
    /// </summary>
    public sealed class ShopArticleVariantController
        : LocalBaseController<ShopArticleVariantModel> {

        //-----------------------------------------------------------------------------------------

        /// <summary>
        /// Initializes a new instance of the <see cref="ShopArticleVariantController"/> class.
        /// </summary>
        /// <param name="context">
        /// The base shop context.
        /// </param>
        public ShopArticleVariantController(
            ShopContext context)
            : base(
                context: context,
                throwOnError: true,
                implicitConnectionCheck: true,
                closeDbConnection: true) {

        }

        /// <summary>
        /// Returns the variant with the given id, or null when there is none.
        /// </summary>
        public ShopArticleVariantModel GetArticleVariantById(
            int articleVariantId) {
            using (SQLiteConnectionWrapperLock dbCw = this.GetDbConnection()) {
                // Loads every variant with its children and filters in memory; RecursiveSelect
                // from the base controller decides how deep children are loaded.
                return dbCw.Conn.GetAllWithChildren<ShopArticleVariantModel>(recursive: this.RecursiveSelect)
                                .FirstOrDefault(b => b.Id.GetValueOrDefault() == articleVariantId);
            }
        }

        //-----------------------------------------------------------------------------------------

        public override void Store(ShopArticleVariantModel model) {
            // Save first, then prepare, so the preparer sees the stored model.
            base.Store(model);
            new OneShopArticleVariantModelPreparer(this.Context).Prepare(model);
        }

        //-----------------------------------------------------------------------------------------

        public override void Delete(ShopArticleVariantModel model) {
            // The row is removed before the image cleanup is queued.
            base.Delete(model);
            // Runs asynchronously and captures the model and the context's project, so Delete
            // returns before the images are deleted.
            ThreadPoolManager.Instance.QueueWorkItem("Lösche Bilder von Shop-Artikel-Variante nach dessen Löschen.", a => {
                ImageAssetDeletionHelper.DeleteReferedImages(this.Context.Project, model);
            });
        }
    }
}
