/*
 * Property-grid provider for multi-line text box definitions. It adds nothing to the multi-line
 * base except hiding AllowReset from the grid, and that property's get and set still reach the
 * base class.
 */
using System.ComponentModel;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
	internal class StyleFieldDefinitionPropertyGridProviderTextBoxMultiLine : StyleFieldDefinitionPropertyGridProviderBaseMultiLine
	{
		/// <summary>
		/// Casts on every access and throws InvalidCastException if the owner is not a multi-line
		/// text box definition.
		/// </summary>
		[Browsable(false)]
		private new WebStyleFieldDefinitionTextBoxMultiLine Owner => (WebStyleFieldDefinitionTextBoxMultiLine)base.Owner;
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
		/// The owner passes unchanged to the multi-line base.
		/// </summary>
		protected internal StyleFieldDefinitionPropertyGridProviderTextBoxMultiLine(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}
	}
}
