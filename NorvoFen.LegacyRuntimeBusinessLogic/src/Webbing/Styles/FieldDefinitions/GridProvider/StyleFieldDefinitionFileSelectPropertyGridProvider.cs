/*
 * Shows the settings of a file-select field definition in a property grid. It adds two entries
 * under the specific category to the general-purpose and base entries it inherits. Each getter and
 * setter reads or writes straight through to the owning definition, so the grid edits that
 * definition directly and this provider keeps no state of its own.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.LegacyRuntimeBase.Localization;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
	public class StyleFieldDefinitionFileSelectPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
	{
		#region Constructors and destructors

		protected internal StyleFieldDefinitionFileSelectPropertyGridProvider(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}

		#endregion

		#region Properties

		[Browsable(false)] // for PropertyGrid browsing
		protected WebStyleFieldDefinitionFileSelect Owner
		{
			// Hides the inherited Owner with a version cast to the file-select definition. The
			// cast throws InvalidCastException if the provider was built around another definition
			// type.
			get { return (WebStyleFieldDefinitionFileSelect)base.Owner; }
		}

		#endregion

		#region Localized Properties on PropertyGrid

		// Categories are: "Str_StyleFieldGridProvider_Category_Standard", "Str_StyleFieldGridProvider_Category_Layout", 
		// "Str_StyleFieldGridProvider_Category_Validation", "Str_StyleFieldGridProvider_Category_Values", "Str_StyleFieldGridProvider_Category_Specific"

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_AllowedFileTypes",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Specific",
			typeof(StyleFieldResources))]
		public string AllowedFileTypes
		{
			// The raw string passes through unchanged. This provider does not run it through
			// FileTypesNormalizationHelper or validate it.
			get { return Owner.AllowedFileTypes; }
			set { Owner.AllowedFileTypes = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_EnableNoneButton",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Specific",
			typeof(StyleFieldResources))]
		[DefaultValue(true)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool EnableNoneButton
		{
			// DefaultValue(true) lets the grid mark false as a changed value and reset it to true.
			get { return Owner.EnableNoneButton; }
			set { Owner.EnableNoneButton = value; }
		}

		#endregion
	}
}
