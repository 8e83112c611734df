using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;

namespace SolsaRel.Skinning.CustomLabelEdit
{
    /// <summary>
    /// Dialog label: dialog font and text colour; drawn in the disabled colour when disabled and in
    /// the grayed colour when IsGrayed is set.
    /// </summary>
    public class MyLabelControl : LabelControl, IMyLabelControl
    {
        private bool _isGrayed;

        public MyLabelControl()
        {
            Appearance.Font = SkinHelper.DialogNormalControlFont;
            Appearance.ForeColor = SkinHelper.DialogElementTextColor;
        }

        public bool IsGrayed
        {
            get { return _isGrayed; }
            set
            {
                _isGrayed = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The text colour that the label keeps (the notify bar sets it from its context).
        /// </summary>
        public System.Drawing.Color MyForeColor
        {
            get { return Appearance.ForeColor; }
            set { Appearance.ForeColor = value; }
        }

        protected override BaseStyleControlViewInfo CreateViewInfo()
        {
            if (DesignModeHelper.IsDesignMode)
                return base.CreateViewInfo();

            return new MyLabelControlViewInfo(this, this);
        }
    }
}
