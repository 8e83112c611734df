/*
 * Decides whether a container may be pasted. Both overloads allow it for any non-null container.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.Helper
{
    public static class ForbiddenContainerOperationsSymlinkChecker
    {
        public static bool AllowPasteContainer(WebContainer Container)
        {
            return Container != null;
        }

        public static bool AllowPasteContainer(ContainerModel Container)
        {
            return Container != null;
        }
    }
}
