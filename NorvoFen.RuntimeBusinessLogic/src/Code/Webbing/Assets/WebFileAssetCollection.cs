/*
 * Wraps an ArrayList so WebFileAsset items can be added and read without casts; ComVisible exposes
 * the class to COM.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
	[ComVisible(true)]
	public class WebFileAssetCollection: ArrayList
	{
		#region ctor
		public WebFileAssetCollection()
		{
		}
	
		public WebFileAssetCollection(ICollection collection): base (collection)
		{
		}

		public WebFileAssetCollection(int capacity): base (capacity)
		{
		}
		#endregion ctor


		#region Methods

		public WebFileAsset GetItem(int index)
		{
			return this[index];
		}

        public int Add(WebFileAsset value)
		{
			return base.Add (value);
		}
		#endregion Methods

		#region Properties
		/// <summary>
		/// Hides ArrayList's object indexer, so an element that is not a WebFileAsset reads back as
		/// null instead of throwing.
		/// </summary>
		public new WebFileAsset this [int index] 
		{ 
			get { return base[index] as WebFileAsset; }
			set { base[index] = value; }
		}
		#endregion Properties
	}
}
