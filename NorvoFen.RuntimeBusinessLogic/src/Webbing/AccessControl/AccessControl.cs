/*
 * Grants or tests access to pages, articles, containers, paragraphs, paragraph columns and assets
 * of a web project. Every Check overload except the asset one maps an operation to a page
 * permission and asks the project's permission manager with true as the last argument. It then
 * takes a lock through the project's lock manager and returns it inside a WebAccessControlTicket.
 * Each Can overload asks for the same permission with false and returns the answer without
 * locking. Disposing the ticket releases the lock, and an operation an overload does not handle
 * throws ArgumentOutOfRangeException.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Locking;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.AccessControl
{
    /// <summary>
    /// Reads both managers from the project on every use instead of storing them, so it follows
    /// whatever the project currently holds.
    /// </summary>
    public class WebAccessControlCentral : WebManagerBase
    {
        public WebAccessControlCentral(WebProject webProject)
            : base(webProject)
        {
        }

        WebPermissionManager permissionManager => WebProject.PermissionManager;

        WebLockManager lockManager => WebProject.LockManager;


        /// <summary>
        /// Create, Edit, AddSubPages, Read and EditArticle take a shallow lock, while Delete takes
        /// a deep one. Create, Edit and Delete all require EditPage. A null page skips the
        /// existence check but is still handed to the permission and lock managers.
        /// </summary>
        public WebAccessControlTicket Check(AccessOperation operation, WebPage itemToCheck)
        {
            // Checked with true before any permission check, whereas Can passes false and returns
            // false when the page does not exist.
            if (itemToCheck != null) WebPageManager.CheckPageExists(itemToCheck, true);
            if (operation == AccessOperation.Create)
            {
                permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditPage, true);
                return new WebAccessControlTicket(lockManager.Lock(itemToCheck, LockDepth.Shallow));
            }
            if (operation == AccessOperation.Delete)
            {
                permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditPage, true);
                return new WebAccessControlTicket(lockManager.Lock(itemToCheck, LockDepth.Deep));
            }
            if (operation == AccessOperation.Edit)
            {
                permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditPage, true);
                return new WebAccessControlTicket(lockManager.Lock(itemToCheck, LockDepth.Shallow));
            }
            // AddSubPages and EditArticle are PageAccessOperation members compared against the
            // AccessOperation parameter, and they are tested only after the general operations
            // above.
            if (operation == PageAccessOperation.AddSubPages)
            {
                permissionManager.CheckPerform(itemToCheck, UserPagePermission.AddSubPages, true);
                return new WebAccessControlTicket(lockManager.Lock(itemToCheck, LockDepth.Shallow));
            }
            // Even read access takes a shallow lock, so the returned ticket has to be disposed
            // like any other.
            if (operation == AccessOperation.Read)
            {
                permissionManager.CheckPerform(itemToCheck, UserPagePermission.Read, true);
                return new WebAccessControlTicket(lockManager.Lock(itemToCheck, LockDepth.Shallow));
            }
            if (operation == PageAccessOperation.EditArticle)
            {
                permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditArticles, true);
                return new WebAccessControlTicket(lockManager.Lock(itemToCheck, LockDepth.Shallow));
            }
            throw new ArgumentOutOfRangeException(nameof(operation), operation, $"(Yet) unknown/unexpected operation type „{operation}“.");
        }

        /// <summary>
        /// Requires exactly the same permission per operation as the page Check, but takes no lock,
        /// so a true answer reserves nothing.
        /// </summary>
        public bool Can(AccessOperation operation, WebPage itemToCheck)
        {
            if (itemToCheck != null && !WebPageManager.CheckPageExists(itemToCheck, false)) return false;
            if (operation == AccessOperation.Create) return permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditPage, false);
            if (operation == AccessOperation.Delete) return permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditPage, false);
            if (operation == AccessOperation.Edit) return permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditPage, false);
            if (operation == PageAccessOperation.AddSubPages) return permissionManager.CheckPerform(itemToCheck, UserPagePermission.AddSubPages, false);
            if (operation == AccessOperation.Read) return permissionManager.CheckPerform(itemToCheck, UserPagePermission.Read, false);
            if (operation == PageAccessOperation.EditArticle) return permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditArticles, false);
            throw new ArgumentOutOfRangeException(nameof(operation), operation, $"(Yet) unknown/unexpected operation type „{operation}“.");
        }


        /// <summary>
        /// Articles only allow Delete and Edit, both requiring EditArticles, and are locked with
        /// the lock manager's Lock overload that takes no depth. Create, Read or any other
        /// operation throws.
        /// </summary>
        public WebAccessControlTicket Check(AccessOperation operation, WebArticle itemToCheck)
        {
            if (operation == AccessOperation.Delete)
            {
                permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditArticles, true);
                return new WebAccessControlTicket(lockManager.Lock(itemToCheck));
            }
            if (operation == AccessOperation.Edit)
            {
                permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditArticles, true);
                return new WebAccessControlTicket(lockManager.Lock(itemToCheck));
            }
            throw new ArgumentOutOfRangeException(nameof(operation), operation, $"(Yet) unknown/unexpected operation type „{operation}“.");
        }

        public bool Can(AccessOperation operation, WebArticle itemToCheck)
        {
            if (operation == AccessOperation.Delete) return permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditArticles, false);
            if (operation == AccessOperation.Edit) return permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditArticles, false);
            throw new ArgumentOutOfRangeException(nameof(operation), operation, $"(Yet) unknown/unexpected operation type „{operation}“.");
        }


        /// <summary>
        /// Containers follow the article rules: Delete and Edit require EditArticles and take a
        /// lock, and every other operation throws.
        /// </summary>
        public WebAccessControlTicket Check(AccessOperation operation, WebContainer itemToCheck)
        {
            if (operation == AccessOperation.Delete)
            {
                permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditArticles, true);

                return new WebAccessControlTicket(lockManager.Lock(itemToCheck));
            }
            if (operation == AccessOperation.Edit)
            {
                permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditArticles, true);
                return new WebAccessControlTicket(lockManager.Lock(itemToCheck));
            }
            throw new ArgumentOutOfRangeException(nameof(operation), operation, $"(Yet) unknown/unexpected operation type „{operation}“.");
        }

        public bool Can(AccessOperation operation, WebContainer itemToCheck)
        {
            if (operation == AccessOperation.Delete) return permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditArticles, false);
            if (operation == AccessOperation.Edit) return permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditArticles, false);
            throw new ArgumentOutOfRangeException(nameof(operation), operation, $"(Yet) unknown/unexpected operation type „{operation}“.");
        }


        /// <summary>
        /// Paragraphs use the same two operations, the same EditArticles permission and the same
        /// depth-less lock as articles.
        /// </summary>
        public WebAccessControlTicket Check(AccessOperation operation, WebParagraph itemToCheck)
        {
            if (operation == AccessOperation.Delete)
            {
                permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditArticles, true);
                return new WebAccessControlTicket(lockManager.Lock(itemToCheck));
            }
            if (operation == AccessOperation.Edit)
            {
                permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditArticles, true);
                return new WebAccessControlTicket(lockManager.Lock(itemToCheck));
            }
            throw new ArgumentOutOfRangeException(nameof(operation), operation, $"(Yet) unknown/unexpected operation type „{operation}“.");
        }

        public bool Can(AccessOperation operation, WebParagraph itemToCheck)
        {
            if (operation == AccessOperation.Delete) return permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditArticles, false);
            if (operation == AccessOperation.Edit) return permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditArticles, false);
            throw new ArgumentOutOfRangeException(nameof(operation), operation, $"(Yet) unknown/unexpected operation type „{operation}“.");
        }


        /// <summary>
        /// Paragraph columns follow the same Delete/Edit pattern with EditArticles as the other
        /// content items.
        /// </summary>
        public WebAccessControlTicket Check(AccessOperation operation, WebParagraphColumn itemToCheck)
        {
            if (operation == AccessOperation.Delete)
            {
                permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditArticles, true);
                return new WebAccessControlTicket(lockManager.Lock(itemToCheck));
            }
            if (operation == AccessOperation.Edit)
            {
                permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditArticles, true);
                return new WebAccessControlTicket(lockManager.Lock(itemToCheck));
            }
            throw new ArgumentOutOfRangeException(nameof(operation), operation, $"(Yet) unknown/unexpected operation type „{operation}“.");
        }

        public bool Can(AccessOperation operation, WebParagraphColumn itemToCheck)
        {
            if (operation == AccessOperation.Delete) return permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditArticles, false);
            if (operation == AccessOperation.Edit) return permissionManager.CheckPerform(itemToCheck, UserPagePermission.EditArticles, false);
            throw new ArgumentOutOfRangeException(nameof(operation), operation, $"(Yet) unknown/unexpected operation type „{operation}“.");
        }


        /// <summary>
        /// Assets get a lock for Delete or Edit without any permission check, and there is no
        /// matching Can overload for them.
        /// </summary>
        public WebAccessControlTicket Check(AccessOperation operation, WebAsset itemToCheck)
        {
            if (operation == AccessOperation.Delete) return new WebAccessControlTicket(lockManager.Lock(itemToCheck));
            if (operation == AccessOperation.Edit) return new WebAccessControlTicket(lockManager.Lock(itemToCheck));
            throw new ArgumentOutOfRangeException(nameof(operation), operation, $"(Yet) unknown/unexpected operation type „{operation}“.");
        }
    }


    /// <summary>
    /// Owns at most one LockGuard and disposes it once, through Dispose or the finalizer. A ticket
    /// made with the parameterless constructor holds nothing, and disposing it has no effect.
    /// </summary>
    public class WebAccessControlTicket : IDisposable
    {
        private LockGuard _lockGuard;

        public WebAccessControlTicket()
        {
        }

        public WebAccessControlTicket(LockGuard lockGuard)
        {
            _lockGuard = lockGuard;
        }

        /// <summary>
        /// Implemented explicitly, so it is reached through a using block or an IDisposable cast
        /// rather than a plain method call. SuppressFinalize keeps the finalizer from running after
        /// the guard has been freed.
        /// </summary>
        void IDisposable.Dispose()
        {
            freeResources();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Frees the guard of a ticket that was never disposed, which releases its lock only when
        /// the garbage collector runs the finalizer.
        /// </summary>
        ~WebAccessControlTicket()
        {
            freeResources();
        }

        /// <summary>
        /// The field is cleared before the guard is disposed, so a repeated call finds null and
        /// does nothing.
        /// </summary>
        private void freeResources()
        {
            if (_lockGuard != null)
            {
                var lockGuard = _lockGuard;
                _lockGuard = null;
                ((IDisposable)lockGuard).Dispose();
            }
        }
    }
}
