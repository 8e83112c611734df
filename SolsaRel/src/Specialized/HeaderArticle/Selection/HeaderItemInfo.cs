/*
 * Declares the public class HeaderItemInfo, which has no members or behavior.
 */
namespace SolsaRel.Specialized.HeaderArticle.Selection
{
    public class HeaderItemInfo
    {
    }
}
