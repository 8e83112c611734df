/*
 * Shows an HTML source code editor field definition in a property grid. It adds a Language entry
 * under the specific category to the general-purpose entries it inherits. The value is read from
 * and written to the owning definition, not held in the provider.
 */
using System.ComponentModel;
using NorvoFen.LegacyRuntimeBase.Localization;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
	public class StyleFieldDefinitionHtmlSourceCodeEditorPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
	{
		#region Constructors and destructors

		protected internal StyleFieldDefinitionHtmlSourceCodeEditorPropertyGridProvider(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}

		#endregion

		#region Properties

		[Browsable(false)] // for PropertyGrid browsing
		protected WebStyleFieldDefinitionHtmlSourceCodeEditor Owner
		{
			// Narrows the inherited Owner by a cast, which throws InvalidCastException when the
			// owner is another definition type.
			get { return (WebStyleFieldDefinitionHtmlSourceCodeEditor)base.Owner; }
		}

		#endregion

		#region Localized Properties on PropertyGrid

		// Categories are: "Str_StyleFieldGridProvider_Category_Standard", "Str_StyleFieldGridProvider_Category_Layout", 
		// "Str_StyleFieldGridProvider_Category_Validation", "Str_StyleFieldGridProvider_Category_Values", "Str_StyleFieldGridProvider_Category_Specific"

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_Language",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Specific",
			typeof(StyleFieldResources))]
		[DefaultValue("html")]
		public string Language
		{
			// DefaultValue("html") only tells the grid when to mark the value as changed and what
			// to reset it to. The value shown always comes from the owner.
			get { return Owner.Language; }
			set { Owner.Language = value; }
		}
		#endregion Localized Properties on PropertyGrid
	}
}
