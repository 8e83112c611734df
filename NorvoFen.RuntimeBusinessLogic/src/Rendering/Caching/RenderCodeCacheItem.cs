/*
 * Holds one render-code cache record and copies it to and from a DataRow. Load reads every column,
 * including ID, and builds a fresh OutputInformation from the Version and OutputFlavor columns.
 * Store writes the fields back, plus the MergedName key, but never writes ID. Store reads
 * OutputInformation, so it must be set first, by Load or by the setter.
 */
using System;
using System.Data;
using Ralvenor.EnterpriseLibrary.Tools;
using NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using Ralvenor.VoyagerLibrary.Data;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Caching
{
    internal class RenderCodeCacheItem
    {
        private int _id;
        private int _pageID;
        private int _pageItemID;
        private string _templateName;
        private RenderCodeCacheItemType _type;
        private int _subType;
        private DateTime _date;
        private string _objectName;
        private string _objectValue;
        /// <summary>
        /// Set once by the constructor and only exposed through Manager; nothing else here reads
        /// it.
        /// </summary>
        private readonly RenderCodeCacheManager _manager;
        private OutputInformation _outputInformation;

        public RenderCodeCacheItem(RenderCodeCacheManager manager)
        {
            _manager = manager;
        }

        public void Load(DataRow row)
        {
            DBHelper.ReadField(out _id, row["ID"]);
            DBHelper.ReadField(out _pageID, row["PageID"]);
            DBHelper.ReadField(out _pageItemID, row["PageItemID"]);
            DBHelper.ReadField(out _templateName, row["TemplateName"]);
            DBHelper.ReadField(out _subType, row["SubType"]);
            DBHelper.ReadField(out _date, row["Date"]);
            DBHelper.ReadField(out _objectName, row["ObjectName"]);
            DBHelper.ReadField(out _objectValue, row["ObjectValue"]);

            int type;
            DBHelper.ReadField(out type, row["Type"]);
            _type = (RenderCodeCacheItemType) type;

            // A new OutputInformation replaces any earlier one, so a reload never changes an
            // instance that was handed out before.
            _outputInformation = new OutputInformation();
            int versionNumber;
            Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out versionNumber, row["Version"]);
            OutputInformation.VersioningVersion = (VersioningVersion) versionNumber;
            int outputFlavor;
            Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out outputFlavor, row["OutputFlavor"]);
            OutputInformation.OutputFlavor = (OutputFlavor) outputFlavor;
        }

        public void Store(DataRow row)
        {
            // A zero page id and a null or empty string are written as DBNull rather than as 0 or
            // "".
            row["PageID"] = _pageID == 0 ? DBNull.Value : (object )DBHelper.WriteField(_pageID);
            row["PageItemID"] = _pageItemID == 0 ? DBNull.Value : (object )DBHelper.WriteField(_pageItemID);
            row["TemplateName"] = _templateName == null || _templateName.Length == 0 ? DBNull.Value : (object)DBHelper.WriteField(_templateName);
            // Type and SubType are always written, even when zero.
            row["Type"] = DBHelper.WriteField((object)_type);
            row["SubType"] = DBHelper.WriteField(_subType);
            row["Date"] = DBHelper.WriteField(_date);
            row["ObjectName"] = _objectName == null || _objectName.Length == 0 ? DBNull.Value : (object)DBHelper.WriteField(_objectName);
            row["ObjectValue"] = _objectValue == null || _objectValue.Length == 0 ? DBNull.Value : (object)DBHelper.WriteField(_objectValue);
            // The merged key is rebuilt from the current field values on every Store.
            row["MergedName"] = DBHelper.WriteField(MergedName );
            row["Version"] = DBHelper.WriteField( (int)_outputInformation.VersioningVersion);
            row["OutputFlavor"] = DBHelper.WriteField((int)_outputInformation.OutputFlavor);
        }

        public string MergedName
        {
            get
            {
                // Fields are joined by single spaces, and enums appear as their names. For
                // example, page 5, page item 0, a null template, subtype 2 and object "Logo" give
                // "5 0  <type> 2 Logo <version> <flavor>". The double space comes from the null
                // template. ObjectValue, Date and ID are not part of the key.
                return String.Format("{0} {1} {2} {3} {4} {5} {6} {7}", _pageID, _pageItemID, _templateName, _type, _subType, _objectName, OutputInformation.VersioningVersion, OutputInformation.OutputFlavor);
            }
        }

        public bool IsEmpty
        {
            get
            {
                // Only Load sets _id, so any item built in code and not loaded from a row reports
                // empty.
                return _id <=0;
            }
        }

        public int ID
        {
            get { return _id; }
        }

        public int PageID
        {
            get { return _pageID; }
            set { _pageID = value; }
        }

        public int PageItemID
        {
            get { return _pageItemID; }
            set { _pageItemID = value; }
        }

        public string TemplateName
        {
            get { return _templateName; }
            set { _templateName = value; }
        }

        public RenderCodeCacheItemType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public int SubType
        {
            get { return _subType; }
            set { _subType = value; }
        }

        public DateTime Date
        {
            get { return _date; }
            set { _date = value; }
        }

        public string ObjectName
        {
            get { return _objectName; }
            set { _objectName = value; }
        }

        public string ObjectValue
        {
            get { return _objectValue; }
            set { _objectValue = value; }
        }

        public RenderCodeCacheManager Manager
        {
            get
            {
                return _manager;
            }
        }

        public OutputInformation OutputInformation
        {
            get { return _outputInformation; }
            set
            {
                // The item keeps its own clone, so later changes to the caller's object do not
                // reach it. A null value throws here.
                _outputInformation = value.Clone();
            }
        }
    }
}
