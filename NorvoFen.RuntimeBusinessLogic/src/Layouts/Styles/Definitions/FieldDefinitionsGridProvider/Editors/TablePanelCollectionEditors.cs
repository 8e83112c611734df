/*
 * Supplies the WinForms collection editors for table-panel column and row lists in a property
 * grid. Each editor names the item type to create and turns a sequence value into a German count
 * with a singular or plural noun.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Editors
{
	public sealed class TablePanelColumnCollectionEditor : CollectionEditor
	{
		public TablePanelColumnCollectionEditor(Type type)
			: base(type)
		{
		}
		/// <summary>
		/// Type the editor creates when a new column entry is added.
		/// </summary>
		protected override Type CreateCollectionItemType()
		{
			return typeof(TablePanelColumn);
		}
		protected override string GetDisplayText(object value)
		{
			// Count() walks the whole sequence: 0 gives "0 Spalten", 1 gives "1 Spalte" and 4
			// gives "4 Spalten". Values that are not column sequences get the base text.
			if (value is IEnumerable<TablePanelColumn> columns)
			{
				var i = columns.Count();
				if (i != 1)
				{
					return $"{i} Spalten";
				}
				return "1 Spalte";
			}
			return base.GetDisplayText(value);
		}
	}
	public sealed class TablePanelRowCollectionEditor : CollectionEditor
	{
		public TablePanelRowCollectionEditor(Type type)
			: base(type)
		{
		}
		/// <summary>
		/// Type the editor creates when a new row entry is added.
		/// </summary>
		protected override Type CreateCollectionItemType()
		{
			return typeof(TablePanelRow);
		}
		protected override string GetDisplayText(object value)
		{
			// Same rule as for columns: 1 gives "1 Zeile" and any other count n gives "n Zeilen".
			if (value is IEnumerable<TablePanelRow> rows)
			{
				var i = rows.Count();
				if (i != 1)
				{
					return $"{i} Zeilen";
				}
				return "1 Zeile";
			}
			return base.GetDisplayText(value);
		}
	}
}
