/*
 * Lists the sources from which the backend caller takes its base URL.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.RemoteWebApi
{
    public enum ShopBackendWebApiCallerFetchSource
    {
        LiveWebServer,
        InternalPreviewWebServer,
        ExternalPreviewWebServer,
        CustomUrl
    }
}
