using System.Windows.Forms;

namespace SolsaRel.Skinning.CustomTabControl
{
    /// <summary>
    /// A page of the wizard tab control: dialog background, no margin.
    /// </summary>
    public class MyWizardTabPage : MyLazyHelperXtraTabPage
    {
        public MyWizardTabPage()
        {
            Margin = new Padding(0);
        }
    }
}
