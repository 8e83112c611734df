// Stand-in for DevExpress.XtraEditors text editors: TextEdit (a WinForms TextBox as its mask box), MemoEdit, ButtonEdit, SpinEdit, HyperLinkEdit.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors
{
    public class TextBoxMaskBox : TextBox
    {
        public TextBoxMaskBox(TextEdit owner) { OwnerEdit = owner; BorderStyle = System.Windows.Forms.BorderStyle.None; }
        public TextEdit OwnerEdit { get; }
    }

    public class TextEdit : BaseEdit
    {
        private bool _syncing;

        public TextEdit()
        {
            MaskBox = new TextBoxMaskBox(this);
            MaskBox.TextChanged += (s, e) => { if (!_syncing) { _syncing = true; try { EditValue = MaskBox.Text; base.Text = MaskBox.Text; } finally { _syncing = false; } } };
            MaskBox.KeyDown += (s, e) => OnKeyDown(e);
            MaskBox.KeyUp += (s, e) => OnKeyUp(e);
            MaskBox.KeyPress += (s, e) => OnKeyPress(e);
            MaskBox.GotFocus += (s, e) => Invalidate();
            MaskBox.LostFocus += (s, e) => Invalidate();
            Controls.Add(MaskBox);
            SetStyle(ControlStyles.Selectable, true);
        }

        public override string EditorTypeName => "TextEdit";
        public new RepositoryItemTextEdit Properties => (RepositoryItemTextEdit)base.Properties;
        public TextBoxMaskBox MaskBox { get; }
        protected internal virtual bool IsMultiLine => false;
        protected override Size DefaultSize => new Size(100, 20);

        public override string Text
        {
            get => MaskBox?.Text ?? base.Text;
            set { if (MaskBox != null) MaskBox.Text = value ?? string.Empty; else base.Text = value; }
        }

        public override object EditValue
        {
            get => base.EditValue;
            set
            {
                base.EditValue = value;
                if (!_syncing && MaskBox != null)
                {
                    _syncing = true;
                    try { MaskBox.Text = Properties.GetDisplayText(value); base.Text = MaskBox.Text; } finally { _syncing = false; }
                }
            }
        }

        public int SelectionStart { get => MaskBox.SelectionStart; set => MaskBox.SelectionStart = value; }
        public int SelectionLength { get => MaskBox.SelectionLength; set => MaskBox.SelectionLength = value; }
        public string SelectedText { get => MaskBox.SelectedText; set => MaskBox.SelectedText = value; }
        public void SelectAll() => MaskBox.SelectAll();
        public void DeselectAll() => MaskBox.DeselectAll();
        public void Select(int start, int length) => MaskBox.Select(start, length);
        public void ScrollToCaret() => MaskBox.ScrollToCaret();
        public void Copy() => MaskBox.Copy();
        public void Paste() => MaskBox.Paste();
        public void Cut() => MaskBox.Cut();
        public void Undo() => MaskBox.Undo();

        [DllImport("user32.dll")] private static extern bool HideCaret(IntPtr hWnd);
        [DllImport("user32.dll")] private static extern bool ShowCaret(IntPtr hWnd);

        /// <summary>Hides the text caret; without the Windows API (under Mono) it does nothing.</summary>
        protected void HideCaret() { try { HideCaret(MaskBox.Handle); } catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException) { } }
        protected void ShowCaret() { try { ShowCaret(MaskBox.Handle); } catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException) { } }

        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); MaskBox.Focus(); }

        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            if (MaskBox == null) return;
            MaskBox.ReadOnly = Properties.ReadOnly;
            MaskBox.MaxLength = Properties.MaxLength > 0 ? Properties.MaxLength : 32767;
            MaskBox.HideSelection = Properties.HideSelection;
            MaskBox.UseSystemPasswordChar = Properties.UseSystemPasswordChar;
            if (Properties.PasswordChar != '\0') MaskBox.PasswordChar = Properties.PasswordChar;
            MaskBox.CharacterCasing = Properties.CharacterCasing;
            LayoutMaskBox();
        }

        protected override void OnLayout(LayoutEventArgs e) { base.OnLayout(e); LayoutMaskBox(); }
        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); MaskBox.Font = Font; LayoutMaskBox(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var app = ViewInfo.PaintAppearance;
            if (MaskBox.Font != app.Font) MaskBox.Font = app.Font;
            if (!app.ForeColor.IsEmpty) MaskBox.ForeColor = app.ForeColor;
            if (!app.BackColor.IsEmpty && app.BackColor.A == 255) MaskBox.BackColor = app.BackColor;
            LayoutMaskBox();
        }

        protected virtual void LayoutMaskBox()
        {
            if (MaskBox == null || Width <= 0 || Height <= 0) return;
            var vi = ViewInfo as TextEditViewInfo;
            if (vi == null) return;
            using (var g = CreateGraphics()) vi.CalcViewInfo(g, ClientRectangle);
            var r = vi.MaskBoxRect;
            if (r.Width > 0 && r.Height > 0 && MaskBox.Bounds != r) MaskBox.Bounds = r;
        }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit()
        {
            MaskBox.Multiline = true;
            MaskBox.WordWrap = true;
            MaskBox.ScrollBars = ScrollBars.Vertical;
            MaskBox.AcceptsReturn = true;
        }

        public override string EditorTypeName => "MemoEdit";
        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)base.Properties;
        protected internal override bool IsMultiLine => true;
        public string[] Lines { get => MaskBox.Lines; set => MaskBox.Lines = value; }

        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            if (MaskBox == null || !(base.Properties is RepositoryItemMemoEdit p)) return;
            MaskBox.ScrollBars = p.ScrollBars;
            MaskBox.WordWrap = p.WordWrap;
            MaskBox.AcceptsReturn = p.AcceptsReturn;
            MaskBox.AcceptsTab = p.AcceptsTab;
        }
    }

    public class ButtonEdit : TextEdit
    {
        public ButtonEdit() { }

        public event ButtonPressedEventHandler ButtonClick { add => Properties.ButtonClick += value; remove => Properties.ButtonClick -= value; }
        public event ButtonPressedEventHandler ButtonPressed { add => Properties.ButtonPressed += value; remove => Properties.ButtonPressed -= value; }

        public override string EditorTypeName => "ButtonEdit";
        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            var b = (ViewInfo as ButtonEditViewInfo)?.ButtonAt(e.Location);
            if (b == null || !Enabled) return;
            var args = new ButtonPressedEventArgs(b.Button);
            Properties.RaiseButtonPressed(args);
            OnClickButton(b.Button);
        }

        protected virtual void OnClickButton(EditorButton button) => Properties.RaiseButtonClick(new ButtonPressedEventArgs(button));
        public void PerformClick(EditorButton button) => OnClickButton(button);
    }

    public class SpinEdit : ButtonEdit
    {
        public override string EditorTypeName => "SpinEdit";
        public new RepositoryItemSpinEdit Properties => (RepositoryItemSpinEdit)base.Properties;

        public decimal Value
        {
            get => decimal.TryParse(Text, out var d) ? d : 0m;
            set => EditValue = Math.Max(Properties.MinValue, Math.Min(Properties.MaxValue, value));
        }

        protected override void OnClickButton(EditorButton button)
        {
            if (button.Kind == ButtonPredefines.SpinUp) Value += Properties.Increment;
            else if (button.Kind == ButtonPredefines.SpinDown) Value -= Properties.Increment;
            base.OnClickButton(button);
        }
    }

    public class HyperLinkEdit : ButtonEdit
    {
        public HyperLinkEdit() { MaskBox.ReadOnly = true; MaskBox.Cursor = Cursors.Hand; MaskBox.Click += (s, e) => ShowBrowser(); }

        public event OpenLinkEventHandler OpenLink { add => Properties.OpenLink += value; remove => Properties.OpenLink -= value; }

        public override string EditorTypeName => "HyperLinkEdit";
        public new RepositoryItemHyperLinkEdit Properties => (RepositoryItemHyperLinkEdit)base.Properties;

        public void ShowBrowser()
        {
            var args = new OpenLinkEventArgs(EditValue);
            Properties.RaiseOpenLink(args);
            if (!args.Handled && args.EditValue != null)
            {
                try { Process.Start(args.EditValue.ToString()); } catch (Exception ex) when (ex is Win32Exception || ex is InvalidOperationException) { }
            }
        }
    }
}
