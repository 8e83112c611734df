// Stand-in for DevExpress.Utils.Layout.TablePanel: a WinForms panel that lays its controls out in rows and columns (absolute, relative or auto-sized).
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils.Layout
{
    public enum TablePanelEntityStyle { AutoSize, Absolute, Relative }

    public abstract class TablePanelEntity
    {
        protected TablePanelEntity(TablePanelEntityStyle style, float value) { Style = style; Value = value; }
        public TablePanelEntityStyle Style { get; set; }
        public float Value { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class TablePanelColumn : TablePanelEntity
    {
        public TablePanelColumn() : base(TablePanelEntityStyle.Relative, 1) { }
        public TablePanelColumn(TablePanelEntityStyle style, float width) : base(style, width) { }
        public float Width { get => Value; set => Value = value; }
    }

    public class TablePanelRow : TablePanelEntity
    {
        public TablePanelRow() : base(TablePanelEntityStyle.Relative, 1) { }
        public TablePanelRow(TablePanelEntityStyle style, float height) : base(style, height) { }
        public float Height { get => Value; set => Value = value; }
    }

    public class TablePanelEntityCollection<T> : Collection<T> where T : TablePanelEntity
    {
        private readonly Control _owner;
        public TablePanelEntityCollection(Control owner) { _owner = owner; }
        public void AddRange(T[] items) { foreach (var i in items) Add(i); }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); _owner.PerformLayout(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); _owner.PerformLayout(); }
    }

    public class TablePanel : Panel, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
        private readonly Dictionary<Control, Point> _cells = new Dictionary<Control, Point>();

        public TablePanel()
        {
            Columns = new TablePanelEntityCollection<TablePanelColumn>(this);
            Rows = new TablePanelEntityCollection<TablePanelRow>(this);
        }

        public TablePanelEntityCollection<TablePanelColumn> Columns { get; }
        public TablePanelEntityCollection<TablePanelRow> Rows { get; }
        public bool UseSkinIndents { get; set; }

        public void SetColumn(Control control, int column) { _cells[control] = new Point(column, GetRow(control)); PerformLayout(); }
        public void SetRow(Control control, int row) { _cells[control] = new Point(GetColumn(control), row); PerformLayout(); }
        public void SetCell(Control control, int row, int column) { _cells[control] = new Point(column, row); PerformLayout(); }
        public int GetColumn(Control control) => _cells.TryGetValue(control, out var p) ? p.X : 0;
        public int GetRow(Control control) => _cells.TryGetValue(control, out var p) ? p.Y : 0;

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (Columns.Count == 0 && Rows.Count == 0) return;
            var area = DisplayRectangle;
            var widths = Sizes(Columns, area.Width, c => MaxExtent(c, true));
            var heights = Sizes(Rows, area.Height, r => MaxExtent(r, false));
            foreach (Control c in Controls)
            {
                if (!c.Visible) continue;
                var col = Math.Min(GetColumn(c), Math.Max(0, widths.Length - 1));
                var row = Math.Min(GetRow(c), Math.Max(0, heights.Length - 1));
                var x = area.X; for (var i = 0; i < col; i++) x += widths[i];
                var y = area.Y; for (var i = 0; i < row; i++) y += heights[i];
                var cell = new Rectangle(x, y, widths.Length > 0 ? widths[col] : area.Width, heights.Length > 0 ? heights[row] : area.Height);
                cell = new Rectangle(cell.X + c.Margin.Left, cell.Y + c.Margin.Top, Math.Max(0, cell.Width - c.Margin.Horizontal), Math.Max(0, cell.Height - c.Margin.Vertical));
                c.Bounds = Place(c, cell);
            }
        }

        private static Rectangle Place(Control c, Rectangle cell)
        {
            if (c.Dock == DockStyle.Fill) return cell;
            var a = c.Anchor;
            int w = c.Width, h = c.Height, x, y;
            if ((a & AnchorStyles.Left) != 0 && (a & AnchorStyles.Right) != 0) { x = cell.X; w = cell.Width; }
            else if ((a & AnchorStyles.Right) != 0) x = cell.Right - w;
            else if ((a & AnchorStyles.Left) != 0) x = cell.X;
            else x = cell.X + (cell.Width - w) / 2;
            if ((a & AnchorStyles.Top) != 0 && (a & AnchorStyles.Bottom) != 0) { y = cell.Y; h = cell.Height; }
            else if ((a & AnchorStyles.Bottom) != 0) y = cell.Bottom - h;
            else if ((a & AnchorStyles.Top) != 0) y = cell.Y;
            else y = cell.Y + (cell.Height - h) / 2;
            return new Rectangle(x, y, w, h);
        }

        private int MaxExtent(int index, bool column)
        {
            var max = 0;
            foreach (Control c in Controls)
                if (c.Visible && (column ? GetColumn(c) : GetRow(c)) == index)
                    max = Math.Max(max, column ? c.Width + c.Margin.Horizontal : c.Height + c.Margin.Vertical);
            return max;
        }

        private static int[] Sizes<T>(IList<T> entities, int total, Func<int, int> autoSize) where T : TablePanelEntity
        {
            var sizes = new int[entities.Count];
            var rest = total;
            float relative = 0;
            for (var i = 0; i < entities.Count; i++)
            {
                var e = entities[i];
                if (!e.Visible) continue;
                if (e.Style == TablePanelEntityStyle.Absolute) sizes[i] = (int)e.Value;
                else if (e.Style == TablePanelEntityStyle.AutoSize) sizes[i] = autoSize(i);
                else { relative += e.Value; continue; }
                rest -= sizes[i];
            }
            rest = Math.Max(0, rest);
            for (var i = 0; i < entities.Count; i++)
                if (entities[i].Visible && entities[i].Style == TablePanelEntityStyle.Relative && relative > 0)
                    sizes[i] = (int)(rest * entities[i].Value / relative);
            return sizes;
        }
    }
}
