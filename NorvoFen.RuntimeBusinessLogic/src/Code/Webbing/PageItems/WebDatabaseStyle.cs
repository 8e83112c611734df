using System;
using System.Data;
using Ralvenor.EnterpriseLibrary;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Data;
using Ralvenor.EnterpriseLibrary.Data.Base;
using Ralvenor.EnterpriseLibrary.Data.Caching;
using Ralvenor.EnterpriseLibrary.Data.Common;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.Template;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Properties;
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions;
using NorvoFen.RuntimeBase.Code.Localization;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems
{
	public class WebDatabaseStyle : WebStyleBase, ICloneable
	{
		#region ClassMembers
		/// <summary>
		/// The default sorting path from the control manager
		/// </summary>
		private string _sortBy;
		/// <summary>
		/// Asc or Desc from the control manager
		/// </summary>
		private DatabaseSortType _sortType;

		#endregion

		#region constructors

		#region WebPropertySettings


		/// <summary>
		/// Initializes a new instance of the <see cref="WebDatabaseStyle"/> class.
		/// </summary>
		/// <param name="webProject">The web project.</param>
		public WebDatabaseStyle(WebProject webProject)
			: base(webProject)
		{
		}

		#endregion

		#endregion

		#region public methods

		/// <summary>
		/// Saves the database entry
		/// </summary>
		public override void Store()
		{
			// Storing under the current name leaves the name unchanged.
			Store(Name);
		}
		/// <summary>
		/// Creates a new row which could passed into base sql adapter for update
		/// </summary>
		/// <param name="row">The row which is to bind</param>
		public override void Store(DataRow row)
		{
			base.Store(row);
			// Overwrites the GUID the base already wrote, so one store gives a single new value
			// either way.
			row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
			row["SortBy"] = DBHelper.WriteField(_sortBy);
			row["SortType"] = DBHelper.WriteField(_sortType);
		}
		/// <summary>
		/// Saves the database entry
		/// </summary>
		public void Store(string newName)
		{
			WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeStore, VersioningVersion.CurrentVersion);

			using (IAdoNetUpdater Updater = WebProject.DataQuerier.CreateUpdater()) {
				// Quotes are doubled because the name is put straight into the SQL text; the row
				// is looked up by its old name before the rename below.
				string escapedName = Name == null ? null : Name.Replace("'", "''");
				Updater.Open(new DataCacheInformation("DatabaseStyle"), string.Format(@"SELECT * 
						FROM [DatabaseStyle] 
						WHERE [Name]='{0}'", escapedName));

				// Taken before the name is assigned, since a new name would make a new style look
				// already stored.
				bool isInsert = IsEmpty;
				Name = newName;
				base.Store();
				// Returns the found row for an existing style or a new one for an insert.
				DataRow row = Updater.CheckGetOrAddNewRow();
				Store(row);
				Updater.Update(IdentityControl.SelectOnly);
				WriteChangeLogEntry(isInsert ? WebChangeLogOperationType.Insert : WebChangeLogOperationType.Update);
			}
			// Runs after the row is saved so pages and templates are moved to the new name only
			// once the style exists under it.
			CheckEnsureNamesAdjusted();

			WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterStore, VersioningVersion.CurrentVersion);
		}

		#endregion

		/// <summary>
		/// Binds data into a class
		/// </summary>
		/// <param name="row">The row which is to bind</param>
		public override void Load(DataRow row)
		{
			base.Load(row);

			DBHelper.ReadField(out _sortBy, row["SortBy"]);
			int sortTypeInt;
			DBHelper.ReadField(out sortTypeInt, row["SortType"]);
			_sortType = (DatabaseSortType)sortTypeInt;
		}

		/// <summary>
		/// Delete the entry from the database
		/// </summary>
		public override void Delete()
		{
			base.Delete();

			// Deletes by the current name, so a style renamed but not yet stored deletes nothing
			// from the table.
			WebProject.DataQuerier.ExecuteNonQuery(@"DELETE FROM [DatabaseStyle] 
				WHERE [Name]=@Name", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@Name", Name)), new DataCacheInformation("DatabaseStyle"));
			WriteChangeLogEntry(WebChangeLogOperationType.Delete);
		}

		public override object Clone()
		{
			WebDatabaseStyle clonedWebStyle = new WebDatabaseStyle(WebProject);
			clonedWebStyle.CopyFrom(this);
			return clonedWebStyle;
		}

		#region properties

		/// <summary>
		/// Gets or sets name of grid template name
		/// </summary>
		public string GridTemplateName {
			// Another name for Name; setting it renames the style and takes effect in pages and
			// templates on the next store.
			get { return Name; }
			set { Name = value; }
		}
		/// <summary>
		/// The default sorting path from the control manager
		/// </summary>
		public string SortBy {
			get { return _sortBy; }
			set { _sortBy = value; }
		}
		/// <summary>
		/// Asc or Desc from the control manager
		/// </summary>
		public DatabaseSortType SortType {
			get { return _sortType; }
			set { _sortType = value; }
		}

		#endregion

		#region helperfunctions
		public override void CopyFrom(DBObjectBase source)
		{
			base.CopyFrom(source);

			if (source == this)
				return;

			WebDatabaseStyle other = source as WebDatabaseStyle;
			if (other == null)
				return;

			_sortBy = other._sortBy;
			_sortType = other._sortType;
		}

		#endregion
	}
}
