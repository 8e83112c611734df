/*
 * FillLists is 0, so default(ListFillMode) is FillLists.
 */
namespace NorvoFen.RuntimeBusinessLogic.BuildPublish;
public enum ListFillMode
{
    FillLists,
    DontFillLists
}
