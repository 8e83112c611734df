/*
 * Sequence helpers that take delegate-based comparisons or selectors where LINQ would use Equals
 * or a synchronous lambda. Only the merge changes its input: it appends to the target list in
 * place, and all other helpers build new results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace NorvoFen.RuntimeBase.Collections
{
    public static class LinqExtensions
    {
        public static void MergeMissingEntriesIntoMyselfFromOther<T>( this List<T> myself, List<T> other, Func<T, T, bool> comparer )
        {
            // A null target or source makes the call do nothing.
            if ( myself == null )
            {
                return;
            }

            if ( other == null )
            {
                return;
            }

            // Each element of other is searched linearly in myself, so the cost is about |other| ×
            // |myself|. Missing elements are appended at once, so a repeat later in other matches
            // the appended copy and is added only once: myself [1] and other [2,2] give [1,2].
            foreach ( var otherElement in other )
            {
                var bFound = false;
                foreach ( var myselfElement in myself )
                {
                    if ( !comparer( myselfElement, otherElement ) )
                    {
                        continue;
                    }

                    bFound = true;
                    break;
                }

                if ( !bFound )
                {
                    myself.Add( otherElement );
                }
            }
        }

        public static int FindIndex<T>( this IEnumerable<T> items, Predicate<T> predicate )
        {
            var i = 0;

            // Returns the zero-based position of the first match, or -1 when nothing matches or
            // the sequence is empty.
            foreach ( var item in items )
            {
                if ( predicate( item ) )
                {
                    return i;
                }

                ++i;
            }

            return -1;
        }

        private sealed class LambdaComparer<T> : IEqualityComparer<T>
        {
            private readonly Func<T, T, bool> _lambdaComparer;
            private readonly Func<T, int> _lambdaHash;

            /// <summary>
            /// Every element gets hash 0, so Distinct puts them all in one bucket and calls the
            /// lambda against each kept element; this gives lambda-based equality at quadratic
            /// cost.
            /// </summary>
            public LambdaComparer( Func<T, T, bool> lambdaComparer ) :
                this( lambdaComparer, _ => 0 )
            {
            }

            private LambdaComparer( Func<T, T, bool> lambdaComparer, Func<T, int> lambdaHash )
            {
                _lambdaComparer = lambdaComparer ?? throw new ArgumentNullException( nameof(lambdaComparer) );
                _lambdaHash = lambdaHash ?? throw new ArgumentNullException( nameof(lambdaHash) );
            }

            public bool Equals( T x, T y )
            {
                return _lambdaComparer( x, y );
            }

            public int GetHashCode( T obj )
            {
                return _lambdaHash( obj );
            }
        }

        /// <summary>
        /// Liefert die Elemente ohne Duplikate.
        /// Hier wird nicht nach GetHashCode gegangen, sondern mit Hilfe einer Lambda-Funktion festgestellt, ob es Duplikate gibt.
        /// Von https://stackoverflow.com/questions/489258/linqs-distinct-on-a-particular-property
        /// From https://stackoverflow.com/questions/1458140/linq-distinct-using-a-lambda-expression-for-the-comparer
        /// </summary>
        public static IEnumerable<TSource> DistinctByBy<TSource>( this IEnumerable<TSource> list, Func<TSource, TSource, bool> comparer )
        {
            // Evaluated lazily by Distinct, so the lambda runs only while the result is
            // enumerated.
            return list.Distinct( new LambdaComparer<TSource>( comparer ) );
        }

        /// <summary>
        /// gibt an, dass die Elemente nicht vom Typ U sind
        /// </summary>
        /// <typeparam name="T">Element</typeparam>
        /// <typeparam name="U">Typ</typeparam>
        /// <param name="source">source</param>
        /// <returns>IEnumerable mit allen Nicht-U-Elementen</returns>
        [SuppressMessage( "Design", "CA1062:Validieren Sie Argumente öffentlicher Methoden", Justification = "<Ausstehend>" )]
        public static IEnumerable<T> NotOfType<T, U>( this IEnumerable<T> source )
        {
            // A null element is not U, so nulls are kept.
            return source.Where( t => t is not U );
        }

        public static Dictionary<string, string>? ToStringStringDictionary( this Dictionary<string, object?>? o )
        {
            if ( o == null )
            {
                return null;
            }

            var result = new Dictionary<string, string>();

            foreach ( var kvp in o )
            {
                // Null values stay null in the result; all other values use their ToString.
                result[ kvp.Key ] = kvp.Value?.ToString();
            }

            return result;
        }

        /// <summary>
        /// From https://stackoverflow.com/questions/26103602/linq-select-with-async-await-lambda
        /// </summary>
        public static async Task<IEnumerable<TResult>> SelectManyAsync<TSource, TResult>( this IEnumerable<TSource> source,
            Func<TSource, Task<IEnumerable<TResult>>> selector )
        {
            var results = new List<TResult>();
            // Each selector call is awaited before the next starts, so the calls run sequentially
            // and the results keep source order.
            foreach ( var source1 in source )
            {
                var taskResults = await selector( source1 );
                results.AddRange( taskResults );
            }

            return results;
        }
    }
}
