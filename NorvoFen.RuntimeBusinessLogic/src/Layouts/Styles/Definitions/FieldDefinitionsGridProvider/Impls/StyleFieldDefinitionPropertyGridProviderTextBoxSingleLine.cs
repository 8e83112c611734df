/*
 * Adds password masking and a maximum-length setting for single-line text box definitions to the
 * single-line property grid. Both forward straight to the owning
 * WebStyleFieldDefinitionTextBoxSingleLine.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
	public class StyleFieldDefinitionPropertyGridProviderTextBoxSingleLine : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
	{
		/// <summary>
		/// The cast runs on each access, so a mismatched owner fails only when a property is read
		/// or written.
		/// </summary>
		[Browsable(false)]
		private new WebStyleFieldDefinitionTextBoxSingleLine Owner => (WebStyleFieldDefinitionTextBoxSingleLine)base.Owner;
		[LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
		[LocalizableDisplayName("DisplayName_IsPassword", typeof(StyleFieldResources))]
		[DefaultValue(false)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool IsPassword
		{
			get
			{
				return Owner.IsPassword;
			}
			set
			{
				Owner.IsPassword = value;
			}
		}
		[LocalizableCategory("Category_Validation", typeof(StyleFieldResources))]
		[LocalizableDisplayName("DisplayName_MaxCharacters", typeof(StyleFieldResources))]
		[DefaultValue(0)]
		public int MaxCharacters
		{
			get
			{
				return Owner.MaxCharacters;
			}
			set
			{
				Owner.MaxCharacters = value;
			}
		}
		/// <summary>
		/// Protected internal constructor; the owner is handed to the base class.
		/// </summary>
		protected internal StyleFieldDefinitionPropertyGridProviderTextBoxSingleLine(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}
	}
}
