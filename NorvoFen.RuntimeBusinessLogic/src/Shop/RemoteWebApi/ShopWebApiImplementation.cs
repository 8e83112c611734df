/*
 * Shop API callee delegate taking a web client, and the servers shop data can come from.
 */
using NorvoFen.RuntimeBase.Http;

namespace NorvoFen.RuntimeBusinessLogic.Shop.RemoteWebApi
{
	public delegate void ShopWebApiCalleeDelegate(WebClientEnhanced client);

	public enum ShopBackendWebApiCallerFetchSource
	{
		LiveWebServer,
		InternalPreviewWebServer,
		ExternalPreviewWebServer,
		CustomUrl,
	}
}
