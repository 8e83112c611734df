/*
 * Lists the upload protocols that publishing settings can choose from, each labelled by a
 * LocalizableDescription attribute whose key names an entry in the project's Resources.
 */
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;

/// <summary>
/// Value 4 is unused; ProducerHosting is set to 5 explicitly, so stored numbers must stay fixed.
/// </summary>
public enum WebPublishingProtocolType
{
	/// <summary>
	/// Members without explicit values count up from here: Ftp is 0, Ftpssl 1, Sftp 2 and FileCopy
	/// 3.
	/// </summary>
	[NorvoFen.RuntimeBase.Localization.LocalizableDescription("FTP",
		typeof( NorvoFen.RuntimeBusinessLogic.Properties.Resources ) )]
	Ftp, // 0

	[NorvoFen.RuntimeBase.Localization.LocalizableDescription("FTPSSL",
		typeof( NorvoFen.RuntimeBusinessLogic.Properties.Resources ) )]
	Ftpssl,

	[NorvoFen.RuntimeBase.Localization.LocalizableDescription("SFTP",
		typeof( NorvoFen.RuntimeBusinessLogic.Properties.Resources ) )]
	Sftp,

	[NorvoFen.RuntimeBase.Localization.LocalizableDescription("FileCopy",
		typeof( NorvoFen.RuntimeBusinessLogic.Properties.Resources ) )]
	FileCopy,

	/// <summary>
	/// A member inserted before this line would renumber those that follow it.
	/// </summary>
	[NorvoFen.RuntimeBase.Localization.LocalizableDescription("ProducerHosting",
		typeof( NorvoFen.RuntimeBusinessLogic.Properties.Resources ) )]
	ProducerHosting = 5
}
