/*
 * Models a root category of a web style: its settings flags, where it was loaded from, its scope
 * and version, and the child categories it owns. LoadFromJson reads a "settings" object and an
 * optional "categories" array, numbering the children by their array index. StoreToJson sorts the
 * children and writes them back as an array in that order. Because positions are not serialized, a
 * store-then-load round trip renumbers the children 0 to n-1 in sorted order. Ordering and
 * equality follow the same position-then-name rule as the child category.
 */
#region

using Newtonsoft.Json.Linq;
using System;
using System.IO;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Properties;
using ZetaShortPaths;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Categories;

public class WebStyleRootCategory : IComparable, IComparable<WebStyleRootCategory>, IEquatable<WebStyleRootCategory>
{
    #region IComparable<WebStyleRootCategory> Members

    /// <summary>
    /// A null other returns -1; otherwise the lower position comes first and ties are broken by
    /// display name, ignoring case.
    /// </summary>
    int IComparable<WebStyleRootCategory>.CompareTo(WebStyleRootCategory other)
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
        // The cast throws InvalidCastException for an object of any other type; null yields -1.
        return ((IComparable<WebStyleRootCategory>)this).CompareTo((WebStyleRootCategory)obj);
    }

    #endregion

    #region IEquatable<WebStyleRootCategory> Members

    bool IEquatable<WebStyleRootCategory>.Equals(WebStyleRootCategory other)
    {
        // Equal means same position and same display name ignoring case; flags, scope and children
        // are ignored.
        return ((IComparable<WebStyleRootCategory>)this).CompareTo(other) == 0;
    }

    #endregion

    #region Properties

    public string UIName { get; set; }

    public string InternalName { get; set; }

    public int OrderPosition { get; set; }

    public bool IsSelectable { get; set; }

    public bool IsDefaultCategory { get; set; }

    public bool IsDefaultForExport { get; set; }

    public bool IsFallbackForWidgetsWithNonExistingCategory { get; set; }

    public bool IsForOnlineShop { get; set; }

    #endregion

    #region Variables

    public static string DefaultName => Resources.WebStyleRootCategory_DefaultName;

    /// <summary>
    /// The file path, scope and version are neither read nor written by the JSON methods here;
    /// callers set them.
    /// </summary>
    public FileInfo? LoadedFromJsonFilePath { get; set; }

    public FolderScope Scope { get; set; }

    public Version? Version { get; set; }

    /// <summary>
    /// Get-only, so the same list instance lives as long as the category; loading clears and
    /// refills it in place.
    /// </summary>
    public WebStyleChildCategoryCollection ChildCategories { get; } = [];

    #endregion

    #region To String
    /// <summary>
    /// The default category is shown with a trailing " +".
    /// </summary>
    public override string ToString()
    {
        var res = UIName;

        if (IsDefaultCategory)
        {
            res += " +";
        }

        return res;
    }
    #endregion

    #region JSON

    public void LoadFromJson(JObject j)
    {
        // When "settings" is absent, settings is null: the ?. turns both names into null (the !
        // only silences the nullability warning) and the ?? turns every flag into false.
        var settings = j["settings"];
        UIName = settings?["uiName"].ValueLazy<string>()!;
        InternalName = settings?["internalName"].ValueLazy<string>()!;
        IsSelectable = settings?["isSelectable"].ValueLazy<bool>(false) ?? false;
        IsDefaultCategory = settings?["isDefaultCategory"].ValueLazy<bool>(false) ?? false;
        IsDefaultForExport = settings?["isDefaultForExport"].ValueLazy<bool>(false) ?? false;
        IsFallbackForWidgetsWithNonExistingCategory =
            settings?["isFallbackForWidgetsWithNonExistingCategory"].ValueLazy<bool>(false) ?? false;
        IsForOnlineShop = settings?["isForOnlineShop"].ValueLazy<bool>(false) ?? false;

        // Clearing first keeps a second load from appending duplicates to children from an earlier
        // load.
        ChildCategories.Clear();

        // The as-cast yields null when the key is missing or is not an array, and the category
        // then ends up with no children.
        var categories = j["categories"] as JArray;

        if (categories != null)
        {
            var orderPosition = 0;
            // The loop variable's cast throws InvalidCastException if any array element is not a
            // JSON object.
            foreach (JObject child in categories)
            {
                var childCategories = new WebStyleChildCategory();
                childCategories.LoadFromJson(child);
                // Set after LoadFromJson because the child JSON holds no position; three entries
                // get 0, 1 and 2.
                childCategories.OrderPosition = orderPosition;
                ChildCategories.Add(childCategories);
                orderPosition++;
            }
        }
    }

    public JObject StoreToJson()
    {
        var j = new JObject();
        var settings = new JObject
        {
            new JProperty("uiName", UIName),
            new JProperty("internalName", InternalName),
            new JProperty("isSelectable", IsSelectable),
            new JProperty("isDefaultCategory", IsDefaultCategory),
            new JProperty("isDefaultForExport", IsDefaultForExport),
            new JProperty("isFallbackForWidgetsWithNonExistingCategory", IsFallbackForWidgetsWithNonExistingCategory),
            new JProperty("isForOnlineShop", IsForOnlineShop)
        };

        j.Add("settings", settings);

        // With no children the "categories" key is left out, which LoadFromJson reads back as an
        // empty list.
        if (ChildCategories.Count > 0)
        {
            var childs = new JArray();
            // Sorts the live collection in place with the children's own comparison, so storing
            // also reorders ChildCategories. Example: positions 2, 0, 1 are written as 0, 1, 2.
            ChildCategories.Sort();

            foreach (var c in ChildCategories)
            {
                childs.Add(c.StoreToJson());
            }

            j.Add("categories", childs);
        }

        return j;
    }
    #endregion
}
