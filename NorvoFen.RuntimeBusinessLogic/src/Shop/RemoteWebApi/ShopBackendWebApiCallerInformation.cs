/*
 * Gathers what ShopBackendWebApiCaller needs: the shop context, the executor that runs the HTTP
 * call, the preview server environment, and the fetch source with its optional custom URL. The
 * last two are read from application settings when the object is created.
 */
using System.Configuration;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Preview;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;

namespace NorvoFen.RuntimeBusinessLogic.Shop.RemoteWebApi
{
    public sealed class ShopBackendWebApiCallerInformation
    {
        //
        //  Properties
        //
        public Cancelable Cancelable
        {
            get;
            set;
        }

        public ShopContext Project
        {
            get;
            set;
        }

        public IShopWebApiCallingExecutor ShopWebApiCallingExecutor
        {
            get;
            set;
        }

        public IPreviewOutputWebServerEnvironment LocalWebServerEnvironment
        {
            get;
            set;
        }

        /// <summary>
        /// LiveWebServer is passed to ToEnum as the fallback for the app setting.
        /// </summary>
        public ShopBackendWebApiCallerFetchSource FetchFrom
        {
            get;
            set;
        } = ConvertHelper.ToEnum<ShopBackendWebApiCallerFetchSource>(ConfigurationManager.AppSettings["ShopBackendWebApiCallerInformation.FetchFrom"], ShopBackendWebApiCallerFetchSource.LiveWebServer);

        /// <summary>
        /// This is null when the setting is absent. It is only read when FetchFrom is CustomUrl.
        /// </summary>
        public string CustomUrlToFetchFrom
        {
            get;
            set;
        } = ConfigurationManager.AppSettings["ShopBackendWebApiCallerInformation.CustomUrlToFetchFrom"];
    }
}
