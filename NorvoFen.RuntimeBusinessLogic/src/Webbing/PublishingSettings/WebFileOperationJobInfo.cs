/*
 * Holds one file operation tied to a web project and to a source item named by OriginalID,
 * OriginalType and OriginalSubType, along with its name, folder, publishing flag and image
 * compression. It is read from and written to a DataRow through DBHelper. Identity for equality,
 * sorting and hashing comes from the source item, not from ID. Derived types can add state by
 * overriding CopyFrom and DoCompareDerived, and Clone relies on CopyFrom to copy every field.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;

using System.Windows.Forms;

using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Newtonsoft.Json;

using static NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings.WebFileOperationJobInfo;

[DebuggerDisplay("ID = {ID}, OriginalType = {OriginalType}, UserReadableName = {UserReadableName}")]
public class WebFileOperationJobInfo : ICloneable, IComparable, IComparable<WebFileOperationJobInfo>, IEqualityComparer<WebFileOperationJobInfo>, IEquatable<WebFileOperationJobInfo>
{
    /// <summary>
    /// Every constructor calls CreateID first, so each new instance gets a negated random ID before
    /// any other field is set.
    /// </summary>
    protected WebFileOperationJobInfo(WebProject webProject)
    {
        CreateID();

        WebProject = webProject;
    }

    protected WebFileOperationJobInfo(WebProject webProject, int originalID, FileOperationOriginalType originalType)
    {
        CreateID();

        WebProject = webProject;
        _originalID = originalID;
        OriginalType = originalType;
    }

    protected WebFileOperationJobInfo(WebProject webProject, int originalID, FileOperationOriginalType originalType, string userReadableName)
    {
        CreateID();

        WebProject = webProject;
        _originalID = originalID;
        OriginalType = originalType;
        _userReadableName = userReadableName;
    }

    protected WebFileOperationJobInfo(WebProject webProject, int originalID, FileOperationOriginalType originalType, bool isPublishingAsset,string userReadableName, ImageCompressionType imageCompressionType)
    {
        CreateID();

        WebProject = webProject;
        _originalID = originalID;
        OriginalType = originalType;
        _isPublishingAsset = isPublishingAsset;
        _userReadableName = userReadableName;
        _imageCompressionType = imageCompressionType;
    }

    [JsonIgnore]
    public WebProject WebProject
    {
        get; private set;
    }

    /// <summary>
    /// True for zero or negative IDs. Load replaces the ID with the value stored in the row.
    /// </summary>
    public bool IsEmpty => _id <= 0;

    public long ID
    {
        get => _id;
        protected set => _id = value;
    }

    public virtual int OriginalID
    {
        get => _originalID;
        set => _originalID = value;
    }

    public int OriginalSubType
    {
        get => _originalSubType;
        set => _originalSubType = value;
    }

    public FileOperationOriginalType OriginalType { get; set; } = FileOperationOriginalType.Other;

    public bool IsPublishingAsset => _isPublishingAsset;

    public int ProjectFolderID
    {
        get => _projectFolderID;
        set => _projectFolderID = value;
    }

    public virtual string UserReadableName
    {
        get => _userReadableName;
        set => _userReadableName = value;
    }

    public ImageCompressionType ImageCompressionType
    {
        get => _imageCompressionType;
        set => _imageCompressionType = value;
    }

    /// <summary>
    /// Builds a plain WebFileOperationJobInfo, not a derived type. CopyFrom then overwrites the
    /// fresh ID with the source's, so the clone keeps the same ID.
    /// </summary>
    public virtual object Clone()
    {
        var cloned = new WebFileOperationJobInfo(WebProject);
        cloned.CopyFrom(this);
        return cloned;
    }

    /// <summary>
    /// A non-null argument of another type makes the cast throw InvalidCastException. A null
    /// argument reaches FieldCompare as null.
    /// </summary>
    int IComparable.CompareTo(object obj)
    {
        return FieldCompare(this, (WebFileOperationJobInfo)obj);
    }

    int IComparable<WebFileOperationJobInfo>.CompareTo(WebFileOperationJobInfo other)
    {
        return FieldCompare(this, other);
    }

    /// <summary>
    /// Matches FieldCompare, so two instances with different IDs but the same source keys count as
    /// equal.
    /// </summary>
    bool IEqualityComparer<WebFileOperationJobInfo>.Equals(WebFileOperationJobInfo? x, WebFileOperationJobInfo? y)
    {
        return FieldCompare(x!, y!) == 0;
    }

    int IEqualityComparer<WebFileOperationJobInfo>.GetHashCode(WebFileOperationJobInfo obj)
    {
        return obj.GetHashCode();
    }

    bool IEquatable<WebFileOperationJobInfo>.Equals(WebFileOperationJobInfo? other)
    {
        return FieldCompare(this, other!) == 0;
    }

    /// <summary>
    /// The IsPublishingAsset and ImageCompressionType columns are optional. When a column is
    /// absent, the field keeps its current value. OriginalType is stored as an int and cast back to
    /// the enum.
    /// </summary>
    public virtual void Load(DataRow row)
    {
        DBHelper.ReadField(out _id, row["ID"]);
        DBHelper.ReadField(out _templateID, row["TemplateID"]);
        DBHelper.ReadField(out _originalSubType, row["OriginalSubType"]);
        DBHelper.ReadField(out _originalID, row["OriginalID"]);
        DBHelper.ReadField(out _projectFolderID, row["ProjectFolderID"]);
        DBHelper.ReadField(out _userReadableName, row["UserReadableName"]);

        if (row.Table.Columns.Contains("IsPublishingAsset"))
        {
            DBHelper.ReadField(out _isPublishingAsset, row["IsPublishingAsset"]);
        }

        if (row.Table.Columns.Contains("ImageCompressionType"))
        {
            DBHelper.ReadField(out int imgCompTypeAsInt, row["ImageCompressionType"]);
            ImageCompressionType = (ImageCompressionType)imgCompTypeAsInt;
        }

        DBHelper.ReadField(out int originalType, row["OriginalType"]);
        OriginalType = (FileOperationOriginalType)originalType;

    }

    /// <summary>
    /// ID and TemplateID are read by Load but not written here, so the row keeps whatever it
    /// already holds in those columns.
    /// </summary>
    public virtual void Store(DataRow row)
    {
        row["OriginalSubType"] = DBHelper.WriteField(OriginalSubType);
        row["OriginalID"] = DBHelper.WriteField(OriginalID);
        row["ProjectFolderID"] = DBHelper.WriteField(_projectFolderID);
        row["OriginalType"] = DBHelper.WriteField((int)OriginalType);
        // Long names are cut to fit the column, for example a 300-character name is stored as its
        // first 250 characters.
        row["UserReadableName"] = DBHelper.WriteField(LimitStringLength(_userReadableName, 250));

        if (row.Table.Columns.Contains("IsPublishingAsset"))
        {
            row["IsPublishingAsset"] = DBHelper.WriteField(_isPublishingAsset);
        }

        if (row.Table.Columns.Contains("ImageCompressionType"))
        {
            row["ImageCompressionType"] = DBHelper.WriteField((int)ImageCompressionType);
        }
    }

    /// <summary>
    /// Null or empty text comes back unchanged, and a maxLength of zero or less turns the limit
    /// off.
    /// </summary>
    private static string? LimitStringLength(string text, int maxLength)
    {
        if (string.IsNullOrEmpty(text) || maxLength <= 0)
        {
            return text;
        }

        if (text.Length > maxLength)
        {
            return text.Substring(0, maxLength);
        }

        return text;
    }

    /// <summary>
    /// Copies the WebProject reference and every field, including ID and TemplateID. A source of
    /// another type leaves this instance unchanged.
    /// </summary>
    protected virtual void CopyFrom(object source)
    {
        var that = source as WebFileOperationJobInfo;
        if (that is not null)
        {
            WebProject = that.WebProject;

            _id = that._id;
            _originalID = that._originalID;
            OriginalType = that.OriginalType;
            _isPublishingAsset = that._isPublishingAsset;
            _userReadableName = that._userReadableName;
            _imageCompressionType = that._imageCompressionType;
            _projectFolderID = that._projectFolderID;
            _templateID = that._templateID;
            _originalSubType = that._originalSubType;
        }
    }

    public override bool Equals(object? obj)
    {
        var that = obj as WebFileOperationJobInfo;
        if (that is null)
        {
            return false;
        }

        return FieldCompare(this, that) == 0;
    }

    /// <summary>
    /// Null sorts after any instance, because a null a gives 1 and a null b gives -1. Keys are
    /// compared in order: OriginalID, then OriginalType, then OriginalSubType, then
    /// DoCompareDerived. For example, OriginalID 3 against 7 is negative whatever the types are.
    /// ID, name, folder, flag and compression never take part.
    /// </summary>
    protected int FieldCompare(WebFileOperationJobInfo? a, WebFileOperationJobInfo? b)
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

        int result = a._originalID.CompareTo(b._originalID);
        if (result != 0)
        {
            return result;
        }

        result = a.OriginalType.CompareTo(b.OriginalType);
        if (result != 0)
        {
            return result;
        }

        result = a.OriginalSubType.CompareTo(b.OriginalSubType);
        if (result != 0)
        {
            return result;
        }

        return DoCompareDerived(a, b);
    }

    /// <summary>
    /// Hook for derived types to add keys. The base returns 0, so only the three source keys
    /// decide.
    /// </summary>
    protected virtual int DoCompareDerived(WebFileOperationJobInfo a, WebFileOperationJobInfo b)
    {
        return 0;
    }

    /// <summary>
    /// Uses only OriginalID and OriginalType, a subset of the keys FieldCompare checks, so equal
    /// instances share a hash. For example, OriginalID 42 with Other hashes the string "42-Other".
    /// String hashes can differ between processes, so this value should not be persisted.
    /// </summary>
    public override int GetHashCode()
    {
        return ($"{_originalID}-{OriginalType}").GetHashCode();
    }

    /// <summary>
    /// Two nulls are equal, exactly one null is unequal, and otherwise the result comes from Equals
    /// and therefore from FieldCompare.
    /// </summary>
    public static bool operator ==(WebFileOperationJobInfo a, WebFileOperationJobInfo b)
    {
        if (a is null && b is null)
        {
            return true;
        }

        return a is not null && b is not null && a.Equals(b);
    }

    public static bool operator !=(WebFileOperationJobInfo a, WebFileOperationJobInfo b)
    {
        if (a is null && b is null)
        {
            return false;
        }

        return a is null || b is null || !a.Equals(b);
    }

    /// <summary>
    /// Field initializers run before the constructor body, so _id is 0 on the one allowed call. A
    /// second call throws.
    /// </summary>
    private void CreateID()
    {
        if (_id != 0)
        {
            throw new Common.ZpRuntimeBusinessLogicException("Only call CreateID() in the constructor.");
        }

        _id = -RandomHelper.GetNextRandomNumberLong();
    }

    /// <summary>
    /// Works like CreateID but has no guard, so it also overwrites an ID that Load read from a row.
    /// </summary>
    public void GenerateTemporaryID()
    {
        _id = -RandomHelper.GetNextRandomNumberLong();
    }

    private long _id = 0;
    private bool _isPublishingAsset = false;
    private int _originalID = 0;
    private int _originalSubType = 0;
    private int _projectFolderID = 0;
    private int _templateID = 0;
    private string _userReadableName;
    private ImageCompressionType _imageCompressionType = default;
}
