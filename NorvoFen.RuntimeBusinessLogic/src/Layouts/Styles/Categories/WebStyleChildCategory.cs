/*
 * Models one child category of a web style: a display name, an internal name, a position and a
 * default flag. Instances sort by position and then by display name, ignoring case, and equality
 * uses that same ordering. The JSON methods read and write only the names and the flag, so the
 * position has to be assigned by whoever loads the children. The collection type adds a
 * case-insensitive lookup by internal name.
 */
#region

using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Properties;
using ZetaShortPaths;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Categories;

public class WebStyleChildCategory : IComparable, IComparable<WebStyleChildCategory>, IEquatable<WebStyleChildCategory>
{
    #region IComparable<WebStyleChildCategory> Members

    /// <summary>
    /// A null other returns -1, so this instance sorts before null. Example: positions 2 and 5 give
    /// a negative result; equal positions fall through to the name compare, so "b" sorts after "A".
    /// </summary>
    int IComparable<WebStyleChildCategory>.CompareTo(WebStyleChildCategory other)
    {
        if (other == null)
        {
            return -1;
        }

        var res = OrderPosition.CompareTo(other.OrderPosition);

        if (res != 0)
        {
            return res;
        }

        return UIName.CompareNoCase(other.UIName);
    }

    #endregion

    #region IComparable Members

    int IComparable.CompareTo(object obj)
    {
        // The cast throws InvalidCastException when obj is not a WebStyleChildCategory; null
        // passes through and yields -1.
        return ((IComparable<WebStyleChildCategory>)this).CompareTo((WebStyleChildCategory)obj);
    }

    #endregion

    #region IEquatable<WebStyleChildCategory> Members

    bool IEquatable<WebStyleChildCategory>.Equals(WebStyleChildCategory other)
    {
        // Only position and display name take part, so two children with different internal names
        // or default flags still count as equal.
        return ((IComparable<WebStyleChildCategory>)this).CompareTo(other) == 0;
    }

    #endregion

    #region Properties

    public string UIName { get; set; }

    public string InternalName { get; set; }

    public int OrderPosition { get; set; }

    public bool IsDefaultChildCategory { get; set; }

    #endregion

    #region Variables

    public static string DefaultName => Resources.WebStyleChildCategory_DefaultName;

    #endregion

    #region To String

    public override string ToString()
    {
        // Marks the default child with a trailing " +", e.g. "Print +".
        return IsDefaultChildCategory ? UIName + " +" : UIName;
    }

    #endregion

    #region JSON

    public void LoadFromJson(JObject j)
    {
        // OrderPosition is not read here; the root category sets it from the array index after
        // this call.
        UIName = j["uiName"].ValueLazy<string>();
        InternalName = j["internalName"].ValueLazy<string>();
        IsDefaultChildCategory = j["isDefaultChildCategory"].ValueLazy<bool>(false);
    }

    public JObject StoreToJson()
    {
        // OrderPosition is not written, so the order survives only as the position of this object
        // in the parent's array.
        return new JObject { new JProperty("uiName", UIName), new JProperty("internalName", InternalName), new JProperty("isDefaultChildCategory", IsDefaultChildCategory) };
    }

    #endregion
}

public class WebStyleChildCategoryCollection : List<WebStyleChildCategory>
{
    public WebStyleChildCategory GetByInternalName(string internalName)
    {
        // A null or empty name returns null without searching; otherwise the first child whose
        // internal name matches, ignoring case, is returned.
        return string.IsNullOrEmpty(internalName)
                   ? null
                   : this.FirstOrDefault(c => c.InternalName.EqualsNoCase(internalName));
    }
}
