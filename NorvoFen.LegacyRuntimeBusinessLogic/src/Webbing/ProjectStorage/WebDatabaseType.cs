/*
 * Database kinds for project storage: Access MDB, SQL Server or VistaDB; each has a
 * LocalizableDescription naming a key in the Resources class, and AccessMdb is zero, the default
 * value.
 */
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;


using NorvoFen.LegacyRuntimeBase;
using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage
{
	public enum WebDatabaseType
	{
		[LocalizableDescription("SR_WebDatabaseType_AccessMdb", typeof(Resources))]
		AccessMdb,

		[LocalizableDescription("SR_WebDatabaseType_SqlServer", typeof(Resources))]
		SqlServer,

		[LocalizableDescription("SR_WebDatabaseType_VistaDB", typeof(Resources))]
		VistaDB
	}
}
