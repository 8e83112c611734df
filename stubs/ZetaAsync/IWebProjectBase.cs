// Stand-in for the maker's ZetaAsync library (order positions stored in the background): replaces its IWebProjectBase, which the caller's class implements to be handed on in an OrderPositionStoreInformation.
namespace ZetaAsync
{
    public interface IWebProjectBase
    {
    }
}
