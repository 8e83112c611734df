/*
 * Holds the authentication token and the two admin URLs, which are built from the token when the
 * backend omits them.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.RemoteWebApiModels
{
    public sealed class ShopRemoteWebApiAuthenticationModel
    {
        public string Token
        {
            get;
            set;
        }

        public string DashboardUrl
        {
            get;
            set;
        }

        public string StockManagementOverviewUrl
        {
            get;
            set;
        }
    }
}
