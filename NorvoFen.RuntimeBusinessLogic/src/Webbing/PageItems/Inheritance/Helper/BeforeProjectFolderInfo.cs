/*
 * Holds a project folder's ID, its active flag and its inheritance root page ID.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
    internal sealed class BeforeProjectFolderInfo
    {
        public int ProjectFolderID { get; set; }

        public bool IsActive { get; set; }

        public int PageItemInheritanceRootPageID { get; set; }
    }
}
