/*
 * A COM-visible ArrayList that offers typed access to WebPagePermission items.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages
{
    [ComVisible(true)]
	public class WebPagePermissionCollection : ArrayList
	{
		#region Constructors
		public WebPagePermissionCollection(): base()
		{
		}

		public WebPagePermissionCollection(ICollection collection): base(collection)
		{
		}

		public WebPagePermissionCollection(int capacity): base(capacity)
		{
		}
		#endregion

		#region Public methods
        public WebPagePermission GetItem(int index)
        {
            return this[index];
        }

        /// <summary>
        /// Returns the index at which the item was appended, as ArrayList.Add does.
        /// </summary>
        public int Add(WebPagePermission value)
        {
            return base.Add(value);
        }
		#endregion

		#region Public properties
        /// <summary>
        /// The getter casts with as, so an element that isn't a WebPagePermission reads as null
        /// rather than throwing.
        /// </summary>
        public new WebPagePermission this[int index]
		{
			get
			{
				return base[index] as WebPagePermission;
			}
			set
			{
				base[index] = value;
			}
		}
		#endregion
	}
}
