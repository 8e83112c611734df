using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;

/// <summary>
/// Represents the different types of asset related objects.
/// </summary>
public enum AssetType
{
	/// <summary>
	/// Unknown asset type
	/// </summary>
	[LocalizableDescription("Str_Description_Unknown", typeof(Resources))]
	Unknown = -1,

	/// <summary>
	/// Normal file like HTML, DOC or similar
	/// </summary>
	[LocalizableDescription("Str_Description_File", typeof(Resources))]
	File = 0,

	/// <summary>
	/// Super Form
	/// </summary>
	[LocalizableDescription("Str_Description_Form", typeof(Resources))]
	Form = 2,

	/// <summary>
	/// Image file (GIF, JPG, PNG)
	/// </summary>
	[LocalizableDescription("Str_Description_Image", typeof(Resources))]
	Image = 3,

	/// <summary>
	/// Folder (used for printing list)
	/// </summary>
	[LocalizableDescription("Str_Description_Folder", typeof(Resources))]
	Folder = 4,
}
