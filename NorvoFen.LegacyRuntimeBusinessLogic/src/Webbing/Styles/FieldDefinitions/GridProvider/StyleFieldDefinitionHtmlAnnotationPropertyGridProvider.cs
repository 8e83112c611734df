/*
 * Exposes an HTML annotation field definition to a property grid. The inherited single-line flag
 * is hidden, the HTML annotation text is edited as multiline text, and a boolean selects the
 * alternative renderer. Both visible properties read and write the owner directly, so grid edits
 * change the definition immediately.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.LegacyRuntimeBase.Localization;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
	public class StyleFieldDefinitionHtmlAnnotationPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
	{
		#region ctor

		protected internal StyleFieldDefinitionHtmlAnnotationPropertyGridProvider(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}

		#endregion

		#region Properties

		[Browsable(false)]
		public override bool TreatAsSingleLine
		{
			get { return base.TreatAsSingleLine; }
			set { base.TreatAsSingleLine = value; }
		}

		/// <summary>
		/// Typed view of the base owner, needed for UseAlternativeRenderer; the cast throws
		/// InvalidCastException for any other definition type.
		/// </summary>
		[Browsable(false)]
		protected new WebStyleFieldDefinitionHtmlAnnotation Owner
		{
			get { return (WebStyleFieldDefinitionHtmlAnnotation)base.Owner; }
		}

		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Values", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_HtmlAnnotations", typeof(StyleFieldResources))]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		public string HtmlAnnotations
		{
			get { return Owner.ListValues; }
			set { Owner.ListValues = value; }
		}

		#endregion


		/// <summary>
		/// DefaultValue(false) lets the grid show true as a changed value and reset it to false.
		/// </summary>
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		[DefaultValue(false)]
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Values", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_UseAlternativeRenderer", typeof(StyleFieldResources))]
		public bool UseAlternativeRenderer
		{
			get { return Owner.UseAlternativeRenderer; }
			set { Owner.UseAlternativeRenderer = value; }
		}
	}
}
