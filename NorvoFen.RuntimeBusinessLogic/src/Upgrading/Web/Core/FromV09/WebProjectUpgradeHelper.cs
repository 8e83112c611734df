/*
 * Upgrades a web project from an older format. It inserts RSS feed discovery script into template
 * and layout files that lack it, and makes sure that user groups, file asset categories, global
 * attributes and default folder assets exist in the project's data. It also copies a layout that
 * is not protected from candidate folders into the project's local layouts folder, and detects
 * through the Settings table whether the project already has the later format. The host, the
 * project and the project's former folder path are held as fields; the former path and the host
 * only feed the layout folder search.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Folders;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement;
using NorvoFen.RuntimeBase.Files;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV09
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
	internal sealed class WebProjectUpgradeHelper
	{
		/// <summary>
		/// Template script that, when RSS generation is enabled, loops over the feeds for the
		/// current page's folder and emits one alternate link tag per feed. It is inserted verbatim
		/// before the closing head tag.
		/// </summary>
		private const string RssScriptCode = @"<$ if Context.Scope.CurrentWebProject.Settings.IsRssGenerationEnabled then $>
				<$ 
				dim feeds 
				set feeds = Context.Scope.CurrentWebProject.RssManager.GetAllFeedInfosForProjectFolder( Context.Scope.CurrentPage.ProjectFolder, Context.Scope.CurrentPage ) 
				dim i 
				for i=0 to feeds.Count-1
					dim info 
					set info = feeds.Item(i) 
				$>
					<link rel=""alternate"" type=""application/rss+xml"" title=""<$=info.RssFeedName$>"" href=""<$=info.RssFeedUrl$>"" />
				<$ next $>
			<$ end if $>";

		/// <summary>
		/// Marker text that shows a file already has RSS code. Because RssScriptCode contains it, a
		/// file that got the script once is left alone on later runs.
		/// </summary>
		private const string RssPresentCheckCode = "Context.Scope.CurrentWebProject.Settings.IsRssGenerationEnabled";

		private readonly IRuntimeBusinessLogicHost _host;
		private readonly string _originalWebProjectFolderPath;
		private readonly WebProject _webProject;

		public WebProjectUpgradeHelper(IRuntimeBusinessLogicHost host, WebProject webProject,
			string originalWebProjectFolderPath)
		{
			_host = host;
			_webProject = webProject;
			_originalWebProjectFolderPath = originalWebProjectFolderPath;
		}

		/// <summary>
		/// Returns the content unchanged if it is null or empty, if it already contains the marker
		/// (case-insensitive), or if it has no "&lt;/head". Otherwise the script and a newline go
		/// directly before the first "&lt;/head" match; for
		/// "&lt;head&gt;&lt;title/&gt;&lt;/head&gt;" the insert index is that of "&lt;/head&gt;".
		/// </summary>
		private static string checkInsertRss(string content)
		{
			if (string.IsNullOrEmpty(content))
				return content;

			if (content.IndexOf(RssPresentCheckCode, StringComparison.InvariantCultureIgnoreCase) < 0)
			{
				int insertPoint = content.IndexOf("</head", StringComparison.InvariantCultureIgnoreCase);
				if (insertPoint >= 0)
				{
					string newContent = content.Insert(insertPoint, RssScriptCode + Environment.NewLine);
					return newContent;
				}
				else
				{
					return content;
				}
			}

			return content;
		}

		/// <summary>
		/// A null or missing file is ignored. The text is read with its detected encoding and
		/// written back in that same encoding only when the insertion changed it, so files that
		/// already have the script are not rewritten.
		/// </summary>
		private void checkInsertRss(ZlpFileInfo filePath)
		{
			if (filePath != null && filePath.Exists)
			{
				Encoding oldEncoding;
				string old = UnicodeString.ReadTextFile(filePath, out oldEncoding);

				string current = checkInsertRss(old);
				if (old != current)
				{
					UnicodeString.WriteTextFile(filePath, current, oldEncoding, true);
				}
			}
		}

		/// <summary>
		/// Every file, matched by "*.*", of each linked template project is processed, then each
		/// file in the layout's templates folder.
		/// </summary>
		public void CheckAddRssTemplateCode()
		{
			// do add RSS feed discovery code to HTML code!
			foreach (WebSettingsTemplateLink templateLink in _webProject.SettingsTemplateLink.TemplateLinks)
			{
				ZlpFileInfo[] filePaths = templateLink.GetTemplateProject().TemplateFileManager.GetFilePaths("*.*");
				foreach (ZlpFileInfo filePath in filePaths)
				{
					checkInsertRss(filePath);
				}
			}

			Layout layout = _webProject.SettingsLayout.Layout;
			// Protected layouts are skipped, so their templates keep their content.
			if (layout != null && !layout.Configuration.IsProtected)
			{
				var files = layout.TemplatesFolderPath.GetFiles();
				foreach (ZlpFileInfo filePath in files)
					checkInsertRss( filePath );
			}
		}

		/// <summary>
		/// Looks up a user group with the given role and returns its ID when one is found.
		/// Otherwise it adds a row whose name is the role's enum description, whose role is the
		/// role number and which is active, and returns the affected-row count reported by Update.
		/// </summary>
		internal int checkGetUserGroup(UserRole userRole)
		{
			using (IAdoNetUpdater updater = _webProject.DataQuerier.CreateUpdater())
			{
				// The role is formatted into the SQL as its integer value.
				updater.Open(string.Format(@"SELECT *
						FROM [UserGroup]
						WHERE [Role]={0}", (int)userRole));
				if (updater.HasRow)
				{
					int id;
					DBHelper.ReadField(out id, updater.Row["ID"]);
					return id;
				}
				else
				{
					System.Data.DataRow row = updater.AddNewRow();
					row["Name"] = DBHelper.WriteField(userRole.GetEnumDescription());
					row["Role"] = DBHelper.WriteField((int)userRole);
					row["Active"] = DBHelper.WriteField(true);
					int rowsAffected = 0;
					updater.Update(ref rowsAffected, "UserGroup");
					return rowsAffected;
				}
			}
		}

		/// <summary>
		/// Recursively makes sure each folder has a file asset category, linked to the category of
		/// its parent folder. An existing category is reused and still descended into. Force lets a
		/// missing root folder get a category anyway; the recursive calls pass false.
		/// </summary>
		internal void doPerformUpdateToVersion86(ZlpDirectoryInfo folder, WebAssetCategory parentCategory, bool force)
		{
			if (folder.Exists || force)
			{
				WebAssetCategory category = _webProject.AssetManager.GetFileAssetCategoryBySourceFolder(folder);
				if (category == null)
				{
					category = new WebAssetCategory(_webProject)
					           	{
					           		Type = AssetType.File,
					           		Parent = parentCategory,
					           		Name = folder.Name
					           	};
					category.Store();
					LogCentral.Current.LogInfo(string.Format("Created file asset category '{0}' for folder '{1}'.",
					                                         category, folder));
				}

				// Existence is checked again because force may have admitted a missing folder,
				// which then yields no subfolders.
				foreach (ZlpDirectoryInfo subFolder in folder.Exists ? folder.GetDirectories() : new ZlpDirectoryInfo[0])
				{
					doPerformUpdateToVersion86(subFolder, category, false);
				}
			}
		}

		/// <summary>
		/// Creates the global attribute only when none with that name exists. The value and
		/// category of an existing attribute are not changed.
		/// </summary>
		internal void checkCreateGlobalAttribute(string attributeName, string attributeValue, string categoryName)
		{
			WebAttribute attribute = _webProject.AttributeManager.GetAttributeByName(attributeName);
			if (attribute == null)
			{
				attribute = new WebAttribute(_webProject)
				            	{
				            		Name = attributeName,
				            		Value = attributeValue,
				            		CategoryName = categoryName
				            	};
				attribute.Store();
			}
		}

		/// <summary>
		/// Null or empty input is returned as is. Find is escaped so that its regex metacharacters
		/// match literally, and every occurrence is replaced case-insensitively. ReplaceWith is
		/// still a regex replacement pattern, so "$" sequences in it are interpreted.
		/// </summary>
		internal static string regexReplace(string replaceIn, string find, string replaceWith)
		{
			if (string.IsNullOrEmpty(replaceIn))
				return replaceIn;

			find = StringHelper.EscapeRXPattern(find);
			return Regex.Replace(replaceIn, find, replaceWith, RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// Candidate layout roots in search order: the global layouts folder, Layouts\DEU beside
		/// the original and the current project folders, and three folders under the user's
		/// Personal folder. The order matters because the caller stops at the first match.
		/// </summary>
		private System.Collections.Generic.IEnumerable<string> getPossibleLayoutFolders()
		{
			var lst = new System.Collections.Generic.List<string>
			          	{
			          		_host.GlobalLayoutsFolder.FullName,
			          		ZlpPathHelper.GetFullPath(ZlpPathHelper.Combine(_originalWebProjectFolderPath,
			          		                                                "..\\Layouts\\DEU")),
			          		ZlpPathHelper.GetFullPath(ZlpPathHelper.Combine(_webProject.ProjectFolderPath.FullName,
			          		                                                "..\\Layouts\\DEU")),
			          		ZlpPathHelper.Combine(
			          			Environment.GetFolderPath(Environment.SpecialFolder.Personal),
			          			"NorvoFen Desktop 9\\Layouts\\DEU"),
			          		ZlpPathHelper.Combine(
			          			Environment.GetFolderPath(Environment.SpecialFolder.Personal),
			          			"NorvoFen 9\\Layouts\\DEU"),
			          		ZlpPathHelper.Combine(
			          			Environment.GetFolderPath(Environment.SpecialFolder.Personal),
			          			"NorvoFen 10\\Layouts\\DEU")
			          	};

			return lst.ToArray();
		}

		/// <summary>
		/// The layout exists only if meta\configuration.xml exists under the given folder. It is
		/// protected only if the layout root element has an isProtected attribute that converts to
		/// true; a missing file sets both outputs to false.
		/// </summary>
		public static void IsLayoutProtected(string layoutBaseFolderPath, out bool layoutExists, out bool layoutProtected)
		{
			string layoutMetaPath = ZlpPathHelper.Combine(layoutBaseFolderPath, @"meta\configuration.xml");
			if (ZlpIOHelper.FileExists(layoutMetaPath))
			{
				var layoutMetaDataXml = new XmlDocument();
				layoutMetaDataXml.Load(layoutMetaPath);

				XmlNode isProtected = layoutMetaDataXml.SelectSingleNode("/layout/@isProtected");
				layoutExists = true;
				layoutProtected = isProtected != null && ConvertHelper.ToBoolean(isProtected.InnerText);
			}
			else
			{
				layoutExists = false;
				layoutProtected = false;
			}
		}

		/// <summary>
		/// Runs only when the project names a layout that cannot be found. The candidate roots are
		/// searched in order, and the first one that holds the layout's configuration ends the
		/// search. Its folder tree is copied into the project's local layouts folder unless it is
		/// protected.
		/// </summary>
		public void CheckMoveGobalOwnLayoutToLocalLayoutsFolder()
		{
			if (_webProject.SettingsLayout.IsLayoutDefined && !_webProject.SettingsLayout.ExistsLayout)
			{
				foreach (string layoutBaseFolderPath in getPossibleLayoutFolders())
				{
					bool layoutExists;
					bool layoutProtected;
					IsLayoutProtected(
						ZlpPathHelper.Combine(layoutBaseFolderPath, _webProject.SettingsLayout.LayoutFolderName),
						out layoutExists, out layoutProtected);

					if (layoutExists)
					{
						if (!layoutProtected)
						{
							ProducerFileHelper.CopyFolderTree(
								new ZlpDirectoryInfo(
									ZlpPathHelper.Combine(layoutBaseFolderPath,
									                      _webProject.SettingsLayout.LayoutFolderName)),
								new ZlpDirectoryInfo(
									ZlpPathHelper.Combine(
										_webProject.SettingsGeneral.LocalLayoutsFolder.FullName,
										_webProject.SettingsLayout.LayoutFolderName)), null);
						}
						// The search also ends at a protected match, so later candidates are not
						// tried.
						return;
					}
				}
			}
		}

		/// <summary>
		/// The project counts as v09 or later when the Settings table has a WebSettingsXml row
		/// whose value contains RssGenerationOption. Without a Settings table the result is false.
		/// </summary>
		public bool IsV09OrGreater()
		{
			if (_webProject.DataQuerier.ContainsTable("Settings"))
			{
				int cnt =
					ConvertHelper.ToInt32(
						_webProject.DataQuerier.ExecuteValue(
							@"SELECT COUNT(*) FROM [Settings] 
							WHERE [Name]='WebSettingsXml' AND [Value] LIKE '%RssGenerationOption%'"));
				return cnt > 0;
			}
			return false;
		}

		/// <summary>
		/// Checks for and inserts the default stationary folder asset items.
		/// </summary>
		public static bool CheckAddDefaultFolderAssets(WebProject webProject)
		{
			// Widget projects get no assets and return false. Otherwise each of the two stationary
			// folder assets is looked up by its source path and created only if missing, so reruns
			// add no duplicates. The result is true when at least one asset was created.
			if (!webProject.IsWidgetWebProject)
			{
				bool result = false;

				WebFolderAsset asset =
					webProject.AssetManager.GetFolderAssetBySourceFolder(@"$(ZPStationaryFolder)\Scripting\ThickBox");
				if (asset == null)
				{
					asset = new WebFolderAsset(webProject)
					        	{
					        		SourceFolderPathAbsolute = @"$(ZPStationaryFolder)\Scripting\ThickBox",
					        		IncludeSubFolders = true,
					        		DestinationFolderRelative = "/media/Scripting/ThickBox"
					        	};
					asset.Store();
					result = true;
				}

				asset =
					webProject.AssetManager.GetFolderAssetBySourceFolder(@"$(ZPStationaryFolder)\Scripting\ServerSideScripting");
				if (asset == null)
				{
					asset = new WebFolderAsset(webProject)
					        	{
					        		SourceFolderPathAbsolute = @"$(ZPStationaryFolder)\Scripting\ServerSideScripting",
					        		IncludeSubFolders = true,
					        		DestinationFolderRelative = "/media/Scripting/ServerSideScripting"
					        	};
					asset.Store();
					result = true;
				}

				return result;
			}
			return false;
		}
	}
}
