/*
 * Decides whether a paragraph may be pasted. One overload takes the live paragraph and one takes
 * the import/export read model, and in both any non-null paragraph is accepted while null is
 * refused.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper
{
    public static class ForbiddenParagraphOperationsSymlinkChecker
    {
        public static bool AllowPasteParagraph(WebParagraph Paragraph)
        {
            if (Paragraph == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies the same rule as the overload above to the read-model form.
        /// </summary>
        public static bool AllowPasteParagraph(ParagraphModel Paragraph)
        {
            if (Paragraph == null)
            {
                return false;
            }

            return true;
        }
    }
}
