/*
 * Holds whether a thumbnail was created, plus its width and height.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images
{
	public class ThumbnailInfo
	{
		public bool WasThumbnailCreated { get; set; }

		public int ThumbnailWidth { get; set; }

		public int ThumbnailHeight { get; set; }
	}
}
