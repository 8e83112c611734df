/*
 * Small extension helpers for bounds-checked array reads, joining integers, inserting into a list
 * relative to another element, and dictionary lookups with a fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;

namespace NorvoFen.LegacyRuntimeBase.Collections
{
    public static class CollectionExtensionMethods
    {
        public static object GetValueOrDefault(this object[] array, int index, object defaultValue = null)
        {
            // An out-of-range index returns the default; with a length of 3, both index 3 and
            // index -1 give defaultValue.
            if (array == null || array.Length <= 0 || index < 0 || array.Length <= index)
                return defaultValue;

            return array[index];            
        }

        public static IntCollection ToIntCollection(this IEnumerable<int> source)
        {
            return new IntCollection(source);
        }

        public static string JoinToString(this IEnumerable<int> source, string separator)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var iVal in source)
            {
                // The separator goes only between values, so 1, 2, 3 with "," gives "1,2,3"; an
                // empty source gives an empty string.
                if (sb.Length > 0)
                    sb.Append(separator);
                sb.Append(iVal);
            }

            return sb.ToString();
        }

        public static void InsertBefore<T>(this List<T> list, T insertBeforeElement, T elementToInsert)
            where T : class
        {
            // A null or missing target gives index 0, so the element goes to the front.
            var insertIndex = insertBeforeElement == null ? 0 : Math.Max(0, list.IndexOf(insertBeforeElement));
            list.Insert(insertIndex, elementToInsert);
        }

        public static void InsertAfter<T>(this List<T> list, T insertAfterElement, T elementToInsert)
            where T : class
        {
            // A null or missing target gives index 0 and then 1, so in [a, b] the element lands
            // after a; in an empty list, 1 exceeds Count 0 and Add is used instead.
            var insertIndex = insertAfterElement == null ? 0 : Math.Max(0, list.IndexOf(insertAfterElement));
            insertIndex = insertIndex + 1;

            if (insertIndex <= list.Count)
                list.Insert(insertIndex, elementToInsert);
            else
                list.Add(elementToInsert);
        }

        #region Dictionary Extensions
        public static TValue Get<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key, TValue fallBack = default(TValue))
        {
            // A null or empty dictionary returns fallBack without a lookup.
            if (dic == null || dic.Count <= 0)
                return fallBack;
            TValue tmpDicValue;

            if (false == dic.TryGetValue(key, out tmpDicValue))
                return fallBack;

            return tmpDicValue;
        }
        #endregion
    }
}
