// Stand-in for DevExpress.XtraEditors.Controls.EditorButton and EditorButtonCollection: the buttons of a ButtonEdit.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Controls
{
    public class EditorButton
    {
        public EditorButton() { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public EditorButton(ButtonPredefines kind, string caption) { Kind = kind; Caption = caption; }

        public ButtonPredefines Kind { get; set; } = ButtonPredefines.Ellipsis;
        public string Caption { get; set; }
        public Image Image { get; set; }
        public Image ActualImage => Image;
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public bool IsLeft { get; set; }
        public int Width { get; set; } = -1;
        public object Tag { get; set; }
        public string ToolTip { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public int Index { get; internal set; }
    }

    public class EditorButtonCollection : Collection<EditorButton>
    {
        public event CollectionChangeEventHandler CollectionChanged;

        public void AddRange(EditorButton[] buttons) { foreach (var b in buttons) Add(b); }
        public int VisibleCount { get { var n = 0; foreach (var b in this) if (b.Visible) n++; return n; } }

        protected override void InsertItem(int index, EditorButton item) { base.InsertItem(index, item); Changed(CollectionChangeAction.Add, item); }
        protected override void RemoveItem(int index) { var item = this[index]; base.RemoveItem(index); Changed(CollectionChangeAction.Remove, item); }
        protected override void ClearItems() { base.ClearItems(); Changed(CollectionChangeAction.Refresh, null); }

        private void Changed(CollectionChangeAction action, EditorButton item)
        {
            for (var i = 0; i < Count; i++) this[i].Index = i;
            CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(action, item));
        }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);
}
