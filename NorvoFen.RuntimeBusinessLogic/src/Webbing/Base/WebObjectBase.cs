/*
 * Gives web objects a common base: an instance ID made on first read, a tag, and the DataRow they
 * were last loaded from. It also holds virtual load, store, delete and validate hooks that do
 * nothing here and are overridden by subclasses. WasEmpty reports whether no row has been loaded,
 * while IsEmpty returns true unless overridden. Static helpers convert between DataTable and
 * XmlDocument and read the first column of a table. A generic list base sorts its starting items
 * when they are comparable. Extension methods call Store with StoreInformation.All when none is
 * given, and call Delete and CopyFrom with StoreInformation.All.
 */
using System.Data;
using System.IO;
using System.Xml;
using Newtonsoft.Json;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Base;
public class WebObjectBase : IEmpty
{
    private Guid? _instanceID;
    [JsonIgnore]
    private object _tag;
    private int _unique;

    public bool WasEmpty => RawRow == null;

    /// <summary>
    /// The ID is created on first read and then stays fixed; CopyFrom does not copy it, so each
    /// object keeps its own.
    /// </summary>
    public Guid InstanceID => _instanceID ?? (_instanceID = Guid.NewGuid()).Value;

    [JsonIgnore]
    public object Tag { get => _tag; set => _tag = value; }

    [JsonIgnore]
    protected DataRow RawRow { get; private set; }

    [JsonIgnore]
    public virtual bool IsEmpty => true;
    
    /// <summary>
    /// Returns an empty array for a null table or one with no rows. Otherwise it casts the first
    /// column of each row to T, which throws when a cell, DBNull included, does not unbox to T.
    /// </summary>
    public static T[] LoadSimpleArrayFromTable<T>(DataTable table)
    {
        if (table == null || table.Rows.Count <= 0)
        {
            return [];
        }

        var entries = table.Rows.Cast<DataRow>().Select(row => (T)row[0]).ToList();

        if (entries.Count > 0)
        {
            return entries.ToArray();
        }

        return null;
    }

    /// <summary>
    /// Keeps the row so that WasEmpty and GetRawRowValue can read it later.
    /// </summary>
    public virtual void Load(DataRow row)
    {
        RawRow = row;
    }

    public virtual void Load(XmlNode node)
    {
        
    }

    public virtual void Load(JsonReader json)
    {
        
    }

    public virtual void Store(StoreInformation storeInformation)
    {

    }

    protected virtual void Store(DataRow row, StoreInformation storeInformation)
    {
        
    }

    protected virtual void Store(JsonWriter json, StoreInformation storeInformation)
    {
                
    }

    public virtual void LoadValues(JsonReader json)
    {
    }

    public virtual void LoadValues(XmlNode root)
    {
    }

    public virtual void StoreValues(XmlElement root)
    {
    }

    public virtual void StoreValues(JsonWriter json)
    {
        
    }

    public virtual void Delete(StoreInformation storeInformation)
    {
        LogAndTraceHelper.LogInfo("Lösche Element vom Typ „" + GetType().FullName + "“.");
    }

    public virtual bool Validate(bool throwOnInvalid = true)
    {
        return true;
    }

    public void ResetUnique()
    {
        _unique = 0;
    }

    /// <summary>
    /// Sets the passed table's name to MyTable before writing, so the caller's table keeps that
    /// name afterwards. The schema is written with the data so that ReadXml in ConvertXmlToTable
    /// can rebuild the columns.
    /// </summary>
    protected static XmlDocument ConvertTableToXml(DataTable table)
    {
        using var stream = new MemoryStream();
        table.TableName = "MyTable";
        table.WriteXml(stream, XmlWriteMode.WriteSchema);
        // Moves back to the start after writing; otherwise Load would begin reading at the end of
        // the stream.
        stream.Seek(0, SeekOrigin.Begin); // Fokus am Anfang positionieren
        
        var ret = Ralvenor.VoyagerLibrary.Common.XmlHelper.CreateDocument();
        ret.Load(stream);
        
        return ret;
    }

    protected static DataTable ConvertXmlToTable(XmlDocument xml)
    {
        // A null document, or one without child nodes, gives null instead of an empty table.
        if (xml == null || xml.ChildNodes.Count < 1)
        {
            return null;
        }

        using var stream = new StringReader(xml.OuterXml);
        var ret = new DataTable();
        ret.ReadXml(stream);

        return ret;
    }

    /// <summary>
    /// Returns fallBack when no row is loaded, the column is absent, or the cell holds DBNull; for
    /// example, GetRawRowValue("Name", "") on a row whose Name is DBNull returns "".
    /// </summary>
    public object GetRawRowValue(string column, object fallBack=null)
    {
        if (RawRow?.Table.Columns.Contains(column) == true)
        {
            var value = RawRow[column];
            if (value != DBNull.Value)
            {
                return value;
            }
        }

        return fallBack;
    }

    public virtual void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
    {
        // Copying onto itself or from null does nothing; the row, the unique counter and the tag
        // are taken from the source.
        if (source != this && source != null)
        {
            RawRow = source.RawRow;
            _unique = source._unique;
            _tag = source._tag;
        }
    }
}

public abstract class WebObjectBaseCollection<T> : List<T>
    where T : WebObjectBase
{
    protected WebObjectBaseCollection()
    {
        
    }

    protected WebObjectBaseCollection(IEnumerable<T> collection)
    {
        if (collection != null)
        {
            AddRange(collection);
            
            // Only the first item is checked: if it implements IComparable or IComparable<T>, the
            // list is sorted with the default comparer; otherwise input order stays. A null
            // collection leaves the list empty.
            if (this.Count > 1)
            {
                // ReSharper disable once SwitchStatementMissingSomeEnumCasesNoDefault
                // ReSharper disable once SwitchStatementHandlesSomeKnownEnumValuesWithDefault
                switch (this[0])
                {
                    case IComparable or IComparable<T>:
                    {
                        Sort();

                        break;
                    }
                }
            }
        }
    }
}

public static class WebObjectBaseExtensions
{
    /// <summary>
    /// A null receiver is ignored, and a missing storeInformation becomes StoreInformation.All.
    /// </summary>
    public static void Store(this WebObjectBase objectBase, StoreInformation storeInformation = null)
    {
        objectBase?.Store(storeInformation ?? StoreInformation.All);
    }

    public static void Delete(this WebObjectBase objectBase)
    {
        objectBase?.Delete(StoreInformation.All);        
    }

    public static void CopyFrom(this WebObjectBase objectBase, WebObjectBase source)
    {
        objectBase?.CopyFrom(source, StoreInformation.All);
    }
}
