/*
 * Target image formats for an import, each tagged with a resource key for its localized
 * description.
 */
using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;

public enum ImageImportDestinationFormat
{
	/// <summary>
	/// BestConversion is 0, so it is the value an unset field of this type holds.
	/// </summary>
	[LocalizableDescription("Str_Description_BestConversion", typeof(Resources))]
	BestConversion = 0,
	[LocalizableDescription("Str_Description_LeaveIt", typeof(Resources))]
	LeaveIt = 1,
	[LocalizableDescription("Str_Description_Gif", typeof(Resources))]
	Gif = 2,
	[LocalizableDescription("Str_Description_Jpeg", typeof(Resources))]
	Jpeg = 3,
	[LocalizableDescription("Str_Description_Png", typeof(Resources))]
	Png = 4,
}
