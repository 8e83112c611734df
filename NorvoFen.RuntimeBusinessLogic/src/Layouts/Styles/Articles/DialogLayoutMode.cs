/*
 * Two dialog layout levels; Level0 is 0 and the default.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;

public enum DialogLayoutMode
{
    Level0,Level1
}
