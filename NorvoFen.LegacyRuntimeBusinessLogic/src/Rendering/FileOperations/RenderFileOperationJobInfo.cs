/*
 * Holds one pending render file operation, either a copy between two paths or a delete of one
 * path, and saves it as a row of the RenderFileOperationJob table. Paths are kept relative to the
 * web project's base folder and turned into absolute paths on demand, with a per-instance cache
 * that Load and the path setters reset. When built from an IRenderFileJobSource, the original ID,
 * readable name and absolute paths are read live from that source, and Store(DataRow) copies them
 * into this object's own fields before writing. Store() queries for a row with the same type and
 * paths and writes into the row the updater returns.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations
{
	using System;
	using System.Data;
	using System.Diagnostics;
	using Ralvenor.VoyagerLibrary.Data;
	using Ralvenor.VoyagerLibrary.Data.Base;
	using Ralvenor.VoyagerLibrary.Data.Caching;
	using ZetaLongPaths;
	using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
	using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
	using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;

	[DebuggerDisplay("ID = {ID}, OriginalType = {OriginalType}, OriginalID = {OriginalID}, UserReadableName = {UserReadableName}, OperationType = {OperationType}")]
	public class RenderFileOperationJobInfo : WebFileOperationJobInfo
	{
		#region Fields

		/// <summary>
		/// Absolute-path caches; null means the path has not been computed yet.
		/// </summary>
		private string _cacheForAbsolutePath1;
		private string _cacheForAbsolutePath2;
		/// <summary>
		/// Set when the object is built and replaced only by Load, since the property has no
		/// setter.
		/// </summary>
		private DateTime _date = DateTime.Now;
		private RenderFileOperationType _operationType;
		private string _path1;
		private string _path2;
		private StoreInformation _storeInformation;

		#endregion

		#region Constructors

		public RenderFileOperationJobInfo(WebProject webProject)
			: base(webProject)
		{
		}

		public RenderFileOperationJobInfo(IRenderFileJobSource source)
			: base(source.WebProject)
		{
			Source = source;
		}

		public RenderFileOperationJobInfo(WebProject webProject, int originalID, FileOperationOriginalType originalType)
			: base(webProject, originalID, originalType)
		{
		}

		public RenderFileOperationJobInfo(WebProject webProject, int originalID, FileOperationOriginalType originalType, string userReadableName)
			: base(webProject, originalID, originalType, userReadableName)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns the original id if this job info has an undirect connection to an original object.
		/// If it is a direct connection then the id is returned from the linked object.
		/// </summary>
		public override int OriginalID
		{
			get
			{
				// A linked source takes precedence over the ID stored in the base class.
				if(Source != null)
				{
					return Source.OriginalID;
				}
				return base.OriginalID;
			}
			set
			{
				base.OriginalID = value;
			}
		}

		/// <summary>
		/// Assigned only by the IRenderFileJobSource constructor and by CopyFrom.
		/// </summary>
		private IRenderFileJobSource Source
		{
			get;
			set;
		}

		public RenderFileOperationType OperationType
		{
			get { return _operationType; }
			set { _operationType = value; }
		}

		public DateTime Date
		{
			get { return _date; }
		}

		public string RelativePath1
		{
			get { return _path1; }
		}

		public string RelativePath2
		{
			get { return _path2; }
		}

		public StoreInformation StoreInformation
		{
			get { return _storeInformation; }
			// Keeps the result of value.Clone() rather than the passed object itself.
			set { _storeInformation = value.Clone(); }
		}

		public string AbsolutePath1
		{
			get
			{
				if (Source == null)
				{
					// Example: with base folder C:\site and _path1 img\a.png, the first call
					// computes C:\site\img\a.png and later calls return that string until the
					// setter or Load resets the cache.
					if (_cacheForAbsolutePath1 == null)
					{
						_cacheForAbsolutePath1 = ZlpPathHelper.GetAbsolutePath(_path1, WebProject.SettingsGeneral.BaseFolder.FullName);
					}
					return _cacheForAbsolutePath1;
				}
				return Source.AbsolutePath1;
			}
			set
			{
				// Only the relative form is kept and persisted, so the cache is cleared to force
				// the getter to recompute.
				_path1 = ZlpPathHelper.GetRelativePath(WebProject.SettingsGeneral.BaseFolder.FullName, value);
				_cacheForAbsolutePath1 = null;
			}
		}

		public string AbsolutePath2
		{
			get
			{
				if (Source == null)
				{
					if (_cacheForAbsolutePath2 == null)
					{
						_cacheForAbsolutePath2 = ZlpPathHelper.GetAbsolutePath(_path2, WebProject.SettingsGeneral.BaseFolder.FullName);
					}
					return _cacheForAbsolutePath2;
				}
				return Source.AbsolutePath2;
			}
			set
			{
				_path2 = ZlpPathHelper.GetRelativePath(WebProject.SettingsGeneral.BaseFolder.FullName, value);
				// The cache keeps the value exactly as passed, so the getter returns it without
				// rebuilding it from _path2.
				_cacheForAbsolutePath2 = value;
			}
		}

		public override string UserReadableName
		{
			get
			{
				if (Source == null)
				{
					if (!string.IsNullOrEmpty(base.UserReadableName))
					{
						return base.UserReadableName;
					}
					// With no stored name, the relative first path serves as the display name.
					return RelativePath1;
				}
				return Source.UserReadableName;
			}
			set
			{
				base.UserReadableName = value;
			}
		}

		public bool DidCopy { get; set; }

		#endregion

		#region Methods

		public override void Load(DataRow row)
		{
			base.Load(row);

			DBHelper.ReadField(out _date, row["Date"]);
			DBHelper.ReadField(out _path1, row["Path1"]);
			DBHelper.ReadField(out _path2, row["Path2"]);
			int intRenderFileOperationType;
			DBHelper.ReadField(out intRenderFileOperationType, row["Type"]);
			_operationType = (RenderFileOperationType)intRenderFileOperationType;
			int outputFlavorValue;
			DBHelper.ReadField(out outputFlavorValue, row["OutputFlavor"]);
			// Only the output flavor is persisted, so StoreInformation is rebuilt from that value
			// alone.
			_storeInformation = new StoreInformation((OutputFlavor)outputFlavorValue);

			// The path fields were just replaced, so cached absolute paths from before would be
			// stale.
			ClearInMemoryCache();
		}

		public void Store()
		{
			if (!WebProject.IsReadOnly)
			{
				// A copy whose first file does not exist is dropped without saving; a delete is
				// saved even when the file is already gone.
				if (!ZlpIOHelper.FileExists(AbsolutePath1) && OperationType != RenderFileOperationType.Delete)
				{
					return;
				}

				string sql;

				switch (_operationType)
				{
					case RenderFileOperationType.Copy:
						// A copy job is matched on its type and both relative paths.
						sql = string.Format(@"SELECT * 
        						FROM [RenderFileOperationJob] 
		        				WHERE [Type]={0} AND [Path1]='{1}' AND [Path2]='{2}'",
											(int)OperationType,
											DBHelper.EscapeSql(RelativePath1),
											DBHelper.EscapeSql(RelativePath2));
						break;

					case RenderFileOperationType.Delete:
						// A delete job is matched on its type and first path only.
						sql = string.Format(@"SELECT * 
									FROM [RenderFileOperationJob] 
									WHERE [Type]={0} AND [Path1]='{1}'",
											(int)OperationType,
											DBHelper.EscapeSql(RelativePath1));
						break;

					default:
						// Any other operation type throws before the database is touched.
						throw new Exception(string.Format("Unknown operation type '{0}'.", _operationType));
				}

				using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
				{
					updater.Open(new DataCacheInformation(new[] { "RenderFileOperationJob" }), sql);
					DataRow row = updater.CheckGetOrAddNewRow();
					Store(row);
					// ID is passed by reference so the updater can write the row's ID back into
					// this object.
					int id = ID;
					updater.Update(ref id, "RenderFileOperationJob");
					ID = id;
				}
			}
		}

		public override void Store(DataRow row)
		{
			// The getters read from Source, but the row is written from the private fields, so the
			// source's current values are copied into them first.
			if (Source != null)
			{
				OriginalID = Source.OriginalID;
				UserReadableName = Source.UserReadableName;
				StoreInformation = Source.StoreInformation.Clone();
				AbsolutePath1 = Source.AbsolutePath1;
				AbsolutePath2 = Source.AbsolutePath2;
			}

			base.Store(row);

			row["Date"] = DBHelper.WriteField(_date);
			row["Path1"] = DBHelper.WriteField(_path1);
			row["Path2"] = DBHelper.WriteField(_path2);
			row["OutputFlavor"] = DBHelper.WriteField((int)_storeInformation.OutputFlavor);
			row["Type"] = DBHelper.WriteField((int)_operationType);
		}

		public void Delete()
		{
			// An ID of zero or less means no row was saved, so there is nothing to delete.
			if (!WebProject.IsReadOnly && ID > 0)
			{
				const string SQL = @"DELETE
						FROM [RenderFileOperationJob] 
						WHERE [ID]=@ID";

				WebProject.DataQuerier.ExecuteNonQuery(SQL, WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", ID)), new DataCacheInformation(new[] { "RenderFileOperationJob" }));
			}
		}

		protected override void CopyFrom(object source)
		{
			base.CopyFrom(source);

			RenderFileOperationJobInfo s = source as RenderFileOperationJobInfo;
			if (s != null)
			{
				// The source reference is shared with the copied object, not cloned.
				Source = s.Source;
				_operationType = s._operationType;
				_date = s._date;
				_path1 = s._path1;
				_path2 = s._path2;
				_storeInformation = s._storeInformation.Clone();

				_cacheForAbsolutePath1 = s._cacheForAbsolutePath1;
				_cacheForAbsolutePath2 = s._cacheForAbsolutePath2;
			}
		}

		public override string ToString()
		{
			return string.Format("ID = {0}, OriginalID = {1}, UserReadableName = {2}, OperationType = {3}.", ID, OriginalID, UserReadableName, OperationType);
		}

		private void ClearInMemoryCache()
		{
			_cacheForAbsolutePath1 = null;
			_cacheForAbsolutePath2 = null;
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns>A cloned instance.</returns>
		public override object Clone()
		{
			// Built through the WebProject constructor; CopyFrom then brings over Source, the
			// paths and the caches.
			var c = new RenderFileOperationJobInfo(WebProject);
			c.CopyFrom(this);
			return c;
		}

		#endregion
	}
}
