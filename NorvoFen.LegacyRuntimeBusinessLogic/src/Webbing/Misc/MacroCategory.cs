using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;

/// <summary>
/// An enum that identifies the macro type
/// </summary>
[Flags]
public enum MacroCategory
{
	/// <summary>
	/// No category...
	/// </summary>
	None = 0x00,

	/// <summary>
	/// In the rendering locale preview...
	/// </summary>
	LocalePreviewCommandLine = 0x01,

	/// <summary>
	/// In the log files folder...
	/// </summary>
	LogFilesFolder = 0x02,

	/// <summary>
	/// In the image asset external editor...
	/// </summary>
	ImageAssetExternEditorCommandLine = 0x04,

	/// <summary>
	/// In the html text external editor...
	/// </summary>
	HtmlTextExternEditorCommandLine = 0x08,

	/// <summary>
	/// In the text external editor...
	/// </summary>
	TextExternEditorCommandLine = 0x10,

	/// <summary>
	/// In a dynamic folder paht...
	/// </summary>
	DynamicFolderPath = 0x20,

	/// <summary>
	/// All...
	/// </summary>
	All = LocalePreviewCommandLine | LogFilesFolder | ImageAssetExternEditorCommandLine | HtmlTextExternEditorCommandLine | TextExternEditorCommandLine | DynamicFolderPath,
}
