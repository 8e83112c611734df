/*
 * Shows token-edit field definitions with the single-line provider's settings, minus seven
 * inherited ones. Search indexing, both required flags, default value and the three validation
 * settings are each overridden only to add Browsable(false). The grid therefore omits them, while
 * reads and writes still reach the base class. No new properties are added.
 */
using System.ComponentModel;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
	public class StyleFieldDefinitionPropertyGridProviderTokenEdit : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
	{
		/// <summary>
		/// Each override in this class repeats this pattern: visibility changes and the stored
		/// value stays with the base.
		/// </summary>
		[Browsable(false)]
		public override bool IncludeInSearchIndex
		{
			get
			{
				return base.IncludeInSearchIndex;
			}
			set
			{
				base.IncludeInSearchIndex = value;
			}
		}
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
		/// The default value is hidden as well, but what the base holds is kept and returned as
		/// before.
		/// </summary>
		[Browsable(false)]
		public override string DefaultValue
		{
			get
			{
				return base.DefaultValue;
			}
			set
			{
				base.DefaultValue = value;
			}
		}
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
		/// Protected internal constructor; the owner passes to the single-line base unchanged.
		/// </summary>
		protected internal StyleFieldDefinitionPropertyGridProviderTokenEdit(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}
	}
}
