using System;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets {
/// <summary>
/// Represents an include or exclude item of a WebFolderAsset.
/// </summary>
public class FolderAssetIncludeExcludeItem : ICloneable {

    /// <summary>
    /// Defines values for the type of a FolderAssetIncludeExcludeItem.
    /// </summary>
    public enum ItemType {
            /// <summary>The file name is an include item.</summary>
            Include,
            /// <summary>The file name is an exclude item.</summary>
            Exclude
    }

    /// <summary>
    /// Defines values for the match kind of a FolderAssetIncludeExcludeItem. 
    /// </summary>
    public enum ValueMatchKind {
            /// <summary>The file name must contain the substring.</summary>
            Substring,
            /// <summary>The file name must match the regular expression.</summary>
            Regex
    }

    private WebFolderAsset _parent;
    private ItemType _type;
    private string _value; 
    private ValueMatchKind _matchKind;
    private string _regexFlags;

    /// <summary>Initializes a new instance of the FolderAssetIncludeExcludeItem class.</summary>
    /// <param name="parent">The parent WebFolderAsset.</param>
    /// <param name="type">The type of the include/exclude item (include or exclude).</param>
    public FolderAssetIncludeExcludeItem(WebFolderAsset parent, ItemType type) {
        _parent = parent;
        _type = type;
    }

    /// <summary>Deletes the item from its parent.</summary>
    public void Delete() {
        // Removal is by value, so the parent deletes whichever include or exclude entry carries
        // the same name as this one.
        if (_type == ItemType.Include) {
            Parent.DeleteIncludeItemByName(Value);
        } else {
            Parent.DeleteExcludeItemByName(Value);
        }
    }

    /// <summary>Copies all properties from another object.</summary>
    /// <param name="src">The object to copy from.</param>
    public void CopyFrom(object src) {
        // An argument of another type, or null, is ignored and leaves this item unchanged.
        FolderAssetIncludeExcludeItem from = src as FolderAssetIncludeExcludeItem;
        if (from != null) {
            _matchKind = from._matchKind;
            // Parent and type are copied too, so after this call the item belongs to the source's
            // parent even though both are read-only through the properties.
            _parent = from._parent;
            _regexFlags = from._regexFlags;
            _type = from._type;
            _value = from._value;
        }
    }

    /// <summary>Gets or sets the value.</summary>
    /// <value>The value.</value>
    public string Value {
        get { return _value; } 
        set { _value = value; }
    }

    /// <summary>Gets the parent WebFolderAsset.</summary>
    /// <value>The parent WebFolderAsset.</value>
    public WebFolderAsset Parent { get { return _parent; } }

    /// <summary>Gets the type (include/exclude item).</summary>
    /// <value>The type.</value>
    public ItemType Type { get { return _type; } }

    /// <summary>Gets or sets the match kind.</summary>
    /// <value>The match kind.</value>
    public ValueMatchKind MatchKind {
        get { return _matchKind; }
        set { _matchKind = value; }
    }

    /// <summary>Gets or sets the regular expression flags (options).</summary>
    /// <value>The regular expression flags (options).</value>
    public string RegexFlags {
        get { return _regexFlags; }
        set { _regexFlags = value; }
    }

    /// <summary>Creates a copy of this object.</summary>
    /// <returns>The copy.</returns>
    public object Clone() {
        // Parent and type are passed here because they have no setters; CopyFrom then copies the
        // remaining fields. The copy shares the same parent object.
        FolderAssetIncludeExcludeItem retVal = new FolderAssetIncludeExcludeItem(_parent, _type);
        retVal.CopyFrom(this);
        return retVal;
    }
}
} // end of namespace
