/*
 * Runs a delegate that talks to the shop web API.
 */
using NorvoFen.RuntimeBase.Http;

namespace NorvoFen.RuntimeBusinessLogic.Shop.RemoteWebApi;

public interface IShopWebApiCallingExecutor
{
	void DoCallShopWebApi(ShopWebApiCalleeDelegate del);
}
