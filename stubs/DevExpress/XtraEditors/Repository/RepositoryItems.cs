// Stand-in for the DevExpress.XtraEditors.Repository items of the text-based editors (text, button, combo, memo, spin, date, hyperlink).
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemTextEdit : RepositoryItem
    {
        private string _nullValuePrompt;

        public override string EditorTypeName => "TextEdit";
        public string NullValuePrompt { get => _nullValuePrompt; set { _nullValuePrompt = value; OnPropertiesChanged(); } }
        public bool NullValuePromptShowForEmptyValue { get; set; }
        public int MaxLength { get; set; }
        public bool HideSelection { get; set; } = true;
        public char PasswordChar { get; set; }
        public bool UseSystemPasswordChar { get; set; }
        public System.Windows.Forms.CharacterCasing CharacterCasing { get; set; }
        public string NullText { get; set; } = string.Empty;
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public RepositoryItemButtonEdit()
        {
            Buttons.CollectionChanged += OnButtons_CollectionChanged;
            Buttons.Add(new EditorButton());
        }

        public event ButtonPressedEventHandler ButtonClick;
        public event ButtonPressedEventHandler ButtonPressed;

        public override string EditorTypeName => "ButtonEdit";
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get; set; }
        public DefaultBoolean AllowGlyphSkinning { get; set; }

        protected virtual void OnButtons_CollectionChanged(object sender, CollectionChangeEventArgs e) => OnPropertiesChanged();

        protected internal virtual void RaiseButtonClick(ButtonPressedEventArgs e) => ButtonClick?.Invoke(OwnerEdit, e);
        protected internal virtual void RaiseButtonPressed(ButtonPressedEventArgs e) => ButtonPressed?.Invoke(OwnerEdit, e);
    }

    public class RepositoryItemPopupBase : RepositoryItemButtonEdit
    {
        public RepositoryItemPopupBase() { Buttons[0].Kind = ButtonPredefines.Combo; }
        public int DropDownRows { get; set; } = 7;
        public PopupBorderStyles PopupBorderStyle { get; set; }
        public bool ShowDropDown { get; set; } = true;
        public event CancelEventHandler QueryPopUp;
        public event EventHandler Popup;
        public event EventHandler Closed;
        protected internal bool RaiseQueryPopUp() { var e = new CancelEventArgs(); QueryPopUp?.Invoke(OwnerEdit, e); return !e.Cancel; }
        protected internal void RaisePopup() => Popup?.Invoke(OwnerEdit, EventArgs.Empty);
        protected internal void RaiseClosed() => Closed?.Invoke(OwnerEdit, EventArgs.Empty);
    }

    public class RepositoryItemComboBox : RepositoryItemPopupBase
    {
        private ComboBoxItemCollection _items;

        public override string EditorTypeName => "ComboBoxEdit";
        public ComboBoxItemCollection Items => _items ?? (_items = CreateItemCollection());
        public bool Sorted { get; set; }
        public bool CycleOnDblClick { get; set; } = true;

        protected virtual ComboBoxItemCollection CreateItemCollection() => new ComboBoxItemCollection(this);

        public override string GetDisplayText(object editValue) => editValue == null ? string.Empty : Items.GetItemDescription(editValue);
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        public override string EditorTypeName => "MemoEdit";
        public System.Windows.Forms.ScrollBars ScrollBars { get; set; } = System.Windows.Forms.ScrollBars.Vertical;
        public bool WordWrap { get; set; } = true;
        public bool AcceptsReturn { get; set; } = true;
        public bool AcceptsTab { get; set; }
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemSpinEdit() { Buttons[0].Kind = ButtonPredefines.SpinUp; Buttons.Add(new EditorButton(ButtonPredefines.SpinDown)); }
        public override string EditorTypeName => "SpinEdit";
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; } = 100;
        public decimal Increment { get; set; } = 1;
        public bool IsFloatValue { get; set; } = true;
    }

    public class RepositoryItemDateEdit : RepositoryItemPopupBase
    {
        public override string EditorTypeName => "DateEdit";
        public DateTime MinValue { get; set; } = DateTime.MinValue;
        public DateTime MaxValue { get; set; } = DateTime.MaxValue;
    }

    public class RepositoryItemHyperLinkEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemHyperLinkEdit() { Buttons.Clear(); }
        public event OpenLinkEventHandler OpenLink;
        public override string EditorTypeName => "HyperLinkEdit";
        public Image Image { get; set; }
        public HorzAlignment ImageAlignment { get; set; }
        public Color LinkColor { get; set; }
        public bool SingleClick { get; set; }
        public string Caption { get; set; }
        protected internal void RaiseOpenLink(OpenLinkEventArgs e) => OpenLink?.Invoke(OwnerEdit, e);
    }
}

namespace DevExpress.XtraEditors.Controls
{
    using System;

    public class OpenLinkEventArgs : EventArgs
    {
        public OpenLinkEventArgs(object editValue) { EditValue = editValue; }
        public object EditValue { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void OpenLinkEventHandler(object sender, OpenLinkEventArgs e);
}
