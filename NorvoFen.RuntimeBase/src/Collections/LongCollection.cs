using System.Collections.Generic;

namespace NorvoFen.RuntimeBase.Collections
{
    /// <summary>
    /// Eine Liste von Long
    /// From https://stackoverflow.com/questions/9901116/c-sharp-generic-list-managing-null-in-functions
    /// </summary>
    public class LongCollection : List<long>
    {
        /// <seealso cref="List{T}.List()" />
        public LongCollection()
        {
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="LongCollection" />-Klasse, die Elemente
        ///  in <paramref name="collection" /> enthält und deren Kapazität ausreicht,
        ///  um alle Elemente zu enthalten.
        /// </summary>
        /// <param name="collection">Die Sammlung, deren Elemente in die neue Liste kopiert werden.</param>
        /// <seealso cref="System.Collections.Generic.List{T}.List(System.Collections.Generic.IEnumerable{T})" />
        public LongCollection( IEnumerable<long>? collection )
        {
            // A null collection yields an empty list instead of throwing as the List<long>
            // constructor would.
            if ( collection != null )
            {
                AddRange( collection );
            }
        }

        private bool IsEmpty => Count <= 0;

        /// <summary>
        /// Gibt an, ob die gegebene Collection <c>null</c> oder <see cref="IsEmpty"/> ist.
        /// </summary>
        /// <param name="collection">Die <see cref="LongCollection"/>, die getestet wird.</param>
        /// <returns><c>true</c>, wenn die Collection <c>null</c> ist oder keine Elemente enthält.</returns>
        public static bool IsNullOrEmpty( LongCollection collection )
        {
            // Null counts as empty, so callers need no separate null check.
            return collection == null || collection.IsEmpty;
        }

        /// <summary>
        /// Fügt sichere Wertesammlung ans Ende der List<long> an.
        /// Ist <c>null</c> zulässig.
        /// </summary>
        /// <param name="collection">
        /// Die Wertesammlung, deren Elemente am Ende der List<long> eingefügt werden sollen.
        /// Der Wert kann null sein.
        /// </param>
        /// <seealso cref="System.Collections.Generic.List{T}" />
        /// <seealso cref="System.Collections.Generic.List{T}.AddRange(System.Collections.Generic.IEnumerable{T})" />
        public void AddRange( IEnumerable<long>? collection )
        {
            // Hides List<long>.AddRange, so only calls through a LongCollection reference accept
            // null; through a List<long> reference null still throws ArgumentNullException.
            if ( collection != null )
            {
                base.AddRange( collection );
            }
        }
    }
}
