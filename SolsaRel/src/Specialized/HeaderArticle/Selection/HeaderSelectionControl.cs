/*
 * Declares the public class HeaderSelectionControl with only an empty parameterless constructor.
 */
namespace SolsaRel.Specialized.HeaderArticle.Selection
{
    public class HeaderSelectionControl
    {
        public HeaderSelectionControl()
        {
        }
    }
}
