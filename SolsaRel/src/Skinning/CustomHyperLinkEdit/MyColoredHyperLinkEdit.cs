namespace SolsaRel.Skinning.CustomHyperLinkEdit
{
    /// <summary>
    /// Link in the skin's link colour and the dialog font.
    /// </summary>
    public class MyColoredHyperLinkEdit : AutoWidthHyperLinkEdit
    {
        public MyColoredHyperLinkEdit()
        {
            ForeColor = SkinHelper.LinkColor;
            Properties.Appearance.Font = SkinHelper.DialogNormalControlFont;
            Properties.Appearance.Options.UseFont = true;
        }
    }
}
