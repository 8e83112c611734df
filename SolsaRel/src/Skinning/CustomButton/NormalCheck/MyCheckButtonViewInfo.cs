/*
 * View info for check buttons that hands painting to a new MyCheckButtonSkinEditorButtonPainter
 * bound to the owner on each call, with no skin provider and no design-mode fallback.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace SolsaRel.Skinning.CustomButton.NormalCheck
{
    public class MyCheckButtonViewInfo : SimpleButtonViewInfo
    {
        private readonly MyCheckButton _owner;

        public MyCheckButtonViewInfo(MyCheckButton owner) : base(owner)
        {
            _owner = owner;
        }

        protected override EditorButtonPainter GetButtonPainter()
        {
            return new MyCheckButtonSkinEditorButtonPainter(null, _owner);
        }
    }
}
