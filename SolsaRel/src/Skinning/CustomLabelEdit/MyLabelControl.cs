/*
 * Recolors label text at draw time. The view info swaps in the custom painter through reflection
 * each time painters are rebuilt. The painter then sets the paint color from the owning control's
 * state before the base drawing runs.
 */
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using SolsaRel.General;

namespace SolsaRel.Skinning.CustomLabelEdit
{
    public class MyLabelControlObjectPainter : LabelControlSkinObjectPainter
    {
        private readonly Control _ownerControl;

        public MyLabelControlObjectPainter(ISkinProvider skinProvider, Control ownerControl)
            : base(skinProvider)
        {
            _ownerControl = ownerControl;
        }

        protected override void DrawSimpleString(LabelInfoArgs le)
        {
            // The disabled check runs first, so a disabled label uses the disabled color even when
            // it is also grayed.
            if (!_ownerControl.Enabled)
            {
                le.PaintAppearance.ForeColor = SkinHelper.DisabledTextColor;
            }
            else
            {
                // Owners that do not implement IMyLabelControl keep their normal appearance color.
                var gr = _ownerControl as IMyLabelControl;
                if ((gr != null) && gr.IsGrayed)
                {
                    le.PaintAppearance.ForeColor = SkinHelper.GrayedTextColor;
                }
            }
            base.DrawSimpleString(le);
        }
    }

    public class MyLabelControlViewInfo : LabelControlViewInfo
    {
        private readonly Control _ownerControl;

        public MyLabelControlViewInfo(DevExpress.XtraEditors.BaseStyleControl obj, Control ownerControl)
            : base(obj)
        {
            _ownerControl = ownerControl;
        }

        protected override void UpdatePainters()
        {
            base.UpdatePainters();
            // This runs after base.UpdatePainters, which rebuilds the painters. Replacing the
            // field earlier would let the base overwrite it.
            ReflectionHelpers.SetField<LabelControlObjectPainter>(this, "labelPainter",
                new MyLabelControlObjectPainter(LookAndFeel.ActiveLookAndFeel, _ownerControl));
        }
    }
}
