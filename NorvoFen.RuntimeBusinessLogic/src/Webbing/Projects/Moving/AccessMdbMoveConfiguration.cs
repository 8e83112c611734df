/*
 * Configures a project move whose target is an Access database. It supplies an empty database
 * image, five embedded SQL scripts and a querier bound to the target connection. Both the string
 * and the builder overloads of Initialize lead to the SmartConnectionString overload, which sets
 * ConnectionString and DataQuerier. GetAllForeignKeys reads DataQuerier, so Initialize must run
 * first. AdjustProjectConfiguration clears the project's alternative connection settings, and
 * RemoveOtherDatabases moves the project's content.vdb4 file aside.
 */
using NorvoFen.Data.Abstract;
using NorvoFen.Data.MsAccess;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.Dynamic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Data.MsAccess;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Moving
{
	#region public class AccessMdbMoveConfiguration : IMoveConfiguration
	/// <summary>
	/// Sets up moving a project into an Access database. The Initialize overloads must run before
	/// DataQuerier or GetAllForeignKeys are used.
	/// </summary>
	public class AccessMdbMoveConfiguration : IMoveConfiguration, IDisposable
	{
		#region public static Byte[] EmptyMdb
		/// <summary>
		/// Returns the embedded blank Access file from Resources, which serves as the starting
		/// image for a new target database.
		/// </summary>
		public static Byte[] EmptyMdb
		{
			get { return Resources.EmptyMdb; }
		}
		#endregion
		#region private Boolean _isLegacyConverterMode
		private Boolean _isLegacyConverterMode;
		#endregion
		#region public String Sql1Tables
		/// <summary>
		/// The five script properties return embedded resource text, numbered in the order tables,
		/// views, foreign keys, identities and indexes.
		/// </summary>
		public String Sql1Tables
		{
			get { return Resources.Str_ProjectMover_AccessMdb_1_Tables; }
		}
		#endregion
		#region public String Sql2Views
		public String Sql2Views
		{
			get { return Resources.Str_ProjectMover_AccessMdb_2_Views; }
		}
		#endregion
		#region public String Sql3ForeignKeys
		public String Sql3ForeignKeys
		{
			get { return Resources.Str_ProjectMover_AccessMdb_3_ForeignKeys; }
		}
		#endregion
		#region public String Sql4Identities
		public String Sql4Identities
		{
			get { return Resources.Str_ProjectMover_AccessMdb_4_Identities; }
		}
		#endregion
		#region public String Sql5Indexes
		public String Sql5Indexes
		{
			get { return Resources.Str_ProjectMover_AccessMdb_5_Indexes; }
		}
		#endregion
		#region void IDisposable.Dispose()
		void IDisposable.Dispose()
		{
		}
		#endregion
		#region public SmartConnectionString ConnectionString { get; private set; }
		public SmartConnectionString ConnectionString { get; private set; }
		#endregion
		#region public IDataQuerier DataQuerier { get; private set; }
		public IDataQuerier DataQuerier { get; private set; }
		#endregion

		// Access runs its view script; the ID column is written like any other (no IDENTITY_INSERT).
		public bool SupportsViews => true;

		public bool SupportsIdentityInsert => false;

		#region public void SetLegacyConverterMode(Boolean isLegacyConverterMode)
		public void SetLegacyConverterMode(Boolean isLegacyConverterMode)
		{
			_isLegacyConverterMode = isLegacyConverterMode;
		}
		#endregion

		#region public ForeignKeyInfos[] GetAllForeignKeys()
		/// <summary>
		/// Scans every schema constraint and keeps only foreign keys, recording each one's
		/// constraint and table names. For example, a table with one primary key and one foreign
		/// key adds a single entry. If there are no foreign keys, the result is an empty array. The
		/// cast expects the querier that Initialize creates: if DataQuerier is still null, the
		/// following call throws, and if it is some other querier type, the cast throws.
		/// </summary>
		public ForeignKeyInfos[] GetAllForeignKeys()
		{
			List<ForeignKeyInfos> infos = new List<ForeignKeyInfos>();
			//
			DataMsAccessQuerier querier = (DataMsAccessQuerier)DataQuerier;
			foreach (SchemaConstraintInfo constraintInfo in querier.GetConstraintInfos())
			{
				if (constraintInfo.ConstraintType == SchemaConstraintType.ForeignKey)
				{
					infos.Add(new ForeignKeyInfos { ConstraintName = constraintInfo.ConstraintName, TableName = constraintInfo.TableName });
				}
			}
			//
			return infos.ToArray();
		}
		#endregion

		#region public void AdjustProjectConfiguration(WebProjectSettingsConfigurationFile configSettings)
		public void AdjustProjectConfiguration(WebProjectSettingsConfigurationFile configSettings)
		{
			// Clearing the alternative connection settings makes the project use its default
			// database again.
			configSettings.AlternativeConnectionStringProviderName = null;
			configSettings.RawAlternativeConnectionString = null;
			// The pool-guard choice is reset to Default along with the provider and connection
			// string, so no setting from the alternative connection is left behind.
			configSettings.UseConnectionPoolGuard = ConnectionPoolGuardUsage.Default;
			//
			configSettings.Store();
		}
		#endregion
		#region public void RemoveOtherDatabases(String webProjectFolderPath)
		public void RemoveOtherDatabases(String webProjectFolderPath)
		{
			// Moves the VistaDB file aside, so the project no longer has two content databases.
			ProducerFileHelper.MakeOldFile(ZlpPathHelper.Combine(webProjectFolderPath, "content\\content.vdb4"));
		}
		#endregion

		#region public IMoveConfiguration Initialize(DbConnectionStringBuilder connectionStringBuilder)
		public IMoveConfiguration Initialize(DbConnectionStringBuilder connectionStringBuilder)
		{
			// Passes on only the builder's assembled connection text, which then goes through the
			// string overload.
			return Initialize(connectionStringBuilder.ConnectionString);
		}
		#endregion
		#region public IMoveConfiguration Initialize(SmartConnectionString connectionString)
		public IMoveConfiguration Initialize(SmartConnectionString connectionString)
		{
			// The value is kept here and also given to the querier below, so both properties refer
			// to the same target.
			ConnectionString = connectionString;
			//
			DataMsAccessQuerier querier = new DataMsAccessQuerier();
			DataQuerier = querier;
			// The connection string is assigned only after this call, so it replaces anything
			// Initialize(null) may set.
			querier.Initialize(null);
			// Unlike the VistaDB version, the querier shares the same connection string instance
			// that is stored in ConnectionString.
			DataQuerier.ConnectionString = connectionString;
			//
			return this;
		}
		#endregion
		#region public IMoveConfiguration Initialize(String connectionString)
		public IMoveConfiguration Initialize(String connectionString)
		{
			// Wraps the raw text. All three overloads end in the SmartConnectionString overload,
			// and each returns this instance so a call can be chained right after construction.
			SmartConnectionString smartConnString = new SmartConnectionString(connectionString);
			return Initialize(smartConnString);
		}
		#endregion
	}
	#endregion
}
