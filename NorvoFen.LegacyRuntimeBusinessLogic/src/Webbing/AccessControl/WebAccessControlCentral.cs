using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Locking;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UserManagement;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.AccessControl
{
    /// <summary>
    /// Checks permissions for an operation on a page, item or asset, then locks it and returns a
    /// ticket that releases the lock on dispose.
    /// </summary>
    public class WebAccessControlCentral : WebManagerBase
    {
        private readonly IRuntimeBusinessLogicHost _host;

        public WebAccessControlCentral(IRuntimeBusinessLogicHost host, WebProject webProject)
            : base(webProject)
        {
            _host = host;
        }

        /// <summary>
        /// Prüft, ob in der Entität eine bestimmte Operation durchgeführt werden darf.
        /// Falls dies nicht der Fall ist (oder die Lizenz gerade abgelaufen ist),
        /// dann wird eine Exception geworfen.
        /// Wenn die Entität nicht <see cref="Locking.ILockable.IsLocked">gesperrt</see> ist,
        /// dann wird die Entität gleich selbst mit gesperrt und ein entsprechendes
        /// <see cref="WebAccessControlTicket"/> wird zurückgeliefert.
        /// </summary>
        public WebAccessControlTicket Check(AccessOperation operation, WebPage itemToCheck)
        {
            if (itemToCheck != null)
            {
                // A null page skips the existence check, yet it is still passed on to the
                // permission check and the lock.
                WebProject.PageManager.CheckPageExists(itemToCheck);
            }

            // Deleting is still allowed when the page-count license check would fail; every other
            // operation runs that check first.
            if (operation != AccessOperation.Delete)
            {
                _host.LicenseCheckInformer.CheckInformHasModuleLicenseCodePageCount();
            }

            if (operation == AccessOperation.Create)
            {
                // Creating needs EditPage permission on the given page and only a shallow lock.
                WebProject.PermissionManager.CheckPerform(itemToCheck, UserPagePermission.EditPage);
                return new WebAccessControlTicket(
                    WebProject.LockManager.Lock(itemToCheck, LockDepth.Shallow));
            }

            if (operation == AccessOperation.Delete)
            {
                WebProject.PermissionManager.CheckPerform(itemToCheck, UserPagePermission.EditPage);
                // Deleting locks deep, presumably covering the page's children, while all other
                // page operations lock shallow.
                return new WebAccessControlTicket(WebProject.LockManager.Lock(itemToCheck, LockDepth.Deep));
            }

            if (operation == AccessOperation.Edit)
            {
                WebProject.PermissionManager.CheckPerform(itemToCheck, UserPagePermission.EditPage);
                return new WebAccessControlTicket(
                    WebProject.LockManager.Lock(itemToCheck, LockDepth.Shallow));
            }

            if (operation == PageAccessOperation.AddSubPages)
            {
                WebProject.PermissionManager.CheckPerform(itemToCheck, UserPagePermission.AddSubPages);
                return new WebAccessControlTicket(
                    WebProject.LockManager.Lock(itemToCheck, LockDepth.Shallow));
            }

            if (operation == AccessOperation.Read)
            {
                WebProject.PermissionManager.CheckPerform(itemToCheck, UserPagePermission.Read);
                return new WebAccessControlTicket(
                    WebProject.LockManager.Lock(itemToCheck, LockDepth.Shallow));
            }

            if (operation == PageAccessOperation.EditPageItem)
            {
                WebProject.PermissionManager.CheckPerform(itemToCheck, UserPagePermission.EditPageItems);
                return new WebAccessControlTicket(
                    WebProject.LockManager.Lock(itemToCheck, LockDepth.Shallow));
            }

            // Any operation not listed, including ones from other subclasses, throws.
            throw new System.Exception(string.Format("(Yet) unknown/unexpected operation type '{0}'.",
                                                     operation));
        }

        /// <summary>
        /// Prüft, ob in der Entität eine bestimmte Operation durchgeführt werden darf.
        /// Falls dies nicht der Fall ist, dann wird eine Exception geworfen.
        /// Wenn die Entität nicht <see cref="Locking.ILockable.IsLocked">gesperrt</see> ist,
        /// dann wird die Entität gleich selbst mit gesperrt und ein entsprechendes
        /// <see cref="WebAccessControlTicket"/> wird zurückgeliefert.
        /// </summary>
        public WebAccessControlTicket Check(AccessOperation operation, WebPageItem itemToCheck)
        {
            // Item deletes and edits both need EditPageItems permission; there is no license check
            // here.
            if (operation == AccessOperation.Delete)
            {
                WebProject.PermissionManager.CheckPerform(itemToCheck, UserPagePermission.EditPageItems);
                return new WebAccessControlTicket(WebProject.LockManager.Lock(itemToCheck));
            }

            if (operation == AccessOperation.Edit)
            {
                WebProject.PermissionManager.CheckPerform(itemToCheck, UserPagePermission.EditPageItems);
                return new WebAccessControlTicket(WebProject.LockManager.Lock(itemToCheck));
            }

            throw new System.Exception(string.Format("(Yet) unknown/unexpected operation type '{0}'.",
                                                     operation));
        }

        /// <summary>
        /// Prüft, ob in der Entität eine bestimmte Operation durchgeführt werden darf.
        /// Falls dies nicht der Fall ist, dann wird eine Exception geworfen.
        /// Wenn die Entität nicht <see cref="Locking.ILockable.IsLocked">gesperrt</see> ist,
        /// dann wird die Entität gleich selbst mit gesperrt und ein entsprechendes
        /// <see cref="WebAccessControlTicket"/> wird zurückgeliefert.
        /// </summary>
        public WebAccessControlTicket Check(AccessOperation operation, WebAsset itemToCheck)
        {
            // Assets are locked without any permission or license check.
            if (operation == AccessOperation.Delete)
            {
                return new WebAccessControlTicket(WebProject.LockManager.Lock(itemToCheck));
            }

            if (operation == AccessOperation.Edit)
            {
                return new WebAccessControlTicket(WebProject.LockManager.Lock(itemToCheck));
            }

            throw new System.Exception(string.Format("(Yet) unknown/unexpected operation type '{0}'.",
                                                     operation));
        }
    }
}
