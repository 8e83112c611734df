/*
 * Describes one publish job: the operation to run (Copy, Delete, DeleteFolder, Backup, Modify), a
 * path stored relative to the project's base folder, a date, and string settings saved as XML.
 * Jobs are read from and written to a DataRow and can delete their own row from the
 * PublishFileOperationJob table. Settings XML read from the database is kept raw and is only
 * parsed on first access to DynamicSettings. Equality, hashing and ordering all rest on
 * FieldCompare: base fields first, then operation type, then relative path. This is what lets hash
 * sets of jobs merge duplicates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;

namespace NorvoFen.RuntimeBusinessLogic.Publishing;

[DebuggerDisplay(
    "ID = {ID}, OriginalType = {OriginalType}, OriginalID = {OriginalID}, UserReadableName = {UserReadableName}, OperationType = {_operationType}")]
public sealed class PublishFileOperationJobInfo : WebFileOperationJobInfo, IComparable,
    IComparable<PublishFileOperationJobInfo>, IEqualityComparer<PublishFileOperationJobInfo>,
    IEquatable<PublishFileOperationJobInfo>
{
    private bool _allowDuplicatesInDB;
    private StringStringDictionary _dynamicSettings;
    private PublishFileOperationType _operationType;
    private string _path;
    /// <summary>
    /// Unparsed settings XML from Load or CopyFrom; it is cleared once it has been parsed into
    /// _dynamicSettings.
    /// </summary>
    private string _rawDynamicSettingsXml;
    /// <summary>
    /// Set to the construction time; Load and CopyFrom overwrite it.
    /// </summary>
    private DateTime _date = DateTime.Now;

    /// <summary>
    /// Copies identity fields and the three flags from a render job, and the flags end up as
    /// DynamicSettings entries. Path and operation type keep their defaults here, and the caller
    /// sets them afterwards.
    /// </summary>
    public PublishFileOperationJobInfo(RenderFileOperationJobInfo source) : base(source.WebProject)
    {
        ProjectFolderID = source.ProjectFolderID;
        OriginalID = source.OriginalID;
        OriginalType = source.OriginalType;
        UserReadableName = source.UserReadableName;
        IsServerBackendJob = source.IsServerBackendJob;
        IsShopJob = source.IsShopJob;
        IsWebFontJob = source.IsWebFontJob;
        ImageCompressionType = source.ImageCompressionType;
    }

    public PublishFileOperationJobInfo(WebProject webProject) : base(webProject)
    {
    }

    public PublishFileOperationJobInfo(WebProject webProject, int originalID, FileOperationOriginalType originalType,
        bool isPublishingAsset, string userReadableName, ImageCompressionType imageCompressionType) : base(webProject,
        originalID, originalType, isPublishingAsset, userReadableName, imageCompressionType)
    {
    }
    /// <summary>
    /// Adds no criteria of its own: it returns the base result whether or not that result is zero.
    /// </summary>
    protected override int DoCompareDerived(WebFileOperationJobInfo a, WebFileOperationJobInfo b)
    {
        var baseComparison = base.DoCompareDerived(a, b);
        if (baseComparison != 0)
        {
            return baseComparison;
        }

        return 0;
    }

    /// <summary>
    /// Stored in DynamicSettings as the text of bool.ToString() ("True" or "False") and read back
    /// with ConvertHelper.ToBoolean. IsShopJob and IsWebFontJob work the same way.
    /// </summary>
    public bool IsServerBackendJob
    {
        get
        {
            return Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToBoolean(DynamicSettings["IsServerBackendJob"]);
        }
        set
        {
            DynamicSettings["IsServerBackendJob"] = value.ToString();
        }
    }

    public bool IsShopJob
    {
        get
        {
            return Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToBoolean(DynamicSettings["IsShopJob"]);
        }
        set
        {
            DynamicSettings["IsShopJob"] = value.ToString();
        }
    }

    public bool IsWebFontJob
    {
        get
        {
            return Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToBoolean(DynamicSettings["IsWebFontJob"]);
        }
        set
        {
            DynamicSettings["IsWebFontJob"] = value.ToString();
        }
    }

    public PublishFileOperationType OperationType
    {
        get
        {
            return _operationType;
        }
        set
        {
            _operationType = value;
        }
    }

    public DateTime Date => _date;

    public string RelativePath => _path;

    /// <summary>
    /// Reading this parses the raw XML loaded from the database the first time.
    /// </summary>
    public StringStringDictionary DynamicSettings
    {
        get
        {
            checkReadRawDynamicSettingsXml();
            return _dynamicSettings;
        }
    }

    /// <summary>
    /// Only the relative form is stored. The setter converts against the project's base folder, and
    /// the getter rebuilds the absolute path from it, so a changed base folder changes AbsolutePath
    /// while RelativePath stays the same.
    /// </summary>
    public string AbsolutePath
    {
        get
        {
            return ZetaShortPaths.ZspPathHelper.GetAbsolutePath(_path, WebProject.SettingsGeneral.BaseFolder.FullName);
        }
        set
        {
            _path = ZetaShortPaths.ZspPathHelper.GetRelativePath(WebProject.SettingsGeneral.BaseFolder.FullName,
                value);
        }
    }

    /// <summary>
    /// Falls back to RelativePath when no name is set or the name is empty.
    /// </summary>
    public override string UserReadableName
    {
        get
        {
            if (!string.IsNullOrEmpty(base.UserReadableName))
            {
                return base.UserReadableName;
            }

            return RelativePath;
        }
        set
        {
            base.UserReadableName = value;
        }
    }

    public bool AllowDuplicatesInDB
    {
        get
        {
            return _allowDuplicatesInDB;
        }
        set
        {
            _allowDuplicatesInDB = value;
        }
    }

    /// <summary>
    /// Throws InvalidCastException for an object that is not a job. A null argument is allowed and
    /// puts this job first, giving -1.
    /// </summary>
    int IComparable.CompareTo(object obj)
    {
        return FieldCompare(this, (PublishFileOperationJobInfo)obj);
    }

    int IComparable<PublishFileOperationJobInfo>.CompareTo(PublishFileOperationJobInfo other)
    {
        return FieldCompare(this, other);
    }

    bool IEqualityComparer<PublishFileOperationJobInfo>.Equals(PublishFileOperationJobInfo x,
        PublishFileOperationJobInfo y)
    {
        return FieldCompare(x, y) == 0;
    }

    /// <summary>
    /// Delegates to the GetHashCode override; a null argument throws NullReferenceException.
    /// </summary>
    int IEqualityComparer<PublishFileOperationJobInfo>.GetHashCode(PublishFileOperationJobInfo obj)
    {
        return obj.GetHashCode();
    }

    bool IEquatable<PublishFileOperationJobInfo>.Equals(PublishFileOperationJobInfo other)
    {
        return FieldCompare(this, other) == 0;
    }

    /// <summary>
    /// Keeps the settings XML raw instead of parsing it; the Type column holds the enum as an
    /// integer.
    /// </summary>
    public override void Load(DataRow row)
    {
        base.Load(row);
        DBHelper.ReadField(out _date, row["Date"]);
        DBHelper.ReadField(out _path, row["Path"]);
        DBHelper.ReadField(out _rawDynamicSettingsXml, row["DynamicSettings"]);
        DBHelper.ReadField(out int operationType, row["Type"]);
        _operationType = (PublishFileOperationType)operationType;
    }

    public override void Store(DataRow row)
    {
        base.Store(row);
        row["Date"] = DBHelper.WriteField(_date);
        row["Path"] = DBHelper.WriteField(_path);
        // Uses the parsed dictionary, reading any raw XML loaded earlier first.
        row["DynamicSettings"] = DBHelper.WriteField(WebEntityBase.StoreDynamicSettings(DynamicSettings));
        row["Type"] = DBHelper.WriteField((int)_operationType);
    }

    /// <summary>
    /// Removes the job's row only when ReadOnlyMode is 0 and the job has a positive ID. Otherwise,
    /// or when there is no data querier, it does nothing.
    /// </summary>
    public void Delete()
    {
        if (WebProject.ReadOnlyMode == 0 && ID > 0)
        {
            var dataQuerier = WebProject.DataQuerier;
            if (dataQuerier != null)
            {
                dataQuerier.ExecuteNonQuery(@"DELETE
                        FROM [PublishFileOperationJob] 
                        WHERE [ID]=@ID", dataQuerier.CreateParameterCollection(new DbParameter[]
                {
                    WebProject.DataQuerier.CreateParameter("@ID", ID)
                }), new DataCacheInformation(new[] { "PublishFileOperationJob" }));
            }
        }
    }

    /// <summary>
    /// Parses any pending raw XML once and then clears it, so later reads return the same
    /// dictionary and edits to it are kept. With no XML, the dictionary starts empty.
    /// </summary>
    private void checkReadRawDynamicSettingsXml()
    {
        if (!string.IsNullOrEmpty(_rawDynamicSettingsXml))
        {
            _dynamicSettings = WebEntityBase.LoadDynamicSettings(_rawDynamicSettingsXml, null);
            _rawDynamicSettingsXml = null;
        }
        if (_dynamicSettings is null)
        {
            _dynamicSettings = new StringStringDictionary();
        }
    }

    /// <summary>
    /// Copies the fields of another job; for any other kind of source, only the base fields are
    /// copied.
    /// </summary>
    protected override void CopyFrom(object source)
    {
        base.CopyFrom(source);
        if (source is PublishFileOperationJobInfo publishFileOperationJobInfo)
        {
            _operationType = publishFileOperationJobInfo._operationType;
            _date = publishFileOperationJobInfo._date;
            _path = publishFileOperationJobInfo._path;
            _allowDuplicatesInDB = publishFileOperationJobInfo._allowDuplicatesInDB;
            // Copies the current settings of the source as XML, so the copy has its own dictionary.
            _rawDynamicSettingsXml = WebEntityBase.StoreDynamicSettings(publishFileOperationJobInfo.DynamicSettings);
            // Clearing the parsed dictionary makes the next read parse the XML just copied.
            _dynamicSettings = null;
        }
    }

    /// <summary>
    /// Returns false for null and for objects that are not jobs.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is not PublishFileOperationJobInfo operationJobInfo)
        {
            return false;
        }
        return FieldCompare(this, operationJobInfo) == 0;
    }

    /// <summary>
    /// Two nulls compare equal, and a null sorts after any job. When the base fields are equal,
    /// operation type decides first, and the ordinal path comparison only breaks ties. Jobs of
    /// different types compare by type whatever their paths; with the same type, paths "a/x" and
    /// "a/y" give a negative result.
    /// </summary>
    private int FieldCompare(PublishFileOperationJobInfo a, PublishFileOperationJobInfo b)
    {
        if (a is null)
        {
            if (b is null)
            {
                return 0;
            }

            return 1;
        }
        if (b is null)
        {
            return -1;
        }

        int baseComparison = base.FieldCompare(a, b);
        if (baseComparison == 0)
        {
            int operationTypeComparison = a._operationType.CompareTo(b._operationType);
            int pathComparison = string.CompareOrdinal(a._path, b._path);
            if (operationTypeComparison != 0)
            {
                return operationTypeComparison;
            }

            return pathComparison;
        }

        return baseComparison;
    }

    /// <summary>
    /// Hashes a string built from the base hash, the operation type name and the path; type and
    /// path are the fields FieldCompare checks after the base comparison.
    /// </summary>
    public override int GetHashCode()
    {
        return $"{base.GetHashCode()}-{_operationType}-{_path}".GetHashCode();
    }

    /// <summary>
    /// Two nulls are equal and one null is not; otherwise Equals decides through FieldCompare.
    /// </summary>
    public static bool operator ==(PublishFileOperationJobInfo a, PublishFileOperationJobInfo b)
    {
        if (a is null && b is null)
        {
            return true;
        }

        if (a is null || b is null)
        {
            return false;
        }

        return a.Equals(b);
    }

    public static bool operator !=(PublishFileOperationJobInfo a, PublishFileOperationJobInfo b)
    {
        if (a is null && b is null)
        {
            return false;
        }

        if (a is null || b is null)
        {
            return true;
        }

        return !a.Equals(b);
    }

    /// <summary>
    /// Starts from a new job for the same project and fills it through CopyFrom.
    /// </summary>
    public override object Clone()
    {
        PublishFileOperationJobInfo publishFileOperationJobInfo = new(WebProject);
        publishFileOperationJobInfo.CopyFrom(this);
        return publishFileOperationJobInfo;
    }
}
