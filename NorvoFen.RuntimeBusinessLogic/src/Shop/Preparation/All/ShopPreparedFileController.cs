/*
 * Builds the shop's prepared-file table, which holds relative URLs of file assets used as
 * legal-entity e-mail attachments or referenced by guarantee documents. PrepareAllFiles sends
 * writes to a caller-supplied SQLite file while corePrepareAllFiles gathers distinct OIDs,
 * validates the guarantee documents, prepares each file and stores all of them in one call.
 * PrepareReferencedFiles refreshes a given set of files by deleting their rows and storing new
 * ones. PrepareOneFile is the shared step that turns one OID into a model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MoreLinq;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Prepared;
using static NorvoFen.CommonInterfaces.CancelHelper;
using System.Linq;
using JetBrains.Annotations;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using SQLiteNetExtensions.Extensions;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Preparation.All
{
    public sealed class ShopPreparedFileController : LocalBaseController<ShopPreparedFileModel>
    {
        #region Fields

        /// <summary>
        /// Alternative database file, set only during PrepareAllFiles and cleared afterwards.
        /// </summary>
        private FileInfo _alternativeDbFilePath;

        #endregion Fields

        #region Constructors

        public ShopPreparedFileController([NotNull] ShopContext context)
            : base(context, true, false, true)
        {
        }

        #endregion Constructors

        #region Methods

        #region Bases

        /// <summary>
        /// Uses the alternative file when it is set and exists, and the base connection otherwise.
        /// </summary>
        protected override SQLiteConnectionWrapperLock GetDbConnection()
        {
            return _alternativeDbFilePath.SafeExists()
                ? new SQLiteConnectionWrapperLock(ShopLocalStorageController.CoreGetDbConnection(_alternativeDbFilePath))
                : base.GetDbConnection();
        }

        #endregion Bases

        public void PrepareAllFiles(FileInfo dbFilePath, [CanBeNull] Cancelable cancelable)
        {
            _alternativeDbFilePath = dbFilePath;
            try
            {
                corePrepareAllFiles(cancelable);
            }
            finally
            {
                // Reset in finally so that an exception or cancellation cannot leave the
                // controller writing to the alternative file.
                _alternativeDbFilePath = null;
            }
        }

        private void corePrepareAllFiles([CanBeNull] Cancelable cancelable)
        {
            // The set ignores case, so OIDs that differ only in letter case collapse to one entry.
            var oids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            new ShopLegalEntityController(Context).GetAll().ForEach(le =>
            {
                // Only attachment OIDs detected as file objects are collected.
                if (le.EMailAttachment01FileOid.DetectObjectType() == ObjectType.File)
                {
                    oids.Add(le.EMailAttachment01FileOid);
                }
                if (le.EMailAttachment02FileOid.DetectObjectType() == ObjectType.File)
                {
                    oids.Add(le.EMailAttachment02FileOid);
                }
            });

            // Validation runs before the guarantee-document OIDs are merged in; if it throws,
            // nothing is stored.
            ShopGuaranteeDocuments.ValidateForPublishing(Context);
            oids.UnionWith(ShopGuaranteeDocuments.GetReferencedFileOids(Context));

            var toStore = new List<ShopPreparedFileModel>();

            // Cancellation is checked before each file, and empty OIDs are skipped.
            oids.Where(oid => !string.IsNullOrEmpty(oid)).ForEach(oid =>
            {
                cancelable.CheckThrowCancel();
                var one = PrepareOneFile(Context, oid);
                if (one != null)
                {
                    toStore.Add(one);
                }
            });

            StoreAll(toStore, true);
        }

        /// <summary>
        /// Null, empty and whitespace OIDs are dropped, the rest are normalized and de-duplicated
        /// ignoring case, then old rows are deleted before new models are stored.
        /// </summary>
        internal void PrepareReferencedFiles(params string[] fileOids)
        {
            var normalizedOids = fileOids
                .Where(oid => !string.IsNullOrWhiteSpace(oid))
                .Select(oid => ShopGuaranteeDocuments.NormalizeFileOid(oid))
                .Distinct(System.StringComparer.OrdinalIgnoreCase)
                .ToList();
            DeleteAllByOids(normalizedOids);
            // Files that cannot be found yield null and are filtered out, so their old rows stay
            // deleted and no new row replaces them.
            StoreAll(normalizedOids.Select(oid => PrepareOneFile(Context, oid)).Where(model => model != null).ToList(), false);
        }

        /// <summary>
        /// Returns null when no file asset exists for the OID.
        /// </summary>
        internal static ShopPreparedFileModel PrepareOneFile(ShopContext context, string fileOid)
        {
            var file = context.Project.AssetManager.GetFileAssetByObjectIDLazy(fileOid);
            if (file == null) return null;
            // The path is resolved relative to a temporary in-memory root page under the project
            // layout.
            var relUrl = new WebFileAssetController(file).GetFileAssetRelativeVirtualFilePath(
                context.Project.GetLayout(),
                WebPageRootHelper.CreateInMemoryTemporaryRootPage(context.Project));

            var ret = new ShopPreparedFileModel
            {
                FileOid = fileOid,
                RelativeUrl = relUrl,
                Unique = ShopPreparedImageController.CreateMD5(fileOid)
            };
            return ret;
        }

        /// <summary>
        /// Removes rows whose FileOid exactly equals one of the given OIDs, with case taken into
        /// account.
        /// </summary>
        public void DeleteAllByOids(List<string> oids)
        {
            using (var connLock = GetDbConnection())
            {
                // An open transaction from the caller is reused; otherwise this method begins one
                // and commits it.
                bool preExist = connLock.Conn.IsInTransaction;
                if (!preExist)
                {
                    connLock.Conn.BeginTransaction();
                }

                // All rows are read and matched in memory, and a missing Id becomes 0.
                var ids = connLock.Conn.GetAllWithChildren<ShopPreparedFileModel>()
                    .Where(m => oids.Any(n => n == m.FileOid)).Select(m => (object)m.Id.GetValueOrDefault());
                connLock.Conn.DeleteAllIds<ShopPreparedFileModel>(ids);
                CheckMarkDbAsDirty("Lösche DB-Models mit bestimmten Objekt-IDs vom Typ 'ShopPreparedFileModel'.");
                if (!preExist)
                {
                    connLock.Conn.Commit();
                }
            }
        }

        #endregion Methods
    }
}
