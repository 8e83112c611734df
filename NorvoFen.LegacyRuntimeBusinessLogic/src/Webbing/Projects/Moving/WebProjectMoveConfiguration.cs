#region Using directives
using System;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;
#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Moving
{
	/// <summary>
	/// Represents a concrete move configuration for Web Projects.
	/// </summary>
	public class WebProjectMoveConfiguration : IMoveConfiguration
	{
	    /// <summary>
	    /// The querier belongs to the open project; Dispose here leaves it untouched.
	    /// </summary>
	    private readonly IAdoNetQuerier _dataQuerier;
	    private bool _isLegacyConverterMode;

	    /// <summary>
		/// Creates a new WebProjectMoveConfiguration object.
		/// </summary>
		public WebProjectMoveConfiguration(WebProject sourceConfiguration)
		{
            _dataQuerier = sourceConfiguration.DataQuerier;
        }

		/// <summary>
		/// Gets the database updater information.
		/// </summary>
		public AdoNetUpdaterInformation DataUpdaterInfo { get; private set; }

		/// <summary>
		/// Disposes the object.
		/// </summary>
		void IDisposable.Dispose()
		{
		}

        /// <summary>
        /// Gets the SQL 1 script to create the database tables.
        /// </summary>
        public string Sql1Tables
        {
            get
            {
                // This configuration only serves as a copy source, so the schema scripts are never
                // asked for.
                throw new NotImplementedException("No SQL 1 tables in the web project move configuration required.");
            }
        }

        /// <summary>
        /// Gets the SQL 2 script to create the database queries (views).
        /// </summary>
        public string Sql2Views
        {
            get
            {
                throw new NotImplementedException("No SQL 2 views in the web project move configuration required.");
            }
        }

        /// <summary>
        /// Gets the SQL 3 script to create the database foreign keys.
        /// </summary>
        public string Sql3ForeignKeys
        {
            get
            {
                throw new NotImplementedException("No SQL 3 foreign keys in the web project move configuration required.");
            }
        }

        /// <summary>
        /// Gets the SQL 4 script to create the database identities.
        /// </summary>
        public string Sql4Identities
        {
            get
            {
                throw new NotImplementedException("No SQL 4 identities in the web project move configuration required.");
            }
        }

		/// <summary>
		/// Gets the data querier.
		/// </summary>
		public IAdoNetQuerier DataQuerier
		{
		    get
		    {
		        return _dataQuerier;
		    }
		}

		/// <summary>
		/// Gets the connection string of the database.
		/// </summary>
		public SmartConnectionString ConnectionString { get; private set; }

        public void SetLegacyConverterMode(bool isLegacyConverterMode)
        {
            _isLegacyConverterMode = isLegacyConverterMode;
        }

        public ForeignKeyInfos[] GetAllForeignKeys()
        {
            // Empty so deleteAllTables drops no constraints on the source.
            return new ForeignKeyInfos[0];
        }

        /// <summary>
        /// No-op: the project's settings are changed only by the destination configuration.
        /// </summary>
        public void AdjustProjectConfiguration(WebProjectSettingsConfigurationFile configSettings)
        {
        }

        public void RemoveOtherDatabases(string webProjectFolderPath)
        {
            throw new NotImplementedException("Not required to remove other databases in the web project move configuration required.");
        }

        /// <summary>
        /// Leaves DataQuerier and ConnectionString unchanged; only updater info is set.
        /// </summary>
        public void Initialize(DbConnectionStringBuilder connectionStringBuilder)
        {
            DataUpdaterInfo = new AdoNetUpdaterInformation(false);
        }
	}
}
