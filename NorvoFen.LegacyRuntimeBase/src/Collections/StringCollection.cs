/*
 * String list whose constructor and hiding AddRange skip a null sequence instead of passing it to
 * List.AddRange.
 */
using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBase.Collections
{
	public class StringCollection : List<string>
	{
		public StringCollection ()
		{
		}

		public StringCollection (IEnumerable<string> collection)
		{
			if(collection!=null)
				AddRange(collection);
		}

		public new void AddRange (IEnumerable<string> collection)
		{
			if (collection != null)
				base.AddRange (collection);
		}
	}
}
