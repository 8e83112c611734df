/*
 * Holds WebFolderAsset items in an ArrayList; the indexer and GetItem cast each element with as,
 * so an element of any other type reads back as null rather than throwing.
 */
using System.Collections;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBase.Code.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets {
	[ComVisible(true)]
	public class WebFolderAssetCollection: ArrayList{
		public WebFolderAssetCollection() {}

		public WebFolderAssetCollection(ICollection collection): base(collection) {}

		public WebFolderAssetCollection(int capacity): base(capacity) {}

		public WebFolderAsset GetItem(int index) {
			return this[index];
		}

		public new WebFolderAsset this[int index] {
			get {
				WebFolderAsset item = base[index] as WebFolderAsset;
				
				return item;
			}
			set {
				base[index] = value;
			}
		}

		/// <summary>
		/// A typed Add that hides ArrayList's object overload for callers using this type.
		/// </summary>
		public new int Add(WebFolderAsset value) {
			return base.Add(value);
		}
	}
}
