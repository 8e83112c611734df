/*
 * Maps a path that contains "media/images/" back to the image asset it was produced from.
 * GetImageOidFromPath takes the last path segment and looks it up first as a content-copy file
 * name, then as a working-copy file name. If neither lookup matches, it strips one thumbnail
 * suffix with stripThumbnailSpecific and repeats both lookups.
 */
using ZetaShortPaths;
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images {
	public sealed class ImageReverseCalculationHelper {
		private readonly NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject webProject;
		public ImageReverseCalculationHelper(NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject project) {
			this.webProject = project;
		}
		public WebImageAsset? GetImageOidFromPath(string pathFromRoot) {
			if (!pathFromRoot.ContainsNoCase("media/images/"))
				return null;
			// A path without any '/' is used whole as the file name.
			var fileName = (pathFromRoot.Contains('/')) ? pathFromRoot.Substring(pathFromRoot.LastIndexOf('/') + 1) : pathFromRoot;
			var ia = webProject.AssetManager.GetImageAssetByVisualContentCopyFileName(fileName) ?? webProject.AssetManager.GetImageAssetByVisualWorkingCopyFileName(fileName);
			if (ia == null) {
				var shortName = stripThumbnailSpecific(fileName);
				if (shortName != fileName)
					ia = webProject.AssetManager.GetImageAssetByVisualContentCopyFileName(shortName) ?? webProject.AssetManager.GetImageAssetByVisualWorkingCopyFileName(shortName);
			}
			return ia;
		}
		private static string stripThumbnailSpecific(string fileName) {
			// A name without a hyphen cannot carry either suffix, so it is returned unchanged.
			if (!fileName.Contains('-'))
				return fileName;
			var noExt = System.IO.Path.GetFileNameWithoutExtension(fileName);
			// A size suffix is tried first: "photo-300x200.jpg" becomes "photo.jpg".
			var rightMatch = System.Text.RegularExpressions.Regex.Match(noExt, @"-\d+x\d+$");
			if (rightMatch.Success)
				return noExt[..^rightMatch.Value.Length] + System.IO.Path.GetExtension(fileName);
			// A plain numeric suffix comes next: "photo-2.jpg" becomes "photo.jpg". Only one
			// suffix is ever removed.
			rightMatch = System.Text.RegularExpressions.Regex.Match(noExt, @"-\d+$");
			if (rightMatch.Success)
				return noExt[..^rightMatch.Value.Length] + System.IO.Path.GetExtension(fileName);
			return fileName;
		}
	}
}
