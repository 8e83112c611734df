/*
 * Goes through the local widget folders of the project's layout and finds each widget whose
 * widget.json sets a settings.uiName that differs from the folder name beyond letter case. For
 * each such widget, it rewrites the matching item template and style names of all articles, active
 * or not. Folders without widget.json or without a uiName are skipped. An article is stored only
 * when one of its two names changed.
 */
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125
{
	internal sealed class LocalWidgetReferenceRenamer
	{
		private readonly WebProject _webProject;

		public LocalWidgetReferenceRenamer(WebProject webProject)
		{
			_webProject = webProject;
		}

		public void CheckRename()
		{
			var layout = _webProject.GetLayout(false);
			if (layout == null)
			{
				return;
			}

			foreach (var widgetFolderPath in layout.LocalWidgetsFolderPath.GetDirectories())
			{
				checkProcessWidget(widgetFolderPath);
			}
		}

		private void checkProcessWidget(ZlpDirectoryInfo widgetFolderPath)
		{
			var widgetJsonFilePath = widgetFolderPath.CombineFile("widget.json");
			if (widgetJsonFilePath.Exists == false)
			{
				return;
			}

			var text = widgetJsonFilePath.ReadAllText();
			var obj = JObject.Parse(text);
			var uiName = obj["settings"]?["uiName"]?.Value<string>();
			if (string.IsNullOrEmpty(uiName))
			{
				return;
			}
			var oldName = widgetFolderPath.Name;
			var newName = uiName;
			if (newName.EqualsNoCase(oldName))
			{
				return;
			}

			foreach (var article in _webProject.ArticleManager.GetAllArticles(NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common.ArticleActiveMode.All))
			{
				processOneArticle(article, newName, oldName);
			}
		}

		private static void processOneArticle(WebArticle article, string oldName, string newName)
		{
			var changed = false;
			article.ItemTemplateName = checkRename(ref changed, article.ItemTemplateName, oldName, newName);
			article.StyleName = checkRename(ref changed, article.StyleName, oldName, newName);

			if (changed)
			{
				article.Store();
			}
		}

		/// <summary>
		/// Returns newName and sets the flag when currentValue equals oldName ignoring case; the
		/// flag is only ever set, so one match in either call is enough for the article to be
		/// stored.
		/// </summary>
		private static string checkRename(ref bool changed, string currentValue, string oldName, string newName)
		{
			if (currentValue.EqualsNoCase(oldName))
			{
				changed = true;
				return newName;
			}
			return currentValue;
		}
	}
}
