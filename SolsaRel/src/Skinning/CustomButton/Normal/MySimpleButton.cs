using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using SolsaRel.Skinning.CustomTextEdit;

namespace SolsaRel.Skinning.CustomButton.Normal
{
    /// <summary>
    /// Dialog button with the dialog button font and text colour; its caption and image can be
    /// moved by the internal offsets.
    /// </summary>
    [Designer(typeof(MyButtonCustomerDesigner))]
    public class MySimpleButton : SimpleButton, IMyButtonOffsetsProvider
    {
        /// <summary>
        /// The margin of all skinned buttons.
        /// </summary>
        public static Padding ButtonDefaultMargin
        {
            get { return new Padding(3, 3, 3, 3); }
        }

        public Point InternalImageOffset { get; set; }

        public Point InternalCaptionOffset { get; set; }

        [DefaultValue(true)]
        public bool WantDrawFocusRectangle { get; set; } = true;

        /// <summary>
        /// Shows or hides the column of the parent TablePanel that holds this button, and, if
        /// wanted, the button itself.
        /// </summary>
        public void SetParentTablePanelColumnVisibility(bool visible, bool alsoButton)
        {
            var tablePanel = Parent as TablePanel;
            if (tablePanel != null)
            {
                tablePanel.Columns[tablePanel.GetColumn(this)].Visible = visible;
                tablePanel.PerformLayout();
            }
            if (alsoButton)
            {
                Visible = visible;
            }
        }

        protected override Padding DefaultMargin
        {
            get { return ButtonDefaultMargin; }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            Appearance.Font = SkinHelper.DialogButtonFont;
            Appearance.ForeColor = SkinHelper.DialogButtonTextColor;
        }

        protected override BaseStyleControlViewInfo CreateViewInfo()
        {
            if (DesignModeHelper.IsDesignMode)
                return base.CreateViewInfo();

            return new MySimpleButtonViewInfo(this);
        }

        private class MySimpleButtonViewInfo : SimpleButtonViewInfo
        {
            public MySimpleButtonViewInfo(MySimpleButton owner)
                : base(owner)
            {
            }

            protected override EditorButtonPainter GetButtonPainter()
            {
                return new MySimpleButtonPainter(OwnerControl.LookAndFeel, (MySimpleButton)OwnerControl);
            }
        }

        private class MySimpleButtonPainter : SkinEditorButtonPainter
        {
            private readonly MySimpleButton _owner;

            public MySimpleButtonPainter(DevExpress.Skins.ISkinProvider provider, MySimpleButton owner)
                : base(provider)
            {
                _owner = owner;
            }

            protected override Color GetForeColor(EditorButtonObjectInfoArgs e)
            {
                return _owner.Enabled ? SkinHelper.DialogButtonTextColor : SkinHelper.DisabledTextColor;
            }

            protected override void DrawFocusRect(EditorButtonObjectInfoArgs e, Rectangle rect)
            {
                if (_owner.WantDrawFocusRectangle)
                {
                    e.Paint.DrawFocusRectangle(e.Graphics, rect, SkinHelper.ButtonFocusRectangleColor, Color.Empty);
                }
            }
        }
    }
}
