/*
 * An ArrayList marked visible to COM that adds WebDatabase-typed Add, GetItem and indexer members.
 * Items that are not WebDatabase can still enter through the base members or the ICollection
 * constructor.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems
{
	/// <summary>
	/// Typed collection.
	/// </summary>
	[ComVisible(true)]
	public class WebDatabaseCollection : ArrayList
	{
		public WebDatabaseCollection()
		{
		}
		public WebDatabaseCollection(ICollection collection) : base(collection)
		{
		}
		public WebDatabaseCollection(int capacity) : base(capacity)
		{
		}

		public WebDatabase GetItem(int index)
		{
			return this[index] as WebDatabase;
		}

		public int Add(WebDatabase value)
		{
			return base.Add(value);
		}

		public new WebDatabase this[int index]
		{
			get
			{
				// The as cast returns null for an item that is not a WebDatabase, rather than
				// throwing.
				return base[index] as WebDatabase;
			}
			set
			{
				base[index] = value;
			}
		}
	}
}
