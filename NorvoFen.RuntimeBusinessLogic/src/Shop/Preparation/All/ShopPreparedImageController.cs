/*
 * Builds the shop's prepared-image rows. It gathers image object IDs referenced by categories,
 * article images, article variants, option values and the invoice logo in the shop settings,
 * checks and trims each ID, and turns each image into one ShopPreparedImageModel per distinct
 * legal-entity language code. PrepareAllImages sets a database file that GetDbConnection opens for
 * the duration of the run, writes all rows with one StoreAll call, and then clears the file again.
 * PrepareOneImage and GetImageOidForPreparation are static, so they can also be used for a single
 * image. DeleteAllByOids removes stored rows by image ID.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using static MoreLinq.Extensions.ForEachExtension;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using SQLite;
using SQLiteNetExtensions.Extensions;
using ZetaShortPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Prepared;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Layouts;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Preparation.All
{
    public sealed class ShopPreparedImageController : LocalBaseController<ShopPreparedImageModel>
    {
        /// <summary>
        /// Non-null only inside PrepareAllImages; otherwise GetDbConnection falls back to the base
        /// connection.
        /// </summary>
        private FileInfo _alternativeDbFilePath;

        public ShopPreparedImageController(ShopContext context)
            : base(context, true, false, true)
        {
        }

        protected override SQLiteConnectionWrapperLock GetDbConnection()
        {
            // The alternative file is used only when it is set and SafeExists reports it present;
            // in every other case the base controller's connection is returned.
            if (_alternativeDbFilePath.SafeExists())
                return new SQLiteConnectionWrapperLock(ShopLocalStorageController.CoreGetDbConnection(_alternativeDbFilePath));
            else
                return base.GetDbConnection();
        }

        public void PrepareAllImages(FileInfo dbFilePath, Cancelable cancelable)
        {
            // While this is set, every connection this controller opens through GetDbConnection
            // goes to dbFilePath.
            this._alternativeDbFilePath = dbFilePath;
            try
            {
                corePrepareAllImages(cancelable);
            }
            finally
            {
                // Cleared in finally, so a cancellation exception or other failure still returns
                // later calls to the base connection.
                this._alternativeDbFilePath = null;
            }
		}

		private void corePrepareAllImages(Cancelable cancelable)
        {
            // The set is case-insensitive, so IDs that differ only in letter case are prepared
            // once, using the casing that was added first.
            var oids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            new ShopCategoryController(Context).GetAllCategoryImageOids().ForEach(oid => addImageOid(oids, oid));
            new ShopArticleImageController(Context).GetAllArticleImageOids().ForEach(oid => addImageOid(oids, oid));
            new ShopArticleVariantController(Context).GetAllVariantImageOids().ForEach(oid => addImageOid(oids, oid));
            // Option values pass through the same check as the other sources, so only values that
            // are detected as or resolve to an image ID are kept.
            new ShopOptionValueController(Context).GetAllOptionValueValues().ForEach(oid => addImageOid(oids, oid));
            var oSettings = new ShopSettingsController(Context).GetSettings(true);
            // The null-conditional keeps a missing core model from throwing; the resulting null is
            // then rejected by the check in addImageOid.
            addImageOid(oids, oSettings.CoreModel?.ShopInvoiceLogoImage);

            var toStore = new List<ShopPreparedImageModel>();
            oids.Where(oid => !string.IsNullOrEmpty(oid)).ForEach(oid =>
                {
                    // Cancellation is checked before each image; because StoreAll runs only after
                    // the loop, a cancel stores nothing.
                    cancelable.CheckThrowCancel();
                    var items = PrepareOneImage(Context, oid);
                    if (items != null)
                        toStore.AddRange(items);
                });

            StoreAll(toStore, true);
        }

        /// <summary>
        /// Returns null when the ID is rejected or no image asset is found. Otherwise it returns a
        /// list with one model per distinct language code, which is empty when no legal entity has
        /// a language code.
        /// </summary>
        internal static IEnumerable<ShopPreparedImageModel> PrepareOneImage(ShopContext context, string imageOid)
        {
            imageOid = GetImageOidForPreparation(context, imageOid);
            if (imageOid == null)
                return null;

            var imageAsset =
                context.Project.AssetManager.GetImageAssetByObjectIDLazy(imageOid);
            if (imageAsset == null)
                return null;

            // Both URLs are computed once per image relative to a temporary in-memory root page
            // and are shared by all language rows; only the alt text and the description vary per
            // language.
            var constRelativeUrlContentCopy =
              WebImageAssetFileNameController.GetImageAssetRelativeVirtualFilePath(
                imageAsset, context.Project.GetLayout(),
                ImageFileVersion.ContentCopy,
                WebPageRootHelper.CreateInMemoryTemporaryRootPage(context.Project));

            var constRelativeUrlWorkingCopy =
              WebImageAssetFileNameController.GetImageAssetRelativeVirtualFilePath(
                imageAsset, context.Project.GetLayout(),
                ImageFileVersion.WorkingCopy,
                WebPageRootHelper.CreateInMemoryTemporaryRootPage(context.Project));

            // Unique is the MD5 of the checked, trimmed ID, so it is identical across all language
            // rows of one image.
            var constUnique = CreateMD5(imageOid);

            // The language codes are cached in the context's in-memory cache under a fixed key, so
            // after the first image, later calls that share that cache skip reading the legal
            // entities.
            var allDistinctLanguageCodes = context.InMemCache.Get("ShopPreparedImageController.allDistinctLanguageCodes") as HashSet<string>;
            if (allDistinctLanguageCodes == null)
            {
                allDistinctLanguageCodes = new ShopLegalEntityController(context).GetAll()
                    .Where(le => !string.IsNullOrEmpty(le.LanguageCode))
                    .Select(le => le.LanguageCode)
                    .ToHashSet(StringComparer.OrdinalIgnoreCase);
                context.InMemCache.Set("ShopPreparedImageController.allDistinctLanguageCodes", allDistinctLanguageCodes);
            }

            return
                allDistinctLanguageCodes
                .Select(languageCode =>
                    new ShopPreparedImageModel()
                    {
                        ImageOid = imageOid,
                        RelativeUrlContentCopy = constRelativeUrlContentCopy,
                        RelativeUrlWorkingCopy = constRelativeUrlWorkingCopy,
                        Unique = constUnique,
                        LanguageCode = languageCode,
                        AltText = imageAsset.GetDynamicAltText(languageCode),
                        Description = imageAsset.GetDynamicDescription(languageCode),
                        RawContentFileName = imageAsset.GetFileName(ImageFileVersion.WorkingCopy),
                    })
                .ToList();
        }

        /// <summary>
        /// A null, empty or whitespace reference gives null; otherwise the reference is trimmed,
        /// e.g. " X " is checked as "X". An ID detected as an image is accepted directly, and one
        /// detected as any other known object type is rejected. An ID of unknown type is accepted
        /// only if the asset manager finds an image asset for it.
        /// </summary>
        internal static string GetImageOidForPreparation(ShopContext context, string imageOid)
        {
            if (string.IsNullOrWhiteSpace(imageOid))
                return null;

            var trimmedImageOid = imageOid.Trim();

            var detectedObjectType = WebHelper.DetectObjectType(trimmedImageOid);
            if (detectedObjectType == ObjectType.Image)
                return trimmedImageOid;

            if (detectedObjectType != ObjectType.Unknown)
                return null;

            if (context.Project.AssetManager.GetImageAssetByObjectIDLazy(trimmedImageOid) == null)
                return null;

            return trimmedImageOid;
        }

        private void addImageOid(HashSet<string> oids, string imageOid)
        {
            var checkedImageOid = GetImageOidForPreparation(Context, imageOid);
            if (!string.IsNullOrEmpty(checkedImageOid))
                oids.Add(checkedImageOid);
        }

        /// <summary>
        /// Hashes the ASCII bytes of the input and writes the 16 hash bytes as 32 lowercase hex
        /// digits, two per byte (byte 10 becomes "0a"). Null or empty input gives an empty string,
        /// and Encoding.ASCII turns any non-ASCII character into "?" before hashing.
        /// </summary>
        public static string CreateMD5(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;

            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                var sb = new StringBuilder();
                foreach (var item in hashBytes)
                {
                    sb.Append(item.ToString("x2"));
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Deletes stored rows whose ImageOid matches an entry of oids exactly and
        /// case-sensitively; all rows are loaded and filtered in memory.
        /// </summary>
        public void DeleteAllByOids(List<string> oids)
        {
            using (var oConn = GetDbConnection())
            {
                // A transaction the caller already opened on this connection is joined; this
                // method begins and commits its own only when none is active.
                var alreadyInTransaction = oConn.Conn.IsInTransaction;
                if (!alreadyInTransaction)
                    oConn.Conn.BeginTransaction();

                // A row whose Id is null is passed to the delete as 0.
                var toDelete =
                    oConn.Conn.GetAllWithChildren<ShopPreparedImageModel>()
                    .Where(m => oids.Any(n => n == m.ImageOid)).Select(m => (object)m.Id.GetValueOrDefault());
                oConn.Conn.DeleteAllIds<ShopPreparedImageModel>(toDelete);
                CheckMarkDbAsDirty("Lösche DB-Models mit bestimmten Objekt-IDs vom Typ 'ShopPreparedImageModel'.");

                if (!alreadyInTransaction)
                    oConn.Conn.Commit();
            }
        }
    }
}
