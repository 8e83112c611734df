/*
 * Builds a layout folder for a web project that has none yet by converting the template folder
 * named in the project's template link settings. CheckCreate resolves content/<templatefolder>,
 * creates layouts/<same name>, and hands both folders to convertTemplateToLayout. That method runs
 * the template converter on the whole folder and then the widget converter on the first .zptpl
 * file it finds. getWebPath gives the widget converter the database location taken from the
 * project's connection string. The layout setting is stored and both caches are invalidated only
 * after conversion returns without throwing.
 */
using System;
using System.Linq;
using System.Xml;
using VistaDB.Provider;
using HighLevelWidgetsConverter = NorvoFen.WidgetConverterRuntime.WidgetConversion.HighLevelWidgetsConverter;
using TemplateConverter = NorvoFen.TemplateConverterRuntime.TemplateConversion.TemplateConverter;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Upgrading.MainConverter.Upgrading.Main;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125
{
	internal sealed class LayoutFromTemplateCreator
	{
		private readonly WebProject _webProject;

		public LayoutFromTemplateCreator(WebProject webProject)
		{
			_webProject = webProject;
		}

		public void CheckCreate()
		{
			// When the project already resolves a layout, nothing is created or changed.
			var layout = _webProject.GetLayout(true);
			if (layout != null)
			{
				return;
			}

			// not created, we need to create one
			var templateLinkSettings = _webProject.SettingsDynamic["templateLinkSettings"];
			if (templateLinkSettings == null)
			{
				throw new Exception("Keine 'templateLinkSettings' im Web-Projekt gefunden.");
			}

			var templateLinkSettingsStr = templateLinkSettings.ToString();
			// The setting is an XML fragment whose templatefolder attribute on /settings/link
			// names a folder below content; for example, templatefolder="Classic" leads to
			// content/Classic.
			var templateFolder = getXmlValue(templateLinkSettingsStr, "/settings/link/@templatefolder");
			if (string.IsNullOrEmpty(templateFolder))
			{
				throw new Exception("Kein 'templatefolder' im Web-Projekt gesetzt.");
			}

			var sourceTemplateFolderPath = _webProject.BaseFolderPath.CombineDirectory("content", templateFolder);
			if (!sourceTemplateFolderPath.Exists)
			{
				throw new Exception("Template-Pfad '" + sourceTemplateFolderPath.FullName + "' ist nicht vorhanden.");
			}
							
			// The destination reuses the source folder's name under layouts and is created if
			// missing, so it exists before conversion writes into it.
			var destinationLayoutFolderPath = _webProject.BaseFolderPath.CombineDirectory("layouts", sourceTemplateFolderPath.Name).CheckCreate();

			convertTemplateToLayout(_webProject, sourceTemplateFolderPath, destinationLayoutFolderPath);
				
			// Stored only after conversion returned without throwing, so a failed conversion
			// leaves the layout setting unchanged; the caches are cleared next so later reads do
			// not reuse data held from before this change.
			_webProject.SettingsLayout.LayoutFolderName = sourceTemplateFolderPath.Name;
			_webProject.SettingsLayout.Store();
			_webProject.Context.CachingEnvironment.MemCacheManager.InvalidateData();
			_webProject.Context.CachingEnvironment.SqlCacheManager.InvalidateData();

		}

		/// <summary>
		/// Returns the value of the first node matching xpath, or null when none matches; LoadXml
		/// throws XmlException for malformed input.
		/// </summary>
		private static string getXmlValue(string xml, string xpath)
		{
			var doc = new XmlDocument();
			doc.LoadXml(xml);
			return doc.SelectSingleNode(xpath)?.Value;
		}


		private static void convertTemplateToLayout(WebProject webProject, ZlpDirectoryInfo sourceTemplateFolderPath, ZlpDirectoryInfo destinationLayoutFolderPath)
		{
			var sourceTemplateFolder = sourceTemplateFolderPath.FullName;
			var destinationLayoutFolder = destinationLayoutFolderPath.FullName;

			// VVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVV
			// template auf layout konvertieren

			var templateConverter = new TemplateConverter(
				FolderStorageHelper.LegacyPackagingBaseFolderPath.FullName,
				FolderStorageHelper.NewPackagingBaseFolderPath.FullName
			);

			// Runs first on the whole folder; the widget step below then writes into the widgets
			// subfolder of the same destination.
			templateConverter.Convert(sourceTemplateFolder, destinationLayoutFolder);


			var webPath = getWebPath(webProject);

			// VVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVV
			// widgetsInTemplate-dateien auf widgets-dateien konvertieren
			var templateFile = sourceTemplateFolderPath.GetFiles("*.zptpl").FirstOrDefault();
			if (templateFile != null)
			{
				HighLevelWidgetsConverter.Convert(
					webPath,
					templateFile.FullName,
					destinationLayoutFolderPath.CombineDirectory("widgets").FullName
				);
			}
		}

		private static string getWebPath(WebProject webProject)
		{
			// Jet and SqlCe return the DataSource part of the parsed connection string, SqlServer
			// returns the whole connection string unchanged, and any other database type throws
			// ArgumentOutOfRangeException.
			switch (webProject.DatabaseInformation.DatabaseType)
			{
				case NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage.WebDatabaseType.Jet:
					{
						var builder = new System.Data.OleDb.OleDbConnectionStringBuilder(webProject.DataQuerier.ConnectionString.ConnectionString);
						return builder.DataSource;
					}
				case NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage.WebDatabaseType.SqlCe:
					{
						var builder = new VistaDBConnectionStringBuilder(webProject.DataQuerier.ConnectionString.ConnectionString);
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
