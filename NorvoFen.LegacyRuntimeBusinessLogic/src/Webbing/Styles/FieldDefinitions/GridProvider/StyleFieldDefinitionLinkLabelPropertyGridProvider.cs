/*
 * Exposes a link label field definition to a property grid as two strings, a URL and a title,
 * under the specific category. The grid names differ from the owner's Url and Title, which they
 * read and write directly.
 */
using System.ComponentModel;
using NorvoFen.LegacyRuntimeBase.Localization;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
	public class StyleFieldDefinitionLinkLabelPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
	{
		#region ctor

		protected internal StyleFieldDefinitionLinkLabelPropertyGridProvider(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Typed owner used by both grid properties; the cast throws for other definition types.
		/// </summary>
		[Browsable(false)]
		protected new WebStyleFieldDefinitionLinkLabel Owner
		{
			get { return (WebStyleFieldDefinitionLinkLabel)base.Owner; }
		}

		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_LinkLabelUrl", typeof(StyleFieldResources))]
		public string LinkLabelUrl
		{
			// Passed through unchanged; no URL format check is made here.
			get { return Owner.Url; }
			set { Owner.Url = value; }
		}

		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_LinkLabelTitle", typeof(StyleFieldResources))]
		public string LinkLabelTitle
		{
			get { return Owner.Title; }
			set { Owner.Title = value; }
		}

		#endregion
	}
}
