/*
 * Carry backend replies as raw JSON text. The defaults match what ShopBackendWebApiCaller
 * substitutes for missing keys: an empty array for lists and the literal null for single objects.
 * An unfilled model therefore still holds parseable JSON. The mutation model carries only a
 * success flag.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.RemoteWebApiModels
{
    public sealed class ShopRemoteOrdersWebApiModel
    {
        public string OrdersJson
        {
            get;
            set;
        } = "[]";
    }

    public sealed class ShopRemoteAccountsWebApiModel
    {
        public string AccountsJson
        {
            get;
            set;
        } = "[]";
    }

    public sealed class ShopRemoteAccountWebApiModel
    {
        public string AccountJson
        {
            get;
            set;
        } = "null";
    }

    public sealed class ShopRemoteOrderWebApiModel
    {
        public string OrderJson
        {
            get;
            set;
        } = "null";

        public string PositionsJson
        {
            get;
            set;
        } = "[]";

        public string EventsJson
        {
            get;
            set;
        } = "[]";
    }

    public sealed class ShopRemoteOrderMutationWebApiModel
    {
        public bool Success
        {
            get;
            set;
        }
    }
}
