/*
 * Null-tolerant helpers for sequences, lists and dictionaries. The emptiness checks treat a null
 * source as empty, and the dictionary lookup and the Max variant return a caller-supplied fallback
 * instead of throwing. The insert helpers place items relative to a reference element located with
 * List.IndexOf, which uses Equals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBase.Collections
{
    public static class CollectionExtensionMethods
    {
        public static bool Empty<TSource>( this IEnumerable<TSource> source )
        {
            if ( source == null )
            {
                return true;
            }

            return !source.Any();
        }

        /// <summary>
        /// Gives the same result as Empty; both stop at the first element through Any.
        /// </summary>
        public static bool None<TSource>( this IEnumerable<TSource> source )
        {
            if ( source == null )
            {
                return true;
            }

            return !source.Any();
        }

        public static bool None<TSource>( this IEnumerable<TSource> source, Func<TSource, bool> predicate )
        {
            if ( source == null )
            {
                return true;
            }

            // With a predicate, true means no element matches; a null source also gives true.
            return !source.Any( predicate );
        }

        /// <summary>
        /// Unterscheidet im Gegensatz zu Max() den Fall, dass es kein Element gibt,
        /// und gibt dann eine Exception. Hier wird nur nullValue zurückgegeben.
        /// </summary>
        public static int MaxOrDefault<T>( this IQueryable<T> source, System.Linq.Expressions.Expression<Func<T, int?>> selector, int nullValue = 0 )
        {
            // Max over a nullable selector yields null for an empty sequence, which the ?? turns
            // into nullValue; a null source does the same.
            return ( source?.Max( selector )) ?? nullValue;
        }

        public static IntCollection ToIntCollection( this IEnumerable<int> source )
        {
            return new IntCollection( source );
        }

        public static string JoinToString( this IEnumerable<int> source, string separator )
        {
            var sb = new System.Text.StringBuilder();
            if ( source != null )
            {
                foreach ( var i in source )
                {
                    // Every int renders at least one character, so a non-empty builder means an
                    // element is already written; [1,2,3] with ", " gives "1, 2, 3".
                    if ( sb.Length > 0 )
                    {
                        sb.Append( separator );
                    }

                    sb.Append( i );
                }
            }

            return sb.ToString();
        }

        public static void InsertBefore<T>( this List<T> list, T insertBeforeElement, T elementToInsert )
            where T : class
        {
            // A null or missing reference element maps to index 0, because IndexOf returns -1 and
            // Math.Max lifts it, so the new item goes to the front.
            var index = insertBeforeElement == null 
                ? 0 
                : Math.Max( 0, list.IndexOf( insertBeforeElement ) );
            list.Insert( index, elementToInsert );
        }

        public static void InsertBefore<T>( this List<T> list, T insertBeforeElement, IEnumerable<T> elementsToInsert )
            where T : class
        {
            var index = insertBeforeElement == null 
                ? 0 
                : Math.Max( 0, list.IndexOf( insertBeforeElement ) );
            list.InsertRange( index, elementsToInsert );
        }

        public static void InsertAfter<T>( this List<T> list, T insertAfterElement, T elementToInsert )
            where T : class
        {
            var index = insertAfterElement == null 
                ? 0 
                : Math.Max( 0, list.IndexOf( insertAfterElement ) );
            // The index is one past the reference element: for [a,b] with b as reference it is 2,
            // equal to Count, and Insert appends. It exceeds Count only when the list is empty
            // (0+1 > 0), which the Add branch covers.
            ++index;
            if ( index <= list.Count )
            {
                list.Insert( index, elementToInsert );
            }
            else
            {
                list.Add( elementToInsert );
            }
        }

        public static void InsertAfter<T>( this List<T> list, T insertAfterElement, IEnumerable<T> elementsToInsert )
            where T : class
        {
            var index = insertAfterElement == null 
                ? 0 
                : Math.Max( 0, list.IndexOf( insertAfterElement ) );
            ++index;
            if ( index <= list.Count )
            {
                list.InsertRange( index, elementsToInsert );
            }
            else
            {
                list.AddRange( elementsToInsert );
            }
        }

        public static TValue Get<TKey, TValue>( this Dictionary<TKey, TValue> dic, TKey key, TValue fallBack = default )
        {
            // Null or empty dictionaries return fallBack before TryGetValue is reached, as do
            // missing keys.
            if ( dic == null || dic.Count <= 0 )
            {
                return fallBack;
            }

            if ( !dic.TryGetValue( key, out var result ) )
            {
                return fallBack;
            }

            return result;
        }
    }
}
