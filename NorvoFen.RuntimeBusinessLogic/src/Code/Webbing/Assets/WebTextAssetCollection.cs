/*
 * A typed ArrayList, visible to COM, whose indexer, GetItem and Add take and return WebTextAsset
 * instead of object.
 */
using System.Collections;
using Ralvenor.EnterpriseLibrary.Data;
using System.Runtime.InteropServices;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
	[ComVisible(true)]
	public class WebTextAssetCollection : ArrayList
	{
		public WebTextAssetCollection()
		{ }

		public WebTextAssetCollection(ICollection collection) : base(collection)
		{ }

		public WebTextAssetCollection(int capacity) : base(capacity)
		{ }

		public new WebTextAsset this[int index]
		{
			get
			{
				// Elements that are not WebTextAsset read back as null; the ICollection
				// constructor or the inherited Add(object) can insert them.
				return base[index] as WebTextAsset;
			}
			set
			{
				base[index] = value;
			}
		}

		public WebTextAsset GetItem(int index)
		{
			return this[index] as WebTextAsset;
		}

		public int Add(WebTextAsset value)
		{
			return base.Add(value);
		}
	}
}
