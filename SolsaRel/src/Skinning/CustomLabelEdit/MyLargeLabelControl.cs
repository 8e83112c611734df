/*
 * A DevExpress label whose font and text colour come from the skin helper once the control is
 * created. It reports the dialog element text colour whatever is assigned to ForeColor. Outside
 * design mode it draws through a custom view info built from itself. Its default margin is 0 left,
 * 3 top, 8 right and 3 bottom.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace SolsaRel.Skinning.CustomLabelEdit
{
    public class MyLargeLabelControl : LabelControl, IMyLabelControl
    {
        protected override Padding DefaultMargin
        {
            get
            {
                return new Padding(0, 3, 8, 3);
            }
        }

        public bool IsGrayed { get; set; }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            Appearance.Font = SkinHelper.DialogLargeControlFont;
            base.ForeColor = SkinHelper.DialogElementTextColor;
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Color ForeColor
        {
            get { return SkinHelper.DialogElementTextColor; }
            // The assigned value is dropped, so setting ForeColor always stores the skin colour in
            // the base.
            set { base.ForeColor = SkinHelper.DialogElementTextColor; }
        }

        protected override BaseStyleControlViewInfo CreateViewInfo()
        {
            if (DesignModeHelper.IsDesignMode)
                return base.CreateViewInfo();

            // The control is passed twice: once as the owning label and once as the label
            // interface the view info reads.
            return new MyLabelControlViewInfo(this, this);
        }
    }
}
