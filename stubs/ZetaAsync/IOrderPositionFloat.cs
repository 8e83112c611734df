// Stand-in for the maker's ZetaAsync library (order positions stored in the background): replaces its IOrderPositionFloat, an item with a fractional position among its siblings.
namespace ZetaAsync
{
    public interface IOrderPositionFloat
    {
        double OrderPosition { get; set; }

        void StoreOrderPosition(OrderPositionStoreInformation information);
    }
}
