using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
	/// <summary>
	/// Einheitstyp der Eigenschaft 'Height'.
	/// </summary>
	public enum HeightType
	{
		/// <summary>
		/// Die Höhe wird in Zeilen angegeben.
		/// </summary>
		[LocalizableDescription("Str_StyleFieldGridProvider_HeightType_Lines", typeof(StyleFieldResources))]
		Lines = 0,
		/// <summary>
		/// Die Höhe wird in Pixels angegeben.
		/// </summary>
		[LocalizableDescription("Str_StyleFieldGridProvider_HeightType_Pixels", typeof(StyleFieldResources))]
		Pixels = 1,
	}
}
