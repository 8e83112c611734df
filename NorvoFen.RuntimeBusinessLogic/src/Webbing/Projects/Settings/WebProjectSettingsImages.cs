// Missing class of this part, written from its callers: the image settings of a project, kept in its dynamic settings.
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings
{
	public class WebProjectSettingsImages
	{
		private readonly WebProject _webProject;

		public WebProjectSettingsImages(WebProject webProject)
		{
			_webProject = webProject;
		}

		/// <summary>
		/// The image settings are read from and written to the dynamic settings directly; this writes those
		/// still held in memory.
		/// </summary>
		public void Store()
		{
			_webProject.SettingsDynamic.Flush();
		}

		/// <summary>
		/// Whether images are loaded with their embedded colour profile; off unless set.
		/// </summary>
		public bool LoadImagesWithColorProfile => ConvertHelper.ToBoolean(_webProject.SettingsDynamic[nameof(LoadImagesWithColorProfile)]);

		/// <summary>
		/// The width that an imported original is reduced to; no limit unless set.
		/// </summary>
		public int MaxOriginalImageWidth => ConvertHelper.ToInt32(_webProject.SettingsDynamic[nameof(MaxOriginalImageWidth)], int.MaxValue);

		/// <summary>
		/// The compression of published images unless an image names its own; none unless set.
		/// </summary>
		public ImageCompressionType DefaultCompression => (ImageCompressionType)ConvertHelper.ToInt32(_webProject.SettingsDynamic[nameof(DefaultCompression)], (int)ImageCompressionType.None);
	}
}
