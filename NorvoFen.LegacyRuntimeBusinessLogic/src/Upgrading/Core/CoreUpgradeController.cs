/*
 * Upgrades a web project in place together with the template projects and layouts it uses. Upgrade
 * runs the steps in a fixed order inside a TemporaryNonWidgetsWebProjectSwitcher scope, which is
 * disposed even when a step throws: the web project's database, then every linked template
 * project, then the current layout and every complete local layout. For template folders and
 * layouts, MDB files are converted to XML and legacy XML files renamed before the template project
 * is loaded and its database upgraded. ReallyAnythingDone is written by several of these steps;
 * the two widgets steps have empty bodies and change nothing.
 */
using System;
using System.Text;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Logging;
using System.Windows.Forms;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core.FromV10;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Downloading;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core.FromV11;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Core
{
	internal sealed class CoreUpgradeController
	{
		/// <summary>
		/// Steps that upgrade a database assign the converter's own flag, which can be true or
		/// false, while the MDB conversions only ever set it to true.
		/// </summary>
		public bool ReallyAnythingDone { get; private set; }

		public void Upgrade(IUpgradeInfoSink infoSink, IRuntimeBusinessLogicHost host, WebProject webProject, bool force, UpgradeResult result, string originalWebProjectFolderPath, Cancelable progress, ILayoutDownloadProcessImplementer layoutDownloader)
		{
			using (TemporaryNonWidgetsWebProjectSwitcher switcher = new TemporaryNonWidgetsWebProjectSwitcher(webProject))
			{
				this.upgradeWebProject(infoSink, host, webProject, force, originalWebProjectFolderPath, progress, layoutDownloader);
				// The result is used only to set the flag to true, so a false return leaves
				// whatever the web project step stored.
				if (UpgradeAllTemplateProjects(infoSink, host, webProject, force, progress))
				{
					this.ReallyAnythingDone = true;
				}

				this.upgradeAllLayouts(infoSink, host, webProject, force, progress);
				this.upgradeWidgetsWebProject(infoSink, host, webProject, force, originalWebProjectFolderPath, progress);
				this.upgradeWidgetsTemplateProject(infoSink, host, webProject, force, progress);
			}
		}

		private void upgradeWebProject(IUpgradeInfoSink infoSink, IRuntimeBusinessLogicHost host, WebProject webProject, bool force, string originalWebProjectFolderPath, Cancelable progress, ILayoutDownloadProcessImplementer layoutDownloader)
		{
			using (WebProjectUpgradeConverter upgrader = new WebProjectUpgradeConverter(infoSink, host, webProject, force, originalWebProjectFolderPath, progress, layoutDownloader))
			{
				// The general, output and layout settings are stored only when the web project's
				// database needed an upgrade, and only after UpgradeDatabase has run.
				if (upgrader.NeedUpgradeDatabase)
				{
					upgrader.UpgradeDatabase();
					webProject.SettingsGeneral.Store();
					webProject.SettingsOutput.Store();
					webProject.SettingsLayout.Store();

					this.ReallyAnythingDone = upgrader.ReallyAnythingDone;
				}
			}
		}

		/// <summary>
		/// An MDB conversion sets changesDone to true, but each template project that needs an
		/// upgrade assigns its converter's flag. For example, if link A's MDB is converted and link
		/// B then needs an upgrade that changes nothing, the method returns false.
		/// </summary>
		internal static bool UpgradeAllTemplateProjects(IUpgradeInfoSink infoSink, IRuntimeBusinessLogicHost host, WebProject webProject, bool force, Cancelable progress)
		{
			bool changesDone = false;
			WebSettingsTemplateLink[] links = webProject.SettingsTemplateLink.TemplateLinks;
			// Without template links nothing is done and false is returned.
			if (links != null)
			{
				foreach (WebSettingsTemplateLink link in links)
				{
					if (TemplateMdb2XmlHelper.IsMdbTemplate(link.TemplateFolder))
					{
						using(TemplateMdb2XmlConverter converter = new TemplateMdb2XmlConverter(link.TemplateFolder))
						{
							// Conversion, and the change flag, happen only when the converter
							// reports that conversion is possible.
							if (converter.CheckThrowConversionPossible())
							{
								converter.Convert(progress);
								changesDone = true;
							}
						}
					}

					if (TemplateXmlRenamerHelper.IsLegacyTemplateXmlFile(link.TemplateFolder))
					{
						new TemplateXmlRenamer(link.TemplateFolder).Convert(progress);
					}

					// The template project is loaded after the file conversions above, so it is
					// read from the converted folder.
					TemplateProject project = link.GetTemplateProject();
					using (TemplateProjectUpgradeConverter upgrader = new TemplateProjectUpgradeConverter(infoSink, host, project, force, progress))
					{
						if (upgrader.NeedUpgradeDatabase)
						{
							upgrader.UpgradeDatabase();
							project.Store();
							changesDone = upgrader.ReallyAnythingDone;
						}
					}
				}
			}

			return changesDone;
		}

		private void upgradeAllLayouts(IUpgradeInfoSink infoSink, IRuntimeBusinessLogicHost host, WebProject webProject, bool force, Cancelable progress)
		{
			// The current layout is fetched through the layout manager and converted first; after
			// that, every subfolder of the local layouts folder is treated as a layout.
			if (webProject.SettingsLayout.ExistsLayout)
			{
				Layout layout = host.LayoutManager.GetLayoutByFolderName(webProject.SettingsLayout.LayoutFolderName, webProject.SettingsGeneral.LocalLayoutsFolder, true);
				this.doConvertLayout(infoSink, host, webProject, force, progress, layout);
			}

			ZlpDirectoryInfo[] folders = webProject.SettingsGeneral.LocalLayoutsFolder.GetDirectories();
			foreach (ZlpDirectoryInfo folder in folders)
			{
				// Layout folders that the helper reports as incomplete are skipped and are not
				// converted.
				if (IncompleteLayoutHelper.IsLayoutIncomplete(folder.FullName))
				{
					continue;
				}

				Layout layout = new Layout(host, folder);
				this.doConvertLayout(infoSink, host, webProject, force, progress, layout);
			}
		}

		/// <summary>
		/// Applies the same three steps used for template links to a layout's base folder, but
		/// finds the template project through the web project's TemplateProjectsManager by folder
		/// path.
		/// </summary>
		private void doConvertLayout(IUpgradeInfoSink infoSink, IRuntimeBusinessLogicHost host, WebProject webProject, bool force, Cancelable progress, Layout layout)
		{
			if (TemplateMdb2XmlHelper.IsMdbTemplate(layout.BaseFolderPath))
			{
				using (TemplateMdb2XmlConverter converter = new TemplateMdb2XmlConverter(layout.BaseFolderPath))
				{
					if (converter.CheckThrowConversionPossible())
					{
						converter.Convert(progress);
						this.ReallyAnythingDone = true;
					}
				}
			}

			if (TemplateXmlRenamerHelper.IsLegacyTemplateXmlFile(layout.BaseFolderPath))
			{
				new TemplateXmlRenamer(layout.BaseFolderPath).Convert(progress);
			}

			TemplateProject project = webProject.TemplateProjectsManager.GetTemplateProjectByFolder(layout.BaseFolderPath.FullName);
			using (TemplateProjectUpgradeConverter upgrader = new TemplateProjectUpgradeConverter(infoSink, host, project, force, progress))
			{
				if (upgrader.NeedUpgradeDatabase)
				{
					upgrader.UpgradeDatabase();
					project.Store();
					this.ReallyAnythingDone = upgrader.ReallyAnythingDone;
				}
			}
		}

		/// <summary>
		/// Has no body, so calling it changes nothing.
		/// </summary>
		private void upgradeWidgetsWebProject(IUpgradeInfoSink infoSink, IRuntimeBusinessLogicHost host, WebProject webProject, bool force, string originalWebProjectFolderPath, Cancelable progress)
		{
		}

		/// <summary>
		/// Has no body, so calling it changes nothing.
		/// </summary>
		private void upgradeWidgetsTemplateProject(IUpgradeInfoSink infoSink, IRuntimeBusinessLogicHost host, WebProject webProject, bool force, Cancelable progress)
		{
		}
	}
}
