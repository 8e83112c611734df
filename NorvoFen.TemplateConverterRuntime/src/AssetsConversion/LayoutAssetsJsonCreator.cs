/*
 * Rebuilds the "assets" array of a layout folder's layout.json from the given CSS and JavaScript
 * asset lists. An existing file is loaded first so its other properties survive, and a new one is
 * created if none exists. CSS entries come first, then JavaScript entries, and each is marked for
 * bundling with an ascending order number.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NorvoFen.ToolsConverterRuntime.Tools;

namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.AssetsConversion
{
	internal static class LayoutAssetsJsonCreator
	{
		public static void CreateOrAddAssetsToJson(string layoutBaseFolderPath, IEnumerable<AssetInfo> cssAssets, IEnumerable<AssetInfo> javaScriptAssets)
		{
			string path = Path.Combine(layoutBaseFolderPath, "layout.json");

			// A malformed existing file makes JObject.Parse throw before anything is written.
			JObject layoutJson = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
			JArray assets = layoutJson["assets"] as JArray;
			if (assets == null)
			{
				assets = new JArray();
				layoutJson.Add("assets", assets);
			}

			// Earlier entries are dropped, so the array holds only the assets passed in this call.
			assets.Clear();
			// Three CSS files get orders 50, 51 and 52; scripts start at 100 and so sort after up
			// to 50 stylesheets.
			int cssOrder = 50;
			foreach (AssetInfo cssAsset in cssAssets)
			{
				var assetObject = new JObject(
					new JProperty("fileName", cssAsset.GetFileName()),
					new JProperty("mode", "bundle"),
					new JProperty("order", cssOrder++));
				// "media" is written only when it is non-blank.
				if (!string.IsNullOrWhiteSpace(cssAsset.Media))
				{
					assetObject.Add(new JProperty("media", cssAsset.Media));
				}
				assets.Add(assetObject);
			}

			int javascriptorder = 100;
			foreach (AssetInfo javaScriptAsset in javaScriptAssets)
			{
				var assetObject = new JObject(
					new JProperty("fileName", javaScriptAsset.GetFileName()),
					new JProperty("mode", "bundle"),
					new JProperty("order", javascriptorder++));
				assets.Add(assetObject);
			}

			// With Encoding.UTF8, File.WriteAllText writes a byte order mark before the text.
			File.WriteAllText(path, layoutJson.AsString(), Encoding.UTF8);
		}
	}
}
