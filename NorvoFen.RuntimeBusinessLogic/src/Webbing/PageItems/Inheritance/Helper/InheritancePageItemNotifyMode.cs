/*
 * Moments around storing or deleting a page item. AfterStoreNew is 1 here but 2 in
 * InheritancePageNotifyMode.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
    public enum InheritancePageItemNotifyMode
    {
        BeforeStoreExisting = 0,
        AfterStoreNew = 1,
        AfterStoreExisting = 2,
        AfterDelete = 3,
    }
}
