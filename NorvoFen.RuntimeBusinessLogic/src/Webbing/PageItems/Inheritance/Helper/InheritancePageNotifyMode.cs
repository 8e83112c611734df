/*
 * Store moments for a page. AfterStoreExisting here is 1, not 2.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
    public enum InheritancePageNotifyMode
    {
        BeforeStoreExisting = 0,
        AfterStoreExisting = 1,
        AfterStoreNew = 2,
    }
}
