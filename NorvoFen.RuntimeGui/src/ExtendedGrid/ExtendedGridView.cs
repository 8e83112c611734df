/*
 * Lets the user reorder the grid's rows by changing an integer order-position property on each
 * bound row object, which the view sorts ascending. EnableSorting must run first: it locks sorting
 * to that column, normalizes the stored values and hooks mouse and drag events. A left-button
 * press on a row is remembered, moving past the system drag size starts a drag, and a drop calls
 * moveRow to give the dragged row a value between the target and the row after it. MoveRowUpByOne
 * and MoveRowDownByOne instead swap values with a neighbour. Every read and write of the position
 * goes through reflection by field name.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using SolsaRel.Skinning.CustomGrid;

namespace NorvoFen.RuntimeGui.ExtendedGrid {
	public class ExtendedGridView : MyGridView {
		bool _sortingConfigured;
		string _orderPositionFieldName;
		GridHitInfo _downHitInfo;

		/// <summary>
		/// The position column is matched case-insensitively, or added if absent. It is made the
		/// only sort, ascending at sort index 0. A SortIndex other than 0 afterwards raises the
		/// exception, and drag-and-drop is wired only after the values are normalized.
		/// </summary>
		public void EnableSorting(string orderPositionFieldName) {
			_orderPositionFieldName = orderPositionFieldName;
			_sortingConfigured = true;
			OptionsCustomization.AllowSort = false;
			OptionsView.ShowGroupPanel = false;

			GridColumn position = null;
			foreach(GridColumn column in Columns)
				if(string.Compare(column.FieldName, orderPositionFieldName, StringComparison.InvariantCultureIgnoreCase) == 0) {
					position = column;
					break;
				}

			if(position == null) {
				position = new GridColumn { FieldName = orderPositionFieldName };
				Columns.Add(position);
			}

			position.Visible = true;
			position.VisibleIndex = 1;

			SortInfo.ClearSorting();
			ClearSorting();
			position.SortOrder = ColumnSortOrder.Ascending;

			position.SortIndex = 0;
			SortInfo.Add(position, ColumnSortOrder.Ascending);

			if(position.SortIndex != 0)
				throw new Exception("Call 'EnableSorting' _after_ you assigned the data source.");

			ensureOrderPositionSet();

			enableDragAndDropReordering();
		}

		void enableDragAndDropReordering() {
			MouseDown += ExtendedGridView_MouseDown;
			MouseMove += ExtendedGridView_MouseMove;

			GridControl.DragOver += GridControl_DragOver;
			GridControl.DragDrop += GridControl_DragDrop;

			GridControl.AllowDrop = true;
		}

		/// <summary>
		/// Clears the pending drag on every press, so a drag can only start from a plain left click
		/// on a valid row with no modifier keys held.
		/// </summary>
		void ExtendedGridView_MouseDown(object sender, MouseEventArgs e) {
			GridView view = (GridView)sender;
			_downHitInfo = null;
			GridHitInfo hitInfo = view.CalcHitInfo(new Point(e.X, e.Y));
			if(ModifierKeys == Keys.None) {
				if(e.Button == MouseButtons.Left && hitInfo.InRow && !(hitInfo.RowHandle == GridControl.InvalidRowHandle))
					_downHitInfo = hitInfo;
			}
		}

		void ExtendedGridView_MouseMove(object sender, MouseEventArgs e) {
			GridView view = (GridView)sender;
			if(e.Button == MouseButtons.Left && _downHitInfo != null) {

				Size dragSize = SystemInformation.DragSize;
				// The rectangle has the system drag size and is centred on the press point, so
				// small jitter while clicking does not start a drag.
				Rectangle dragRect = new Rectangle(
					new Point(
						_downHitInfo.HitPoint.X - dragSize.Width / 2,
						_downHitInfo.HitPoint.Y - dragSize.Height / 2),
					dragSize);
				if(!dragRect.Contains(new Point(e.X, e.Y))) {
					// The hit info itself is the drag payload, which DragOver and DragDrop read
					// back by the GridHitInfo type.
					view.GridControl.DoDragDrop(_downHitInfo, DragDropEffects.All);
					_downHitInfo = null;
				}
			}
		}

		void GridControl_DragOver(object sender, DragEventArgs e) {
			if(e.Data.GetDataPresent(typeof(GridHitInfo))) {
				GridHitInfo sourceHitInfo = e.Data.GetData(typeof(GridHitInfo)) as GridHitInfo;
				if(sourceHitInfo != null) {
					GridControl grid = (GridControl)sender;
					GridView view = (GridView)grid.MainView;
					GridHitInfo hi = view.CalcHitInfo(grid.PointToClient(new Point(e.X, e.Y)));
					// Shows Move only over a valid row that differs from the dragged one; anything
					// else shows None.
					if(hi.InRow && hi.RowHandle != sourceHitInfo.RowHandle && !(hi.RowHandle == GridControl.InvalidRowHandle))
						e.Effect = DragDropEffects.Move;
					else
						e.Effect = DragDropEffects.None;
				}
			}
		}

		void GridControl_DragDrop(object sender, DragEventArgs e) {
			GridControl grid = (GridControl)sender;
			GridView view = (GridView)grid.MainView;

			GridHitInfo sourceHitInfo = (GridHitInfo)e.Data.GetData(typeof(GridHitInfo));
			GridHitInfo hitInfo = view.CalcHitInfo(grid.PointToClient(new Point(e.X, e.Y)));

			int sourceRow = sourceHitInfo.RowHandle;
			int targetRow = hitInfo.RowHandle;

			moveRow(sourceRow, targetRow);
		}

		/// <summary>
		/// Does nothing when the target is the source, or when the source handle is target + 1,
		/// since that row already follows the target. If there is no row at target + 1, the source
		/// gets the target's value + 1. Otherwise it gets the midpoint of the target's value and
		/// the next row's value. RefreshData re-sorts by the new values.
		/// </summary>
		void moveRow(int sourceRow, int targetRow) {
			if(sourceRow != targetRow && sourceRow != targetRow + 1) {
				GridView grid = this;
				object row = grid.GetRow(targetRow);
				object nextRow = grid.GetRow(targetRow + 1);
				object sourceRowVar = grid.GetRow(sourceRow);

				int rowOrder = (int)callGetProperty(row, _orderPositionFieldName);
				if(nextRow == null)
					callSetProperty(sourceRowVar, _orderPositionFieldName, rowOrder + 1);
				else {
					int nextOrder = (int)callGetProperty(nextRow, _orderPositionFieldName);
					// Without room between the two values, the rows after the target are moved up first.
					if(nextOrder - rowOrder < 2) {
						// Example: target 3 and next 4 give shift = 1, so the later rows move up
						// by one, next becomes 5 and the source gets (3 + 5) / 2 = 4. With target
						// 3 and next 3, shift = 2, next becomes 5 and the source again gets 4.
						int shift = rowOrder + 2 - nextOrder;
						for(int visibleIndex = grid.GetVisibleIndex(targetRow) + 1; visibleIndex < grid.RowCount; visibleIndex++) {
							object laterRow = grid.GetRow(grid.GetRowHandle(visibleIndex));
							// The dragged row is skipped because its value is overwritten right
							// after the loop.
							if(laterRow != sourceRowVar)
								callSetProperty(laterRow, _orderPositionFieldName, (int)callGetProperty(laterRow, _orderPositionFieldName) + shift);
						}
						nextOrder += shift;
					}
					callSetProperty(sourceRowVar, _orderPositionFieldName, (rowOrder + nextOrder) / 2);
				}

				RefreshData();
			}
		}


		/// <summary>
		/// Swaps position values with the row just above by visible index; the first row wraps
		/// around and swaps with the last. Normalizing first ensures the two values differ, so the
		/// swap really changes the order.
		/// </summary>
		public void MoveRowUpByOne(int rowHandle) {
			checkSortingConfigured();
			if(RowCount > 1) {
				ensureOrderPositionSet();

				object row = GetRow(rowHandle);
				int visibleIndex = GetVisibleIndex(rowHandle);
				int predecessorVisibleIndex = visibleIndex - 1;
				if(predecessorVisibleIndex < 0)
					predecessorVisibleIndex = RowCount - 1;
				int predecessorRowHandle = GetRowHandle(predecessorVisibleIndex);
				object predecessor = GetRow(predecessorRowHandle);

				object orderPosition = callGetProperty(row, _orderPositionFieldName);
				callSetProperty(row, _orderPositionFieldName, callGetProperty(predecessor, _orderPositionFieldName));
				callSetProperty(predecessor, _orderPositionFieldName, orderPosition);

				RefreshData();
			}
		}

		/// <summary>
		/// Mirror of MoveRowUpByOne: swaps with the next visible row, and the last row wraps around
		/// to swap with the first.
		/// </summary>
		public void MoveRowDownByOne(int rowHandle) {
			checkSortingConfigured();
			if(RowCount > 1) {
				ensureOrderPositionSet();

				object row = GetRow(rowHandle);
				int visibleIndex = GetVisibleIndex(rowHandle);
				int successorVisibleIndex = visibleIndex + 1;
				if(successorVisibleIndex >= RowCount)
					successorVisibleIndex = 0;
				int successorRowHandle = GetRowHandle(successorVisibleIndex);
				object successor = GetRow(successorRowHandle);

				object orderPosition = callGetProperty(row, _orderPositionFieldName);
				callSetProperty(row, _orderPositionFieldName, callGetProperty(successor, _orderPositionFieldName));
				callSetProperty(successor, _orderPositionFieldName, orderPosition);

				RefreshData();
			}
		}

		/// <summary>
		/// Walks the rows in visible order and makes the values strictly increasing. A value larger
		/// than the previous one is kept; any other value becomes the previous value + 1. Example:
		/// 2, 2, 1, 5 becomes 2, 3, 4, 5, and a first value below 0 becomes 0. Only changed values
		/// are written back.
		/// </summary>
		void ensureOrderPositionSet() {
			int minOrderPosition = -1;
			for(int visibleIndex = 0; visibleIndex < RowCount; visibleIndex++) {
				int rowHandle = GetRowHandle(visibleIndex);
				object row = GetRow(rowHandle);
				int orderPosition = (int)callGetProperty(row, _orderPositionFieldName);

				if(orderPosition <= minOrderPosition)
					minOrderPosition++;
				else
					minOrderPosition = orderPosition;
				if((int)callGetProperty(row, _orderPositionFieldName) != minOrderPosition)
					callSetProperty(row, _orderPositionFieldName, minOrderPosition);
			}
		}

		void checkSortingConfigured() {
			if(!_sortingConfigured)
				throw new Exception("Sorting must be enabled with a call to 'EnableSorting'.");
		}

		/// <summary>
		/// Reads the property through reflection, ignoring name case and accepting non-public
		/// instance properties. Callers cast the result to int.
		/// </summary>
		static object callGetProperty(object obj, string propertyName) {
			Type type = obj.GetType();
			return type.InvokeMember(propertyName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty,
				null, obj, new object[] { });
		}

		static void callSetProperty(object obj, string propertyName, object value) {
			Type type = obj.GetType();
			type.InvokeMember(propertyName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetProperty,
				null, obj, new[] { value });
		}
	}
}
