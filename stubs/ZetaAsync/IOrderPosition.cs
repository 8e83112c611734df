// Stand-in for the maker's ZetaAsync library (order positions stored in the background): replaces its IOrderPosition, an item with an integer position among its siblings.
namespace ZetaAsync
{
    public interface IOrderPosition
    {
        int OrderPosition { get; set; }

        void StoreOrderPosition(OrderPositionStoreInformation information);
    }
}
