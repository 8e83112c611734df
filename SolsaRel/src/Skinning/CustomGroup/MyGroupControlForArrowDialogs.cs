/*
 * A group box for arrow dialogs. Its caption is drawn in upper case in the SkinHelper title font,
 * and its text area is widened by 30 percent. Its padding is fixed at (29,36,30,30). The hiding
 * Enabled property records a flag and pushes it to the child controls. It does not change
 * base.Enabled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace SolsaRel.Skinning.CustomGroup
{
    public class MyGroupControlForArrowDialogs : GroupControl
    {
        /// <summary>
        /// Static, so every instance shares this padding. Both DefaultPadding and the Padding
        /// getter return it.
        /// </summary>
        private static readonly Padding DefPadding = new Padding(29, 36, 30,30);

        private bool _enabled;

        public MyGroupControlForArrowDialogs()
        {
            AppearanceCaption.Font = SkinHelper.GroupBoxTitleFont;
            AppearanceCaption.Options.UseFont = true;
            CustomDrawCaption += MyGroupControl_CustomDrawCaption;
            // Starts from the base state, so Enabled reads correctly before the first assignment.
            _enabled = base.Enabled;
        }

        private static void MyGroupControl_CustomDrawCaption(object sender, GroupCaptionCustomDrawEventArgs e)
        {
            e.Info.Caption = e.Info.Caption.ToUpperInvariant();
            Rectangle r = e.Info.TextBounds;
            // The cast truncates. A width of 101 gives 131.3, which becomes 131.
            var newR = new Rectangle(r.X, r.Y, (int) (r.Width*1.3f), r.Height);
            e.Info.TextBounds = newR;
        }

        [DefaultValue(true)]
        public new bool Enabled
        {
            get { return _enabled; }
            set
            {
                // base.Enabled is left unchanged, so the group box itself keeps its own enabled
                // state.
                _enabled = value;
                updateChildrenEnabled();
            }
        }

        private void updateChildrenEnabled()
        {
            // Controls holds only direct children. Children added after the last assignment keep
            // their own state until Enabled is set again.
            foreach (Control control in Controls)
                control.Enabled = _enabled;
        }

        protected override Padding DefaultPadding
        {
            get { return DefPadding; }
        }

        public new Padding Padding
        {
            get { return DefPadding; }
            // The value is ignored, and the fixed DefPadding is reapplied.
            set { base.Padding = DefPadding; }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override AppearanceObject AppearanceCaption
        {
            get { return base.AppearanceCaption; }
        }
    }
}
