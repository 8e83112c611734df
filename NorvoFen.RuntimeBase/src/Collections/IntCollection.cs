using System.Collections.Generic;

namespace NorvoFen.RuntimeBase.Collections
{
  /// <summary>
  /// Eine Liste von Integern
  /// </summary>
  public class IntCollection : List<int>
  {
    /// <seealso cref="System.Collections.Generic.List{T}.List()" />
    public IntCollection()
    {
    }

    /// <summary>
    /// Initialisiert eine neue Instanz der <see cref="IntCollection" />-Klasse, die Elemente
    ///  in <paramref name="collection" /> enthält und deren Kapazität ausreicht,
    ///  um alle Elemente zu enthalten.
    /// </summary>
    /// <param name="collection">Die Sammlung, deren Elemente in die neue Liste kopiert werden.</param>
    /// <seealso cref="System.Collections.Generic.List{T}.List(System.Collections.Generic.IEnumerable{T})" />
    public IntCollection( IEnumerable<int>? collection )
    {
      // A null collection yields an empty list instead of throwing as the List<int> constructor
      // would.
      if ( collection != null )
      {
        AddRange( collection );
      }
    }

    private bool IsEmpty => Count <= 0;

    /// <summary>
    /// Gibt an, ob die gegebene Collection <c>null</c> oder <see cref="IsEmpty"/> ist.
    /// </summary>
    /// <param name="collection">Die <see cref="IntCollection"/>, die getestet wird.</param>
    /// <returns><c>true</c>, wenn die Collection <c>null</c> ist oder keine Elemente enthält.</returns>
    public static bool IsNullOrEmpty( IntCollection collection )
    {
      // Null counts as empty, so callers need no separate null check.
      return collection == null || collection.IsEmpty;
    }

    /// <summary>
    /// Fügt sichere Wertesammlung ans Ende der List<int> an.
    /// Ist <c>null</c> zulässig.
    /// </summary>
    /// <param name="collection">
    /// Die Wertesammlung, deren Elemente am Ende der List<int> eingefügt werden sollen.
    /// Der Wert kann null sein.
    /// </param>
    public void AddRange( IEnumerable<int>? collection )
    {
      // Hides List<int>.AddRange; called through a List<int> reference, a null argument still
      // throws ArgumentNullException.
      if ( collection != null )
      {
        base.AddRange( collection );
      }
    }
  }
}
