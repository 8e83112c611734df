/*
 * Shows a tabular-data field definition in a property grid. It hides inherited validation,
 * required-field and reset settings by overriding them only to add Browsable(false). Their get and
 * set still go to the base class, so stored values keep working while the grid omits them. Three
 * switches for the column-structure, table-styles and HTML-attributes editors forward to the
 * owning WebStyleFieldDefinitionTabularData and default to true.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
	public class StyleFieldDefinitionPropertyGridProviderTabularData : StyleFieldDefinitionPropertyGridProviderBaseMultiLine
	{
		/// <summary>
		/// Protected, so subclasses can reach the typed owner. The cast runs on each access and
		/// throws InvalidCastException if the owner is not tabular data.
		/// </summary>
		[Browsable(false)]
		protected new WebStyleFieldDefinitionTabularData Owner => (WebStyleFieldDefinitionTabularData)base.Owner;
		/// <summary>
		/// Each hidden override changes only grid visibility; its behaviour stays that of the base
		/// property.
		/// </summary>
		[Browsable(false)]
		public override string ValidationExpression
		{
			get
			{
				return base.ValidationExpression;
			}
			set
			{
				base.ValidationExpression = value;
			}
		}
		[Browsable(false)]
		public override string ValidationFlags
		{
			get
			{
				return base.ValidationFlags;
			}
			set
			{
				base.ValidationFlags = value;
			}
		}
		[Browsable(false)]
		public override string ValidationHelpText
		{
			get
			{
				return base.ValidationHelpText;
			}
			set
			{
				base.ValidationHelpText = value;
			}
		}
		/// <summary>
		/// The required flags are hidden the same way and still hold whatever the base class
		/// stores.
		/// </summary>
		[Browsable(false)]
		public override bool IsRequired
		{
			get
			{
				return base.IsRequired;
			}
			set
			{
				base.IsRequired = value;
			}
		}
		[Browsable(false)]
		public override bool IsRequiredOnlyWhenHeadlineIsEmpty
		{
			get
			{
				return base.IsRequiredOnlyWhenHeadlineIsEmpty;
			}
			set
			{
				base.IsRequiredOnlyWhenHeadlineIsEmpty = value;
			}
		}
		/// <summary>
		/// Stored only on the owner. Because true is declared as the default, the grid marks false
		/// as a changed value.
		/// </summary>
		[LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
		[LocalizableDisplayName("DisplayName_ColumnStructureEditorVisible", typeof(StyleFieldResources))]
		[DefaultValue(true)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool ColumnStructureEditorVisible
		{
			get
			{
				return Owner.ColumnStructureEditorVisible;
			}
			set
			{
				Owner.ColumnStructureEditorVisible = value;
			}
		}
		/// <summary>
		/// Same pattern as ColumnStructureEditorVisible, for the table-styles editor switch.
		/// </summary>
		[LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
		[LocalizableDisplayName("DisplayName_TableStylesEditorVisible", typeof(StyleFieldResources))]
		[DefaultValue(true)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool TableStylesEditorVisible
		{
			get
			{
				return Owner.TableStylesEditorVisible;
			}
			set
			{
				Owner.TableStylesEditorVisible = value;
			}
		}
		/// <summary>
		/// Same pattern again, for the HTML-attributes editor switch.
		/// </summary>
		[LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
		[LocalizableDisplayName("DisplayName_TableHtmlAttributesEditorVisible", typeof(StyleFieldResources))]
		[DefaultValue(true)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool TableHtmlAttributesEditorVisible
		{
			get
			{
				return Owner.TableHtmlAttributesEditorVisible;
			}
			set
			{
				Owner.TableHtmlAttributesEditorVisible = value;
			}
		}
		/// <summary>
		/// AllowReset is hidden too, while reads and writes still go to the base class.
		/// </summary>
		[Browsable(false)]
		public override bool AllowReset
		{
			get
			{
				return base.AllowReset;
			}
			set
			{
				base.AllowReset = value;
			}
		}
		/// <summary>
		/// Protected internal, so the assembly or a subclass can create it. The owner must be
		/// tabular data for Owner to succeed.
		/// </summary>
		protected internal StyleFieldDefinitionPropertyGridProviderTabularData(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}
	}
}
