/*
 * Chooses whether an attribute lookup also searches inherited attributes.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Attributes
{
    public enum AttributeSearchMode
    {
        SearchInheritance,
        DoNotSearchInheritance
    };
}
