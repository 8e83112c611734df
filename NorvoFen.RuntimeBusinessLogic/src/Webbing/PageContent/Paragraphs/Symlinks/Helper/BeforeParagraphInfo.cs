/*
 * Snapshot of a paragraph's symlink role taken before a store or delete, so that propagation is
 * decided by its earlier state.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper
{
    internal sealed class BeforeParagraphInfo
    {
        public int ParagraphID { get; set; }

        public int TargetParagraphID { get; set; }

        public bool IsTarget { get; set; }

        /// <summary>
        /// Any positive target ID marks a symlink.
        /// </summary>
        public bool IsSymlink
        {
            get { return this.TargetParagraphID > 0; }
        }

        public bool IsNew
        {
            get { return this.ParagraphID <= 0; }
        }

        public StoreInformation StoreInformation { get; set; }
    }
}
