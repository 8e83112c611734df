/*
 * Ways a project can be published: FTP, FTP over SSL, SFTP, file copy, an external application, or
 * producer hosting. Each member's LocalizableDescription attribute names a Resources key holding
 * its description, and FTP is zero, so it is the default value.
 */
using System.Windows.Forms;

using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Common;

using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBase;
using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings
{
	public enum WebPublishingProtocolType
	{
		[LocalizableDescription("Str_WebPublishingProtocolType_FTP", typeof(Resources))]
		FTP,
		[LocalizableDescription("Str_WebPublishingProtocolType_FTPSSL", typeof(Resources))]
		FTPSSL,
		[LocalizableDescription("Str_WebPublishingProtocolType_SFTP", typeof(Resources))]
		SFTP,
		[LocalizableDescription("Str_WebPublishingProtocolType_FileCopy", typeof(Resources))]
		FileCopy,
		[LocalizableDescription("Str_WebPublishingProtocolType_ExternalApplication", typeof(Resources))]
		ExternalApplication,
		[LocalizableDescription("Str_WebPublishingProtocolType_ProducerHosting", typeof(Resources))]
		ProducerHosting
	}
}
