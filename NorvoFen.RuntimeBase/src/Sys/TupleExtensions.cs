/*
 * Treats a collection of string-object tuples as a small key-value list whose keys are matched
 * with EqualsNoCase. On reads, the first matching tuple wins.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBase.Sys;

public static class TupleExtensions
{
    /// <summary>
    /// Items are numbered from 1 and reached with Skip for each index, so any ICollection works
    /// without an indexer. Each line shows the key, the value and the value's runtime type.
    /// </summary>
    public static string Dump(this ICollection<System.Tuple<string, object>> values)
    {
        var result = new StringBuilder();
        if (values == null) result.AppendLine("(NULL)");
        else
        {
            result.AppendLine($"{values.Count} values.");
            for (var num = 0; num < values.Count; num++)
            {
                var val = values.Skip(num).FirstOrDefault();

                result.AppendLine($"[{num + 1}.] „{val?.Item1}“ = „{val?.Item2}“ (type „{val?.Item2?.GetType()}“).");
            }
        }

        return result.ToString().Trim();
    }

    public static object GetValue(this ICollection<System.Tuple<string, object>> values, string key)
    {
        return values == null || string.IsNullOrEmpty(key)
                   ? null
                   : values.FirstOrDefault(v => v.Item1.EqualsNoCase(key))?.Item2;
    }

    /// <summary>
    /// A missing key or a null value gives default, and a value of another type makes the cast
    /// throw InvalidCastException.
    /// </summary>
    public static T GetValue<T>(this ICollection<System.Tuple<string, object>> values, string key)
    {
        return values == null || string.IsNullOrEmpty(key)
                   ? default
                   : values.FirstOrDefault(v => v.Item1.EqualsNoCase(key))?.Item2 is { } found ? (T)found : default;
    }

    /// <summary>
    /// Only the first match is removed, and the new tuple is added at the end with the key spelling
    /// passed in.
    /// </summary>
    public static void SetValue(this ICollection<System.Tuple<string, object>> values, string key, object value)
    {
        var hit = values.FirstOrDefault(v => v.Item1.EqualsNoCase(key));
        if (hit != null)
            values.Remove(hit);
        values.Add(new System.Tuple<string, object>(key, value));
    }


    /// <summary>
    /// Makes a shallow copy: the new tuples share the Item2 objects, null entries stay null, and a
    /// null input returns null.
    /// </summary>
    public static IEnumerable<System.Tuple<string, object>> DoClone(this IEnumerable<System.Tuple<string, object>> value)
    {
        return value?.Select(v => v?.doClone()).ToArray();
    }

    private static System.Tuple<string, object> doClone(this System.Tuple<string, object> value)
    {
        return value != null
                   ? new System.Tuple<string, object>(value.Item1, value.Item2)
                   : null;
    }
}
