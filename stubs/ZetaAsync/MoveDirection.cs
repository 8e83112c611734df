// Stand-in for the maker's ZetaAsync library (order positions stored in the background): replaces its MoveDirection, the way an item moves among its siblings.
namespace ZetaAsync
{
    public enum MoveDirection
    {
        Up,
        Down
    }
}
