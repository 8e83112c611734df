/*
 * Holds WebProjectFolder items in an ArrayList; reads through the indexer or GetItem cast with as,
 * so an element of another type comes back as null. Adding goes through ArrayList's untyped Add.
 */
using System.Collections;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages {
	[ComVisible(true)]
	public class WebProjectFolderCollection: ArrayList {
		public WebProjectFolderCollection() {}

		public WebProjectFolderCollection(ICollection collection): base(collection) {}

		public WebProjectFolderCollection(int capacity): base(capacity) {}

		public WebProjectFolder GetItem(int index) {
			return this[index];
		}

		public new WebProjectFolder this[int index] {
			get {
				WebProjectFolder item = base[index] as WebProjectFolder;

				return item;
			}
			set {
				base[index] = value;
			}
		}
	}
}
