/*
 * Looks up and applies layouts for web projects. Applying a layout stores the layout name and
 * recalculates the layout's user items. It then replaces the files of each linked template folder
 * with a filtered copy of the layout folder, upgrades every linked template project and marks all
 * pages dirty. GetDefaultLayout picks the first installed layout that the license allows.
 * HighLevelApplyTemplateModificationsToWebProject chooses between a plain apply and an apply with
 * a stored variant. The private sink classes decide which folders and files are skipped while
 * copying and deleting.
 */
#region Using directives

using System;

using ZetaAsync;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LicensingV12;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Database;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.HeaderInformation;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.UserItems;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Template.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Import;
using FileAttributes = System.IO.FileAttributes;
using NorvoFen.RuntimeBase.Files;
using ZetaShortPaths;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts
{
	/// <summary>
	/// Class to access and control a given layout.
	/// </summary>
	public class LayoutController
	{
		#region GetLayoutOfWebProject

		public Layout GetLayoutOfWebProject(IRuntimeBusinessLogicHost host, ZlpFileOrDirectoryInfo path)
		{
			// The given path is first normalized as a web project path. Existence is checked on
			// the normalized path, not on the path as passed in.
			ZlpFileOrDirectoryInfo pathResolved = new ZlpFileOrDirectoryInfo(WebProjectHelper.NormalizeWebProjectPath(new ZspFileOrDirectoryInfo(path.FullName)));

			if (pathResolved.Exists)
			{
				// A new web project is quick-loaded from the path only to read its layout folder
				// name. That name is then looked up in the host's layout manager.
				WebProject temp = host.ManufactureNewWebProject(true);
				temp.QuickLoad(new ZspFileOrDirectoryInfo(pathResolved.FullName));

				return host.LayoutManager.GetLayoutByFolderName(temp.SettingsLayout.LayoutFolderName, null, false);
			}
			// A missing normalized path throws, with the resolved full path in the message.
			throw new Exception(string.Format(WebProjectImportResources.LayoutController_GetLayoutOfWebProject_NotFound,
				pathResolved.FullName));
		}

		#endregion

		#region ApplyLayoutToWebProject

		/// <summary>
		/// Applies a layout to a web project.
		/// </summary>
		public void ApplyLayoutToWebProject(IRuntimeBusinessLogicHost host, WebProject webProject,
			TemplateProjectsManager templateProjectsManager,
			OverrideAllowApplyLayout overrideAllow = OverrideAllowApplyLayout.DoNotAllow)
		{
			if (webProject == null)
			{
				throw new ArgumentNullException("webProject");
			}
			if (templateProjectsManager == null)
			{
				throw new ArgumentNullException("templateProjectsManager");
			}
			// The layout name is read from the webProject argument.
			string layoutNameDefined = webProject.SettingsLayout.LayoutFolderName;
			Layout layout;
			try
			{
				// Exceptions other than LayoutNotFoundException pass through unchanged.
				layout = host.LayoutManager.GetLayoutByFolderName(layoutNameDefined, null, true);
			}
			catch (LayoutNotFoundException exception)
			{
				// The exception is rethrown with the web project attached, so callers can tell
				// which project referenced the missing layout.
				throw new LayoutNotFoundException(exception) { WebProject = webProject };
			}

			// A null result from the lookup ends the call without changes.
			if (layout != null)
			{
				ApplyLayoutToWebProject(host, layout, webProject, templateProjectsManager, overrideAllow);
			}
		}

		/// <summary>
		/// Applies a layout to a web project. 
		/// </summary>
		public void ApplyLayoutToWebProject(IRuntimeBusinessLogicHost host, Layout layout,
			WebProject webProject, TemplateProjectsManager templateProjectsManager,
			OverrideAllowApplyLayout overrideAllow = OverrideAllowApplyLayout.DoNotAllow)
		{
			if (layout == null)
			{
				throw new ArgumentNullException("layout");
			}
			if (webProject == null)
			{
				throw new ArgumentNullException("webProject");
			}
			if (templateProjectsManager == null)
			{
				throw new ArgumentNullException("templateProjectsManager");
			}

			// The project's own AllowChangingOfLayout setting wins. ForceAllow only matters when
			// that setting is off. When neither allows the change, DoNotAllow throws and any other
			// overrideAllow value returns without changes.
			bool allowOnce = false;
			if (webProject.SettingsGeneral.AllowChangingOfLayout)
			{
				allowOnce = true;
			}
			else if (overrideAllow == OverrideAllowApplyLayout.ForceAllow)
			{
				allowOnce = true;
			}

			if (allowOnce)
			{
				// The whole update runs inside this using block, so the pauser is disposed when
				// the block ends, also when a step throws.
				using (DBCacheScavengingPauser pauser =
					new DBCacheScavengingPauser(true, host.SqlCacheManager, webProject, false))
				{
					// Set
					webProject.SettingsLayout.LayoutFolderName = layout.FolderNameIntelligent;
					webProject.SettingsLayout.Store();

					// Caches are cleared before the layout's user item definitions are updated,
					// recalculated and stored. They are cleared again at the very end, after all
					// settings are stored.
					host.AppCacheManager.ClearAll();
					layout.ApplyChangesToUserItemDefinitions();
					layout.CalculateFormulas();
					layout.UserItemDefinitions.Store();

					// Update the template project of used templates
					foreach (WebSettingsTemplateLink templateLink in webProject.SettingsTemplateLink.TemplateLinks)
					{
						var layoutFolder = layout.BaseFolderPath;
						// A template link whose folder is the layout folder itself is skipped.
						// Deleting its contents first would otherwise delete the layout before it
						// could be copied.
						if (!ProducerPathHelper.AreSameFolders(layoutFolder.FullName, templateLink.TemplateFolder.FullName))
						{
							var templateProject = templateLink.GetTemplateProject();
							// The project's base folder path is captured before Close, so the same
							// project can be reloaded from it after its files are replaced.
							var oldProjectPath = templateProject.Settings.BaseFolder.FullName;

							templateProject.Close();
							// The template folder and both the Preview and Output media folders
							// are emptied. The delete sink skips hidden and system entries.
							ProducerFileHelper.SafeDeleteDirectoryContents(templateLink.TemplateFolder,
								new LayoutDeleteDirectoryContentsHelper());
							ProducerFileHelper.SafeDeleteDirectoryContents(
								templateLink.GetOutputTemplateMediaFolder(new StoreInformation(OutputFlavor.Preview)), new LayoutDeleteDirectoryContentsHelper());
							ProducerFileHelper.SafeDeleteDirectoryContents(
								templateLink.GetOutputTemplateMediaFolder(new StoreInformation(OutputFlavor.Output)), new LayoutDeleteDirectoryContentsHelper());
							// The layout tree is copied into the template folder through the copy
							// sink, which filters out meta, variants and preview folders and
							// template-*.xml files.
							ProducerFileHelper.CopyFolderTree(layoutFolder, templateLink.TemplateFolder,
																			  new LayoutCopyFolderTreeHelper());

							templateProject.Load(new ZlpFileOrDirectoryInfo(oldProjectPath));
						}
					}

					// Set
					webProject.SettingsLayout.LayoutFolderName = layout.FolderNameIntelligent;
					webProject.SettingsLayout.Store();

					// Every linked template project is then loaded fresh and upgraded if needed.
					// This includes links that were skipped above because they share the layout
					// folder.
					updateAllTemplateProjects(host, webProject, templateProjectsManager);
					webProject.DependencyManager.SetAllPagesDirty("layout applied");

					webProject.BuildStateModified = true;
					webProject.SettingsGeneral.Store();

					host.AppCacheManager.ClearAll();
				}
			}
			else if (overrideAllow == OverrideAllowApplyLayout.DoNotAllow)
			{
				throw new InvalidOperationException(Properties.Resources.LayoutController_ApplyLayoutToWebProject_Forbidden);
			}
		}

		/// <summary>
		/// For each folder and file, the copy sink returns false to skip it and true to copy it.
		/// </summary>
		private class LayoutCopyFolderTreeHelper : ICopyFileEventsSink2
		{
			public bool OnProgressFolder(DirectoryInfo sourceFolderPath, DirectoryInfo destinationFolderPath)
			{
				// Hidden folders are rejected at once. Visible folders are still rejected if they
				// are system folders or are named meta, variants or preview in any letter case.
				if ((sourceFolderPath.Attributes & FileAttributes.Hidden) == 0)
				{
					if (string.Compare(sourceFolderPath.Name, "meta", StringComparison.OrdinalIgnoreCase) == 0)
					{
						return false;
					}
					if (string.Compare(sourceFolderPath.Name, "variants", StringComparison.OrdinalIgnoreCase) == 0)
					{
						return false;
					}
					if (string.Compare(sourceFolderPath.Name, "preview", StringComparison.OrdinalIgnoreCase) == 0)
					{
						return false;
					}

					FileAttributes attributes = sourceFolderPath.Attributes;
					return ((attributes & FileAttributes.Hidden) == 0 && (attributes & FileAttributes.System) == 0);
				}
				return false;
			}

			public bool OnProgressFile(FileInfo sourceFilePath, FileInfo destinationFilePath)
			{
				FileAttributes attributes = sourceFilePath.Attributes;
				if ((attributes & FileAttributes.Hidden) != 0 || (attributes & FileAttributes.System) != 0)
				{
					return false;
				}

				// The check ignores case, so a file named "Template-Main.XML" is skipped while
				// "template.xml" is copied, because it lacks the hyphen.
				if (sourceFilePath.Name.StartsWith("template-", StringComparison.InvariantCultureIgnoreCase) &&
					sourceFilePath.Name.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase))
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Byte progress is ignored.
			/// </summary>
			public void OnProgress(string sourcePath, int totalBytes)
			{
			}
		}

		/// <summary>
		/// The delete sink reports true only for folders and files that are neither hidden nor
		/// system.
		/// </summary>
		private class LayoutDeleteDirectoryContentsHelper : IDeleteDirectoryContentsEventsSink
		{
			public bool OnProgressFolder(DirectoryInfo sourceFolderPath)
			{
				FileAttributes attributes = sourceFolderPath.Attributes;
				return ((attributes & FileAttributes.Hidden) == 0 && (attributes & FileAttributes.System) == 0);
			}

			public bool OnProgressFile(FileInfo sourceFilePath)
			{
				FileAttributes attributes = sourceFilePath.Attributes;
				return ((attributes & FileAttributes.Hidden) == 0 && (attributes & FileAttributes.System) == 0);
			}
		}

		#endregion

		#region ConvertTemplateProject

		/// <summary>
		/// Converts an old template project (usually empty) to the current version.
		/// </summary>
		public static void ConvertTemplateProject(IRuntimeBusinessLogicHost host, WebProject webProject,
			TemplateProjectsManager templateProjectsManager, ZlpFileInfo templateDatabaseOrXmlFilePath, bool force)
		{
			// A null web project throws NullReferenceException, not ArgumentNullException.
			if (webProject == null)
			{
				throw new NullReferenceException();
			}

			// A separate TemplateProject instance is loaded from the given file. The upgrade and
			// store happen only when the converter reports that the database needs an upgrade, and
			// the force flag is passed through to the converter.
			using (TemplateProject newTemplateProject = new TemplateProject(host, templateProjectsManager))
			{
				newTemplateProject.Load(new ZlpFileOrDirectoryInfo(templateDatabaseOrXmlFilePath));
				using (TemplateProjectUpgradeConverter projectUpdater = new TemplateProjectUpgradeConverter(null, host, newTemplateProject, force, null))
				{
					if (projectUpdater.NeedUpgradeDatabase)
					{
						projectUpdater.UpgradeDatabase();
						newTemplateProject.Store();
					}
				}
				// The project is closed explicitly before the using block disposes it.
				newTemplateProject.Close();
			}
		}

		#endregion

		#region updateAllTemplateProjects

		private static void updateAllTemplateProjects(IRuntimeBusinessLogicHost host, WebProject webProject,
			TemplateProjectsManager templateProjectsManager)
		{
			if (webProject == null)
			{
				throw new NullReferenceException();
			}

			foreach (WebSettingsTemplateLink templateLink in webProject.SettingsTemplateLink.TemplateLinks)
			{
				// Each link's template project XML file path is converted with force set to false.
				ConvertTemplateProject(host, webProject, templateProjectsManager, new ZlpFileInfo(templateLink.GetTemplateProject().XmlFilePath),
					false);
			}
		}

		#endregion

		#region GetDefaultLayout

		/// <summary>
		/// Gets the best suitable default layout.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This function does not actually check the amount of available installed layouts 
		/// for example. Its only used as a last resort. So, if no layouts are available, this function 
		/// will fail with an exception.
		/// </para>
		/// </remarks>
		public Layout GetDefaultLayout(IRuntimeBusinessLogicHost host)
		{
			LayoutHeaderInformationCollection allLayouts =
				new LayoutHeaderInformationController(host).GetAllLayoutHeaders(null);

			// Headers are tried in the order the collection returns them, and the first layout
			// allowed by the license is built from its base folder.
			foreach (LayoutHeaderInformation layout in allLayouts)
			{
				if (canSelectLayout(host, layout))
				{
					return new Layout(host, new ZlpDirectoryInfo(layout.BaseFolderPath));
				}
			}

			// Reached when no layouts are installed or none passes the license check.
			throw new Exception(Properties.Resources.LayoutController_GetDefaultLayout_NoDefaultLayoutFound);
		}

		private static bool canSelectLayout(IRuntimeBusinessLogicHost host, LayoutHeaderInformation layout)
		{
			// Level0 is always allowed. Level1 needs the Std layout feature and Level2 needs the
			// Pro layout feature. Any other MinLic value throws.
			switch (layout.MinLic)
			{
				case MinimumLayoutLicense.Level0:
					return true;
				case MinimumLayoutLicense.Level1:
					return host.LicenseManager.HasFeature(FeatureTypes.ZetaSiteLib_ProductionMode_Layout_Std);
				case MinimumLayoutLicense.Level2:
					return host.LicenseManager.HasFeature(FeatureTypes.ZetaSiteLib_ProductionMode_Layout_Pro);
				default:
					throw new Exception("mll");
			}
		}

		#endregion

		#region HighLevelApplyTemplateModificationsToWebProject

		/// <summary>
		/// This is a high level function that applies the template changes to a <see cref="WebProject"/>
		/// acting according to the technical options.
		/// </summary>
		public void HighLevelApplyTemplateModificationsToWebProject(IRuntimeBusinessLogicHost host,
			WebProject webProject, OverrideAllowApplyLayout overrideAllowApplyLayout = OverrideAllowApplyLayout.DoNotAllow)
		{
			// Nothing happens when the project's layout does not exist or its lookup returns null.
			if (webProject.SettingsLayout.ExistsLayout)
			{
				Layout layout = host.LayoutManager.GetLayoutByFolderName(webProject.SettingsLayout.LayoutFolderName, null, false);
				if (layout != null)
				{
					if (string.IsNullOrEmpty(webProject.SettingsLayout.VariantFileName))
					{
						new LayoutController().ApplyLayoutToWebProject(host, layout,
							webProject, webProject.TemplateProjectsManager, overrideAllowApplyLayout);
					}
					else
					{
						// The stored variant file name is matched case-insensitively among the
						// layout's variants, and a null variant list counts as no match. With no
						// variant name or no match, the plain layout is applied. Otherwise the
						// snapshot manager applies the layout together with that variant.
						LayoutSnapshot variant = layout.GetAllVariants()?.FirstOrDefault(v => string.Equals(v.VariantFileName, webProject.SettingsLayout.VariantFileName, StringComparison.OrdinalIgnoreCase));
						if (variant == null)
						{
							new LayoutController().ApplyLayoutToWebProject(host, layout,
								webProject, webProject.TemplateProjectsManager, overrideAllowApplyLayout);
						}
						else
						{
							LayoutSnapshotManager.ApplyLayoutAndVariantToWebProject(host, layout, variant,
								webProject, webProject.TemplateProjectsManager, null, false, overrideAllowApplyLayout);
						}
					}
				}
			}
		}

		#endregion
	}

	#region LayoutHelper

	internal static class LayoutHelper
	{
		public static bool HasHeader(WebProject project)
		{
			// The && chain stops at the first false condition. Settings are never read for a null
			// project, and the layout configuration is only read once the layout is defined and
			// exists. Widget projects never report a header.
			return (project != null) && (!project.IsWidgetWebProject) && (project.SettingsLayout.IsLayoutDefined) &&
				   (project.SettingsLayout.ExistsLayout) && (project.SettingsLayout.Layout.Configuration.HasHeader);
		}
	}

	#endregion
}
