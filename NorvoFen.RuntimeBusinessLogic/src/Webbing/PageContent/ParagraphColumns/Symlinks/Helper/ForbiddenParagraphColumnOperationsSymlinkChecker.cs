using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper
{
    /// <summary>
    /// Rules for operations on columns that have links.
    /// </summary>
    public static class ForbiddenParagraphColumnOperationsSymlinkChecker
    {
        /// <summary>
        /// Spalte darf an Zielseite eingefügt werden? (Unabhängig davon ob Spalte ein Symlink ist oder nicht.)
        /// </summary>
        public static bool AllowPasteParagraphColumn(WebParagraphColumn ParagraphColumn)
        {
            // Pasting is blocked only for a null column; being a link or target changes nothing.
            return ParagraphColumn != null;
        }

        /// <summary>
        /// Spalte darf an Zielseite eingefügt werden? (Unabhängig davon ob Spalte ein Symlink ist oder nicht.)
        /// </summary>
        public static bool AllowPasteParagraphColumn(ParagraphColumnModel ParagraphColumn)
        {
            return ParagraphColumn != null;
        }
    }
}
