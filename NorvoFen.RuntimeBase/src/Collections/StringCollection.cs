using System.Collections.Generic;

namespace NorvoFen.RuntimeBase.Collections
{
    /// <summary>
    /// Eine Liste von Strings
    /// From https://stackoverflow.com/questions/9901116/c-sharp-generic-list-managing-null-in-functions
    /// </summary>
    public class StringCollection : List<string>
    {
        /// <seealso cref="List{String}.List()" />
        public StringCollection()
        {
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="StringCollection" />-Klasse, die Elemente
        ///  in <paramref name="collection" /> enthält und deren Kapazität ausreicht,
        ///  um alle Elemente zu enthalten.
        /// </summary>
        /// <param name="collection">Die Sammlung, deren Elemente in die neue Liste kopiert werden.</param>
        /// <seealso cref="System.Collections.Generic.List{T}.List(System.Collections.Generic.IEnumerable{T})" />
        public StringCollection( IEnumerable<string>? collection )
        {
            // A null collection yields an empty list instead of throwing as the List<string>
            // constructor would.
            if ( collection != null )
            {
                AddRange( collection );
            }
        }

        /// <summary>
        /// Fügt sichere Wertesammlung ans Ende der List<string> an.
        /// Ist <c>null</c> zulässig.
        /// </summary>
        /// <param name="collection">
        /// Die Wertesammlung, deren Elemente am Ende der List<string> eingefügt werden sollen.
        /// Der Wert kann null sein.
        /// </param>
        /// <seealso cref="System.Collections.Generic.List{T}"/>
        /// <seealso cref="System.Collections.Generic.List{T}.AddRange(System.Collections.Generic.IEnumerable{T})"/>
        public void AddRange( IEnumerable<string>? collection )
        {
            // Hides List<string>.AddRange, so only calls through a StringCollection reference
            // accept null. Null strings inside the collection are still added.
            if ( collection != null )
            {
                base.AddRange( collection );
            }
        }
    }
}
