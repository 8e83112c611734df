/*
 * Upgrades a web project's settings, database, template folders and project file to the newer
 * structure. Instance methods share the four constructor fields. They read and change the
 * project's settings, assets and database through its data querier, pass the cancelable to
 * template converters, and send user-facing warnings to the sink. Static helpers work only on XML
 * strings or file paths. CreateViews must run its three view builders in order, because the last
 * view joins the first two. CreatePageUrlRewriteInfoTable both creates the rewrite table and seeds
 * it, and does neither if the table already exists.
 */
using System.Data.SqlClient;
using System;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Xml;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.HtmlImport;
using NorvoFen.RuntimeBusinessLogic.Templates;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Template.Core.FromV10;
using NorvoFen.RuntimeBusinessLogic.Utilities;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Robots;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Helpers;
using NorvoFen.RuntimeBusinessLogic.Webbing.PathHandling;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages.SiteMapPages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Settings;
using NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV09;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Template.Core;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Template.Core.FromV11;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data.Caching;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.HeaderInformation;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV11
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
	/// <summary>
	/// Utilities for upgrading the structure a <see cref="WebProject"/>.
	/// </summary>
	public sealed class WebProjectUpgradeHelper
	{
		/// <summary>
		/// Handed to every template converter's Convert call so that long MDB and XML conversions
		/// can be stopped.
		/// </summary>
		readonly Cancelable _cancelable;
		/// <summary>
		/// Passed to TemplateProjectUpgradeConverter and to new Layout instances; not used directly
		/// here.
		/// </summary>
		readonly IRuntimeBusinessLogicHost _host;
		/// <summary>
		/// Receives warnings meant for the user, such as a wrong text encoding or a missing WWW
		/// address.
		/// </summary>
		readonly IUpgradeInfoSink _upgradeInfoSink;
		/// <summary>
		/// The project that the instance methods read and change: its settings, assets, template
		/// projects and database.
		/// </summary>
		readonly WebProject _webProject;
		#region Construction
		/// <summary>
		/// Constructs an instance.
		/// </summary>
		/// <param name="host"></param>
		/// <param name="webProject"></param>
		/// <param name="cancelable"></param>
		/// <param name="upgradeInfoSink"></param>
		public WebProjectUpgradeHelper(
			IRuntimeBusinessLogicHost host,
			WebProject webProject,
			Cancelable cancelable,
			IUpgradeInfoSink upgradeInfoSink
			)
		{
			// No argument is checked here; a null value only fails when a method first uses that
			// field.
			_host = host;
			_webProject = webProject;
			_cancelable = cancelable;
			_upgradeInfoSink = upgradeInfoSink;
		}
		#endregion
		/// <summary>
		/// Converts the settings XML of version 1.0 to its 
		/// related structure of version 2.0.
		/// </summary>
		/// <param name="sourceXml">The xml to convert.</param>
		public static string ConvertOldTemplateLinkSettingsXmlToNew(string sourceXml)
		{
			XmlDocument sourceDoc = new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched while the source is
			// parsed; malformed XML still makes LoadXml throw.
			sourceDoc.XmlResolver = null;
			sourceDoc.LoadXml(sourceXml);

			XmlDocument targetDoc = new XmlDocument();
			// The result always starts as a new, empty settings root, whatever other root content
			// the source had.
			XmlElement targetRootElement = targetDoc.CreateElement("settings");
			targetDoc.AppendChild(targetRootElement);

			// Only link elements directly under /settings/templatelinks are kept, and the
			// templatelinks wrapper is removed. For example, <settings><templatelinks><link
			// a="1"/></templatelinks><x/></settings> becomes <settings><link a="1" /></settings>.
			XmlNodeList links = sourceDoc.SelectNodes("/settings/templatelinks/link");
			if (links != null)
			{
				foreach (XmlNode sourceNode in links)
				{
					XmlNode targetNode;
					// A node from one XmlDocument cannot be appended to another, so it is
					// deep-imported first; this copies its attributes and children.
					targetNode = targetDoc.ImportNode(sourceNode, true);
					targetRootElement.AppendChild(targetNode);
				}
			}

			// No XML declaration is added, so the string is just the root element. With no links
			// it is an empty settings element.
			string retXml = targetDoc.OuterXml;
			return retXml;
		}
		#region Public Members
		internal void CheckWarnNonUtf8()
		{
			//
			// Since web project structure has changed, 
			// make sure when upgrading to 11.0 that we have
			// the correct encoding.
			//
			Encoding encoding = _webProject.SettingsGeneral.WrittenTextFileEncoding;
			// Object equality is used here, and UTF8Encoding equality also compares BOM and
			// error-handling settings. A differently configured UTF-8 encoding therefore still
			// produces the warning.
			if (!Equals(encoding, Encoding.UTF8))
			{
				// Only a warning is logged; the project's encoding setting is left unchanged.
				_upgradeInfoSink.LogWarning(string.Format(WebUpgradingResources.WrongEncoding, encoding.EncodingName));
			}
		}
		#region Database update
		#region Drop, create views and constraints
		internal void SafeDropConstraint(string tableName, string constrainName)
		{
			try
			{
				IAdoNetQuerier asqlk = _webProject.DataQuerier;
				// Surrounding brackets are trimmed and any remaining ']' is doubled, so each name
				// becomes exactly one bracketed identifier. For example, "[Page]" becomes [Page]
				// and a]b becomes [a]]b].
				asqlk.ExecuteNonQuery(string.Format("ALTER TABLE [{0}] DROP CONSTRAINT [{1}]", tableName.Trim('[', ']').Replace("]", "]]"), constrainName.Trim('[', ']').Replace("]", "]]")));
			}
			catch (DbException e)
			{
				// Only DbException is swallowed, for example when the constraint does not exist,
				// so the upgrade continues; any other exception propagates.
				LogCentral.Current.LogInfo(string.Format("Ignoring DbException while dropping constrain '{0}'.", constrainName), e);
			}
		}
		internal void SafeDropView(string viewName)
		{
			try
			{
				// Uses the same trim-and-escape quoting as SafeDropConstraint, so callers may pass
				// the name with or without brackets.
				_webProject.DataQuerier.ExecuteNonQuery(string.Format("DROP VIEW [{0}]", viewName.Trim('[', ']').Replace("]", "]]")));
			}
			catch (DbException e)
			{
				// Ignoring a failed drop, for example when the view does not exist yet, lets the
				// following CREATE VIEW work on both fresh and upgraded databases.
				LogCentral.Current.LogInfo(string.Format("Ignoring DbException while dropping view '{0}'.", viewName), e);
			}
		}
		/// <summary>
		/// Creates the views.
		/// </summary>
		public void CreateViews()
		{
			// The two precalculated-value views must exist before CalculatedPageView is created,
			// because that view joins both of them.
			createViewPrecalculatedValueIsReferencedView();
			createViewPrecalculatedValueTreePathView();
			createViewCalculatedPageView();
		}
		void createViewPrecalculatedValueIsReferencedView()
		{
			// Dropping first makes the method repeatable: each call replaces the view rather than
			// failing because it already exists.
			SafeDropView("[PrecalculatedValueIsReferencedView]");
			// The view has every PrecalculatedValue column but only the rows named IsReferenced.
			_webProject.DataQuerier.ExecuteNonQuery(@"CREATE VIEW [PrecalculatedValueIsReferencedView]
					AS 
						SELECT PrecalculatedValue.*
						FROM PrecalculatedValue
						WHERE PrecalculatedValue.Name='IsReferenced'");
		}
		void createViewPrecalculatedValueTreePathView()
		{
			SafeDropView("[PrecalculatedValueTreePathView]");
			// The same pattern as the IsReferenced view, but filtered to rows named TreePath.
			_webProject.DataQuerier.ExecuteNonQuery(@"CREATE VIEW [PrecalculatedValueTreePathView]
					AS 
						SELECT PrecalculatedValue.*
						FROM PrecalculatedValue
						WHERE PrecalculatedValue.Name='TreePath'");
		}
		/// <summary>
		/// Creates the view calculated page view.
		/// </summary>
		internal void createViewCalculatedPageView()
		{
			SafeDropView("[CalculatedPageView]");
			// Returns every Page row, plus its folder's name from a correlated lookup on
			// ProjectFolderID. The LEFT JOINs keep pages that have no precalculated row, giving
			// null IsReferenced or TreePath. The nested parentheses around the first join are the
			// form Jet SQL needs for more than one join.
			_webProject.DataQuerier.ExecuteNonQuery(@"CREATE VIEW [CalculatedPageView]
					AS 
						SELECT 
							p.*, 
							(SELECT pf.Name FROM Page pf WHERE pf.ID=p.ProjectFolderID) AS ProjectFolderName, 
							PrecalculatedValueIsReferencedView.Value AS IsReferenced, 
							PrecalculatedValueTreePathView.Value AS TreePath
						FROM 
							(Page AS p LEFT JOIN PrecalculatedValueIsReferencedView 
								ON p.UniqueStoreID = PrecalculatedValueIsReferencedView.RefUniqueStoreID) 
							LEFT JOIN PrecalculatedValueTreePathView 
								ON p.UniqueStoreID = PrecalculatedValueTreePathView.RefUniqueStoreID");
		}
		/// <summary>
		/// Checks the ensure every layout has a variant.
		/// </summary>
		public void CheckEnsureEveryLocalLayoutHasAVariant()
		{
			// Only the direct subfolders of the local layouts folder are visited; folders without
			// a valid layout header are skipped.
			foreach (ZlpDirectoryInfo templateFolder in _webProject.SettingsGeneral.LocalLayoutsFolder.GetDirectories())
			{
				if (!LayoutHeaderInformationController.IsValidLayoutHeaderFolder(templateFolder))
					continue;

				bool isProtected;
				bool isRegistered;
				// Only protected, unregistered layouts get the MDB-to-XML conversion and the
				// template.xml rename. Every valid folder still goes through the database upgrade
				// and the variant check below.
				FromV09.WebProjectUpgradeHelper.IsLayoutProtected(templateFolder.FullName, out isProtected, out isRegistered);
				if (isProtected)
				{
					if (!isRegistered)
					{
						// Is one of the V10 MDB templates?
						if (TemplateMdb2XmlHelper.IsMdbTemplate(templateFolder))
						{
							using (TemplateMdb2XmlConverter converter = new TemplateMdb2XmlConverter(templateFolder))
							{
								// Convert runs only when this check returns true; otherwise the
								// folder stays in MDB form.
								if (converter.CheckThrowConversionPossible())
								{
									converter.Convert(_cancelable);
								}
							}
						}

						if (TemplateXmlRenamerHelper.IsLegacyTemplateXmlFile(templateFolder))
						{
							TemplateXmlRenamer ren = new TemplateXmlRenamer(templateFolder);
							ren.Convert(_cancelable);
						}
					}
				}

				TemplateProject templateProject = _webProject.TemplateProjectsManager.GetTemplateProjectByFolder(templateFolder.FullName); // Once through manager to create instance
				//
				// Upgrade and ensure every layout has a variant
				//
				using (TemplateProjectUpgradeConverter upc = new TemplateProjectUpgradeConverter(
					null,
					_host,
					templateProject,
					true,
					null))
				{
					// The template project is stored only when an upgrade actually ran.
					if (upc.NeedUpgradeDatabase)
					{
						upc.UpgradeDatabase();
						templateProject.Store();
					}
				}

				// A fresh Layout over the same folder reads the variants as they are after the
				// upgrade above.
				Layout layout = new Layout(_host, templateFolder);
				LayoutSnapshotCollection coll = layout.GetAllVariants();
				// A null or empty variant collection both count as having no variant; the out
				// values of the creation call are not used here.
				if (coll == null || coll.Count <= 0)
				{
					LayoutSnapshotController lvcon = new LayoutSnapshotController(layout);
					bool created;
					LayoutSnapshot lvariant;
					lvcon.CheckCreateDefaultVariant(out created, out lvariant);
				}
			}
			// After the loop, the project's own layout gets a default variant if it has none
			// recorded, and the variant's file name is saved to the layout settings.
			if (_webProject.SettingsLayout.ExistsLayout && string.IsNullOrEmpty(_webProject.SettingsLayout.VariantFileName))
			{
				Layout layout = _webProject.SettingsLayout.Layout;
				LayoutSnapshotController lvcon = new LayoutSnapshotController(layout);
				bool created;
				LayoutSnapshot lvariant;
				lvcon.CheckCreateDefaultVariant(out created, out lvariant);
				_webProject.SettingsLayout.VariantFileName = lvariant.VariantFileName;
				_webProject.SettingsLayout.Store();
			}
		}
		/// <summary>
		/// Each template link's folder is converted and upgraded with no protection check. The
		/// project's own layout folder, by contrast, is converted and upgraded only when it is
		/// protected and unregistered.
		/// </summary>
		internal void CheckInsertAndModifyV10Templates()
		{
			TemplateWebbingConnection.WebSettingsTemplateLinkCollection links = _webProject.SettingsTemplateLink.TemplateLinks;
			foreach (TemplateWebbingConnection.WebSettingsTemplateLink link in links)
			{
				// Version 10.0 build 1000 converter/code migration
				// Is one of the V10 MDB templates?
				if (TemplateMdb2XmlHelper.IsMdbTemplate(link.TemplateFolder))
				{
					using (TemplateMdb2XmlConverter converter = new TemplateMdb2XmlConverter(link.TemplateFolder))
					{
						if (converter.CheckThrowConversionPossible())
						{
							converter.Convert(_cancelable);
						}
					}
				}

				// Version 10.x Build xxxx to 12.0: Rename template.xml

				if (TemplateXmlRenamerHelper.IsLegacyTemplateXmlFile(link.TemplateFolder))
				{
					TemplateXmlRenamer ren = new TemplateXmlRenamer(link.TemplateFolder);
					ren.Convert(_cancelable);
				}

				TemplateProject templateProject = _webProject.TemplateProjectsManager.GetTemplateProjectByFolder(link.TemplateFolder.FullName); // Once through manager to create instance
				//
				// Upgrade
				//
				using (TemplateProjectUpgradeConverter upc = new TemplateProjectUpgradeConverter(
					null,
					_host,
					templateProject,
					true,
					null))
				{
					if (upc.NeedUpgradeDatabase)
					{
						upc.UpgradeDatabase();
						templateProject.Store();
					}
				}
			}
			// This differs from CheckEnsureEveryLocalLayoutHasAVariant, where unprotected folders
			// are still upgraded. Here an unprotected or registered layout is left untouched.
			if (_webProject.SettingsLayout.ExistsLayout)
			{
				ZlpDirectoryInfo layoutFolder = new ZlpDirectoryInfo(_webProject.SettingsLayout.LayoutFolderPath);
				bool isProtected;
				bool isRegistered;
				FromV09.WebProjectUpgradeHelper.IsLayoutProtected(layoutFolder.FullName, out isProtected, out isRegistered);
				if (isProtected)
				{
					if (!isRegistered)
					{
						// Is one of the V10 MDB templates?
						if (TemplateMdb2XmlHelper.IsMdbTemplate(layoutFolder))
						{
							using (TemplateMdb2XmlConverter converter = new TemplateMdb2XmlConverter(layoutFolder))
							{
								if (converter.CheckThrowConversionPossible())
								{
									converter.Convert(_cancelable);
								}
							}
						}
						if (TemplateXmlRenamerHelper.IsLegacyTemplateXmlFile(layoutFolder))
						{
							TemplateXmlRenamer ren = new TemplateXmlRenamer(layoutFolder);
							ren.Convert(_cancelable);
						}
						TemplateProject templateProject = _webProject.TemplateProjectsManager.GetTemplateProjectByFolder(layoutFolder.FullName); // Once through manager to create instance
						//
						// Upgrade
						//
						using (TemplateProjectUpgradeConverter upc = new TemplateProjectUpgradeConverter(
							null,
							_host,
							templateProject,
							true,
							null))
						{
							if (upc.NeedUpgradeDatabase)
							{
								upc.UpgradeDatabase();
								templateProject.Store();
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Rename the web path from 'ZlpFileInfo' (version 12.0) to the version 10.x file base folder.
		/// </summary>
		/// <param name="path"></param>
		public static void CheckRenameWebPathBackToVersion10(ZetaLongPaths.ZlpFileOrDirectoryInfo path)
		{
			// A file path is reduced to its containing folder, so a directory and a file inside it
			// give the same result.
			ZlpDirectoryInfo directory;
			if (path.IsDirectory)
			{
				directory = path.Directory;
			}
			else
			{
				directory = path.File.Directory;
			}

			// If web.producer already exists, nothing changes. Otherwise the first *.zpweb file
			// found is renamed to web.producer; with no such file, nothing happens.
			string newOldWebFile = ZlpPathHelper.Combine(directory.FullName, "web.producer");
			if (!ZlpIOHelper.FileExists(newOldWebFile))
			{
				ZlpFileInfo[] files = directory.GetFiles("*.zpweb");
				if (files.Length > 0)
				{
					ZlpIOHelper.MoveFile(files[0].FullName, newOldWebFile);
				}
			}
		}
		/// <summary>
		/// Checks the rename web path.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <param name="inMemoryOnly">Just returns the web file instance, does not move renames the web file on file level.</param>
		/// <returns></returns>
		public static ZetaLongPaths.ZlpFileOrDirectoryInfo CheckRenameWebPathFromVersion10(
			ZetaLongPaths.ZlpFileOrDirectoryInfo path,
			bool inMemoryOnly)
		{
			ZlpDirectoryInfo directory;
			// The folder is resolved the same way as in CheckRenameWebPathBackToVersion10.
			if (path.IsDirectory)
			{
				directory = path.Directory;
			}
			else
			{
				directory = path.File.Directory;
			}

			string newOldWebFile = ZlpPathHelper.Combine(directory.FullName, "web.producer");
			// Case 1: an old web.producer file is present. Which *.zpweb file counts as first
			// depends on the order GetFiles returns.
			if (ZlpIOHelper.FileExists(newOldWebFile))
			{
				ZlpFileInfo[] goodFiles = directory.GetFiles("*.zpweb");
				if (goodFiles.Length > 0)
				{
					ZlpFileInfo fileInstance = goodFiles[0];
					if (!inMemoryOnly)
					{
						string dirName = directory.Name;
						// The expected name is the folder name plus .zpweb. For example, in folder
						// Shop, old.zpweb is moved to Shop.zpweb and web.producer is then deleted.
						string expectedFile = ZlpPathHelper.Combine(directory.FullName, dirName + ".zpweb");
						if (string.Compare(fileInstance.FullName, expectedFile, StringComparison.InvariantCultureIgnoreCase) != 0)
						{
							// If the expected file already exists, the differently named duplicate
							// is deleted instead of moved, so only one project file is left.
							if (ZlpIOHelper.FileExists(expectedFile))
							{
								// Rare situation, but has been seen, don't know why
								ZlpIOHelper.DeleteFile(fileInstance.FullName);
							}
							else
							{
								ZlpIOHelper.MoveFile(fileInstance.FullName, expectedFile); // rename, fix wrongly named file prefix condition
							}
							fileInstance = new ZlpFileInfo(expectedFile);
						}
						// The old web.producer is removed only after a *.zpweb file is in place,
						// and only when disk changes are allowed.
						ZlpIOHelper.DeleteFile(newOldWebFile);
					}
					// In this branch a file path is returned even when the input was a directory.
					return new ZlpFileOrDirectoryInfo(fileInstance);
				}

				// Keine zpwebfile trotz der alten web.producer-Datei
				string dirName2 = directory.Name;
				string newFile = ZlpPathHelper.Combine(directory.FullName, dirName2 + ".zpweb");
				// Without a *.zpweb file, web.producer itself becomes <folder>.zpweb. With
				// inMemoryOnly the returned path names a file that may not exist on disk.
				if (!ZlpIOHelper.FileExists(newFile) && !inMemoryOnly)
				{
					ZlpIOHelper.MoveFile(newOldWebFile, newFile);
				}
				// Unlike the branch above, this one returns the same kind of path it was given: a
				// file or a directory.
				if (!path.IsDirectory)
				{
					return new ZlpFileOrDirectoryInfo(new ZlpFileInfo(newFile));
				}
				// else
				return new ZlpFileOrDirectoryInfo((new ZlpFileInfo(newFile)).Directory);
			}

			// Case 2: there is no web.producer, but a *.zpweb file is still renamed to the
			// expected name; nothing is deleted except a duplicate.
			ZlpFileInfo[] files = directory.GetFiles("*.zpweb");
			// Rare situation, but has been seen, don't know why
			if (files.Length > 0)
			{
				ZlpFileInfo fileInstance = files[0];
				if (!inMemoryOnly)
				{
					string dirName = directory.Name;
					string expectedFile = ZlpPathHelper.Combine(directory.FullName, dirName + ".zpweb");
					if (string.Compare(fileInstance.FullName, expectedFile, StringComparison.InvariantCultureIgnoreCase) != 0)
					{
						if (ZlpIOHelper.FileExists(expectedFile))
						{
							// Rare situation, but has been seen, don't know why
							ZlpIOHelper.DeleteFile(fileInstance.FullName);
						}
						else
						{
							ZlpIOHelper.MoveFile(fileInstance.FullName, expectedFile); // rename, fix wrongly named file prefix condition
						}
						fileInstance = new ZlpFileInfo(expectedFile);
					}
				}
				return new ZlpFileOrDirectoryInfo(fileInstance);
			}
			
			// Case 3: with neither kind of file present, the input path is returned unchanged.
			return path;
		}
		/// <summary>
		/// Checks the ensure has WWW address.
		/// </summary>
		public void CheckEnsureHasWwwAddress()
		{
			// Only a null or empty address is replaced; a whitespace-only value is kept. The
			// placeholder is stored right away and the user is warned to change it.
			if (String.IsNullOrEmpty(_webProject.SettingsGeneral.WwwAddress))
			{
				_webProject.SettingsGeneral.WwwAddress = "http://www.example.com";
				_webProject.SettingsGeneral.Store();
				_upgradeInfoSink.LogWarning(WebUpgradingResources.NoWwwAddress);
			}
		}
		#endregion
		/// <summary>
		/// Adjust form script urls.
		/// </summary>
		public void AdjustFormScriptUrls()
		{
			// Each form asset's action URL is compared case-insensitively with known old URLs.
			// Only matching assets are changed and stored, one by one; any other URL is left
			// unchanged.
			WebFormAssetCollection _formColl = _webProject.AssetManager.GetAllFormAssets();
			foreach (WebFormAsset asset in _formColl)
			{
				// An empty action URL is treated the same as the old PHP mailer URL that ends in
				// ?sc: both get the PHP script URL.
				if (string.IsNullOrEmpty(asset.ActionUrl)
					|| (string.Compare(asset.ActionUrl, "_media/../media/Scripting/ServerSideScripting/PHP/formmailer/SendEmail.php?sc", StringComparison.InvariantCultureIgnoreCase) == 0)
					)
				{
					asset.ActionUrl = FormAssetUrls.PhpScriptUrl.Url;
					asset.Store();
				}
				else if (string.Compare(asset.ActionUrl, "_media/../media/Scripting/ServerSideScripting/PHP/formmailer/SendEmail.php", StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					asset.ActionUrl = FormAssetUrls.PhpCaptchaScriptUrl.Url;
					asset.Store();
				}
				else if (
					(string.Compare(asset.ActionUrl, "http://www.formmail.example/modules/email-utf-8.html", StringComparison.InvariantCultureIgnoreCase) == 0)
					|| (string.Compare(asset.ActionUrl, "http://formmail.example/modules/8.0/Backend/SendEMails/UTF-8/Index.aspx", StringComparison.InvariantCultureIgnoreCase) == 0)
					|| (string.Compare(asset.ActionUrl, "http://formmail.example/modules/9.0/Backend/SendEMails/UTF-8/Index.aspx", StringComparison.InvariantCultureIgnoreCase) == 0)
					|| (string.Compare(asset.ActionUrl, "http://www.formmail.example/modules/10.0/Backend/SendEMails/UTF-8/Index.aspx", StringComparison.InvariantCultureIgnoreCase) == 0)
					)
				{
					asset.ActionUrl = "http://www.formmail.example/modules/11.0/Backend/SendEMails/UTF-8/Index.aspx";
					asset.Store();
				}
			}
		}
		/// <summary>
		/// Creates the page URL rewrite information table.
		/// </summary>
		public void CreatePageUrlRewriteInfoTable()
		{
			// Checking first makes the method repeatable. If the table already exists, neither the
			// table nor its initial rewrite records are created again.
			if (!_webProject.DataQuerier.ContainsTable("[PageUrlRewriteInfo]"))
			{
				string sqlCreateTableTpl;
				WebDatabaseType dt = _webProject.DatabaseInformation.DatabaseType;
				// The DDL is chosen by database type. An unknown type throws before any SQL runs,
				// so nothing is created.
				switch (dt)
				{
					case WebDatabaseType.Jet:
						sqlCreateTableTpl = @"
                        CREATE TABLE [PageUrlRewriteInfo] (
	                        [ID] COUNTER,
	                        [PageID] LONG,
	                        [WasLive] BIT NOT NULL,
	                        [PageActiveState] BIT NOT NULL,
	                        [UrlOld] MEMO,
	                        [UrlNew] MEMO,
	                        CONSTRAINT [PrimaryKey] PRIMARY KEY ([ID])
                        )
                        ";
						break;
					case WebDatabaseType.SqlServer:
						// On SQL Server, ID is an identity column starting at 1 with step 1, and
						// the clustered primary key is declared inline.
						sqlCreateTableTpl = @"
                        CREATE TABLE [dbo].[PageUrlRewriteInfo] (
	                        [ID] [int] IDENTITY(1,1) NOT NULL,
	                        [PageID] [int] NULL,
	                        [WasLive] BIT NOT NULL,
	                        [PageActiveState] BIT NOT NULL,
	                        [UrlOld] nvarchar(MAX) NULL,
	                        [UrlNew] nvarchar(MAX) NULL
                        CONSTRAINT [PK_PageUrlRewriteInfo] PRIMARY KEY CLUSTERED 
                        (
	                        [ID] ASC
                        ) ON [PRIMARY]
                        ) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]
                        ";
						break;
					case WebDatabaseType.VistaDB:
						// VistaDB gets three GO-separated steps: create the table, add the primary
						// key, then turn ID into an identity column.
						sqlCreateTableTpl = @"
                        CREATE TABLE [PageUrlRewriteInfo] (
	                        [ID] [int] NOT NULL,
	                        [PageID] [int] NULL,
	                        [WasLive] BIT NOT NULL,
	                        [PageActiveState] BIT NOT NULL,
	                        [UrlOld] nvarchar(MAX) NULL,
	                        [UrlNew] nvarchar(MAX) NULL);
                        GO

                        ALTER TABLE [PageUrlRewriteInfo]
                        ADD CONSTRAINT [PK_PageUrlRewriteInfo] PRIMARY KEY  
                        (
	                        [ID] ASC
                        ); 
                        GO

                        ALTER TABLE [PageUrlRewriteInfo]
                        ALTER COLUMN [ID] INT NOT NULL IDENTITY (1, 1);
                        GO
                       ";
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
				// The script is split into separate statements on GO lines; the Jet and SQL Server
				// scripts have no GO and so run as one statement. The table name is passed as
				// cache information for the batch.
				_webProject.DataQuerier.ExecuteNonQueryBatch(AdoNetBaseQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>.SplitSqlStatementsOnGO(sqlCreateTableTpl)
					, new DataCacheInformation(new string[] { "PageUrlRewriteInfo" }));

				// Rewrite records
				UrlRewritingController urlRewritingController = new UrlRewritingController(_webProject);
				// Seeding happens only right after the table is created, so the first rewrite
				// records match the pages as they are now.
				urlRewritingController.CreateInitialRewriteRecords();
			}
		}
		#endregion
		#endregion
    }
}
