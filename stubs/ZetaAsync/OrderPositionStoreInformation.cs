// Stand-in for the maker's ZetaAsync library (order positions stored in the background): replaces its OrderPositionStoreInformation, how and with what context an order position is stored.
namespace ZetaAsync
{
    public class OrderPositionStoreInformation
    {
        public AsynchronousMode AsynchronousMode { get; set; }
        public object PostExecuteCallback { get; set; }
        public IStoreInformationBase StoreInformation { get; set; }
        public object UserValue { get; set; }
        public IShopContextBase ShopContext { get; set; }
        public IWebProjectBase WebProject { get; set; }
    }
}
