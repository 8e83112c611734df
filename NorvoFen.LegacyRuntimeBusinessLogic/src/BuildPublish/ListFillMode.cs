/*
 * Two values: FillLists, the zero default, and DontFillLists.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.BuildPublish
{
    public enum ListFillMode
    {
        FillLists = 0,
        DontFillLists,
    }
}
