using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets.Folders;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.AccessControl
{
    /// <summary>
    /// Defines the different types of page-item-related access operations.
    /// </summary>
    public class PageItemAccessOperation : AccessOperation
    {
        /// <summary>
        /// Private, so no code outside this class can create new operation types.
        /// </summary>
        private PageItemAccessOperation(string type) 
            : base(type)
        {
        }
    }
}
