/*
 * A label for drawing over a TextEdit. It copies the owner's font, tab index, cursor and
 * horizontal alignment, and it forwards its clicks to the owner. Init must be called with the
 * owner for these settings and the forwarding to apply. Padding and margin are kept empty through
 * the defaults, in Init and again on creation.
 */
using System;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace SolsaRel.Skinning.CustomTextEdit.Normal
{
    internal class MyTransparentLabelControlSpecialized : LabelControl
    {
        public const Int32 WM_NCHITTEST = 0x84;
        public const Int32 HTTRANSPARENT = -1;

        private Control _owner;

        protected override void WndProc(ref Message m)
        {
            // Answering the hit-test with HTTRANSPARENT makes Windows pass the mouse message to
            // the window beneath in the same thread.
            if (m.Msg == WM_NCHITTEST)
            {
                m.Result = (IntPtr)HTTRANSPARENT;
                return;
            }

            base.WndProc(ref m);
        }

        public void Init(TextEdit owner)
        {
            _owner = owner;

            Font = owner.Font;
            TabStop = false;
            TabIndex = owner.TabIndex;
            Cursor = owner.Cursor;

            AutoEllipsis = true;

            // With a MemoEdit owner the label grows sideways and does not wrap. With any other
            // owner it keeps a fixed size, wraps, and trims with an ellipsis.
            AutoSizeMode = owner is MemoEdit ? LabelAutoSizeMode.Horizontal : LabelAutoSizeMode.None;

            Appearance.TextOptions.WordWrap = owner is MemoEdit ? WordWrap.NoWrap : WordWrap.Wrap;
            Appearance.TextOptions.Trimming = Trimming.EllipsisCharacter;
            Appearance.TextOptions.VAlignment = VertAlignment.Center;
            Appearance.TextOptions.HAlignment = owner.Properties.Appearance.TextOptions.HAlignment;
            Appearance.Options.UseTextOptions = true;
            Padding = Padding.Empty;
            Margin = Padding.Empty;
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // Set again on creation in case values were changed between Init and creation.
            Padding = Padding.Empty;
            Margin = Padding.Empty;
        }

        protected override Padding DefaultMargin
        {
            get
            {
                return Padding.Empty;
            }
        }

        protected override Padding DefaultPadding
        {
            get
            {
                return Padding.Empty;
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            // Before Init, _owner is null and clicks are not forwarded.
            if (_owner != null)
            {
                InvokeOnClick(_owner, EventArgs.Empty);
            }
        }
    }
}
