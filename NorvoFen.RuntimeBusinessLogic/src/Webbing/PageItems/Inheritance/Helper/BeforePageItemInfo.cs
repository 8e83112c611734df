/*
 * Holds a page item's inheritance fields and derives from them properties that classify the item;
 * an ID of zero or less means no source item.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
    internal sealed class BeforePageItemInfo 
    {
		public int PageID { get; set; }

		public int PageItemID { get; set; }

		public bool UseInheritanceFromParent { get; set; }

		public bool UseInheritanceToChildren { get; set; }

		public int InheritedFromPageItemID { get; set; }

		public int WasCopiedFromPageItemID { get; set; }

		public bool IsActive { get; set; }

        public bool HasAnyInheritanceValues
        {
            get { return UseInheritanceFromParent || UseInheritanceToChildren || InheritedFromPageItemID > 0; }
        }

        /// <summary>
        /// A root passes content to children without a source of its own; a ghost has a source and
        /// still follows its parent, while an unghosted one keeps the source but not the flag.
        /// </summary>
        public bool IsEntailRootArticle
        {
            get { return UseInheritanceToChildren && InheritedFromPageItemID <= 0; }
        }

        public bool IsRealGhostArticle
        {
            get { return InheritedFromPageItemID > 0 && UseInheritanceFromParent; }
        }

        public bool IsUnghostedGhostArticle
        {
            get { return InheritedFromPageItemID > 0 && UseInheritanceFromParent == false; }
        }


    }
}
