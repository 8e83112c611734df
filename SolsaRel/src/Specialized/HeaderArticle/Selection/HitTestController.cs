/*
 * Declares the internal sealed class HitTestController with only an empty constructor.
 */
namespace SolsaRel.Specialized.HeaderArticle.Selection
{
    internal sealed class HitTestController
    {
        public HitTestController()
        {
        }
    }
}
