/*
 * Exposes the minimum and maximum of a single-line up-down style field to a property grid. The
 * provider keeps no state of its own: each property reads or writes the owner's value directly
 * through the typed Owner cast, so grid edits land on the field definition at once.
 */
using System.ComponentModel;
using System.Security.Permissions;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
	public class StyleFieldDefinitionSingleLineUpDownPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
	{
		#region ------------------------ constructors ------------------------
		/// <summary>
		/// Accepts any WebStyleFieldDefinitionBase, but Owner casts it to the up-down type. A
		/// mismatched owner therefore throws InvalidCastException on the first property access, not
		/// here.
		/// </summary>
		protected internal StyleFieldDefinitionSingleLineUpDownPropertyGridProvider(WebStyleFieldDefinitionBase owner) : base(owner)
		{
		}
		#endregion

		#region ------------------------ special properties ------------------------
		/// <summary>
		/// gets the owner of this instance
		/// </summary>
		[Browsable(false)]
		protected WebStyleFieldDefinitionSingleLineUpDown Owner
		{
			get
			{
				return (WebStyleFieldDefinitionSingleLineUpDown)base.Owner;
			}
		}

		/// <summary>
		/// gets or sets the minimum value
		/// </summary>
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_MinimumValue", typeof(StyleFieldResources))]
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
		public int MinimumValue
		{
			get
			{
				return Owner.MinimumValue;
			}
			set
			{
				// No check that the minimum stays at or below MaximumValue is made here; the value
				// goes straight to the owner.
				Owner.MinimumValue = value;
			}
		}

		/// <summary>
		/// gets or sets the maximum value
		/// </summary>
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_MaximumValue", typeof(StyleFieldResources))]
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
		public int MaximumValue
		{
			get
			{
				return Owner.MaximumValue;
			}
			set
			{
				Owner.MaximumValue = value;
			}
		}
		#endregion
	}
}
