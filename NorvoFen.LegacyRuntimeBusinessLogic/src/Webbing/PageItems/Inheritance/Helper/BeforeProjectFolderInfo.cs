/*
 * Plain holder for a project folder's ID, active flag and inheritance root page ID, all freely
 * settable.
 */
#region


#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
    internal sealed class BeforeProjectFolderInfo
    {
        public int ProjectFolderID { get; set; }

        public bool IsActive { get; set; }

        public int PageItemInheritanceRootPageID { get; set; }
    }
}
