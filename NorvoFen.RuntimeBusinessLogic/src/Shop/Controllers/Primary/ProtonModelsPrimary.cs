/*
 * A generic base controller stores, loads and deletes shop models of type T in the local SQLite
 * database through SQLite-Net Extensions, and a few sealed controllers apply it to the article
 * attribute models. Each operation gets a fresh connection lock from GetDbConnection and disposes
 * it when done. Store and delete go through StoreCore and DeleteCore, which can mark the local
 * database as dirty via ShopDirtyController when AutoMarkDbAsDirty is set. RecursiveSelect sets
 * how deep reads and stores follow child relations, and ProtectRecursive can change it for a
 * scope. The ForAutomation variants always recurse and skip the dirty marking.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.CommonInterfaces;
using SQLiteNetExtensions.Extensions;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary
{
    public abstract partial class LocalBaseController<T> where T : new()
    {
        /// <summary>
        /// Shared shop context, passed to the storage and dirty controllers on every call.
        /// </summary>
        protected ShopContext Context { get; }

        /// <summary>
        /// recursiveSelect is the default child depth for reads and writes, recursiveDelete for
        /// deletes, and autoMarkDbAsDirty gates every CheckMarkDbAsDirty call.
        /// </summary>
        protected LocalBaseController(ShopContext context, bool recursiveSelect, bool recursiveDelete, bool autoMarkDbAsDirty = true)
        {
            Context = context;
            RecursiveSelect = recursiveSelect;
            RecursiveDelete = recursiveDelete;
            AutoMarkDbAsDirty = autoMarkDbAsDirty;
        }

        /// <summary>
        /// Opens a transaction only when none is active, so nested calls join the outer one and
        /// only the outermost commits. If the action throws, nothing is committed, and a transaction
        /// opened here is rolled back.
        /// </summary>
        public void WrapInTransaction(Action action)
        {
            using (var conn = GetDbConnection())
            {
                var existingTransaction = conn.Conn.IsInTransaction;
                if (!existingTransaction)
                {
                    conn.Conn.BeginTransaction();
                }

                try
                {
                    // A null action commits an empty transaction when this call opened one.
                    action?.Invoke();
                }
                catch
                {
                    if (!existingTransaction)
                    {
                        conn.Conn.Rollback();
                    }
                    throw;
                }

                if (!existingTransaction)
                {
                    conn.Conn.Commit();
                }
            }
        }

        /// <summary>
        /// Virtual so a subclass can supply another connection; by default a new
        /// ShopLocalStorageController is built for every call.
        /// </summary>
        protected virtual SQLiteConnectionWrapperLock GetDbConnection()
        {
            return new ShopLocalStorageController(Context).GetDbConnection();
        }

        /// <summary>
        /// Uses the same join-or-open transaction pattern as WrapInTransaction, so the delete and
        /// the inserts either commit together or roll back together.
        /// </summary>
        public void StoreAll(IEnumerable<T> models, bool deleteAllBefore = false)
        {
            using (var locker = GetDbConnection())
            {
                var existingTransaction = locker.Conn.IsInTransaction;
                if (!existingTransaction)
                {
                    locker.Conn.BeginTransaction();
                }

                try
                {
                    if (deleteAllBefore)
                    {
                        // Rows are loaded through GetAll using the current RecursiveSelect, so
                        // recursive deletion can reach the children that were loaded with them.
                        locker.Conn.DeleteAll(GetAll(), RecursiveDelete);
                        CheckMarkDbAsDirty($@"Lösche alle DB-Models vom Typ „{typeof(T)}“.");
                    }
                    // InsertOrReplace overwrites rows that share a primary key. The dirty marks
                    // set above are recorded before the commit, and a rollback does not undo them.
                    locker.Conn.InsertOrReplaceAllWithChildren(models, RecursiveSelect);
                    CheckMarkDbAsDirty($@"Speichere alle DB-Models vom Typ „{typeof(T)}“.");
                }
                catch
                {
                    if (!existingTransaction)
                    {
                        locker.Conn.Rollback();
                    }
                    throw;
                }

                if (!existingTransaction)
                {
                    locker.Conn.Commit();
                }
            }
        }

        /// <summary>
        /// The child depth for the write comes from RecursiveSelect, so ProtectRecursive also
        /// changes how deep Store writes.
        /// </summary>
        public virtual void Store(T model)
        {
            StoreCore(model, RecursiveSelect, true);
        }

        /// <summary>
        /// Opens no transaction of its own, so it only joins one that is already active on the
        /// connection.
        /// </summary>
        protected void StoreCore(T model, bool recursiveSelect, bool markDbAsDirty)
        {
            using (var locker = GetDbConnection())
            {
                locker.Conn.InsertOrReplaceWithChildren(model, recursiveSelect);
                if (markDbAsDirty)
                {
                    CheckMarkDbAsDirty($@"Speichere DB-Model vom Typ „{typeof(T)}“.");
                }
            }
        }

        /// <summary>
        /// The setter is private, so only RecursiveProtector changes this value after construction.
        /// </summary>
        protected bool RecursiveSelect { get; private set; }
        protected bool RecursiveDelete { get; }

        private bool AutoMarkDbAsDirty { get; }

        /// <summary>
        /// With a null override the instance setting is used; for example, GetAll(false) loads
        /// without children even when RecursiveSelect is true. The load time is logged.
        /// </summary>
        public virtual T[] GetAll(bool? recursiveSelectOverride = null)
        {
            var sw = new Stopwatch();
            sw.Start();

            var useRecursiveSelect = recursiveSelectOverride ?? RecursiveSelect;
            using (var locker = GetDbConnection())
            {
                var result = locker.Conn.GetAllWithChildren<T>(null, useRecursiveSelect).ToArray();
                sw.Stop();
                LogAndTraceHelper.LogInfo($@"Lade alle {(useRecursiveSelect ? "rekursiv" : "nicht-rekursiv")} DB-Models vom Typ „{typeof(T)}“ in {sw.ElapsedMilliseconds:N0} ms.");
                return result;
            }
        }

        public virtual void Delete(T model, Cancelable cancelable = null)
        {
            DeleteCore(model, RecursiveDelete, true);
        }

        protected void DeleteCore(T model, bool recursiveDelete, bool markDbAsDirty)
        {
            using (var locker = GetDbConnection())
            {
                locker.Conn.Delete(model, recursiveDelete);
                if (markDbAsDirty)
                {
                    CheckMarkDbAsDirty($@"Lösche DB-Model vom Typ „{typeof(T)}“.");
                }
            }
        }

        /// <summary>
        /// Public so callers can record their own reason; does nothing when the controller was
        /// built with autoMarkDbAsDirty false.
        /// </summary>
        public void CheckMarkDbAsDirty(string reason)
        {
            if (AutoMarkDbAsDirty)
            {
                MarkDbAsDirty(reason);
            }
        }

        private void MarkDbAsDirty(string reason)
        {
            // Marks the LocalDatabase item dirty for all output flavors.
            new ShopDirtyController(Context, false).SetDirty(OutputFlavor.All, true, ShopDirtyItem.LocalDatabase,
                reason);
        }

        /// <summary>
        /// Use this in a using block. If RecursiveSelect is true, ProtectRecursive(false) sets it
        /// to false until the block disposes the protector, which restores true. Nested protectors
        /// only restore correctly when they are disposed in reverse order.
        /// </summary>
        protected IDisposable ProtectRecursive(bool setRecursiveTo)
        {
            return new RecursiveProtector(this, setRecursiveTo);
        }

        private sealed class RecursiveProtector : IDisposable
        {
            /// <summary>
            /// Guards against restoring twice when both Dispose and the finalizer run.
            /// </summary>
            private bool _disposedValue;

            private readonly LocalBaseController<T> _owner;
            private readonly bool _before;

            public RecursiveProtector(LocalBaseController<T> owner, bool setRecursiveSelectTo)
            {
                _before = owner.RecursiveSelect;
                owner.RecursiveSelect = setRecursiveSelectTo;
                _owner = owner;
            }

            private void doDispose()
            {
                if (!_disposedValue)
                {
                    _owner.RecursiveSelect = _before;
                    _disposedValue = true;
                }
            }

            /// <summary>
            /// Restores the value even if the protector is never disposed, but only whenever the
            /// garbage collector finalizes it.
            /// </summary>
            ~RecursiveProtector()
            {
                doDispose();
            }

            void IDisposable.Dispose()
            {
                doDispose();
                // After an explicit Dispose the restore is done, so the finalizer is not needed.
                System.GC.SuppressFinalize(this);
            }
        }
    }

    /// <summary>
    /// Reads, stores and deletes all recurse into children, and changes mark the database dirty.
    /// </summary>
    public sealed class ShopArticleAttributeController : LocalBaseController<ShopArticleAttributeModel>
    {
        public ShopArticleAttributeController(ShopContext context) : base(context, true, true, true)
        {
        }

        /// <summary>
        /// Always writes recursively whatever RecursiveSelect is, and never marks the database
        /// dirty.
        /// </summary>
        public void StoreForAutomation(ShopArticleAttributeModel model)
        {
            StoreCore(model, true, false);
        }

        public void DeleteForAutomation(ShopArticleAttributeModel model)
        {
            DeleteCore(model, true, false);
        }

        /// <summary>
        /// Loads every attribute with children and filters in memory. A model with a null Id counts
        /// as 0, so asking for id 0 can return such a model; null when nothing matches.
        /// </summary>
        public ShopArticleAttributeModel GetArticleAttributeById(int articleAttributeId)
        {
            using (var conn = GetDbConnection())
            {
                return conn.Conn.GetAllWithChildren<ShopArticleAttributeModel>(null, RecursiveSelect).FirstOrDefault(b => b.Id.GetValueOrDefault() == articleAttributeId);
            }
        }
    }

    public sealed class ShopArticleAttributeSetController : LocalBaseController<ShopArticleAttributeSetModel>
    {
        public ShopArticleAttributeSetController(ShopContext context) : base(context, true, true, true)
        {
        }

        public void StoreForAutomation(ShopArticleAttributeSetModel model)
        {
            StoreCore(model, true, false);
        }

        public void DeleteForAutomation(ShopArticleAttributeSetModel model)
        {
            DeleteCore(model, true, false);
        }

        /// <summary>
        /// Counts rows directly with SQL against the ArticleAttributeSets table, without loading
        /// any models.
        /// </summary>
        public int CountAllArticleAttributeSets()
        {
            using (var conn = GetDbConnection())
            {
                return conn.Conn.ExecuteScalar<int>("SELECT COUNT(*) FROM ArticleAttributeSets");
            }
        }

        /// <summary>
        /// Ids of zero or below return null without touching the database; other ids are read by
        /// primary key.
        /// </summary>
        public ShopArticleAttributeSetModel GetArticleAttributeSetById(int articleAttributeSetId)
        {
            if (articleAttributeSetId <= 0)
            {
                return null;
            }
            using (var locker = GetDbConnection())
            {
                return locker.Conn.GetWithChildren<ShopArticleAttributeSetModel>(articleAttributeSetId, RecursiveSelect);
            }
        }
    }

    public sealed class ShopArticleAttributeValueController : LocalBaseController<ShopArticleAttributeValueModel>
    {
        public ShopArticleAttributeValueController(ShopContext context) : base(context, true, true, true)
        {
        }

        public void StoreForAutomation(ShopArticleAttributeValueModel model)
        {
            StoreCore(model, true, false);
        }

        public void DeleteForAutomation(ShopArticleAttributeValueModel model)
        {
            DeleteCore(model, true, false);
        }

        /// <summary>
        /// Same in-memory lookup as for attributes: loads all values, a null Id matches 0, and the
        /// result is null if none match.
        /// </summary>
        public ShopArticleAttributeValueModel GetArticleAttributeValueById(int articleAttributeValueId)
        {
            using (var conn = GetDbConnection())
            {
                return conn.Conn.GetAllWithChildren<ShopArticleAttributeValueModel>(null, RecursiveSelect).FirstOrDefault(b => b.Id.GetValueOrDefault() == articleAttributeValueId);
            }
        }
    }

    public sealed class ShopArticleAttributeValueLanguageController : LocalBaseController<ShopArticleAttributeValueLanguageModel>
    {
        public ShopArticleAttributeValueLanguageController(ShopContext context) : base(context, true, true, true)
        {
        }

        /// <summary>
        /// Loads all language rows and filters by Id in memory; a null Id compares as 0.
        /// </summary>
        public ShopArticleAttributeValueLanguageModel GetArticleAttributeValueLanguageById(int articleAttributeValueLanguageId)
        {
            using (var conn = GetDbConnection())
            {
                return conn.Conn.GetAllWithChildren<ShopArticleAttributeValueLanguageModel>(null, RecursiveSelect).FirstOrDefault(b => b.Id.GetValueOrDefault() == articleAttributeValueLanguageId);
            }
        }
    }
}
