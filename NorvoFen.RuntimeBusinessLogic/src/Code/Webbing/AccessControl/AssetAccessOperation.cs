using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets.Folders;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.AccessControl
{
    /// <summary>
    /// Defines the different types of asset-related access operations.
    /// </summary>
    public class AssetAccessOperation : AccessOperation
    {
        /// <summary>
        /// Private, so instances can only be created inside this class.
        /// </summary>
        private AssetAccessOperation(string type)
            : base(type)
        {
        }
    }
}
