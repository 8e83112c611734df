using System.Collections.Generic;

namespace NorvoFen.RuntimeBase.Collections
{
	public class UniqueIntCollection : HashSet<int>
	{
	public UniqueIntCollection()
	    {}

	/// <param name="collection">The collection whose elements are copied to the new set.</param>
	public UniqueIntCollection( IEnumerable<int> collection )
	{
	    // A null collection gives an empty set.
	    if ( null != collection )
	    {
		AddRange( collection );
	    }
	}

	private bool IsEmpty => ( Count <= 0 );

	public static bool IsNullOrEmpty( UniqueIntCollection collection )
	{
	    return ( null == collection || collection.IsEmpty );
	}

        /// <param name="collection">The collection whose elements are should be added to the set.</param>
	public void AddRange( IEnumerable<int>? collection )
	{
	    if ( null != collection )
	    {
		// UnionWith drops duplicates, so values already present leave Count unchanged; null adds
		// nothing.
		this.UnionWith( collection );
	    }
	}
	}
}
