/*
 * Snapshot of a project folder's ID, active state and the ID of its article inheritance root page.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.Helper
{
	public sealed class BeforeProjectFolderInfo
	{
		public int ProjectFolderID { get; set; }
		public bool IsActive { get; set; }
		public int ArticleInheritanceRootPageID { get; set; }
	}
}
