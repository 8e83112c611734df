/*
 * A typed ArrayList, visible to COM, whose indexer, GetItem and Add work in WebVersionInformation
 * instead of object.
 */
using System.Collections;
using Ralvenor.EnterpriseLibrary.Data;
using System.Runtime.InteropServices;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning
{
	[ComVisible(true)]
	public class WebVersionInformationCollection : ArrayList
	{
		public WebVersionInformationCollection()
		{ }

		public WebVersionInformationCollection(ICollection collection) : base(collection)
		{ }

		public WebVersionInformationCollection(int capacity) : base(capacity)
		{ }

		public WebVersionInformation this[int index]
		{
			get
			{
				// Elements that are not WebVersionInformation read back as null; the ICollection
				// constructor or the inherited Add(object) can insert them.
				return base[index] as WebVersionInformation;
			}
			set
			{
				base[index] = value;
			}
		}

		public WebVersionInformation GetItem(int index)
		{
			return this[index] as WebVersionInformation;
		}

		/// <summary>
		/// Returns the index at which ArrayList placed the value.
		/// </summary>
		public int Add(WebVersionInformation value)
		{
			return base.Add(value);
		}
	}
}
