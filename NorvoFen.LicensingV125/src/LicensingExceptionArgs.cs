/*
 * Carries a feature, its current usage count and its licensed limit. Turns the feature into a
 * display name taken from its Description attribute, and caches that name in a static dictionary
 * shared by all values.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using NorvoFen.LicensingV12;

namespace NorvoFen.LicensingV125
{
  public struct LicensingExceptionArgs
  {
    public FeatureTypes FeatureType;
    public int CurrentCount;
    public int LicenseLimitCount;

    public string FeatureTypeUIName
    {
      get { return getEnumDescription(FeatureType); }
    }

    private static readonly Dictionary<System.Enum, string> RecentEnumDescriptions =
        new Dictionary<System.Enum, string>();

    private static string getEnumDescription(System.Enum value, bool allowCaching = true)
    {
      string ret;
      if (allowCaching && RecentEnumDescriptions.TryGetValue(value, out ret))
      {
        return ret;
      }

      var field = value.GetType().GetField(value.ToString());
      var attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
      // Falls back to the enum member name when the field has no Description attribute.
      ret = (attributes.Length > 0) ? attributes[0].Description : value.ToString();

      // Stored even when caching is turned off, so a later lookup with caching returns this text.
      RecentEnumDescriptions[value] = ret;
      return ret;
    }
  }
}
