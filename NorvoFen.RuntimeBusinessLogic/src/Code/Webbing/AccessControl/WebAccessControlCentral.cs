using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Livebase;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.SchemaRelated;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Accounting;
using NorvoFen.RuntimeBusinessLogic.Code.Imex.Export;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Locking;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.AccessControl
{
	/// <summary>Serves as a central for all access controlling stuff, e.g. for checking if the current user has
	/// permission to execute writing operations, check license, countings, etc.</summary>
	public class WebAccessControlCentral : WebManagerBase
	{
		/// <summary>Initializes this instance.</summary>
		/// <param name="webProject">The web project this manager belongs to.</param>
		public WebAccessControlCentral(WebProject webProject)
			: base(webProject)
		{
		}

		/// <summary>Checks assumptions on a certain item for some operation. The item includes authorization checks, locking, etc.</summary>
		public WebAccessControlTicket Check(AccessOperation operation, WebPage itemToCheck)
		{
			// in contrast to write operations, we do not check object identity on each read operation, since it's
			// overhead to check on each operation. in current design the user always starts a read operation from a
			// page item in the page tree editor or asset editor. these controls perform the checks after each refresh.
			if (itemToCheck != null) WebProject.PageManager.CheckPageExists(itemToCheck);

			// check license if its about adding new pages only. note that edit pages may also add new pages if
			// new versions are created, but adding a new page is part of the whole version creation process.
			if (operation != AccessOperation.Delete)
				AppHost.Host.Current.LicenseCheckInformer.CheckInformHasModuleLicenseCodePageCount();

			// check
			if (operation == AccessOperation.Create)
			{
				// Create takes the EditPage permission, like Edit, and a shallow lock on the given
				// page.
				WebProject.WorkflowManager.CheckPerform(itemToCheck, UserPagePermission.EditPage);
				return new WebAccessControlTicket(WebProject.LockManager.Lock(itemToCheck, LockDepth.Shallow));
			}
			else if (operation == AccessOperation.Delete)
			{
				WebProject.WorkflowManager.CheckPerform(itemToCheck, UserPagePermission.EditPage);
				// Delete locks deep, so the page and what lies below it are locked for the
				// removal.
				return new WebAccessControlTicket(WebProject.LockManager.Lock(itemToCheck, LockDepth.Deep));
			}
			else if (operation == AccessOperation.Edit)
			{
				WebProject.WorkflowManager.CheckPerform(itemToCheck, UserPagePermission.EditPage);
				return new WebAccessControlTicket(WebProject.LockManager.Lock(itemToCheck, LockDepth.Shallow));
			}
			else if (operation == PageAccessOperation.AddSubPages)
			{
				// Adding sub pages needs its own permission but only a shallow lock on the parent.
				WebProject.WorkflowManager.CheckPerform(itemToCheck, UserPagePermission.AddSubPages);
				return new WebAccessControlTicket(WebProject.LockManager.Lock(itemToCheck, LockDepth.Shallow));
			}
			else if (operation == AccessOperation.Release)
			{
				WebProject.WorkflowManager.CheckPerform(itemToCheck, UserPagePermission.Release);
				return new WebAccessControlTicket(WebProject.LockManager.Lock(itemToCheck, LockDepth.Shallow));
			}
			else if (operation == AccessOperation.Read)
			{
				// Read is checked and locked here too when asked for explicitly.
				WebProject.WorkflowManager.CheckPerform(itemToCheck, UserPagePermission.Read);
				return new WebAccessControlTicket(WebProject.LockManager.Lock(itemToCheck, LockDepth.Shallow));
			}
			else if (operation == PageAccessOperation.EditPageItem) // hack, since pages are also targets for page item writing ops
			{
				// Article writes aimed at a page are checked against the EditPageItems permission.
				WebProject.WorkflowManager.CheckPerform(itemToCheck, UserPagePermission.EditPageItems);
				return new WebAccessControlTicket(WebProject.LockManager.Lock(itemToCheck, LockDepth.Shallow));
			}
			else return new WebAccessControlTicket();
		}

		/// <summary>Checks assumptions on a certain item for some operation. The item includes authorization checks, locking, etc.</summary>
		public WebAccessControlTicket Check(AccessOperation operation, WebPageItem itemToCheck)
		{
			if (operation == AccessOperation.Delete)
			{
				WebProject.WorkflowManager.CheckPerform(itemToCheck, UserPagePermission.EditPageItems);
				// Page items are locked without a depth argument.
				return new WebAccessControlTicket(WebProject.LockManager.Lock(itemToCheck));
			}
			else if (operation == AccessOperation.Edit)
			{
				WebProject.WorkflowManager.CheckPerform(itemToCheck, UserPagePermission.EditPageItems);
				return new WebAccessControlTicket(WebProject.LockManager.Lock(itemToCheck));
			}
			else if (operation == AccessOperation.Release)
			{
				WebProject.WorkflowManager.CheckPerform(itemToCheck, UserPagePermission.Release);
				// Release needs the Release permission, unlike edit and delete, which need
				// EditPageItems.
				return new WebAccessControlTicket(WebProject.LockManager.Lock(itemToCheck));
			}
			else return new WebAccessControlTicket();
		}

		/// <summary>Checks assumptions on a certain item for some operation. The item includes authorization checks, locking, etc.</summary>
		public WebAccessControlTicket Check(AccessOperation operation, WebAsset itemToCheck)
		{
			if (operation == AccessOperation.Delete)
			{
				// pretty much the same operation for all assets
				// in contrast to Page and PageItem, UserPagePermission is never needed here. if workflows
				// are not disabled, this protects against changes made on a specific version being propagated
				// to all other versions. so we assume that after having turned on workflows, all changes that
				// are made are never propagated. this is not inrow enough when implementing versions for pages
				// and page items, because this would mean the user needs separate rights handling for write
				// operations on all versions (what if he has not the right on x.1 but on x.2?). so we leave this
				// security loophole in this inital versioning implementation open and think it is okay.
				WebProject.WorkflowManager.CheckPerform(itemToCheck, UserPagePermission.None);
				// Assets lock without a depth argument, like page items.
				return new WebAccessControlTicket(WebProject.LockManager.Lock(itemToCheck));
			}
			else if (operation == AccessOperation.Edit)
			{
				// same
				WebProject.WorkflowManager.CheckPerform(itemToCheck, UserPagePermission.None);
				return new WebAccessControlTicket(WebProject.LockManager.Lock(itemToCheck));
			}
			else if (operation == AccessOperation.Release)
			{
				// assets may be released in contrast to page items
				WebProject.WorkflowManager.CheckPerform(itemToCheck, UserPagePermission.Release);
				// Release is the only asset operation that asks for a real page permission.
				return new WebAccessControlTicket(WebProject.LockManager.Lock(itemToCheck));
			}
			else return new WebAccessControlTicket();
		}
	}
}
