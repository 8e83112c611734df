/*
 * Enum of grid kinds. Unknown is explicitly zero, so a default value falls into it.
 */
namespace NorvoFen.RuntimeBusinessLogic.Template.Core.Entities
{
    public enum GridType
    {
        Unknown = 0,
        Area,
        Toc,
        Menu,
        TopMenuItem,
        XMenu,
        Path,
        WebArticleOverview,
        Database,
    }
}
