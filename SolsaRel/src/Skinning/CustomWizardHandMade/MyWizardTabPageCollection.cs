/*
 * Page collection whose CreatePage makes MyWizardTabPage instances instead of plain XtraTabPage.
 */
using DevExpress.XtraTab;
using SolsaRel.Skinning.CustomTabControl;
namespace SolsaRel.Skinning.CustomWizardHandMade
{
    public class MyWizardTabPageCollection : XtraTabPageCollection
    {
        public MyWizardTabPageCollection(XtraTabControl tabControl)
            : base(tabControl)
        {

        }

        protected override XtraTabPage CreatePage()
        {
            return new MyWizardTabPage();
        }
    }
}
