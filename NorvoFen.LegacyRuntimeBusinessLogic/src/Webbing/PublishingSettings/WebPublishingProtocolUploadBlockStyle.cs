/*
 * Upload granularity: file by file, or the whole project folder at once, each with a
 * LocalizableDescription key in the Resources class.
 */
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Common;

using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBase;
using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings
{
	public enum WebPublishingProtocolUploadBlockStyle
	{
		[LocalizableDescription("Str_WebPublishingProtocolUploadBlockStyle_FileByfile", typeof(Resources))]
		FileByFile,
		/// <summary>
		/// Set explicitly to 2; FileByFile stays 0, so no member equals 1.
		/// </summary>
		[LocalizableDescription("Str_WebPublishingProtocolUploadBlockStyle_WholeProjectAtOnce", typeof(Resources))]
		WholeProjectFolder = 2
	}
}
