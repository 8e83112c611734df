/*
 * Converts a project's local layout folder from the template format, marked by a .zptpl file and
 * no layout.json, into the layout format in place. CheckConvert converts into a fresh temporary
 * folder, swaps it into the source location, then reloads the layout and renames the HTML and PHP
 * files in its widget folders. convertLayoutOldToNew runs the template converter and the widget
 * converter, then drops widget subfolders that lack a widget.json. getWebPath gives the widget
 * converter the database location.
 */
using System;
using System.Linq;
using TemplateConverter = NorvoFen.TemplateConverterRuntime.TemplateConversion.TemplateConverter;
using HighLevelWidgetsConverter = NorvoFen.WidgetConverterRuntime.WidgetConversion.HighLevelWidgetsConverter;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Upgrading.MainConverter.Upgrading.Main;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125
{
	internal sealed class LocalLayoutConverter
	{
		private readonly WebProject _webProject;

		public LocalLayoutConverter(WebProject webProject)
		{
			_webProject = webProject;
		}

		public void CheckConvert()
		{
			var layoutName = _webProject.SettingsLayout.LayoutFolderName;
			if (string.IsNullOrWhiteSpace(layoutName))
			{
				return;
			}

			var sourceLayoutFolderPath = _webProject.SettingsGeneral.LocalLayoutsFolder.CombineDirectory(layoutName);
			if (sourceLayoutFolderPath.Exists == false)
			{
				return;
			}
			
			// ist schon im neuen Format?
			if ((sourceLayoutFolderPath.GetFiles("*.zptpl").Any() == false) || (sourceLayoutFolderPath.GetFiles("layout.json").Any()))
			{
				return;
			}

			// nun muss konvertiert werden
			var temporaryLayoutPath = ZlpDirectoryInfo.GetTemp().CombineDirectory(Guid.NewGuid().ToString("N")).CheckCreate();
			try
			{
				convertLayoutOldToNew(_webProject, sourceLayoutFolderPath, temporaryLayoutPath);

				// The source is deleted only after conversion returned, and the converted folder
				// then takes its place.
				sourceLayoutFolderPath.SafeDelete();
				temporaryLayoutPath.MoveTo(sourceLayoutFolderPath);
			}
			finally
			{
				// Removes whatever is left in the temporary location, including partial output
				// when conversion throws.
				temporaryLayoutPath.SafeDelete();
			}

			// get the new, converted layout instance
			var convertedLayout = _webProject.GetLayout(false);

			postProcessLayout(convertedLayout);
		}

		private void postProcessLayout(RuntimeBusinessLogic.Layouts.Core.Layout layout)
		{
			// collect .html files in widget-folders and convert those file names
			var localWidgetsFolder = layout.LocalWidgetsFolderPath;
			// Only folders that hold a widget.json are treated as widgets; all others are skipped.
			foreach (var widgetFolder in localWidgetsFolder.GetDirectories())
			{
				var widgetJsonFile = widgetFolder.GetFiles("widget.json").FirstOrDefault();
				if (widgetJsonFile == null)
				{
					// this is none of the widget folders
					continue;
				}

				// conversion of html-file names
				processWidgetHtmlFiles(widgetFolder);
			}

		}

		private void processWidgetHtmlFiles(ZlpDirectoryInfo widgetFolder)
		{
			foreach (var file in widgetFolder.GetFiles())
			{
				var extension = file.Extension;
				if (extension.EqualsNoCase(".html") || extension.EqualsNoCase(".php"))
				{
					// apply conversion of non-ASCII-characters
					var nameWithoutExt = file.NameWithoutExtension;
					var newName = WebProjectArticleStyleAndItemTemplateReferenceRenamer.RenameString(nameWithoutExt);
					// A file is renamed only when the new name differs beyond letter case, and it
					// keeps its original extension.
					if (!newName.EqualsNoCase(nameWithoutExt))
					{
						file.MoveTo(file.Directory.CombineFile(newName + extension));
					}
				}
			}
		}


		private static void convertLayoutOldToNew(WebProject webProject, ZlpDirectoryInfo sourceLayoutFolderPath, ZlpDirectoryInfo destinationLayoutFolderPath)
		{
			var sourceFolder = sourceLayoutFolderPath.FullName;
			var destinationFolder = destinationLayoutFolderPath.FullName;

			// VVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVV
			// template auf layout konvertieren

			var templateConverter = new TemplateConverter(
				FolderStorageHelper.LegacyPackagingBaseFolderPath.FullName,
				FolderStorageHelper.NewPackagingBaseFolderPath.FullName
			);

			templateConverter.Convert(sourceFolder, destinationFolder);


			var webPath = getWebPath(webProject);

			// VVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVV
			// widgetsInTemplate-dateien auf widgets-dateien konvertieren
			var templateFile = sourceLayoutFolderPath.GetFiles("*.zptpl").FirstOrDefault();
			if (templateFile != null)
			{
				var destinationWidgetFolderPath = destinationLayoutFolderPath.CombineDirectory("widgets");
				HighLevelWidgetsConverter.Convert(
					webPath,
					templateFile.FullName,
					destinationWidgetFolderPath.FullName
				);

				// Subfolders the widget converter left without a widget.json are deleted
				// recursively, so only folders with a widget.json remain under widgets.
				foreach (var subfolder in destinationWidgetFolderPath.GetDirectories())
				{
					if (subfolder.GetFiles("widget.json").Length == 0)
					{
						subfolder.Delete(true);
					}
				}
			}
		}

		private static string getWebPath(WebProject webProject)
		{
			// Jet and SqlCe yield the DataSource of the parsed connection string, SqlServer yields
			// the whole connection string, and any other type throws.
			switch (webProject.DatabaseInformation.DatabaseType)
			{
				case NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage.WebDatabaseType.Jet:
					{
						var builder = new System.Data.OleDb.OleDbConnectionStringBuilder(webProject.DataQuerier.ConnectionString.ConnectionString);
						return builder.DataSource;
					}
				case NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage.WebDatabaseType.SqlCe:
					{
						var builder = new VistaDB.Provider.VistaDBConnectionStringBuilder(webProject.DataQuerier.ConnectionString.ConnectionString);
						return builder.DataSource;
					}
				case NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage.WebDatabaseType.SqlServer:
					{
						return webProject.DataQuerier.ConnectionString.ConnectionString;
					}
				default:
					{
						throw new ArgumentOutOfRangeException();
					}
			}
		}
	}
}
