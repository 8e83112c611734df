/*
 * Declares the internal class HitTestHelper with only an empty parameterless constructor.
 */
namespace SolsaRel.Specialized.HeaderArticle.Selection
{
    internal class HitTestHelper
    {
        public HitTestHelper()
        {
        }
    }
}
