using NorvoFen.RuntimeBase.Http;
using NorvoFen.RuntimeBusinessLogic.Shop.RemoteWebApi;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Shop
{
    /// <summary>
    /// What the editor hands the shop's backend callers (nothing in the parts implements it): runs each call on a
    /// fresh web client.
    /// </summary>
    internal sealed class ShopWebApiCallingExecutor : IShopWebApiCallingExecutor
    {
        public void DoCallShopWebApi(ShopWebApiCalleeDelegate del)
        {
            using (var client = new WebClientEnhanced())
                del(client);
        }
    }
}
