/*
 * Shows a shop legal entity by name, language and currency. Instances compare, equate and hash by
 * the model's Id, with a missing Id counted as 0.
 */
using System;
using System.Collections.Generic;
using SQLite;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using ZetaAsync;
using ZetaShortPaths;







namespace NorvoFen.RuntimeBusinessLogic.Shop.ViewModels
{
  public sealed class ShopLegalEntityViewModel : IComparable, IComparable<ShopLegalEntityViewModel>, IEquatable<ShopLegalEntityViewModel>, IEqualityComparer<ShopLegalEntityViewModel>
  {
    public ShopLegalEntityModel Model { get; set; }
    public String Name { get; set; }
    /// <summary>
    /// SQLite-net collation attribute asking for case-insensitive comparison of this column when
    /// the type is mapped to a table.
    /// </summary>
    [Collation("NOCASE")]
    public String LanguageCode { get; set; }
    [Collation("NOCASE")]
    public String CurrencyCode { get; set; }

    public override String ToString()
    {
      // With Name "Shop" and codes "de" and "EUR" this gives "Shop (de, EUR)"; when Name equals
      // LanguageCode ignoring case, it gives "de (EUR)".
      if (!Name.EqualsNoCase(LanguageCode))
      {
        return $"{Name} ({LanguageCode}, {CurrencyCode})";
      }

      return LanguageCode + " (" + CurrencyCode + ")";
    }



    int IComparable<ShopLegalEntityViewModel>.CompareTo(ShopLegalEntityViewModel other)
    {
      // A null other sorts after this one. Otherwise other's Id is compared to this Id, so with
      // Ids 3 and 5 the 5 comes first.
      if (other == null)
      {
        return -1;
      }

      var x = other.Model.Id.GetValueOrDefault();
      return x.CompareTo(this.Model.Id.GetValueOrDefault());
    }
    int IComparable.CompareTo(object obj)
    {
      return ((IComparable<ShopLegalEntityViewModel>)this).CompareTo((ShopLegalEntityViewModel)obj);
    }

    bool IEquatable<ShopLegalEntityViewModel>.Equals(ShopLegalEntityViewModel other)
    {
      if (other != null)
      {
        var val = other.Model.Id.GetValueOrDefault();
        return val.Equals(this.Model.Id.GetValueOrDefault());
      }

      return false;
    }
    public override Boolean Equals(Object obj)
    {
      return ((IEquatable<ShopLegalEntityViewModel>)this).Equals((ShopLegalEntityViewModel)obj);
    }
    /// <summary>
    /// Two nulls are equal and one null is unequal; any other pair defers to Id equality.
    /// </summary>
    public Boolean Equals(ShopLegalEntityViewModel x, ShopLegalEntityViewModel y)
    {
      if (x == null && y == null)
      {
        return true;
      }
      if (x == null || y == null)
      {
        return false;
      }

      return x.Equals(y);
    }

    public Int32 GetHashCode(ShopLegalEntityViewModel obj)
    {
      return obj.GetHashCode();
    }
    public override Int32 GetHashCode()
    {
      return this.Model?.Id.GetValueOrDefault().GetHashCode() ?? 0;
    }
  }
}
