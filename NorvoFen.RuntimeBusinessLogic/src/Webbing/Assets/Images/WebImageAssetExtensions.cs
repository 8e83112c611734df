/*
 * Formats an image asset for log lines as its quoted name and ID, or as "null".
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images
{
	public static class WebImageAssetExtensions
	{
		public static string ToShortLogInfo(this WebImageAsset asset)
		{
			if (asset == null)
			{
				return "null";
			}

			return $"„{asset.Name}“, ID {asset.ID}";
		}
	}
}
