/*
 * Dictionary that collects the values for several keys at once, and whose indexer returns
 * default(TValue) for a missing key instead of throwing.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System;

namespace NorvoFen.RuntimeBase.Collections
{
    [Serializable]
    [DebuggerDisplay( "Count = {Count}" )]
    [ComVisible( false )]
    public class DictionaryEx<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public ICollection<TValue> GetValueListByKeys( IEnumerable<TKey>? keys )
        {
            var result = new List<TValue>();
            if ( keys != null )
            {
                foreach ( var tKey in keys )
                {
                    if ( this.TryGetValue( tKey, out var value ) )
                    {
                        result.Add( value );
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Declared with new, so the lenient getter applies only through a DictionaryEx-typed
        /// reference; through Dictionary or IDictionary the base indexer still throws
        /// KeyNotFoundException.
        /// </summary>
        public new TValue this[ TKey key ]
        {
            get => !this.ContainsKey( key )
                ? default
                : base[ key ];
            set => base[ key ] = value;
        }
    }
}
