/*
 * Represents one stored record of why a page was marked dirty, read from a DataRow of the
 * DependencyDirtyReason table and deletable from it. Load fills the private fields from the row's
 * columns. The read-only properties expose those fields, look up the page by its ID through the
 * project's page manager, and join the user fields into one display string.
 */
using System;
using System.Data;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies
{
	public class DependencyDirtyReason : WebEntityBase
	{
		private DateTime _createDate;
		private int _id;
		private string _loggedInUserName;
		private int _pageID;
		private string _reason;
		private string _windowsMachineName;
		private string _windowsUserName;

		public DependencyDirtyReason( WebProject webProject )
			: base( webProject )
		{
		}

		public NorvoFen.RuntimeBusinessLogic.Webbing.Pages.WebPage Page
		{
			get 
			{
				// The page is looked up anew on each access rather than cached.
				return WebProject.PageManager.GetPageByID( _pageID );
			}
		}
		public string UserName
		{
			get 
			{
				// For example, Windows user "u1" on machine "PC1" logged in as "admin" gives "u1 @
				// PC1 (admin)".
				return WindowsUserName + " @ " + WindowsMachineName + " (" + LoggedInUserName + ")";
			}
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

		public override void Delete(StoreInformation storeInformation)
		{
			// In any other read-only mode the call does nothing, so neither the base deletion nor
			// the SQL delete runs.
			if ( WebProject.ReadOnlyMode == ReadOnlyMode.Writable )
			{
				base.Delete( storeInformation );
				const string query = @"DELETE
					FROM [DependencyDirtyReason]
					WHERE [ID]=@ID";
				// The ID goes in as a parameter, and the table name is passed as
				// DataCacheInformation along with the statement.
				WebProject.DataQuerier.ExecuteNonQuery(
					query, 
					WebProject.DataQuerier.CreateParameterCollection( 
					WebProject.DataQuerier.CreateParameter( "@ID", _id )
					),
					new DataCacheInformation( "DependencyDirtyReason" )
					);
			}
		}

		public override void Load( DataRow row )
		{
			// Base fields are read first; the column names must match the table, and the creation
			// time comes from the Date column.
			base.Load( row );
			DBHelper.ReadField( out _id, row[ "ID" ] );
			DBHelper.ReadField( out _pageID, row[ "PageID" ] );
			DBHelper.ReadField( out _createDate, row[ "Date" ] );
			DBHelper.ReadField( out _reason, row[ "Reason" ] );
			DBHelper.ReadField( out _loggedInUserName, row[ "LoggedInUserName" ] );
			DBHelper.ReadField( out _windowsMachineName, row[ "WindowsMachineName" ] );
			DBHelper.ReadField( out _windowsUserName, row[ "WindowsUserName" ] );
		}
	}
}
