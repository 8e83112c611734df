/*
 * Holds WebDatabaseItem objects in an ArrayList exposed to COM. It adds a typed indexer, a GetItem
 * method, and a typed Add on top of the inherited untyped members.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems
{
    [ComVisible(true)]
    public class WebDatabaseItemCollection : ArrayList
    {
        public WebDatabaseItemCollection()
        {
            // nothing to do
        }

        public WebDatabaseItemCollection(ICollection collection)
            : base(collection)
        {
            // nothing to do
        }

        public WebDatabaseItemCollection(int capacity)
            : base(capacity)
        {
            // nothing to do
        }

        /// <summary>
        /// The `as` cast yields null for an element that is not a WebDatabaseItem.
        /// </summary>
        public new WebDatabaseItem this[int index]
        {
            get { return base[index] as WebDatabaseItem; }
            set { base[index] = value; }
        }

        public WebDatabaseItem GetItem(int index)
        {
            return this[index];
        }

        /// <summary>
        /// Returns the index at which the item was stored, as ArrayList.Add does.
        /// </summary>
        public int Add(WebDatabaseItem value)
        {
            return base.Add(value);
        }
    }
}
