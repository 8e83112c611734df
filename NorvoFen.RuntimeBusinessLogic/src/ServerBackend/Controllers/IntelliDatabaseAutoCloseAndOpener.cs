/*
 * Scope object that, once activated, pauses database cache scavenging for a project and wraps it
 * in a DatabaseAutoCloseAndOpener. It also closes all shop connection pools when the shop settings
 * want an online shop. Release happens through IDisposable, Finish or the finalizer. Each releases
 * the closer and then the pauser, and only the first of these calls has any effect.
 */
using System;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.Database;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers
{
    public sealed class IntelliDatabaseAutoCloseAndOpener : IDisposable
    {
        #region Fields (4)

        private readonly WebProject _project;

        private DBCacheScavengingPauser
                _pauser;

        private DatabaseAutoCloseAndOpener
                _closer;

        private bool disposedValue = false;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// With activateImmediately false, nothing is paused until CheckActivate is called.
        /// </summary>
        public IntelliDatabaseAutoCloseAndOpener(WebProject project, bool activateImmediately = false)
        {
            _project = project;

            if (activateImmediately)
                CheckActivate();
        }

        #endregion Constructors

        public void CheckActivate()
        {
            // Activation happens at most once. With a null project the object stays inactive, and
            // releasing it does nothing.
            if (_pauser != null || _project == null)
                return;

            // If the project has no context or caching environment, null is passed as the cache
            // manager.
            _pauser = new DBCacheScavengingPauser(true, _project.Context?.CachingEnvironment?.SqlCacheManager,
                    _project, false);

            _closer = new DatabaseAutoCloseAndOpener(_project);

            var shopContext = _project.CreateShopContext();

            var shopSettingsController = new ShopSettingsController(shopContext);

            if (shopSettingsController.WantOnlineShop)
            {
                // Pools closed here are not reopened on release.
                ShopConnectionPoolGuard.CloseAll();
            }
        }

        #region Methods (4)

        /// <summary>
        /// Each field is cleared before CheckDispose is called, and disposedValue blocks any
        /// repeated release.
        /// </summary>
        private void Dispose()
        {
            if (!disposedValue)
            {
                if (_closer != null)
                {
                    DatabaseAutoCloseAndOpener temp = _closer;
                    _closer = null;
                    temp.CheckDispose();
                }

                if (_pauser != null)
                {
                    DBCacheScavengingPauser temp = _pauser;
                    _pauser = null;
                    temp.CheckDispose();
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// Runs the same release when the object was never disposed.
        /// </summary>
        ~IntelliDatabaseAutoCloseAndOpener()
        {
            Dispose();
        }

        void IDisposable.Dispose()
        {
            Dispose();
            // Once disposed, the finalizer has nothing left to do, so it is skipped.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gives the same release as Dispose, but unlike IDisposable.Dispose it does not suppress
        /// finalization.
        /// </summary>
        public void Finish()
        {
            Dispose();
        }

        #endregion Methods
    }
}
