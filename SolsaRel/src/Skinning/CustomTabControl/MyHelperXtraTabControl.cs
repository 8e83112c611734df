using DevExpress.XtraTab;

namespace SolsaRel.Skinning.CustomTabControl
{
    /// <summary>
    /// Tab control whose pages are in the dialog background colour; its pages are usually chosen
    /// from a navigation list (MyArrowImageListBoxControl.BindToTabControl).
    /// </summary>
    public class MyHelperXtraTabControl : XtraTabControl
    {
        public MyHelperXtraTabControl()
        {
            Font = SkinHelper.DialogNormalControlFont;
        }

        protected override XtraTabPageCollection CreateTabCollection()
        {
            return new MyLazyHelperXtraTabPageCollection(this);
        }
    }
}
