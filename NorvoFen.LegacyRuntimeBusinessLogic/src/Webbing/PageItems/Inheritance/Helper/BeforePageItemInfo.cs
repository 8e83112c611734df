/*
 * Plain record of one page item's inheritance settings, with derived flags. When
 * InheritedFromPageItemID is above 0, exactly one of IsRealGhostArticle and
 * IsUnghostedGhostArticle is true, chosen by UseInheritanceFromParent: source ID 5 with the flag
 * true is a real ghost, and with the flag false it is unghosted. IsEntailRootArticle holds only
 * when UseInheritanceToChildren is set and the source ID is 0 or below.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
    internal sealed class BeforePageItemInfo
    {
        #region Public Properties (8) 

        public int PageID { get; set; }

        public int PageItemID { get; set; }

        public bool UseInheritanceFromParent { get; set; }

        public bool UseInheritanceToChildren { get; set; }

        public int InheritedFromPageItemID { get; set; }

        public int WasCopiedFromPageItemID { get; set; }

        public bool IsActive { get; set; }


        public bool HasAnyInheritanceValues
        {
            get { return (this.UseInheritanceFromParent || this.UseInheritanceToChildren || this.InheritedFromPageItemID > 0); }
        }

        public bool IsEntailRootArticle
        {
            get
            {
                return (this.UseInheritanceToChildren && !(this.InheritedFromPageItemID > 0));
            }
        }


        public bool IsRealGhostArticle
        {
            get
            {
                return (this.InheritedFromPageItemID > 0 && this.UseInheritanceFromParent);
            }
        }


        public bool IsUnghostedGhostArticle
        {
            get
            {
                return (this.InheritedFromPageItemID > 0 && !this.UseInheritanceFromParent);
            }
        }

        #endregion Public Properties 
    }
}
