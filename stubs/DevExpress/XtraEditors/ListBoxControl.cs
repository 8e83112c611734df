// Stand-in for DevExpress.XtraEditors list boxes: BaseListBoxControl hosts an owner-drawn WinForms ListBox; ListBoxControl, CheckedListBoxControl, ImageListBoxControl.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors
{
    public class ListBoxDrawItemEventArgs : EventArgs
    {
        public ListBoxDrawItemEventArgs(GraphicsCache cache, AppearanceObject appearance, Rectangle bounds, object item, int index, DrawItemState state)
        {
            Cache = cache; Appearance = appearance; Bounds = bounds; Item = item; Index = index; State = state;
        }

        public GraphicsCache Cache { get; }
        public Graphics Graphics => Cache.Graphics;
        public AppearanceObject Appearance { get; }
        public Rectangle Bounds { get; }
        public object Item { get; }
        public int Index { get; }
        public DrawItemState State { get; }
        public bool Handled { get; set; }
    }

    public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);

    public class BaseListBoxControl : BaseStyleControl
    {
        private readonly ListBox _list;
        private int _hotIndex = -1;

        public BaseListBoxControl()
        {
            _list = new ListBox { BorderStyle = System.Windows.Forms.BorderStyle.None, DrawMode = DrawMode.OwnerDrawFixed, IntegralHeight = false, Dock = DockStyle.Fill };
            _list.DrawItem += OnInnerDrawItem;
            _list.SelectedIndexChanged += (s, e) => { OnSelectedIndexChanged(EventArgs.Empty); };
            _list.Click += (s, e) => OnClick(e);
            _list.DoubleClick += (s, e) => OnDoubleClick(e);
            _list.MouseDown += (s, e) => OnMouseDown(e);
            _list.MouseUp += (s, e) => OnMouseUp(e);
            _list.MouseClick += (s, e) => OnMouseClick(e);
            _list.MouseMove += (s, e) => { var i = _list.IndexFromPoint(e.Location); if (i != _hotIndex) { _hotIndex = i; _list.Invalidate(); } OnMouseMove(e); };
            _list.MouseLeave += (s, e) => { _hotIndex = -1; _list.Invalidate(); OnMouseLeave(e); };
            _list.KeyDown += (s, e) => OnKeyDown(e);
            Controls.Add(_list);
        }

        public event EventHandler SelectedIndexChanged;
        public event EventHandler SelectedValueChanged;
        public event ListBoxDrawItemEventHandler DrawItem;

        protected ListBox InnerListBox => _list;
        public ListBox.ObjectCollection ItemsCore => _list.Items;
        public int ItemCount => _list.Items.Count;
        public virtual int ItemHeight { get => _list.ItemHeight; set => _list.ItemHeight = Math.Max(1, Math.Min(255, value)); }
        public int SelectedIndex { get => _list.SelectedIndex; set => _list.SelectedIndex = value; }
        public object SelectedItem { get => _list.SelectedItem; set => _list.SelectedItem = value; }
        public object SelectedValue => _list.SelectedItem;
        public SelectionMode SelectionMode { get => _list.SelectionMode; set => _list.SelectionMode = value; }
        public ListBox.SelectedObjectCollection SelectedItems => _list.SelectedItems;
        public ListBox.SelectedIndexCollection SelectedIndices => _list.SelectedIndices;
        public int TopIndex { get => _list.TopIndex; set => _list.TopIndex = value; }
        public bool HotTrackItems { get; set; }
        public bool HighlightedItemStyle { get; set; }
        public string DisplayMember { get => _list.DisplayMember; set => _list.DisplayMember = value; }
        public object DataSource { get => _list.DataSource; set => _list.DataSource = value; }
        public bool HorizontalScrollbar { get => _list.HorizontalScrollbar; set => _list.HorizontalScrollbar = value; }
        public int HotItemIndex => _hotIndex;

        public int IndexFromPoint(Point p) => _list.IndexFromPoint(p);
        public Rectangle GetItemRectangle(int index) => _list.GetItemRectangle(index);
        public object GetItem(int index) => _list.Items[index];
        public virtual string GetItemText(int index) => _list.GetItemText(_list.Items[index]);
        public void SetSelected(int index, bool value) => _list.SetSelected(index, value);
        public void ClearSelected() => _list.ClearSelected();
        public void BeginUpdate() => _list.BeginUpdate();
        public void EndUpdate() => _list.EndUpdate();
        public void MakeItemVisible(int index) { if (index >= 0 && index < ItemCount) _list.TopIndex = Math.Min(_list.TopIndex, index); }
        public new void Refresh() { base.Refresh(); _list.Invalidate(); }

        protected BaseListBoxItemPainter ItemPainter => ((BaseListBoxViewInfo)ViewInfo).ItemPainter;

        public event MeasureItemEventHandler MeasureItem
        {
            add { _list.DrawMode = DrawMode.OwnerDrawVariable; _list.MeasureItem += value; }
            remove { _list.MeasureItem -= value; }
        }
        protected override BaseStyleControlViewInfo CreateViewInfo() => new BaseListBoxViewInfo(this);
        protected override BaseControlPainter CreatePainter() => new BaseListBoxPainter();

        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            SelectedIndexChanged?.Invoke(this, e);
            SelectedValueChanged?.Invoke(this, e);
        }

        protected virtual void RaiseDrawItem(ListBoxDrawItemEventArgs e) => DrawItem?.Invoke(this, e);

        private void OnInnerDrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= _list.Items.Count) { e.DrawBackground(); return; }
            var state = e.State;
            if (e.Index == _hotIndex) state |= DrawItemState.HotLight;
            var app = new AppearanceObject(Appearance);
            if (!app.Options.UseFont) app.Font = Font;
            if (!app.Options.UseForeColor) app.ForeColor = ForeColor;
            if (!app.Options.UseBackColor) app.BackColor = BackColor;
            using (var cache = new GraphicsCache(e.Graphics))
            {
                var args = new ListBoxDrawItemEventArgs(cache, app, e.Bounds, _list.Items[e.Index], e.Index, state);
                RaiseDrawItem(args);
                if (args.Handled) return;
                var info = new ListBoxItemObjectInfoArgs((BaseListBoxViewInfo)ViewInfo, cache, e.Bounds, _list.Items[e.Index], e.Index, state, app) { Text = GetItemText(e.Index) };
                ItemPainter.DrawObject(info);
            }
        }

        protected override void OnBackColorChanged(EventArgs e) { base.OnBackColorChanged(e); _list.BackColor = BackColor; }
        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); _list.Font = Font; }
        protected override void OnPaint(PaintEventArgs e) { }
    }

    public class ListBoxControl : BaseListBoxControl
    {
        public ListBox.ObjectCollection Items => ItemsCore;
    }

    public class ImageListBoxItem
    {
        public ImageListBoxItem() { }
        public ImageListBoxItem(object value) { Value = value; }
        public ImageListBoxItem(object value, int imageIndex) { Value = value; ImageIndex = imageIndex; }
        public object Value { get; set; }
        public int ImageIndex { get; set; } = -1;
        public string Description { get; set; }
        public override string ToString() => Description ?? Value?.ToString() ?? string.Empty;
    }

    public class ImageListBoxControl : BaseListBoxControl
    {
        public ListBox.ObjectCollection Items => ItemsCore;
        public object ImageList { get; set; }
    }

    public class CheckedListBoxItem
    {
        public CheckedListBoxItem() { }
        public CheckedListBoxItem(object value) { Value = value; }
        public CheckedListBoxItem(object value, string description) { Value = value; Description = description; }
        public CheckedListBoxItem(object value, bool isChecked) { Value = value; CheckState = isChecked ? CheckState.Checked : CheckState.Unchecked; }
        public object Value { get; set; }
        public string Description { get; set; }
        public CheckState CheckState { get; set; }
        public bool Enabled { get; set; } = true;
        public object Tag { get; set; }
        public override string ToString() => Description ?? Value?.ToString() ?? string.Empty;
    }

    public class CheckedListBoxItemCollection : CollectionBase
    {
        private readonly CheckedListBoxControl _owner;
        internal CheckedListBoxItemCollection(CheckedListBoxControl owner) { _owner = owner; }
        public CheckedListBoxItem this[int index] => (CheckedListBoxItem)List[index];
        public int Add(object value) => List.Add(value as CheckedListBoxItem ?? new CheckedListBoxItem(value));
        public int Add(object value, bool isChecked) => List.Add(new CheckedListBoxItem(value, isChecked));
        public int Add(object value, string description) => List.Add(new CheckedListBoxItem(value, description));
        public void AddRange(CheckedListBoxItem[] items) { foreach (var i in items) List.Add(i); }
        public void Remove(object item) => List.Remove(item);
        protected override void OnInsertComplete(int index, object value) { base.OnInsertComplete(index, value); _owner.ItemsCore.Insert(index, value); }
        protected override void OnRemoveComplete(int index, object value) { base.OnRemoveComplete(index, value); _owner.ItemsCore.RemoveAt(index); }
        protected override void OnClearComplete() { base.OnClearComplete(); _owner.ItemsCore.Clear(); }
    }

    public class ItemCheckingEventArgs : CancelEventArgs
    {
        public ItemCheckingEventArgs(int index, CheckState newValue, CheckState oldValue) { Index = index; NewValue = newValue; OldValue = oldValue; }
        public int Index { get; }
        public CheckState NewValue { get; set; }
        public CheckState OldValue { get; }
    }

    public delegate void ItemCheckingEventHandler(object sender, ItemCheckingEventArgs e);

    public class CheckedListBoxControl : BaseListBoxControl
    {
        public CheckedListBoxControl()
        {
            Items = new CheckedListBoxItemCollection(this);
            InnerListBox.MouseClick += (s, e) =>
            {
                var i = InnerListBox.IndexFromPoint(e.Location);
                if (i >= 0 && e.X < InnerListBox.GetItemRectangle(i).X + 18) ToggleItem(i);
            };
            InnerListBox.KeyPress += (s, e) => { if (e.KeyChar == ' ' && SelectedIndex >= 0) ToggleItem(SelectedIndex); };
        }

        public event DevExpress.XtraEditors.Controls.ItemCheckEventHandler ItemCheck;
        public event ItemCheckingEventHandler ItemChecking;

        public CheckedListBoxItemCollection Items { get; }
        public bool CheckOnClick { get; set; }

        public void SetItemCheckState(int index, CheckState state)
        {
            var item = Items[index];
            if (item.CheckState == state) return;
            var checking = new ItemCheckingEventArgs(index, state, item.CheckState);
            ItemChecking?.Invoke(this, checking);
            if (checking.Cancel) return;
            item.CheckState = checking.NewValue;
            InnerListBox.Invalidate(InnerListBox.GetItemRectangle(index));
            ItemCheck?.Invoke(this, new DevExpress.XtraEditors.Controls.ItemCheckEventArgs(index, item.CheckState));
        }

        public void SetItemChecked(int index, bool value) => SetItemCheckState(index, value ? CheckState.Checked : CheckState.Unchecked);
        public CheckState GetItemCheckState(int index) => Items[index].CheckState;
        public bool GetItemChecked(int index) => Items[index].CheckState == CheckState.Checked;

        private void ToggleItem(int index)
            => SetItemCheckState(index, Items[index].CheckState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked);

        protected override BaseStyleControlViewInfo CreateViewInfo() => new CheckedListBoxViewInfo(this);
        protected override BaseControlPainter CreatePainter() => new PainterCheckedListBox();
    }
}

namespace DevExpress.XtraEditors.Controls
{
    using System;
    using System.Windows.Forms;

    public class ItemCheckEventArgs : EventArgs
    {
        public ItemCheckEventArgs(int index, CheckState state) { Index = index; State = state; }
        public int Index { get; }
        public CheckState State { get; }
    }

    public delegate void ItemCheckEventHandler(object sender, ItemCheckEventArgs e);
}
