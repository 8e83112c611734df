/*
 * List of ints whose constructor and AddRange skip a null sequence; AddRange hides the List
 * method, so calls through a List<int> reference bypass the null check.
 */
using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBase.Collections
{
	public class IntCollection : List<int>
	{
		public IntCollection ()
		{
		}

		public IntCollection (IEnumerable<int> collection)
		{
			if (collection != null)
				AddRange (collection);
		}

		private bool IsEmpty
		{
			get { return Count <= 0; }
		}

		public static bool IsNullOrEmpty (IntCollection collection)
		{
			return collection == null || collection.IsEmpty;
		}

		public new void AddRange (IEnumerable<int> collection)
		{
			if (collection != null)
				base.AddRange (collection);
		}
	}
}
