// Stand-in for the maker's ZetaAsync library (order positions stored in the background): replaces its call of StoreOrderPosition with the three values that OrderPositionStoreInformation holds.
namespace ZetaAsync
{
    public static class OrderPositionExtensions
    {
        public static void StoreOrderPosition(this IOrderPosition item, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue)
        {
            item.StoreOrderPosition(new OrderPositionStoreInformation
            {
                PostExecuteCallback = postExecuteCallback,
                AsynchronousMode = asynchronousMode,
                UserValue = userValue
            });
        }
    }
}
