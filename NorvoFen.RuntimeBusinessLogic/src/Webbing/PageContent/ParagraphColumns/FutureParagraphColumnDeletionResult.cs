/*
 * Carries one settable ParagraphColumnDeletionEffect value, named What, and has no other members
 * or logic.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns
{
    public sealed class FutureParagraphColumnDeletionResult
    {
        public ParagraphColumnDeletionEffect What { get; set; }
    }
}
