/*
 * A tab page collection whose CreatePage produces MyLazyHelperXtraTabPage, so pages it creates get
 * the fixed dialog background.
 */
using DevExpress.XtraTab;
namespace SolsaRel.Skinning.CustomTabControl
{
    public class MyLazyHelperXtraTabPageCollection : XtraTabPageCollection
    {
        public MyLazyHelperXtraTabPageCollection(XtraTabControl tabControl)
            : base(tabControl)
        {
        }

        protected override XtraTabPage CreatePage()
        {
            return new MyLazyHelperXtraTabPage();
        }
    }
}
