/*
 * Exposes a line field definition to a property grid. The inherited single-line flag is hidden,
 * and a boolean ShowLine, forwarded to the owner, is shown under the specific category.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.LegacyRuntimeBase.Localization;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
	public class StyleFieldDefinitionLinePropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
	{
		#region ctor

		protected internal StyleFieldDefinitionLinePropertyGridProvider(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Cast to the line type so that ShowLine can be reached.
		/// </summary>
		[Browsable(false)]
		protected new WebStyleFieldDefinitionLine Owner
		{
			get { return (WebStyleFieldDefinitionLine)base.Owner; }
		}

		[Browsable(false)]
		public override bool TreatAsSingleLine
		{
			get { return base.TreatAsSingleLine; }
			set { base.TreatAsSingleLine = value; }
		}

		/// <summary>
		/// DefaultValue(true) marks false as the non-default value in the grid; it does not set the
		/// owner's initial value.
		/// </summary>
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		[DefaultValue(true)]
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_ShowLine", typeof(StyleFieldResources))]
		public bool ShowLine
		{
			get { return Owner.ShowLine; }
			set { Owner.ShowLine = value; }
		}
		#endregion
	}
}
