// Stand-in for DevExpress.XtraGrid: GridControl (a WinForms DataGridView) and its GridView over the data source's rows, with columns, sorting, selection and hit tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid
{
    public class GridControl : DataGridView
    {
        public const int InvalidRowHandle = int.MinValue + 1;
        private GridView _mainView;

        public GridControl()
        {
            AutoGenerateColumns = true;
            ReadOnly = true;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            RowHeadersVisible = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        }

        public GridView MainView
        {
            get => _mainView ?? (MainView = new GridView());
            set { _mainView = value; if (value != null) value.GridControl = this; }
        }

        public new object DataSource { get => base.DataSource; set { base.DataSource = value; _mainView?.RefreshData(); } }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; } = true;
        public int VisibleIndex { get; set; } = -1;
        public int Width { get; set; } = 75;
        public ColumnSortOrder SortOrder { get; set; }
        public int SortIndex { get; set; } = -1;
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        internal GridView View { get; set; }
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        private readonly GridView _view;
        public GridColumnCollection(GridView view) { _view = view; }
        public GridColumn this[string fieldName] => this.FirstOrDefault(c => string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase));
        public GridColumn AddField(string fieldName) { var c = new GridColumn { FieldName = fieldName }; Add(c); return c; }
        public GridColumn ColumnByFieldName(string fieldName) => this[fieldName];
        protected override void InsertItem(int index, GridColumn item) { item.View = _view; base.InsertItem(index, item); }
    }

    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
        public GridColumn Column { get; }
        public ColumnSortOrder SortOrder { get; }
    }

    public class GridColumnSortInfoCollection : Collection<GridColumnSortInfo>
    {
        private readonly GridView _view;
        public GridColumnSortInfoCollection(GridView view) { _view = view; }
        public void Add(GridColumn column, ColumnSortOrder sortOrder)
        {
            column.SortOrder = sortOrder;
            column.SortIndex = Count;
            Add(new GridColumnSortInfo(column, sortOrder));
            _view.RefreshData();
        }
        public void ClearSorting() { foreach (var i in this) { i.Column.SortIndex = -1; i.Column.SortOrder = ColumnSortOrder.None; } Clear(); }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridOptionsCustomization { public bool AllowSort { get; set; } = true; public bool AllowFilter { get; set; } = true; }
    public class GridOptionsView { public bool ShowGroupPanel { get; set; } = true; public bool ShowIndicator { get; set; } = true; }
    public class GridOptionsSelection { public bool MultiSelect { get; set; } }

    /// <summary>A view over the grid control's data source. A row handle is the row's index in the data source; a visible index its place in the sorted order.</summary>
    public class GridView : Component
    {
        private readonly List<int> _visibleRows = new List<int>();
        private readonly HashSet<int> _selected = new HashSet<int>();
        private GridControl _gridControl;
        private int _focusedRowHandle = GridControl.InvalidRowHandle;

        public GridView()
        {
            Columns = new GridColumnCollection(this);
            SortInfo = new GridColumnSortInfoCollection(this);
        }

        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseUp;
        public event EventHandler FocusedRowChanged;
        public event EventHandler SelectionChanged;

        public GridColumnCollection Columns { get; }
        public GridColumnSortInfoCollection SortInfo { get; }
        /// <summary>The view's filter in the suite's criteria text; the stand-in keeps it and does not filter rows by it.</summary>
        public string ActiveFilterString { get; set; }
        public bool ActiveFilterEnabled { get; set; } = true;
        [Browsable(false)]
        public object ActiveFilterCriteria { get; set; }
        [Browsable(false)]
        public List<object> ActiveFilter { get; } = new List<object>();
        [Browsable(false)]
        public List<object> MRUFilters { get; } = new List<object>();
        public void ClearColumnsFilter() => ActiveFilterString = null;
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridViewAppearances Appearance { get; } = new GridViewAppearances();

        public GridControl GridControl
        {
            get => _gridControl;
            set
            {
                if (_gridControl == value) return;
                if (_gridControl != null) { _gridControl.MouseDown -= OnGridMouseDown; _gridControl.MouseMove -= OnGridMouseMove; _gridControl.MouseUp -= OnGridMouseUp; }
                _gridControl = value;
                if (value != null) { value.MouseDown += OnGridMouseDown; value.MouseMove += OnGridMouseMove; value.MouseUp += OnGridMouseUp; }
                RefreshData();
            }
        }

        protected static Keys ModifierKeys => Control.ModifierKeys;

        private IList DataList
        {
            get
            {
                var ds = _gridControl?.DataSource;
                if (ds is IListSource ls) return ls.GetList();
                return ds as IList;
            }
        }

        public int RowCount => _visibleRows.Count;
        public int DataRowCount => RowCount;
        public int SelectedRowsCount => _selected.Count;

        public int FocusedRowHandle
        {
            get => _focusedRowHandle;
            set { if (_focusedRowHandle == value) return; _focusedRowHandle = value; SyncControlSelection(); FocusedRowChanged?.Invoke(this, EventArgs.Empty); }
        }

        public object GetRow(int rowHandle)
        {
            var list = DataList;
            return list != null && rowHandle >= 0 && rowHandle < list.Count ? list[rowHandle] : null;
        }

        public object GetFocusedRow() => GetRow(FocusedRowHandle);
        public int GetRowHandle(int visibleIndex) => visibleIndex >= 0 && visibleIndex < _visibleRows.Count ? _visibleRows[visibleIndex] : GridControl.InvalidRowHandle;
        public int GetVisibleRowHandle(int visibleIndex) => GetRowHandle(visibleIndex);
        public int GetVisibleIndex(int rowHandle) => _visibleRows.IndexOf(rowHandle);
        public bool IsDataRow(int rowHandle) => rowHandle >= 0 && DataList != null && rowHandle < DataList.Count;
        public bool IsValidRowHandle(int rowHandle) => IsDataRow(rowHandle);

        public void SelectRow(int rowHandle) { if (IsDataRow(rowHandle) && _selected.Add(rowHandle)) { SyncControlSelection(); SelectionChanged?.Invoke(this, EventArgs.Empty); } }
        public void UnselectRow(int rowHandle) { if (_selected.Remove(rowHandle)) { SyncControlSelection(); SelectionChanged?.Invoke(this, EventArgs.Empty); } }
        public void ClearSelection() { _selected.Clear(); SyncControlSelection(); SelectionChanged?.Invoke(this, EventArgs.Empty); }
        public int[] GetSelectedRows() => _visibleRows.Where(_selected.Contains).ToArray();
        public void ClearSorting() { SortInfo.ClearSorting(); RefreshData(); }

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            var row = GetRow(rowHandle);
            return row == null ? null : TypeDescriptor.GetProperties(row).Find(fieldName, true)?.GetValue(row);
        }

        public virtual void RefreshData()
        {
            var list = DataList;
            _visibleRows.Clear();
            if (list != null)
            {
                IEnumerable<int> rows = Enumerable.Range(0, list.Count);
                foreach (var s in SortInfo.OrderBy(x => x.Column.SortIndex))
                {
                    var field = s.Column.FieldName;
                    Func<int, object> key = h => GetRowCellValue(h, field);
                    rows = rows is IOrderedEnumerable<int> o
                        ? (s.SortOrder == ColumnSortOrder.Descending ? o.ThenByDescending(key, Comparer<object>.Default) : o.ThenBy(key, Comparer<object>.Default))
                        : (s.SortOrder == ColumnSortOrder.Descending ? rows.OrderByDescending(key, Comparer<object>.Default) : rows.OrderBy(key, Comparer<object>.Default));
                }
                _visibleRows.AddRange(rows);
            }
            _selected.RemoveWhere(h => !_visibleRows.Contains(h));
            _gridControl?.Invalidate();
        }

        public GridHitInfo CalcHitInfo(Point pt)
        {
            var info = new GridHitInfo { HitPoint = pt, RowHandle = GridControl.InvalidRowHandle };
            if (_gridControl == null) return info;
            var hit = _gridControl.HitTest(pt.X, pt.Y);
            if (hit.Type == DataGridViewHitTestType.Cell || hit.Type == DataGridViewHitTestType.RowHeader)
            {
                info.InRow = true;
                info.RowHandle = hit.RowIndex;
            }
            return info;
        }

        private void SyncControlSelection()
        {
            if (_gridControl == null) return;
            foreach (DataGridViewRow r in _gridControl.Rows) r.Selected = _selected.Contains(r.Index);
        }

        private void OnGridMouseDown(object sender, MouseEventArgs e)
        {
            var hit = CalcHitInfo(e.Location);
            if (hit.InRow) { if (!OptionsSelection.MultiSelect || ModifierKeys == Keys.None) _selected.Clear(); SelectRow(hit.RowHandle); FocusedRowHandle = hit.RowHandle; }
            MouseDown?.Invoke(this, e);
        }

        private void OnGridMouseMove(object sender, MouseEventArgs e) => MouseMove?.Invoke(this, e);
        private void OnGridMouseUp(object sender, MouseEventArgs e) => MouseUp?.Invoke(this, e);
    }

    public class GridViewAppearances
    {
        public AppearanceObject Row { get; } = new AppearanceObject();
        public AppearanceObject SelectedRow { get; } = new AppearanceObject();
        public AppearanceObject FocusedRow { get; } = new AppearanceObject();
        public AppearanceObject HideSelectionRow { get; } = new AppearanceObject();
        public AppearanceObject Empty { get; } = new AppearanceObject();
        public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class GridHitInfo
    {
        public Point HitPoint { get; set; }
        public bool InRow { get; set; }
        public int RowHandle { get; set; }
        public GridColumn Column { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Base.ViewInfo
{
    public class BaseHitInfo
    {
        public Point HitPoint { get; set; }
    }
}
