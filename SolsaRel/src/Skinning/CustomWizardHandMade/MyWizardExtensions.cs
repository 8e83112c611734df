/*
 * A wizard page shows the top panel unless its Tag text equals hideheader, ignoring case; a null
 * page or a null tag shows it.
 */
using System;
using DevExpress.XtraTab;
namespace SolsaRel.Skinning.CustomWizardHandMade
{
    public static class MyWizardExtensions
    {
        public static bool WantShowTopWizardPanel(this XtraTabPage wizardPage)
        {
            return wizardPage == null
                || wizardPage.Tag == null
                || !string.Equals(wizardPage.Tag.ToString(), "hideheader", System.StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
