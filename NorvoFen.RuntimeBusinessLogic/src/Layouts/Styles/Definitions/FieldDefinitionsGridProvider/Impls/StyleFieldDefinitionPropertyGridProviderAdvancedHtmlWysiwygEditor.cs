/*
 * Exposes one setting of an advanced HTML WYSIWYG editor field as a property-grid property. The
 * MinimalEditor property reads and writes the owning field definition directly, so an edit in the
 * grid changes the definition object at once and keeps no separate copy.
 */
#region Using Directives

using System.ComponentModel;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using Ralvenor.VoyagerLibrary.Tools;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
	internal class StyleFieldDefinitionPropertyGridProviderAdvancedHtmlWysiwygEditor
		: StyleFieldDefinitionPropertyGridProviderBaseMultiLine
	{
		#region Construction
		/// <summary>
		/// The owner is accepted as the base field-definition type, but the Owner property below
		/// casts it, so it must be the WYSIWYG editor definition.
		/// </summary>
		protected internal StyleFieldDefinitionPropertyGridProviderAdvancedHtmlWysiwygEditor(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}
		#endregion
		#region Properties
		/// <summary>
		/// Hidden from the grid. It shadows the base Owner with a direct cast, which throws
		/// InvalidCastException on first access if another definition type was passed in.
		/// </summary>
		[Browsable(false)]
		new WebStyleFieldDefinitionAdvancedHtmlWysiwygEditor Owner
		{
			get
			{
				return (WebStyleFieldDefinitionAdvancedHtmlWysiwygEditor) base.Owner;
			}
		}

		/// <summary>
		/// The grid shows this under a localized category and name. It uses a localized boolean
		/// converter, and false is treated as the default value.
		/// </summary>
		[LocalizableCategory(@"Category_Standard", typeof (StyleFieldResources))]
		[LocalizableDisplayName(@"DisplayName_MinimalEditor", typeof (StyleFieldResources))]
		[DefaultValue(false)]
		[TypeConverter(typeof (BooleanLocalizedConverter))]
		public bool MinimalEditor
		{
			get
			{
				return Owner.MinimalEditor;
			}
			set
			{
				Owner.MinimalEditor = value;
			}
		}
		#endregion
	}
}
