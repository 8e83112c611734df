/*
 * Whether publishing uploads file by file or the whole project folder at once, each with a
 * localized description. FileByFile is 0, the default.
 */
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;

public enum WebPublishingProtocolUploadBlockStyle
{
	[NorvoFen.RuntimeBase.Localization.LocalizableDescription( "Str_WebPublishingProtocolUploadBlockStyle_FileByfile",
		typeof( NorvoFen.RuntimeBusinessLogic.Properties.Resources ) )]
	FileByFile, // 0

	/// <summary>
	/// Explicitly 2, so no member has the value 1.
	/// </summary>
	[NorvoFen.RuntimeBase.Localization.LocalizableDescription( "Str_WebPublishingProtocolUploadBlockStyle_WholeProjectAtOnce",
		typeof( NorvoFen.RuntimeBusinessLogic.Properties.Resources ) )]
	WholeProjectFolder = 2
}
