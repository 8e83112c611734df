/*
 * Carries whether a thumbnail was created, along with that thumbnail's width and height.
 */
using Ralvenor.VoyagerLibrary.Tools.Imaging;
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images {
	public class ThumbnailInfo {
		public bool WasThumbnailCreated { get; set; }
		public int ThumbnailWidth { get; set; }
		public int ThumbnailHeight { get; set; }
	}
}
