/*
 * Base class for all web objects. It holds the data row an object was loaded from, a lazily
 * created per-process instance GUID, a free-form tag, a commit state and dependency-check data. It
 * also declares empty virtual hooks for loading, storing, deleting and validating, which
 * subclasses override. Static helpers turn the first column of a DataTable into an array and
 * convert tables to and from XML with schema. CopyFrom transfers the shared state between
 * instances, except the instance GUID, so each object keeps its own.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base
{
	using CommonInterfaces;
	using Dependencies;
	using LegacyRuntimeBase.Model;
	using Projects;
	using Rendering.Flavoring;

	public class WebObjectBase : IEmpty
	{
		#region private vars

		private CommitState _commitState;
		private DependencyCheckData _dependencyCheckData;
		private System.Guid? _instanceID;
		private object _tag;
		/// <summary>
		/// Set to 0 by ResetUnique and copied by CopyFrom.
		/// </summary>
		private int _unique;

		#endregion

		#region public Properties

		/// <summary>
		/// Stays true until Load(DataRow) stores a non-null row. This is separate from IsEmpty,
		/// which stays true unless a subclass overrides it.
		/// </summary>
		public bool WasEmpty
		{
			get { return RawRow == null; }
		}

		public System.Guid InstanceID
		{
			get
			{
				// this ID is dependent on the present process only and will have no meaning any time later
				if (!_instanceID.HasValue)
				{
					// Created on first read and never copied by CopyFrom.
					_instanceID = System.Guid.NewGuid();
				}
				return _instanceID.Value;
			}
		}

		/// <summary>
		/// user property (could be used by Flavor code)
		/// </summary>
		public object Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		public CommitState CommitState
		{
			get { return _commitState; }
			set { _commitState = value; }
		}

		protected DataRow RawRow { get; private set; }

		public DependencyCheckData DependencyCheckData
		{
			// Created on first access. CopyFrom makes both objects share the same instance.
			get { return _dependencyCheckData ?? (_dependencyCheckData = new DependencyCheckData()); }
		}

		#endregion

		// ---------------------------------------------------------------------------------

		#region public static Methods

		public static T[] LoadSimpleArrayFromTable<T>(DataTable table)
		{
			// Each row's first column is cast directly to T, so DBNull or a different boxed type
			// throws InvalidCastException. Example: a table of int IDs 3 and 5 gives [3, 5].
			if (table == null || table.Rows.Count <= 0)
			{
				return new T[0];
			}
			var values = table.Rows.Cast<DataRow>().Select(row => (T)row[0]).ToList();
			if (values.Count > 0)
			{
				return values.ToArray();
			}
			return null;
		}

		#endregion

		#region Persistence Methods

		public virtual void Load(DataRow row)
		{
			// Overrides that don't call this leave WasEmpty true and GetRawRowValue returning its
			// fallback.
			RawRow = row;
		}

		public virtual void Load(XmlNode node)
		{
			// nothing to do here
		}

		public virtual void Store(StoreInformation storeInformation)
		{
			// nothing to do here
		}

		protected virtual void Store(DataRow row, StoreInformation storeInformation)
		{
			// nothing to do here
		}

		#endregion

		#region Values

		public virtual void LoadValues(XmlNode root)
		{
			// nothing to do here
		}

		public virtual void StoreValues(XmlElement root)
		{
			// nothing to do here
		}

		#endregion

		// ---------------------------------------------------------------------------------

		#region delete Methods

		public virtual void Delete(StoreInformation storeInformation)
		{
			// nothing to do here
		}

		#endregion // delete Methods

		#region validate Methods

		public virtual void Validate()
		{
			// nothing to do here
		}

		#endregion // validate Methods

		// ---------------------------------------------------------------------------------

		#region other Methods

		public void ResetUnique()
		{
			_unique = 0;
		}

		#endregion // other Methods

		// ---------------------------------------------------------------------------------

		#region other methods

		/// <summary>
		/// delivers the value of any column of the raw row
		/// </summary>
		public object GetRawRowValue(string column, object fallBack = null)
		{
			// Returns fallBack when no row was loaded, the column doesn't exist, or the value is
			// DBNull.
			if (RawRow != null && (RawRow.Table.Columns.Contains(column)))
			{
				object value = RawRow[column];
				return (value == System.DBNull.Value ? fallBack : value);
			}
			return fallBack;
		}

		#endregion // other methods

		// ---------------------------------------------------------------------------------

		#region public IEmpty Members

		public virtual bool IsEmpty
		{
			get { return true; }
		}

		#endregion

		// ---------------------------------------------------------------------------------

		#region hidden methods

		public virtual void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			// Copying onto itself is skipped. The row and dependency data are shared by reference,
			// not duplicated.
			if (source != this)
			{
				RawRow = source.RawRow;
				_unique = source._unique;
				_tag = source._tag;
				_commitState = source._commitState;
				_dependencyCheckData = source._dependencyCheckData;
			}
		}

		#endregion // hidden methods

		#region Xml Helper Methods

		protected static XmlDocument ConvertTableToXml(DataTable table)
		{
			using (MemoryStream myWriteStream = new MemoryStream())
			{
				// WriteXml needs a table name, so the caller's table is renamed in place and keeps
				// MyTable afterwards.
				table.TableName = "MyTable";
				// Including the schema lets ConvertXmlToTable rebuild the columns and their types.
				table.WriteXml(myWriteStream, XmlWriteMode.WriteSchema);
				// The stream is rewound so Load reads from the start of what was just written.
				myWriteStream.Seek(0, SeekOrigin.Begin);
				XmlDocument myDocument = Ralvenor.VoyagerLibrary.Common.XmlHelper.CreateDocument();
				myDocument.Load(myWriteStream);
				return myDocument;
			}
		}

		protected static DataTable ConvertXmlToTable(XmlDocument xml)
		{
			// A null or childless document gives null rather than an empty table.
			if (xml == null || xml.ChildNodes.Count < 1)
			{
				return null;
			}
			using (StringReader textReader = new StringReader(xml.OuterXml))
			{
				DataTable table = new DataTable();
				// ReadXml into a table without columns needs the schema in the XML, which
				// ConvertTableToXml writes.
				table.ReadXml(textReader);
				return table;
			}
		}

		#endregion
	}
}
