// Stand-in for DevExpress.XtraEditors.Popup forms: a borderless WinForms form under the editor (list box, calendar) and their painters.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.Popup
{
    public class PopupBaseFormPainter
    {
        public virtual void Draw(GraphicsCache cache, Rectangle bounds)
            => cache.Graphics.DrawRectangle(cache.GetPen(SystemColors.ControlDark), bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
    }

    public class PopupBaseSizeableFormPainter : PopupBaseFormPainter { }

    public class PopupBaseForm : Form
    {
        private PopupBaseFormPainter _painter;

        public PopupBaseForm(PopupBaseEdit ownerEdit)
        {
            OwnerEdit = ownerEdit;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            KeyPreview = true;
            Padding = new Padding(1);
            Deactivate += (s, e) => ClosePopup(false, null);
        }

        public PopupBaseEdit OwnerEdit { get; }
        protected PopupBaseFormPainter Painter => _painter ?? (_painter = CreatePainter());
        protected virtual PopupBaseFormPainter CreatePainter() => new PopupBaseFormPainter();
        protected virtual Size CalcFormSize(int width) => new Size(width, 150);

        protected internal virtual void ShowPopupForm(Point location, int width)
        {
            Size = CalcFormSize(width);
            Location = location;
            Show(OwnerEdit?.FindForm());
            Activate();
        }

        public virtual void ClosePopup(bool accept, object value)
        {
            if (!Visible) return;
            if (OwnerEdit != null) OwnerEdit.OnPopupClosed(value, accept); else Hide();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape) ClosePopup(false, null);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var cache = new GraphicsCache(e)) Painter.Draw(cache, ClientRectangle);
        }
    }

    public class PopupBaseSizeableForm : PopupBaseForm
    {
        public PopupBaseSizeableForm(PopupBaseEdit ownerEdit) : base(ownerEdit) { }
        protected override PopupBaseFormPainter CreatePainter() => new PopupBaseSizeableFormPainter();
    }

    public class PopupListBoxForm : PopupBaseSizeableForm
    {
        private PopupListBox _listBox;

        public PopupListBoxForm(PopupBaseEdit ownerEdit) : base(ownerEdit) { }

        public PopupListBox ListBox
        {
            get
            {
                if (_listBox == null)
                {
                    _listBox = CreateListBox();
                    _listBox.Dock = DockStyle.Fill;
                    Controls.Add(_listBox);
                }
                return _listBox;
            }
        }

        protected virtual PopupListBox CreateListBox() => new PopupListBox(this);
    }

    public class ComboBoxPopupListBoxForm : PopupListBoxForm
    {
        public ComboBoxPopupListBoxForm(ComboBoxEdit ownerEdit) : base(ownerEdit) { }

        public new ComboBoxEdit OwnerEdit => (ComboBoxEdit)base.OwnerEdit;

        protected override PopupListBox CreateListBox() => new ComboBoxPopupListBox(this);

        protected override Size CalcFormSize(int width)
        {
            var rows = Math.Max(1, Math.Min(OwnerEdit.Properties.DropDownRows, OwnerEdit.Properties.Items.Count));
            return new Size(width, rows * ListBox.ItemHeight + Padding.Vertical + 2);
        }

        protected internal override void ShowPopupForm(Point location, int width)
        {
            var list = ListBox;
            list.BeginUpdate();
            list.ItemsCore.Clear();
            foreach (var item in OwnerEdit.Properties.Items) list.ItemsCore.Add(item);
            list.EndUpdate();
            list.SelectedIndex = OwnerEdit.SelectedIndex;
            base.ShowPopupForm(location, width);
        }
    }

    public class PopupDateEditForm : PopupBaseForm
    {
        private readonly MonthCalendar _calendar = new MonthCalendar { MaxSelectionCount = 1 };

        public PopupDateEditForm(DateEdit ownerEdit) : base(ownerEdit)
        {
            _calendar.Dock = DockStyle.Fill;
            _calendar.DateSelected += (s, e) => ClosePopup(true, e.Start);
            Controls.Add(_calendar);
        }

        protected override Size CalcFormSize(int width) => new Size(_calendar.PreferredSize.Width + 2, _calendar.PreferredSize.Height + 2);
    }

    public class PopupListBox : BaseListBoxControl
    {
        public PopupListBox(PopupListBoxForm ownerForm)
        {
            OwnerForm = ownerForm;
            HotTrackItems = true;
            InnerListBox.MouseClick += (s, e) =>
            {
                var i = InnerListBox.IndexFromPoint(e.Location);
                if (i >= 0) OwnerForm.ClosePopup(true, ItemsCore[i]);
            };
            InnerListBox.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter && SelectedIndex >= 0) OwnerForm.ClosePopup(true, SelectedItem); };
        }

        public PopupListBoxForm OwnerForm { get; }
        protected override BaseStyleControlViewInfo CreateViewInfo() => new PopupListBoxViewInfo(this);
    }

    public class ComboBoxPopupListBox : PopupListBox
    {
        public ComboBoxPopupListBox(ComboBoxPopupListBoxForm ownerForm) : base(ownerForm) { }

        public override string GetItemText(int index)
            => ((ComboBoxPopupListBoxForm)OwnerForm).OwnerEdit.Properties.Items.GetItemDescription(ItemsCore[index]);
    }

    public class PopupListBoxViewInfo : BaseListBoxViewInfo
    {
        public PopupListBoxViewInfo(PopupListBox owner) : base(owner) { }
    }
}
