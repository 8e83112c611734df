/*
 * Generic base for controllers that keep one model type T in the local SQLite shop storage through
 * the SQLite-Net Extensions helpers. Each operation gets a connection wrapper from GetDbConnection
 * and disposes it when done. StoreAll and WrapInTransaction start a transaction only when none is
 * active, so nested calls join the outer one and only the outermost caller commits or rolls back.
 * Store, StoreAll and Delete flag the local database as dirty unless this was turned off in the
 * constructor. RecursiveSelect and RecursiveDelete decide whether related child objects are also
 * loaded, written or deleted, and ProtectRecursive changes RecursiveSelect for a limited scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;
using SQLiteNetExtensions.Extensions;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers
{
    public abstract class LocalBaseController<T> where T : new()
    {
        protected ShopContext Context { get; }

        /// <summary>
        /// When autoMarkDbAsDirty is false, writes no longer raise the dirty flag.
        /// </summary>
        protected LocalBaseController(ShopContext context, bool recursiveSelect, bool recursiveDelete, bool autoMarkDbAsDirty = true)
        {
            Context = context;
            RecursiveSelect = recursiveSelect;
            RecursiveDelete = recursiveDelete;
            AutoMarkDbAsDirty = autoMarkDbAsDirty;
        }

        public void WrapInTransaction(Action action)
        {
            using (var conn = GetDbConnection())
            {
                // Records whether an outer caller already holds a transaction. Only when it does
                // not does this call begin, commit and roll back, so a nested call never commits
                // the outer caller's work early.
                var wasActive = conn.Conn.IsInTransaction;
                if (!wasActive)
                {
                    conn.Conn.BeginTransaction();
                }

                try
                {
                    action?.Invoke();
                }
                catch
                {
                    if (!wasActive)
                    {
                        // The rollback is left to whoever opened the transaction, and rethrowing
                        // lets that outer owner see the failure and roll back itself.
                        conn.Conn.Rollback();
                    }
                    throw;
                }

                if (!wasActive)
                {
                    conn.Conn.Commit();
                }
            }
        }

        /// <summary>
        /// Virtual so that subclasses can supply another connection; each call builds a new
        /// ShopLocalStorageController for the context.
        /// </summary>
        protected virtual SQLiteConnectionWrapperLock GetDbConnection()
        {
            return new ShopLocalStorageController(Context).GetDbConnection();
        }

        public void StoreAll(IEnumerable<T> models, bool deleteAllBefore = false)
        {
            using (var conn = GetDbConnection())
            {
                var wasActive = conn.Conn.IsInTransaction;
                if (!wasActive)
                {
                    conn.Conn.BeginTransaction();
                }
                try
                {
                    if (deleteAllBefore)
                    {
                        // Removes every row currently returned by GetAll, using RecursiveDelete,
                        // inside the same transaction as the insert, so a failed insert also
                        // restores the deleted rows.
                        conn.Conn.DeleteAll(GetAll(), RecursiveDelete);
                        CheckMarkDbAsDirty($"Lösche alle DB-Models vom Typ '{typeof(T)}'.");
                    }
                    // The recursion flag passed here is RecursiveSelect, so child objects are
                    // written only when selection is recursive as well.
                    conn.Conn.InsertOrReplaceAllWithChildren(models, RecursiveSelect);
                    CheckMarkDbAsDirty($"Speichere alle DB-Models vom Typ '{typeof(T)}'.");
                }
                catch
                {
                    if (!wasActive)
                    {
                        conn.Conn.Rollback();
                    }
                    throw;
                }
                if (!wasActive)
                {
                    conn.Conn.Commit();
                }
            }
        }

        public virtual void Store(T model)
        {
            using (var conn = GetDbConnection())
            {
                conn.Conn.InsertOrReplaceWithChildren(model, RecursiveSelect);// update macht er der in den Tool-Methoden schon selbst intern, auch bei verbundenen Objekten
                CheckMarkDbAsDirty($"Speichere DB-Model vom Typ '{typeof(T)}'.");
            }
        }

        /// <summary>
        /// The setter is private so that only the nested RecursiveProtector can change this value
        /// at run time.
        /// </summary>
        protected internal bool RecursiveSelect { get; private set; }
        protected bool RecursiveDelete { get; }
        private bool AutoMarkDbAsDirty { get; }

        public virtual T[] GetAll()
        {
            using (var conn = GetDbConnection())
            {
                return conn.Conn.GetAllWithChildren<T>(recursive:RecursiveSelect).ToArray();
            }
        }

        public virtual void Delete(T model)
        {
            using (var conn = GetDbConnection())
            {
                conn.Conn.Delete(model, RecursiveDelete);
                CheckMarkDbAsDirty($"Lösche DB-Model vom Typ '{typeof(T)}'.");
            }
        }

        protected void CheckMarkDbAsDirty(string reason)
        {
            if(AutoMarkDbAsDirty)
            {
                MarkDbAsDirty(reason);
            }
        }

        private void MarkDbAsDirty(string reason)
        {
            // Marks the LocalDatabase item dirty for every output flavor, passing the reason text
            // along.
            new ShopDirtyController(Context, false).SetDirty(OutputFlavor.All, true, ShopDirtyItem.LocalDatabase, reason);
        }

        /// <summary>
        /// Saves the old RecursiveSelect value, applies the new one and restores the old one on
        /// Dispose or in the finalizer; _disposedValue makes sure the restore runs at most once.
        /// </summary>
        private sealed class RecursiveProtector : IDisposable
        {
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

            ~RecursiveProtector()
            {
                doDispose();
            }

            void IDisposable.Dispose()
            {
                doDispose();
                // After the value has been restored, the finalizer has nothing left to do.
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Meant for a using block; when scopes are nested, each one restores the value that was in
        /// place before it began.
        /// </summary>
        protected IDisposable ProtectRecursive(bool setRecursiveTo)
        {
            return new RecursiveProtector(this, setRecursiveTo);
        }
    }
}
