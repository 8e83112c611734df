using System;
using System.Data;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Code.Globalization;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ProjectDbUpdater;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies
{
    /// <summary>
    /// Stores the reason why a page is marked as dirty.
    /// </summary>
    public class DependencyDirtyReason : WebEntityBase
    {
        #region Private Fields
		private int id;
		private int pageID;
        private DateTime createDate;
        private string reason;
        private string loggedInUserName;
        private string windowsMachineName;
        private string windowsUserName;
        #endregion

        #region Constructor
        public DependencyDirtyReason(WebProject webProject)
            : base(webProject)
        {
        }
        #endregion

        #region Properties and Methods

        #region Delete
        /// <summary>
        /// Deletes this dirty reason from the database.
        /// </summary>
        public override void Delete()
        {
            // The base delete runs before the row is removed from the DependencyDirtyReason table.
            base.Delete();

            const string SQL_STATEMENT =
                @"DELETE
				FROM [DependencyDirtyReason]
				WHERE [ID]=@ID";
            // Deletes by ID only, so an unloaded instance with ID 0 deletes whatever row has ID 0.
            this.WebProject.DataQuerier.ExecuteNonQuery(
                    SQL_STATEMENT,
                    this.WebProject.DataQuerier.CreateParameterCollection(
                    this.WebProject.DataQuerier.CreateParameter("@ID", this.id)),
                    new DataCacheInformation("DependencyDirtyReason"));
        }
        #endregion

        #region Load
        public override void Load(DataRow row)
        {
            base.Load(row);

            // All columns must exist in the row; a missing column throws from the DataRow indexer.
            DBHelper.ReadField(out this.id, row["ID"]);
			DBHelper.ReadField(out this.pageID, row["PageID"]);
            DBHelper.ReadField(out this.createDate, row["Date"]);
			DBHelper.ReadField(out this.reason, row["Reason"]);
			DBHelper.ReadField(out this.loggedInUserName, row["LoggedInUserName"]);
			DBHelper.ReadField(out this.windowsMachineName, row["WindowsMachineName"]);
			DBHelper.ReadField(out this.windowsUserName, row["WindowsUserName"]);
		}
        #endregion

        #region Page
		/// <summary>
		/// Page this dirty reason belongs to.
		/// </summary>
		public WebPage Page
		{
			// Looked up on each access, so the result follows the current page manager state
			// rather than a cached page.
			get { return this.WebProject.PageManager.GetPageByID(this.pageID); }
		}
		#endregion

		#region UserName
		public string UserName
		{
			// Formats as "windowsUser @ machine (loggedInUser)"; null parts print as empty text.
			get { return string.Format("{0} @ {1} ({2})", this.WindowsUserName, this.WindowsMachineName, this.LoggedInUserName); }
        }
        #endregion

        #region ID
        /// <summary>
        /// The ID of the dependency dirty reason.
        /// </summary>
        public int ID
        {
            get { return this.id; }
        }
        #endregion
        
        #region PageID
        /// <summary>
        /// The ID of the page that is dirty.
        /// </summary>
        public int PageID
        {
            get { return this.pageID; }
        }
        #endregion

        #region Date
        /// <summary>
        /// Gets the create date of the dirty reason.
        /// </summary>
        public DateTime CreateDate
        {
            get { return this.createDate; }
        }
        #endregion

        #region Reason
        /// <summary>
        /// Gets the reason why the page is dirty. This can
        /// be useful for debugging purposes. 
        /// </summary>
        public string Reason
        {
            get { return this.reason; } 
        }
        #endregion

		#region LoggedInUserName
		/// <summary>
		/// Gets the login user name of the logged in user.
		/// </summary>
		public string LoggedInUserName
		{
			get { return this.loggedInUserName; }
		}
		#endregion

		#region WindowsMachineName
		/// <summary>
		/// Gets the windows internal machine name of the logged in user.
		/// </summary>
		public string WindowsMachineName
		{
			get { return this.windowsMachineName; }
		}
		#endregion

		#region WindowsUserName
		/// <summary>
		/// Gets the windows login account name of the logged in user.
		/// </summary>
		public string WindowsUserName
		{
			get { return this.windowsUserName; }
        }
        #endregion
        #endregion
    }
}
