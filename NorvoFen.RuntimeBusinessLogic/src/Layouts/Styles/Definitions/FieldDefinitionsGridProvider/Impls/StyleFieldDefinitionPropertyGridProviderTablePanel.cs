/*
 * Shows the layout settings of a table-panel field definition in a property grid. Each public
 * property reads and writes straight through to the owning WebStyleFieldDefinitionTablePanel, so
 * grid edits go to that definition and this class keeps no state of its own. The row and column
 * lists use the collection editors and array converters from the Editors namespace. The
 * DefaultValue attributes let the grid tell default settings from changed ones.
 */
using System.ComponentModel;
using System.Drawing.Design;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Editors;
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
	internal sealed class StyleFieldDefinitionPropertyGridProviderTablePanel : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
	{
		/// <summary>
		/// Casts base.Owner on every access. The constructor accepts any
		/// WebStyleFieldDefinitionBase, so an owner of another definition type throws
		/// InvalidCastException only on the first property access. Browsable(false) keeps this
		/// helper out of the grid.
		/// </summary>
		[Browsable(false)]
		private new WebStyleFieldDefinitionTablePanel Owner => (WebStyleFieldDefinitionTablePanel)base.Owner;
		[LocalizableCategory("Category_Layout", typeof(StyleFieldResources))]
		[LocalizableDisplayName("DisplayName_AutoScroll", typeof(StyleFieldResources))]
		[DefaultValue(null)]
		public bool? AutoScroll
		{
			get
			{
				return Owner.AutoScroll;
			}
			set
			{
				Owner.AutoScroll = value;
			}
		}
		[LocalizableCategory("Category_Layout", typeof(StyleFieldResources))]
		[LocalizableDisplayName("DisplayName_Rows", typeof(StyleFieldResources))]
		[Editor(typeof(TablePanelRowCollectionEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(TablePanelRowArrayConverter))]
		public WebStyleFieldDefinitionTablePanel.IntelliList<TablePanelRow> Rows
		{
			get
			{
				return Owner.Rows;
			}
			set
			{
				Owner.Rows = value;
			}
		}
		[LocalizableCategory("Category_Layout", typeof(StyleFieldResources))]
		[LocalizableDisplayName("DisplayName_Columns", typeof(StyleFieldResources))]
		[Editor(typeof(TablePanelColumnCollectionEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(TablePanelColumnArrayConverter))]
		public WebStyleFieldDefinitionTablePanel.IntelliList<TablePanelColumn> Columns
		{
			get
			{
				return Owner.Columns;
			}
			set
			{
				Owner.Columns = value;
			}
		}
		[LocalizableCategory("Category_Layout", typeof(StyleFieldResources))]
		[LocalizableDisplayName("DisplayName_UseSkinIndents", typeof(StyleFieldResources))]
		[DefaultValue(false)]
		public bool UseSkinIndents
		{
			get
			{
				return Owner.UseSkinIndents;
			}
			set
			{
				Owner.UseSkinIndents = value;
			}
		}
		[LocalizableCategory("Category_Layout", typeof(StyleFieldResources))]
		[LocalizableDisplayName("DisplayName_WantAddStuffingColumn", typeof(StyleFieldResources))]
		[DefaultValue(AddStuffing.Auto)]
		public AddStuffing WantAddStuffingColumn
		{
			get
			{
				return Owner.WantAddStuffingColumn;
			}
			set
			{
				Owner.WantAddStuffingColumn = value;
			}
		}
		[LocalizableCategory("Category_Layout", typeof(StyleFieldResources))]
		[LocalizableDisplayName("DisplayName_WantAddStuffingRow", typeof(StyleFieldResources))]
		[DefaultValue(AddStuffing.Auto)]
		public AddStuffing WantAddStuffingRow
		{
			get
			{
				return Owner.WantAddStuffingRow;
			}
			set
			{
				Owner.WantAddStuffingRow = value;
			}
		}
		/// <summary>
		/// Internal, so providers of this kind are created only inside this assembly. The owner
		/// goes to the base class and is later cast by Owner.
		/// </summary>
		internal StyleFieldDefinitionPropertyGridProviderTablePanel(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}
	}
}
