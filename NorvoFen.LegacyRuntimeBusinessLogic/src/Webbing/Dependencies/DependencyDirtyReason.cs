/*
 * Holds one stored record of why a page was marked dirty. Load fills it from a database row and
 * Delete removes that row again. Load copies each column into a private field. Page looks up the
 * stored page ID through the project's page manager on every read. UserName joins the three stored
 * identity fields into one display string.
 */
using System;
using System.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using System.Data.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies
{
    public class DependencyDirtyReason : NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base.WebEntityBase
    {
        #region Felder

        private DateTime _createDate;
        private int _id;
        private string _loggedInUserName;
        private int _pageID;
        private string _reason;
        private string _windowsMachineName;
        private string _windowsUserName;

        #endregion

        #region Konstruktoren

        public DependencyDirtyReason(NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.WebProject webProject)
            : base(webProject)
        {
        }

        #endregion

        #region Eigenschaften

        public NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages.WebPage Page
        {
            // The page is looked up on every read, with cached data allowed, and the result is not
            // kept in this object.
            get { return WebProject.PageManager.GetPageByID(_pageID, DataCacheUsage.Allow); }
        }

        public string UserName
        {
            // For example, Windows user "u", machine "m" and logged-in user "l" give "u @ m (l)".
            get { return string.Format("{0} @ {1} ({2})", WindowsUserName, WindowsMachineName, LoggedInUserName); }
        }

        public DateTime CreateDate
        {
            get { return _createDate; }
        }

        public string Reason
        {
            get { return _reason; }
        }

        private string LoggedInUserName
        {
            get { return _loggedInUserName; }
        }

        private string WindowsMachineName
        {
            get { return _windowsMachineName; }
        }

        private string WindowsUserName
        {
            get { return _windowsUserName; }
        }

        #endregion



        #region Öffentliche Methoden

        public override void Delete(StoreInformation storeInformation)
        {
            // In a read-only project the method returns without calling the base deletion or
            // touching the table.
            if (!WebProject.IsReadOnly)
            {
                // The base deletion runs first; only then is the row with the ID read by Load
                // removed.
                base.Delete(storeInformation);

                WebProject.DataQuerier.ExecuteNonQuery(
                    @"DELETE
					FROM [DependencyDirtyReason]
					WHERE [ID]=@ID"
                    ,
                    WebProject.DataQuerier.CreateParameterCollection(new DbParameter[]
			                                                                   {
			                                                                   	WebProject.DataQuerier.
			                                                                   		CreateParameter("@ID", _id)
			                                                                   }),
                    new DataCacheInformation(new string[] {"DependencyDirtyReason"}));
            }
        }

        public override void Load(DataRow row)
        {
            // Base fields are read before this class's own columns.
            base.Load(row);
            // Delete relies on this ID to choose the row it removes.
            DBHelper.ReadField(out _id, row["ID"]);
            DBHelper.ReadField(out _pageID, row["PageID"]);
            // The stored column is "Date", not "CreateDate".
            DBHelper.ReadField(out _createDate, row["Date"]);
            DBHelper.ReadField(out _reason, row["Reason"]);
            DBHelper.ReadField(out _loggedInUserName, row["LoggedInUserName"]);
            DBHelper.ReadField(out _windowsMachineName, row["WindowsMachineName"]);
            DBHelper.ReadField(out _windowsUserName, row["WindowsUserName"]);
        }

        #endregion
    }
}
