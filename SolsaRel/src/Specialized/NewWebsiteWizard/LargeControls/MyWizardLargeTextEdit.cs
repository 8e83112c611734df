/*
 * Subclass of MyLargeTextEdit for the wizard that adds no members.
 */
using SolsaRel.Skinning.CustomTextEdit;
using SolsaRel.Skinning.CustomTextEdit.Large;


namespace SolsaRel.Specialized.NewWebsiteWizard.LargeControls
{
	public class MyWizardLargeTextEdit : MyLargeTextEdit
	{
	}
}
