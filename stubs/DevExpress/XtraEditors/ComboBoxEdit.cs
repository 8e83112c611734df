// Stand-in for DevExpress.XtraEditors popup editors: PopupBaseEdit (opens a popup form under itself), ComboBoxEdit and DateEdit.
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class PopupBaseEdit : ButtonEdit
    {
        private PopupBaseForm _popupForm;

        public event EventHandler QueryPopUp;
        public event EventHandler Popup;
        public event EventHandler Closed;

        public new RepositoryItemPopupBase Properties => (RepositoryItemPopupBase)base.Properties;
        public bool IsPopupOpen => _popupForm != null && _popupForm.Visible;
        protected PopupBaseForm PopupForm => _popupForm;

        protected virtual PopupBaseForm CreatePopupForm() => null;

        public virtual void ShowPopup()
        {
            if (IsPopupOpen || !Properties.RaiseQueryPopUp()) return;
            QueryPopUp?.Invoke(this, EventArgs.Empty);
            if (_popupForm == null || _popupForm.IsDisposed) _popupForm = CreatePopupForm();
            if (_popupForm == null) return;
            _popupForm.ShowPopupForm(PointToScreen(new Point(0, Height)), Width);
            Properties.RaisePopup();
            Popup?.Invoke(this, EventArgs.Empty);
        }

        public virtual void ClosePopup()
        {
            if (!IsPopupOpen) return;
            _popupForm.Hide();
            Properties.RaiseClosed();
            Closed?.Invoke(this, EventArgs.Empty);
        }

        protected internal virtual void OnPopupClosed(object value, bool accept)
        {
            ClosePopup();
            if (accept) EditValue = value;
            Focus();
        }

        protected override void OnClickButton(EditorButton button)
        {
            if (button.Kind == ButtonPredefines.Combo || button.Kind == ButtonPredefines.DropDown) { if (IsPopupOpen) ClosePopup(); else ShowPopup(); }
            base.OnClickButton(button);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.F4 || e.Alt && e.KeyCode == Keys.Down) { ShowPopup(); e.Handled = true; }
            else if (e.KeyCode == Keys.Escape) ClosePopup();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _popupForm?.Dispose();
            base.Dispose(disposing);
        }
    }

    public class ComboBoxEdit : PopupBaseEdit
    {
        public event EventHandler SelectedIndexChanged;
        public event EventHandler SelectedValueChanged;

        public override string EditorTypeName => "ComboBoxEdit";
        public new RepositoryItemComboBox Properties => (RepositoryItemComboBox)base.Properties;

        public int SelectedIndex
        {
            get => EditValue == null ? -1 : Properties.Items.IndexOf(EditValue);
            set => EditValue = value >= 0 && value < Properties.Items.Count ? Properties.Items[value] : null;
        }

        public object SelectedItem { get => SelectedIndex >= 0 ? EditValue : null; set => EditValue = value; }

        protected override PopupBaseForm CreatePopupForm() => new ComboBoxPopupListBoxForm(this);

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            SelectedValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || IsPopupOpen || Properties.Items.Count == 0) return;
            if (e.KeyCode == Keys.Down) { SelectedIndex = Math.Min(Properties.Items.Count - 1, SelectedIndex + 1); e.Handled = true; }
            else if (e.KeyCode == Keys.Up) { SelectedIndex = Math.Max(0, SelectedIndex - 1); e.Handled = true; }
        }
    }

    public class DateEdit : PopupBaseEdit
    {
        public override string EditorTypeName => "DateEdit";
        public new RepositoryItemDateEdit Properties => (RepositoryItemDateEdit)base.Properties;

        public DateTime DateTime
        {
            get => EditValue is DateTime d ? d : DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out var p) ? p : DateTime.MinValue;
            set => EditValue = value;
        }

        protected override PopupBaseForm CreatePopupForm() => new PopupDateEditForm(this);
    }
}
