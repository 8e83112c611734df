/*
 * Supplies what a project move to Access MDB needs: SQL scripts kept in resources, a data querier
 * bound to a connection string, the database's foreign keys, and the settings and file changes
 * that complete the switch. The Initialize overloads all funnel into the SmartConnectionString
 * one. That call must come before GetAllForeignKeys, because that method reads DataQuerier.
 */
using System;
using System.Data.Common;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Data.MsAccess;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Moving
{
	public class AccessMdbMoveConfiguration : IMoveConfiguration, IDisposable
	{
		/// <summary>
		/// The property is static, so the embedded bytes are available without creating or
		/// initializing an instance.
		/// </summary>
		public static byte[] EmptyMdb
		{
			get
			{
				return (Resources.EmptyMdb);
			}
		}

    public string Sql1Tables
    {
      get
      {
        return Resources.Str_ProjectMover_AccessMdb_1_Tables;
      }
    }

    public string Sql2Views
    {
      get
      {
        return (Resources.Str_ProjectMover_AccessMdb_2_Views);
      }
    }

    public string Sql3ForeignKeys
    {
      get
      {
        return (Resources.Str_ProjectMover_AccessMdb_3_ForeignKeys);
      }
    }

    public string Sql4Identities
    {
      get
      {
        return (Resources.Str_ProjectMover_AccessMdb_4_Identities);
      }
    }

    /// <summary>
    /// The method is explicit and empty: nothing held here needs releasing, but the type can still
    /// be used in a using block.
    /// </summary>
    void IDisposable.Dispose()
    {
    }

    #region Initialize

    /// <summary>
    /// Calls chain from this overload to the string one and then to the SmartConnectionString one.
    /// Each returns this, so other members can be called directly on the result.
    /// </summary>
    public IMoveConfiguration Initialize(DbConnectionStringBuilder connectionStringBuilder)
    {
      return (Initialize(connectionStringBuilder.ConnectionString));
    }

    public IMoveConfiguration Initialize(SmartConnectionString connectionString)
    {
			ConnectionString = connectionString;
			// Each call replaces any earlier querier. The querier is initialized with null before
			// its connection string is assigned.
			DataQuerier = new AdoNetMsAccessQuerier();
			DataQuerier.Initialize(null);
			DataQuerier.ConnectionString = connectionString;
      return (this);
    }

    public IMoveConfiguration Initialize(string connectionString)
    {
		  SmartConnectionString tmpConnSb = new SmartConnectionString(connectionString);
      return (Initialize(tmpConnSb));
    }

    #endregion

    public SmartConnectionString ConnectionString { get; private set; }
    public IAdoNetQuerier DataQuerier { get; private set; }

    public void SetLegacyConverterMode(bool isLegacyConverterMode)
    {
      _isLegacyConverterMode = isLegacyConverterMode;
    }
	
    public ForeignKeyInfos[] GetAllForeignKeys()
    {
      var fkListToFix = new System.Collections.Generic.List<ForeignKeyInfos>();

      // The cast relies on DataQuerier coming from Initialize, which always creates an
      // AdoNetMsAccessQuerier.
      var adoNetQuerier = (AdoNetMsAccessQuerier)DataQuerier;
      SchemaConstraintInfo[] constraints = adoNetQuerier.GetConstraintInfos();
      foreach (SchemaConstraintInfo item in constraints)
      {
        // Only foreign-key constraints are kept, with just their name and table copied; the result
        // is an empty array when there are none.
        if (item.ConstraintType == SchemaConstraintType.ForeignKey)
        {
          fkListToFix.Add(new ForeignKeyInfos
          {
            ConstraintName = item.ConstraintName,
            TableName = item.TableName,
          });
        }
      }

      return fkListToFix.ToArray();
    }

    public void AdjustProjectConfiguration(WebProjectSettingsConfigurationFile configSettings)
    {
      // The alternative provider and raw connection string are cleared and the pool guard is reset
      // to Default; Store then writes these changes to the settings file.
      configSettings.AlternativeConnectionStringProviderName =
        null;
      configSettings.RawAlternativeConnectionString = null;
      configSettings.UseConnectionPoolGuard = ConnectionPoolGuardUsage.Default;
      configSettings.Store();
    }
  
    public void RemoveOtherDatabases(string webProjectFolderPath)
		{
      // This fixed path, relative to the project folder, is handed to MakeOldFile.
      var fixFileName = "web\\web.vdb4";
      var currentFile = ZlpPathHelper.Combine(webProjectFolderPath, fixFileName);
      ProducerFileHelper.MakeOldFile(currentFile);
    }

    #region Private Stuff

  	private bool _isLegacyConverterMode;

    #endregion
  }
}
