/*
 * A List of WebChangeLogItem marked visible to COM; it adds only constructors, one of which sets
 * the initial capacity.
 */
using System.Runtime.InteropServices;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog
{
	/// <summary>
	/// Typed collection.
	/// </summary>
	[ComVisible(true)]
	public class WebChangeLogItemCollection : System.Collections.Generic.List<WebChangeLogItem>
	{
		public WebChangeLogItemCollection() : base()
		{
		}
		public WebChangeLogItemCollection(int capacity) : base(capacity)
		{
		}
	}
}
