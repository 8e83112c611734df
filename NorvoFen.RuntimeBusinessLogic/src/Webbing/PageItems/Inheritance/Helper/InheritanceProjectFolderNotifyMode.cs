/*
 * Project folder store moments: before and after storing an existing folder.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
    public enum InheritanceProjectFolderNotifyMode
    {
        BeforeStoreExisting = 0,
        AfterStoreExisting = 1,
    }
}
