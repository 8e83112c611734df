/*
 * Supplies the VistaDB-specific pieces that a project mover works with: an embedded empty database
 * image, five SQL scripts held as resource strings, and a querier bound to a target connection.
 * One of the Initialize overloads must run first, because DataQuerier, ConnectionString and
 * DataUpdaterInfo are only set there. The builder and string overloads both end up in the
 * SmartConnectionString overload. GetAllForeignKeys queries the VistaDB schema table through that
 * querier. AdjustProjectConfiguration resets the alternative-connection settings in a project
 * configuration. RemoveOtherDatabases passes the project's content\content.mdb path to
 * MakeOldFile.
 */
using NorvoFen.Data.Abstract;
using NorvoFen.Data.VistaDB;
using NorvoFen.RuntimeBase.Data.VistaDB;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Dynamic;
using System.Linq;
using VistaDB.Provider;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Moving
{
	#region public class VistaDBMoveConfiguration : IMoveConfiguration
	public class VistaDBMoveConfiguration : IMoveConfiguration, IDisposable
	{
		#region public static Byte[] EmptyVistaDB
		public static Byte[] EmptyVistaDB
		{
			get { return Resources.EmptyVistaDB; }
		}
		#endregion
		#region public AdoNetUpdaterInformation DataUpdaterInfo { get; private set; }
		public AdoNetUpdaterInformation DataUpdaterInfo { get; private set; }
		#endregion
		#region private Boolean _isLegacyConverterMode
		private Boolean _isLegacyConverterMode;
		#endregion
		#region public String Sql1Tables
		/// <summary>
		/// Each Sql property returns its script text from the resource class unchanged, with no
		/// parameters filled in.
		/// </summary>
		public String Sql1Tables
		{
			get { return Resources.Str_ProjectMover_VistaDB_1_Tables; }
		}
		#endregion
		#region public String Sql2Views
		public String Sql2Views
		{
			get { return Resources.Str_ProjectMover_VistaDB_2_Views; }
		}
		#endregion
		#region public String Sql3ForeignKeys
		public String Sql3ForeignKeys
		{
			get { return Resources.Str_ProjectMover_VistaDB_3_ForeignKeys; }
		}
		#endregion
		#region public String Sql4Identities
		public String Sql4Identities
		{
			get { return Resources.Str_ProjectMover_VistaDB_4_Identities; }
		}
		#endregion
		#region public String Sql5Indexes
		public String Sql5Indexes
		{
			get { return Resources.Str_ProjectMover_VistaDB_5_Indexes; }
		}
		#endregion
		#region void IDisposable.Dispose()
		/// <summary>
		/// The explicit implementation is empty, so disposing through IDisposable releases nothing,
		/// including the querier created in Initialize.
		/// </summary>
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

		// Its view script is empty; the ID column is written like any other (no IDENTITY_INSERT).
		public bool SupportsViews => false;

		public bool SupportsIdentityInsert => false;

		#region public void SetLegacyConverterMode(Boolean isLegacyConverterMode)
		public void SetLegacyConverterMode(Boolean isLegacyConverterMode)
		{
			_isLegacyConverterMode = isLegacyConverterMode;
		}
		#endregion

		#region public ForeignKeyInfos[] GetAllForeignKeys()
		public ForeignKeyInfos[] GetAllForeignKeys()
		{
			// Rows with typeid 7 are read as the key rows. Each row's "reference" value is then
			// looked up as an objectId among rows with typeid 1, and that row's name becomes
			// TableName.
			List<ForeignKeyInfos> infos = new List<ForeignKeyInfos>();
			//
			DataTable foreignKeys = DataQuerier.ExecuteTable("select * from [database schema] where typeid = 7");
			// A null table yields an empty array rather than null.
			if (foreignKeys != null)
			{
				// This issues one extra query per row, and the reference value is formatted
				// directly into the SQL text.
				foreach (DataRow foreignKeyRow in foreignKeys.Rows)
				{
					String constraintName;
					// Both names are trimmed before they are stored, so padding in the schema
					// values does not reach ForeignKeyInfos.
					DBHelper.ReadField(out constraintName, foreignKeyRow["name"]);
					//
					String tableName = DBHelper.ReadFieldString(DataQuerier.ExecuteValue(String.Format("select name from [database schema] \r\n\t\t\t\t\t\t\t\t\twhere typeid = 1 AND objectId= {0}", foreignKeyRow["reference"])));
					//
					infos.Add(new ForeignKeyInfos { ConstraintName = constraintName.Trim(), TableName = tableName.Trim() });
				}
			}
			//
			return infos.ToArray();
		}
		#endregion

		#region public void AdjustProjectConfiguration(WebProjectSettingsConfigurationFile configSettings)
		/// <summary>
		/// The three changes are written at once by Store, so the configuration file is updated
		/// before this method returns.
		/// </summary>
		public void AdjustProjectConfiguration(WebProjectSettingsConfigurationFile configSettings)
		{
			configSettings.AlternativeConnectionStringProviderName = null;
			configSettings.RawAlternativeConnectionString = null;
			configSettings.UseConnectionPoolGuard = ConnectionPoolGuardUsage.Default;
			//
			configSettings.Store();
		}
		#endregion
		#region public void RemoveOtherDatabases(String webProjectFolderPath)
		public void RemoveOtherDatabases(String webProjectFolderPath)
		{
			// Every guarded pooled connection is closed before MakeOldFile runs, so no pooled
			// connection still holds the .mdb file open while it is handled.
			ConnectionPoolGuardingConnection.CloseAll();
			ProducerFileHelper.MakeOldFile(ZlpPathHelper.Combine(webProjectFolderPath, "content\\content.mdb"));
		}
		#endregion

		#region public IMoveConfiguration Initialize(DbConnectionStringBuilder connectionStringBuilder)
		public IMoveConfiguration Initialize(DbConnectionStringBuilder connectionStringBuilder)
		{
			String connStr = connectionStringBuilder.ConnectionString;
			// Only the builder's text is used. It goes through the string overload, which wraps it
			// and calls the SmartConnectionString overload.
			return Initialize(connStr);
		}
		#endregion
		#region public IMoveConfiguration Initialize(SmartConnectionString connectionString)
		public IMoveConfiguration Initialize(SmartConnectionString connectionString)
		{
			ConnectionString = connectionString;
			// The ConnectionString property keeps the caller's object, while the querier gets a
			// separate SmartConnectionString constructed from it.
			SmartConnectionString tmpConnectionString = new SmartConnectionString(connectionString);
			//
			DataVistaDBQuerier querier = new DataVistaDBQuerier();
			DataQuerier = querier;
			// Initialize(null) runs before the connection string is assigned, and the querier is
			// used only after both steps.
			querier.Initialize(null);
			DataQuerier.ConnectionString = tmpConnectionString;
			//
			DataUpdaterInfo = new AdoNetUpdaterInformation(false);
			//
			return this;
		}
		#endregion
		#region public IMoveConfiguration Initialize(String connectionString)
		public IMoveConfiguration Initialize(String connectionString)
		{
			SmartConnectionString smartConnString = new SmartConnectionString(connectionString);
			return Initialize(smartConnString);
		}
		#endregion
	}
	#endregion
}
