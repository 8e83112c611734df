/*
 * Turns the article item templates of a layout's .zptpl file into widget folders. The constructor
 * picks a .zptpl file from the layout folder, if there is one. ConvertArticleItemTemplates then
 * takes each "article" item template and writes its text code into widgets/<style name>. It next
 * copies that widget's remaining files from the packaging folder and removes widget.json entries
 * whose files do not exist. If no .zptpl file was found, conversion does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using Newtonsoft.Json.Linq;

using NorvoFen.ToolsConverterRuntime.Tools;

using ZetaShortPaths;

namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.ZptplConversion.Article
{
	internal class ArticleItemTemplatesConverter
	{
		private readonly ZptplFile _zptplFile;
		private readonly string _outputFolderPath;
		private readonly string _legacyPackagingBaseFolderPath;
		private readonly string _newPackagingBaseFolderPath;

		public ArticleItemTemplatesConverter(string layoutBaseFolderPath, string outputFolderPath, string legacyPackagingBaseFolderPath, string newPackagingBaseFolderPath)
		{
			_outputFolderPath = outputFolderPath;

			// When the folder holds several .zptpl files, only the first one returned by
			// Directory.GetFiles is used, and that call does not promise any particular order.
			var zptplFilePath = Directory.GetFiles(layoutBaseFolderPath, "*.zptpl").FirstOrDefault();
			_zptplFile = zptplFilePath == null ? null : new ZptplFile(zptplFilePath);

			_legacyPackagingBaseFolderPath = legacyPackagingBaseFolderPath;
			_newPackagingBaseFolderPath = newPackagingBaseFolderPath;
		}

		public void ConvertArticleItemTemplates()
		{
			if (_zptplFile == null)
				return;

			var itemTemplates = _zptplFile.GetItemTemplates("article");

			foreach (var itemTemplate in itemTemplates)
			{
				doConvertItemTemplate(itemTemplate);
			}
		}

		private void doConvertItemTemplate(ItemTemplate itemTemplate)
		{
			// Templates that share an article style name are written into the same widget folder.
			var widgetName = PathHelper.MakeValidFolderName(itemTemplate.ArticleStyleName);

			var widgetFolderPath = Path.Combine(Path.Combine(_outputFolderPath, "widgets"), widgetName);
			Directory.CreateDirectory(widgetFolderPath);

			var fileName = itemTemplate.Name.ToLowerInvariant();
			// RequiredPageFileType is appended verbatim, so "Teaser" with ".php" gives
			// "teaser.php"; without it the file name ends in ".html".
			fileName += string.IsNullOrEmpty(itemTemplate.RequiredPageFileType) ? ".html" : itemTemplate.RequiredPageFileType;

			// The template is written before the copy step, which skips files that already exist,
			// so the converted template is never replaced by a packaged one.
			File.WriteAllText(Path.Combine(widgetFolderPath, PathHelper.MakeValidFolderName(fileName)), itemTemplate.TextCode);

			doCopyGlobalWidgetFiles(widgetName, widgetFolderPath);

			// The cleanup must come after the copy, because widget.json and the files it lists
			// arrive with the copied widget.
			doCleanupWidgetJsonItemTemplates(Path.Combine(widgetFolderPath, "widget.json"));
		}

		/// <summary>
		/// Removes itemTemplates entries of widget.json whose fileName is missing from the widget
		/// folder, and rewrites the file only if at least one entry was removed. The entries are
		/// collected first and removed afterwards, because removing tokens while enumerating the
		/// JArray would break the enumeration.
		/// </summary>
		private static void doCleanupWidgetJsonItemTemplates(string widgetsFilePath)
		{
			if (!File.Exists(widgetsFilePath))
				return;

			var folder = Path.GetDirectoryName(widgetsFilePath);

			var json = JObject.Parse(File.ReadAllText(widgetsFilePath));

			var itemTemplates = (JArray)json["itemTemplates"];

			var itemTemplatesToRemove = new List<JToken>();

			foreach (var itemTemplate in itemTemplates)
			{
				var fileName = ((JObject)itemTemplate)["fileName"].Value<string>();
				var filePath = Path.Combine(folder, fileName);

				if (!File.Exists(filePath))
					itemTemplatesToRemove.Add(itemTemplate);
			}

			var hasRemovedItemTemplates = false;

			foreach (var itemTemplateToRemove in itemTemplatesToRemove)
			{
				hasRemovedItemTemplates = true;
				itemTemplateToRemove.Remove();
			}

			if (hasRemovedItemTemplates)
				File.WriteAllText(widgetsFilePath, json.AsString(), Encoding.UTF8);
		}

		/// <summary>
		/// Copies files from Widgets/&lt;name&gt; in the packaging folder, or from
		/// Widgets/_deprecated/&lt;name&gt; if the first folder does not exist. Files already
		/// present at the destination are skipped, as are .html and .php files, so templates are
		/// never brought in from the package.
		/// </summary>
		private void doCopyGlobalWidgetFiles(string widgetName, string destinationFolderPath)
		{
			var sourceFolderPath = Path.Combine(_newPackagingBaseFolderPath, "Widgets");
			sourceFolderPath = Path.Combine(sourceFolderPath, widgetName);

			if (Directory.Exists(sourceFolderPath))
			{
				DirectoryCopyHelper.CopyFolderContent(sourceFolderPath, destinationFolderPath,
					(sourceFilePath, destinationFilePath) =>
						!File.Exists(destinationFilePath) && !destinationFilePath.EndsWithNoCase(".html") && !destinationFilePath.EndsWithNoCase(".php"));
			}
			else
			{
				sourceFolderPath = Path.Combine(_newPackagingBaseFolderPath, "Widgets", "_deprecated");
				sourceFolderPath = Path.Combine(sourceFolderPath, widgetName);

				if (Directory.Exists(sourceFolderPath))
				{
					DirectoryCopyHelper.CopyFolderContent(sourceFolderPath, destinationFolderPath,
						(sourceFilePath, destinationFilePath) =>
							!File.Exists(destinationFilePath) && !destinationFilePath.EndsWithNoCase(".html") && !destinationFilePath.EndsWithNoCase(".php")
					);
				}
			}
		}
	}
}
