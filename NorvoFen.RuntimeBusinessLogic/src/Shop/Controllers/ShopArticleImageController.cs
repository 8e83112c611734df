/*
 * Looks up, stores and deletes article images through the shop's SQLite connection. Storing runs a
 * preparer on the saved model. Deleting logs the image's ids, removes the row and then queues
 * deletion of the referenced image files on the thread pool.
 */
using System.Linq;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single;
using SQLiteNetExtensions.Extensions;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers {

    //---------------------------------------------------------------------------------------------

    /// <summary>
    /// The article image controller.
    /// </summary>
    public sealed class ShopArticleImageController
        : LocalBaseController<ShopArticleImageModel> {

        //-----------------------------------------------------------------------------------------

        /// <summary>
        /// Initializes a new instance of the <see cref="ShopArticleImageController"/> class.
        /// </summary>
        /// <param name="context">
        /// The base shop context.
        /// </param>
        public ShopArticleImageController(
            ShopContext context)
            : base(
                context: context,
                throwOnError: true,
                implicitConnectionCheck: true,
                closeDbConnection: true) {

        }

        /// <summary>
        /// Returns the image with the given id, or null when there is none.
        /// </summary>
        public ShopArticleImageModel GetArticleImageById(
            int articleImageId) {
            using (SQLiteConnectionWrapperLock dbCw = this.GetDbConnection()) {
                // Loads every image with its children and filters in memory; an image whose Id is
                // null only matches id 0.
                return dbCw.Conn.GetAllWithChildren<ShopArticleImageModel>(recursive: this.RecursiveSelect)
                                .FirstOrDefault(b => b.Id.GetValueOrDefault() == articleImageId);
            }
        }

        //-----------------------------------------------------------------------------------------

        public override void Store(ShopArticleImageModel model) {
            // The preparer runs after the save, so it works on the stored model.
            base.Store(model);
            new OneShopArticleImageModelPreparer(this.Context).Prepare(model);
        }

        //-----------------------------------------------------------------------------------------

        public override void Delete(ShopArticleImageModel model) {
            // Logged before the delete, while the model still carries its id, article id and image
            // OID.
            LogCentral.Current.Info($"Lösche Shop-Artikel-Bild mit ID '{model.Id.GetValueOrDefault()}' für Artikel-ID '{model.ArticleId}', Bild-OID '{model.ImageOid}'.");
            base.Delete(model);
            // Image removal runs later on a work item, so Delete returns before the files are
            // gone.
            ThreadPoolManager.Instance.QueueWorkItem("Lösche Bilder von Shop-Artikel-Bild nach dessen Löschen.", a => {
                ImageAssetDeletionHelper.DeleteReferedImages(this.Context.Project, model);
            });
        }
    }
}
