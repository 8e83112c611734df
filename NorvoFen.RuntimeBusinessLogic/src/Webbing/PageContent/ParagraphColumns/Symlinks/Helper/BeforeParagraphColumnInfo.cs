/*
 * Snapshot of a paragraph column's symlink state and store information, recorded before a store or
 * delete and read by the After handlers.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper
{
    internal sealed class BeforeParagraphColumnInfo
    {
        public StoreInformation StoreInformation { get; set; }

        public int ParagraphColumnID { get; set; }

        public int TargetParagraphColumnID { get; set; }

        public bool IsTarget { get; set; }

        /// <summary>
        /// A TargetParagraphColumnID above 0 marks a symlink; 0 or below means none.
        /// </summary>
        public bool IsSymlink
        {
            get
            {
                return TargetParagraphColumnID > 0;
            }
        }

        /// <summary>
        /// An ID of 0 or below means the column has no stored ID yet.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return ParagraphColumnID <= 0;
            }
        }
    }
}
