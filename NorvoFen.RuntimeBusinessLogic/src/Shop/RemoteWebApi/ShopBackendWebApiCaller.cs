/*
 * Talks to a remote shop backend script by posting JSON. Each public method builds a dictionary
 * holding an action name and its parameters. callApiObject then adds the API key and backend
 * version, posts the dictionary to web-api/zp-backend.php under the base URL from decideBaseUrl
 * and the server code folder, and rejects any reply whose success flag is not true. A per-action
 * delegate turns an accepted reply into a typed model. The HTTP call runs inside the executor
 * taken from ShopBackendWebApiCallerInformation, which also supplies the project and fetch source.
 * Backend settings are read again on every call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBase.Http;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Preview;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;
using NorvoFen.RuntimeBusinessLogic.Shop.RemoteWebApiModels;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.RemoteWebApi
{
    public sealed class ShopBackendWebApiCaller
    {
        //
        //  Fields
        //
        [NotNull]
        private readonly ShopBackendWebApiCallerInformation information;

        //
        //  Public
        //
        [NotNull]
        public ShopRemoteWebApiAuthenticationModel Authenticate()
        {
            // Only the action is sent. The reply is mapped onto the model by matching property
            // names.
            ShopRemoteWebApiAuthenticationModel result = this.callApiObject<ShopRemoteWebApiAuthenticationModel>(new Dictionary<string, string> {
                {"action", "authenticate-for-backend"}
            } , (j) => j.ToObject<ShopRemoteWebApiAuthenticationModel>());
            // When the backend returns no dashboard URL, both admin URLs are built locally from
            // the base URL, the server code folder and the admin page, with the token URL-encoded
            // into the query string. With base B and folder F, this gives B, F and
            // zps-admin/index.php?token= followed by the encoded token, joined by CombineVirtual.
            // If a dashboard URL is returned, the stock overview URL is left as the backend sent
            // it.
            if (result != null && string.IsNullOrEmpty(result.DashboardUrl))
            {
                ShopBackendSettingsController settingsController = new ShopBackendSettingsController(this.information.Project);
                ShopBackendSettings settings = settingsController.GetSettings();
                result.DashboardUrl = ZspPathHelper.CombineVirtual(this.decideBaseUrl(), settings.ServerCodeFolder, "zps-admin/index.php?token=" + ProducerPathHelper.UrlEncode(result.Token, PathHelper.UrlEncoding.XUrlEncode, Encoding.Default));
                result.StockManagementOverviewUrl = ZspPathHelper.CombineVirtual(this.decideBaseUrl(), settings.ServerCodeFolder, "zps-admin/inventory-list.php?token=" + ProducerPathHelper.UrlEncode(result.Token, PathHelper.UrlEncoding.XUrlEncode, Encoding.Default));
            }
            return result;
        }

        /// <summary>
        /// The information object is stored without a null check, so a null value fails only on
        /// first use.
        /// </summary>
        public ShopBackendWebApiCaller(ShopBackendWebApiCallerInformation information)
        {
            this.information = information;
        }

        //
        //  Non-public
        //
        [NotNull]
        private T callApiObject<T>([NotNull] IDictionary<string, string> input, Deserialize<T> needDeserialize) where T : new()
        {
            T result;
            ShopBackendSettingsController shopBackendController = new ShopBackendSettingsController(this.information.Project);
            ShopBackendSettings backendSettings = shopBackendController.GetSettings();
            // The input must contain an action key, or the indexer throws. The action appears in
            // the query string and is also posted again in the JSON body.
            string apiUrl = ZspPathHelper.CombineVirtual(this.decideBaseUrl(), backendSettings.ServerCodeFolder, "web-api/zp-backend.php?action=" + input["action"]);
            // apiKey and version are written into the caller's dictionary, replacing any entries
            // with the same names, so the dictionary passed in is changed.
            input["apiKey"] = new ShopSettingsController(this.information.Project).ServerApiKey;
            input["version"] = backendSettings.Version.ToString();
            string inputJson = JsonConvert.SerializeObject(input);
            // result is only assigned inside the callback. If the executor never invokes it, the
            // method returns default(T).
            result = default(T);
            this.information.ShopWebApiCallingExecutor.DoCallShopWebApi((WebClientEnhanced client) => {
                client.SetContentTypeJson();
                string resultJson = client.UploadString(apiUrl, inputJson);
                JObject j;
                JsonException jsonException = null;
                // A reply that is not valid JSON does not throw immediately. The parse error is
                // kept so it can become the inner exception of the failure thrown below.
                try
                {
                    j = JObject.Parse(resultJson);
                }
                catch (JsonException ex)
                {
                    j = null;
                    jsonException = ex;
                }
                // Only a success value that ToBoolean reads as true lets the reply through. When
                // parsing failed, null is passed instead.
                bool success = ConvertHelper.ToBoolean((j != null) ? j.GetString("success") : null);
                string msg = (j != null) ? j.GetString("msg") : null;
                if (!success)
                {
                    ZpRuntimeBusinessLogicException zpRuntimeBusinessLogicException;
                    // A parse error's message takes priority over the backend's msg, and a missing
                    // msg becomes an empty message. The exception data always records the request
                    // JSON, the raw reply and the URL, plus the parse exception, which is null
                    // when the reply parsed.
                    if (jsonException != null)
                    {
                        zpRuntimeBusinessLogicException = new ZpRuntimeBusinessLogicException(jsonException.Message, jsonException);
                    }
                    else
                    {
                        zpRuntimeBusinessLogicException = new ZpRuntimeBusinessLogicException(msg ?? string.Empty);
                    }
                    zpRuntimeBusinessLogicException.Data["inputJson"] = inputJson;
                    zpRuntimeBusinessLogicException.Data["resultJson"] = resultJson;
                    zpRuntimeBusinessLogicException.Data["url"] = apiUrl;
                    zpRuntimeBusinessLogicException.Data["jsonException"] = jsonException;
                    throw zpRuntimeBusinessLogicException;
                }
                T t;
                // Every method here passes a delegate. A null delegate would leave result as
                // default(T).
                if (needDeserialize != null)
                {
                    t = needDeserialize(j);
                }
                else
                {
                    T t2;
                    t2 = default(T);
                    t = t2;
                }
                result = t;
                return;
            });
            return result;
        }
        
        /// <summary>
        /// Maps FetchFrom to a base URL: the live site address, the internal or external preview
        /// address, or the custom URL. Any other enum value throws.
        /// </summary>
        private string decideBaseUrl()
        {
            string result;
            switch (this.information.FetchFrom)
            {
                case ShopBackendWebApiCallerFetchSource.LiveWebServer:
                    result = this.information.Project.Project.SettingsGeneral.WwwAddressWithProtocol;
                    break;
                case ShopBackendWebApiCallerFetchSource.InternalPreviewWebServer:
                    result = this.information.LocalWebServerEnvironment.InternalPreviewBaseFullAbsoluteUrl;
                    break;
                case ShopBackendWebApiCallerFetchSource.ExternalPreviewWebServer:
                    result = this.information.LocalWebServerEnvironment.ExternalPreviewBaseFullAbsoluteUrl;
                    break;
                case ShopBackendWebApiCallerFetchSource.CustomUrl:
                    result = this.information.CustomUrlToFetchFrom;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return result;
        }

        [NotNull]
        public RemoteWebApiExcelExportModel GetExcelExport()
        {
            // Json.NET reads a base64 string in the reply into the byte array property.
            return this.callApiObject<RemoteWebApiExcelExportModel>(new Dictionary<string, string> {
                {"action", "do-excel-export"}
            } , j => j.ToObject<RemoteWebApiExcelExportModel>());
        }

        [NotNull]
        public ShopRemoteOrdersWebApiModel GetOrders()
        {
            // The orders array is written back out as compact JSON text. A missing key becomes an
            // empty array.
            return this.callApiObject<ShopRemoteOrdersWebApiModel>(new Dictionary<string, string> {
                {"action", "get-orders"}
            } , j => new ShopRemoteOrdersWebApiModel {
                OrdersJson = ((j["orders"]?.ToString(Newtonsoft.Json.Formatting.None)) ?? "[]")
            });
        }

        [NotNull]
        public ShopRemoteAccountsWebApiModel GetAccounts()
        {
            // Works like GetOrders: a missing accounts key becomes an empty JSON array.
            return this.callApiObject<ShopRemoteAccountsWebApiModel>(new Dictionary<string, string> {
                {"action", "get-accounts"}
            } , j => new ShopRemoteAccountsWebApiModel {
                AccountsJson = ((j["accounts"]?.ToString(Newtonsoft.Json.Formatting.None)) ?? "[]")
            });
        }

        [NotNull]
        public ShopRemoteAccountWebApiModel GetAccount(int id)
        {
            // The id is sent as text. A missing account key yields the JSON literal null.
            return this.callApiObject<ShopRemoteAccountWebApiModel>(new Dictionary<string, string> {
                {"action", "get-account"}
                ,{"id", id.ToString()}
            } , j => new ShopRemoteAccountWebApiModel {
                AccountJson = ((j["account"]?.ToString(Newtonsoft.Json.Formatting.None)) ?? "null")
            });
        }

        [NotNull]
        public ShopRemoteOrderWebApiModel GetOrder(int id)
        {
            // Each of the three keys falls back on its own: null for the order, and an empty array
            // for positions and for events.
            return this.callApiObject<ShopRemoteOrderWebApiModel>(new Dictionary<string, string> {
                {"action", "get-order"}
                ,{"id", id.ToString()}
            } , j => new ShopRemoteOrderWebApiModel {
                OrderJson = ((j["order"]?.ToString(Newtonsoft.Json.Formatting.None)) ?? "null"),
                PositionsJson = ((j["positions"]?.ToString(Newtonsoft.Json.Formatting.None)) ?? "[]"),
                EventsJson = ((j["events"]?.ToString(Newtonsoft.Json.Formatting.None)) ?? "[]")
            });
        }

        [NotNull]
        public ShopRemoteOrderMutationWebApiModel AddOrderEvent(int orderId, string user, string type, string title, string remarks)
        {
            // The reply body is ignored. Success is set to true whenever the delegate runs, which
            // happens only after the success check has passed.
            return this.callApiObject<ShopRemoteOrderMutationWebApiModel>(new Dictionary<string, string> {
                {"action", "add-order-event"}
                ,{"orderId", orderId.ToString()}
                ,{"user", user}
                ,{"type", type}
                ,{"title", title}
                ,{"remarks", remarks}
            } , j => new ShopRemoteOrderMutationWebApiModel {
                Success = true
            });
        }

        [NotNull]
        public ShopRemoteOrderMutationWebApiModel ModifyOrderState(int orderId, int state, string user, string remarks)
        {
            // The state is sent as its integer text. The result is built just as in AddOrderEvent.
            return this.callApiObject<ShopRemoteOrderMutationWebApiModel>(new Dictionary<string, string> {
                {"action", "modify-order-state"}
                ,{"orderId", orderId.ToString()}
                ,{"state", state.ToString()}
                ,{"user", user}
                ,{"remarks", remarks}
            } , j => new ShopRemoteOrderMutationWebApiModel {
                Success = true
            });
        }

        /// <summary>
        /// Builds a typed result from a parsed reply. Its new() constraint mirrors the one on
        /// callApiObject.
        /// </summary>
        private delegate T Deserialize<out T>(JObject j) where T : new();
    }
}
