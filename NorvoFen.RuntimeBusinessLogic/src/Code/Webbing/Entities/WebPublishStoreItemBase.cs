using System;
using System.Data;
using Zeta.EnterpriseLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities
{
	/// <summary>
	/// WebPublishStoreItemBase represents the base-class for all publishing-stores. It is used specifyic inheritances!
	/// </summary>
	public class WebPublishStoreItemBase : WebEntityBase
	{
		#region Types

		/// <summary>
		/// Type of Publish-Store
		/// </summary>
		public enum PublishStoreType
		{
			/// <summary>
			/// Undefined type
			/// </summary>
			Undefined = -1
		}

		#endregion

		#region Variables

		private int id;
		private string templateName;
		private PublishStoreType type;
		private DateTime date;
		private bool needDelete;
		private bool isLocal;
		private string objectName;
		private string pathName;

		#endregion

		#region Constructors

		/// <summary>
		/// standard constructor, need an environment of the data-source: WebProject
		/// </summary>
		/// <param name="webProject">the webproject, from where all informations will be used to represent this template</param>
		public WebPublishStoreItemBase(WebProject webProject)
			: base(webProject)
		{
		}

		#endregion

		#region Methods
		/// <summary>
		/// Read a DataRow of the Main Database to view all the Fields of this DataRow within this instance
		/// </summary>
		public override void Load(DataRow row)
		{
			base.Load(row);
			// Primary Key
			DBHelper.ReadField(out id, row["ID"]);
			// other fields
			DBHelper.ReadField(out templateName, row["Template"]);
			{
				int tmp;
				DBHelper.ReadField(out tmp, row["Type"]);
				// The stored integer is cast without a range check, so values outside the enum are
				// kept as they are.
				type = (PublishStoreType)tmp;
			}
			DBHelper.ReadField(out date, row["Date"]);
			DBHelper.ReadField(out needDelete, row["Delete"]);
			DBHelper.ReadField(out isLocal, row["Local"]);
			DBHelper.ReadField(out objectName, row["Object"]);
			DBHelper.ReadField(out pathName, row["Path"]);
		}

		/// <summary>
		/// write this instance to the DataRow within the Main Database
		/// </summary>
		public override void Store(DataRow row)
		{
			base.Store(row);
			// Primary Key is automatic
			// other fields
			row["Template"] = String.IsNullOrEmpty(templateName) ? DBNull.Value : (object) DBHelper.WriteField(templateName);
			row["Type"] = DBHelper.WriteField(type);
			row["Date"] = DBHelper.WriteField(date);
			row["Delete"] = DBHelper.WriteField(needDelete);
			row["Local"] = DBHelper.WriteField(isLocal);
			row["Object"] = String.IsNullOrEmpty(objectName) ? DBNull.Value : (object) DBHelper.WriteField(objectName);
			row["Path"] = String.IsNullOrEmpty(pathName) ? DBNull.Value : (object) DBHelper.WriteField(pathName);
		}

		/// <summary>
		/// open the corresponding DataRow of the Main Database and Store it again
		/// </summary>
		public override void Store()
		{
			base.Store();
			using (Zeta.EnterpriseLibrary.Data.Base.IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
			{
				// The ID is formatted into the SQL text; a new item with ID 0 matches no row, so a
				// row is added.
				updater.Open(new Zeta.EnterpriseLibrary.Data.Caching.DataCacheInformation(new string[] { "Publishing" }),
					String.Format(
						@"SELECT * 
						FROM [Publishing] 
						WHERE [ID]={0}"
						, id));
				DataRow row = updater.CheckGetOrAddNewRow();
				Store(row);
				// Update passes the ID by reference so that a newly inserted row gives this
				// instance its generated key.
				updater.Update(ref id, "Publishing");
			}
		}

		/// <summary>
		/// delete ourselves out of the database
		/// </summary>
		public override void Delete()
		{
			base.Delete();
			// Delete uses a parameter and names the Publishing cache entry so cached query results
			// are dropped.
			WebProject.DataQuerier.ExecuteNonQuery(
				@"DELETE FROM [Publishing] 
				WHERE [ID]=@ID"
				, WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@ID", ID)
				)
				, new Zeta.EnterpriseLibrary.Data.Caching.DataCacheInformation(new string[] { "Publishing" }));
		}

		#endregion
		#region Properties

		/// <summary>
		/// The primary-ID of the database-representation
		/// </summary>
		public int ID
		{
			get { return id; }
		}

		/// <summary>
		/// Indicates if the instance has a proper link to the database represented by ID!
		/// </summary>
		public override bool IsEmpty
		{
			// An ID of 0 or below means the item has never been stored.
			get { return id <= 0; }
		}

		/// <summary>
		/// the filename of the template-file / name of the template-page
		/// </summary>
		public string TemplateName
		{
			get { return templateName; }
			set { templateName = value; }
		}

		/// <summary>
		/// Type of Publish-Store. See constants on PublishStoreType!
		/// </summary>
		public PublishStoreType Type
		{
			get { return type; }
			set { type = value; }
		}

		/// <summary>
		/// Lastchanged date. If publishing should run for example each day, publish templates having a date
		/// different to current day!
		/// </summary>
		public DateTime Date
		{
			get { return date; }
			set { date = value; }
		}

		/// <summary>
		/// If true, this template should be cleaned up and deleted, no corresponding template is available anymore.
		/// </summary>
		public bool NeedDelete
		{
			get { return needDelete; }
			set { needDelete = value; }
		}

		/// <summary>
		/// If true, the reference was local, otherwise it is an external template reference
		/// </summary>
		public bool IsLocal
		{
			get { return isLocal; }
			set { isLocal = value; }
		}

		/// <summary>
		/// The name of the folder-name indicating where the templates are located and maintained. 
		/// NULL means it is located at root-folder.
		/// </summary>
		public string ObjectName
		{
			get { return objectName; }
			set { objectName = value; }
		}

		/// <summary>
		/// if the template is not stored local, this is the path to them. if it is stored localy,
		/// the path at the other site is stored here!
		/// </summary>
		public string PathName
		{
			get { return pathName; }
			set { pathName = value; }
		}

		#endregion
	}
}
