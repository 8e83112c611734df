/*
 * An access operation type whose only constructor is private.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.AccessControl
{
    public class PageItemAccessOperation : AccessOperation
    {
        #region c'tor
        private PageItemAccessOperation(string type)
            : base()
        {
        }
        #endregion
    }
}
