/*
 * Exposes an annotation field definition to a property grid. The inherited single-line flag is
 * hidden, and the annotation text is edited as multiline text under the values category.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using NorvoFen.LegacyRuntimeBase.Localization;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
	public class StyleFieldDefinitionAnnotationPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
	{
		#region ctor

		protected internal StyleFieldDefinitionAnnotationPropertyGridProvider(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}

		#endregion

		#region Properties
		/// <summary>
		/// Overridden only to add Browsable(false); both accessors forward to the base.
		/// </summary>
		[Browsable(false)]
		public override bool TreatAsSingleLine
		{
			get { return base.TreatAsSingleLine; }
			set { base.TreatAsSingleLine = value; }
		}

		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Values", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_Annotations", typeof(StyleFieldResources))]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		public string Annotations
		{
			// Annotation text lives in the owner's ListValues, the same property the list provider
			// edits.
			get { return Owner.ListValues; }
			set { Owner.ListValues = value; }
		}

		#endregion
	}
}
