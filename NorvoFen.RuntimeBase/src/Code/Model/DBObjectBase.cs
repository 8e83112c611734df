/*
 * Base for row-backed model objects: Load(DataRow) keeps the source row, and the static loaders
 * create objects with new T(), load them and keep only those whose IsEmpty is false. The base
 * IsEmpty always returns true, so a subclass must override it before the loaders return anything.
 * The other Load and Store overloads, StoreVersioned, LoadValues, StoreValues, Delete and Validate
 * do nothing here. Shared helpers cover null-tolerant dictionary lookups, a lazily created,
 * lock-guarded Random behind Unique, chained comparisons, a date range check and DataTable/XML
 * conversion.
 */
using System;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using Zeta.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Model;


namespace NorvoFen.RuntimeBase.Code.Model
{
    [ComVisible(true)]
    public class DBObjectBase : IEmpty
	{
		/// <summary>
		/// Row passed to Load(DataRow); RawRow exposes it and WasEmpty tests it for null.
		/// </summary>
		private DataRow _rawRow;
		private Guid? _instanceID;
		/// <summary>
		/// Zero means not yet assigned; Unique draws a value on its first read.
		/// </summary>
		private int _unique;
		private object _tag;
		private CommitState _commitState;
		public static readonly DateTime MinDate = new DateTime(1900, 1, 1);
		public static readonly DateTime MaxDate = new DateTime(2100, 1, 1);
		/// <summary>
		/// Created lazily under _typeLock; volatile so the unlocked null check of the
		/// double-checked pattern sees a fully built instance.
		/// </summary>
		private static volatile Random _random;
		private static readonly object _typeLock = new object();

		/// <summary>
		/// Returns null when the dictionary is null or lacks the key, so a caller cannot tell a
		/// missing key from a stored null; the other overloads follow the same rule.
		/// </summary>
		public static string GetDictionaryString(StringStringDictionary dic, string key)
		{
			if (dic == null || dic.ContainsKey(key) == false)
			{
				return null;
			}
			return dic[key];
		}
		#region Dictionary Helper

		public static string GetDictionaryString(System.Collections.Generic.Dictionary<string, string> dic, string key)
		{
			if (dic == null || dic.ContainsKey(key) == false)
			{
				return null;
			}
			return dic[key];
		}

		public static object GetDictionaryString(System.Collections.Generic.Dictionary<string, object> dic, string key)
		{
			if (dic == null || dic.ContainsKey(key) == false)
			{
				return null;
			}
			return dic[key];
		}

		public static string GetDictionaryString(System.Collections.Generic.Dictionary<int, string> dic, int key)
		{
			if (dic == null || dic.ContainsKey(key) == false)
			{
				return null;
			}
			return dic[key];
		}

		public static object GetDictionaryString(StringObjectDictionary dic, string key)
		{
			if (dic == null || dic.ContainsKey(key) == false)
			{
				return null;
			}
			return dic[key];
		}
		#endregion
		#region NullOrEmpty Helper

		public static bool IsNullOrEmpty(IEmpty obj)
		{
			return obj == null || obj.IsEmpty;
		}
		#endregion
		#region LoadObject Helper

		public static T[] LoadArrayFromTable<T>(DataTable table) where T : DBObjectBase, new()
		{
			// A null table or one with no rows yields null, not an empty array.
			if (table == null || table.Rows.Count <= 0)
			{
				return null;
			}

			System.Collections.Generic.List<T> list = new System.Collections.Generic.List<T>();

			foreach (DataRow row in table.Rows)
			{
				T obj = new T();
				obj.Load(row);
				// Rows whose loaded object reports empty are dropped, so with the base IsEmpty
				// every row is dropped. Example: 3 rows with one empty give an array of 2.
				if (obj.IsEmpty == false)
				{
					list.Add(obj);
				}
			}

			if (list.Count > 0)
			{
				return list.ToArray();
			}
			// Also null when every row loaded as empty.
			return null;
		}

		public static T LoadObjectFromRow<T>(DataRow row) where T : DBObjectBase, new()
		{
			if (row == null)
			{
				return null;
			}

			T obj = new T();
			obj.Load(row);
			if (obj.IsEmpty == false)
			{
				return obj;
			}
			return null;
		}

		public static T[] LoadSimpleArrayFromTable<T>(DataTable table)
		{
			if (table == null || table.Rows.Count <= 0)
			{
				return null;
			}

			System.Collections.Generic.List<T> list = new System.Collections.Generic.List<T>();

			foreach (DataRow row in table.Rows)
			{
                // Unboxes the first column directly, so the stored value must be exactly of type
                // T: an Int64 column read as int throws InvalidCastException, as does a DBNull
                // unless T can hold it.
                var obj = (T)(row[0]);
				list.Add(obj);
			}

			if (list.Count > 0)
			{
				return list.ToArray();
			}
			return null;
		}
		#endregion
		#region IsDate Helper

		public static bool IsDateValid(DateTime date)
		{
			// Both bounds are exclusive, so 1900-01-01 and 2100-01-01 themselves are rejected.
			return date > MinDate && date < MaxDate;
		}
		#endregion
		#region random helper
		public static int GetNextRandomNumber()
		{
			// The unlocked test skips the lock once the instance exists, and the locked re-test
			// stops two threads from both creating one.
			if (_random == null)
			{
				lock (_typeLock)
				{
					if (_random == null)
					{
						_random = new Random();
					}
				}
			}
			// Random is not thread-safe, so every draw takes the same lock.
			lock (_typeLock)
			{
				return _random.Next();
			}
		}

		public static int GetNextRandomNumber(int maxValue)
		{
			if (_random == null)
			{
				lock (_typeLock)
				{
					if (_random == null)
					{
						_random = new Random();
					}
				}
			}
			lock (_typeLock)
			{
				// Result lies from 0 up to maxValue - 1; Random throws for a negative maxValue.
				return _random.Next(maxValue);
			}
		}

		public static int GetNextRandomNumber(int minValue, int maxValue)
		{
			if (_random == null)
			{
				lock (_typeLock)
				{
					if (_random == null)
					{
						_random = new Random();
					}
				}
			}
			lock (_typeLock)
			{
				// Result lies from minValue up to maxValue - 1; Random throws when minValue
				// exceeds maxValue.
				return _random.Next(minValue, maxValue);
			}
		}
		#endregion

		/// <summary>
		/// Chains comparisons: a call only compares while a is still 0, so the first differing key
		/// decides, and nulls sort before non-null values. Example: starting from a = 0, equal last
		/// names leave 0, then first names 'A' vs 'B' set a negative value that later calls keep.
		/// </summary>
		public static void CheckCompareTo<T>(ref int a, T t1, T t2) where T : IComparable
		{
			if (a == 0)
			{
				if (t1 == null && t2 == null)
				{
					a = 0;
					return;
				}
				if (t1 == null)
				{
					a = -1;
					return;
				}
				if (t2 == null)
				{
					a = 1;
					return;
				}

				a = t1.CompareTo(t2);
			}
		}

		public virtual void Load(DataRow row)
		{
			// WasEmpty and RawRow depend on this, so an override that skips the base call leaves
			// the row null.
			_rawRow = row;
		}

		public virtual void Load(XmlNode node)
		{
		}

		public virtual void Store()
		{
		}

		public virtual void Store(DataRow row)
		{
		}

		public virtual void Store(XmlNode node)
		{
		}

		public virtual void StoreVersioned(DataRow versionedRow)
		{
		}

		public void ResetUnique()
		{
			// The next read of Unique then draws a fresh random value.
			_unique = 0;
		}

		public virtual void LoadValues(XmlNode root)
		{
		}

		public virtual void StoreValues(XmlElement root)
		{
		}

		public virtual void Delete()
		{
		}

		public virtual void Validate()
		{
		}

		public virtual bool IsEmpty
		{
			get { return true; }
		}

		public bool WasEmpty
		{
			get { return _rawRow == null; }
		}

		public int Unique
		{
			get
			{
				// Random.Next can return 0, which leaves the field unassigned, so the following
				// read draws again; the values are random, so two objects can share one.
				if (_unique == 0)
				{
					_unique = GetNextRandomNumber();
				}
				return _unique;
			}
		}

		public Guid InstanceID
		{
			get
			{
				// Created on first read and not carried over by CopyFrom, so a copy keeps its own
				// identifier.
				if (_instanceID == null)
				{
					_instanceID = Guid.NewGuid();
				}
				return _instanceID.Value;
			}
		}

		public virtual object Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		public virtual CommitState CommitState
		{
			get { return _commitState; }
			set { _commitState = value; }
		}

		public DataRow RawRow
		{
			get
			{
				return _rawRow;
			}
		}

		public virtual void CopyFrom(DBObjectBase source)
		{
			// Copying onto itself is skipped; a null source throws NullReferenceException at the
			// first field read. The DataRow and tag are shared by reference, not duplicated.
			if (source != this)
			{
				this._rawRow = source._rawRow;
				this._unique = source._unique;
				this._tag = source._tag;
				this._commitState = source._commitState;
			}
		}

		protected static XmlDocument ConvertTableToXml(DataTable table)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				// Overwrites the caller's table name with a fixed one before writing.
				table.TableName = "MyTable";
				// Writing the schema lets ConvertXmlToTable rebuild the columns and their types.
				table.WriteXml(stream, XmlWriteMode.WriteSchema);
				// Rewinds so XmlDocument.Load reads from the start of what was just written.
				stream.Seek(0, SeekOrigin.Begin);
				XmlDocument result = XmlHelper.CreateDocument();
				result.Load(stream);
				return result;
			}
		}

		protected static DataTable ConvertXmlToTable(XmlDocument xml)
		{
			// A null document or one without child nodes yields null rather than an empty table.
			if (xml == null || xml.ChildNodes.Count < 1)
			{
				return null;
			}

			using (StringReader stream = new StringReader(xml.OuterXml))
			{
				DataTable result = new DataTable();
				result.ReadXml(stream);
				return result;
			}
		}
	}
}
