/*
 * Runs upgrade steps on one web project. It converts template-link settings XML, warns about a
 * non-UTF-8 text encoding, drops and recreates three database views, and upgrades the template
 * folders used by the project. It also renames the project file between the `web.producer` marker
 * and `<folder>.zpweb`, fills in a missing WWW address, rewrites known form action URLs, and
 * creates the `PageUrlRewriteInfo` table. The instance methods share the host, web project, cancel
 * token and info sink given to the constructor. The static methods work only on their arguments.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Xml;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.HeaderInformation;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core.FromV10;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core.FromV11;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV11
{
	public sealed class WebProjectUpgradeHelper
	{
		/// <summary>
		/// Passed to every `Convert` call in the template upgrade steps below.
		/// </summary>
		private readonly Cancelable _cancelable;
		private readonly IRuntimeBusinessLogicHost _host;
		/// <summary>
		/// Receives the user-facing warnings about encoding and the WWW address. Ignored database
		/// errors are written to `LogCentral` instead.
		/// </summary>
		private readonly IUpgradeInfoSink _upgradeInfoSink;
		private readonly WebProject _webProject;

		public WebProjectUpgradeHelper(IRuntimeBusinessLogicHost host,
			WebProject webProject, Cancelable cancelable, IUpgradeInfoSink upgradeInfoSink)
		{
			_host = host;
			_webProject = webProject;
			_cancelable = cancelable;
			_upgradeInfoSink = upgradeInfoSink;
		}

		/// <summary>
		/// Copies each `/settings/templatelinks/link` element deeply under a new `settings` root,
		/// dropping the `templatelinks` wrapper and every other element. For example,
		/// `&lt;settings&gt;&lt;templatelinks&gt;&lt;link
		/// a="1"/&gt;&lt;/templatelinks&gt;&lt;x/&gt;&lt;/settings&gt;` becomes
		/// `&lt;settings&gt;&lt;link a="1" /&gt;&lt;/settings&gt;`. With no links the result is an
		/// empty `settings` element.
		/// </summary>
		public static string ConvertOldTemplateLinkSettingsXmlToNew(string sourceXml)
		{
			// A null `XmlResolver` means no external resources are fetched while the source is
			// parsed.
			var doc = new XmlDocument { XmlResolver = null };
			doc.LoadXml(sourceXml);

			var docNew = new XmlDocument();

			var rootElementNew = docNew.CreateElement("settings");
			docNew.AppendChild(rootElementNew);

			var nodeList = doc.SelectNodes("/settings/templatelinks/link");
			if (nodeList != null)
				foreach (XmlNode node in nodeList)
				{
					var nodeNew = docNew.ImportNode(node, true);
					rootElementNew.AppendChild(nodeNew);
				}

			return docNew.OuterXml;
		}

		/// <summary>
		/// `Encoding` equality is by value, so a UTF-8 encoding built with different
		/// byte-order-mark or error settings also differs from `Encoding.UTF8` and gets the
		/// warning.
		/// </summary>
		internal void CheckWarnNonUtf8()
		{
			var encodingUsed = _webProject.SettingsGeneral.WrittenTextFileEncoding;
			if (!Equals(encodingUsed, Encoding.UTF8))
			{
				_upgradeInfoSink.LogWarning(string.Format(WebUpgradingResources.WrongEncoding,
					encodingUsed.EncodingName));
			}
		}

		/// <summary>
		/// Surrounding brackets are trimmed and added back, so `[FK_A]` and `FK_A` both produce
		/// `[FK_A]`. Any `DbException`, such as a missing constraint, is logged at info level and
		/// swallowed; other exceptions still propagate.
		/// </summary>
		internal void SafeDropConstraint(string tableName, string constrainName)
		{
			try
			{
				_webProject.DataQuerier.ExecuteNonQuery(string.Format("ALTER TABLE [{0}] DROP CONSTRAINT [{1}]",
					tableName.Trim('[', ']'), constrainName.Trim('[', ']')));
			}
			catch (DbException dbException)
			{
				LogCentral.Current.LogInfo(string.Format("Ignoring DbException while dropping constrain '{0}'.", constrainName),
					dbException);
			}
		}

		/// <summary>
		/// Called before each `CREATE VIEW`, so recreating works whether or not the view already
		/// exists; a `DbException` from a missing view is only logged.
		/// </summary>
		internal void SafeDropView(string viewName)
		{
			try
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					string.Format("DROP VIEW [{0}]", viewName.Trim('[', ']')));
			}
			catch (DbException dbException)
			{
				LogCentral.Current.LogInfo(string.Format("Ignoring DbException while dropping view '{0}'.", viewName), dbException);
			}
		}

		/// <summary>
		/// Order matters: `CalculatedPageView` joins the two `PrecalculatedValue` views, so they
		/// must exist before it is created.
		/// </summary>
		public void CreateViews()
		{
			createViewPrecalculatedValueIsReferencedView();
			createViewPrecalculatedValueTreePathView();
			createViewCalculatedPageView();
		}

		/// <summary>
		/// Exposes only the `PrecalculatedValue` rows named `IsReferenced`, which
		/// `CalculatedPageView` joins by `RefUniqueStoreID`.
		/// </summary>
		private void createViewPrecalculatedValueIsReferencedView()
		{
			SafeDropView("[PrecalculatedValueIsReferencedView]");

			_webProject.DataQuerier.ExecuteNonQuery(@"CREATE VIEW [PrecalculatedValueIsReferencedView]
					AS 
						SELECT PrecalculatedValue.*
						FROM PrecalculatedValue
						WHERE PrecalculatedValue.Name='IsReferenced'");
		}

		/// <summary>
		/// Exposes only the `PrecalculatedValue` rows named `TreePath`, joined the same way.
		/// </summary>
		private void createViewPrecalculatedValueTreePathView()
		{
			SafeDropView("[PrecalculatedValueTreePathView]");

			_webProject.DataQuerier.ExecuteNonQuery(@"CREATE VIEW [PrecalculatedValueTreePathView]
					AS 
						SELECT PrecalculatedValue.*
						FROM PrecalculatedValue
						WHERE PrecalculatedValue.Name='TreePath'");
		}

		/// <summary>
		/// Returns every `Page` row plus three computed columns. `ProjectFolderName` comes from a
		/// subquery on `Page` itself and is NULL when no folder row matches. The `LEFT JOIN`s keep
		/// pages that have no precalculated rows, giving NULL `IsReferenced` or `TreePath`. The
		/// parentheses around the first join are the nesting Access SQL requires when a query has
		/// more than one join.
		/// </summary>
		internal void createViewCalculatedPageView()
		{
			SafeDropView("[CalculatedPageView]");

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
		/// First, for every subfolder of the local layouts folder that is a valid layout header
		/// folder: convert it, upgrade its template database and add a default variant if it has
		/// none. Then the project's selected layout gets a default variant if no variant file name
		/// is set.
		/// </summary>
		public void CheckEnsureEveryLocalLayoutHasAVariant()
		{
			foreach (var layoutFolder in _webProject.SettingsGeneral.LocalLayoutsFolder.GetDirectories())
			{
				if (LayoutHeaderInformationController.IsValidLayoutHeaderFolder(layoutFolder))
				{
					bool isProtected, requiresPassword;
					FromV09.WebProjectUpgradeHelper.IsLayoutProtected(layoutFolder.FullName, out isProtected, out requiresPassword);

					// The MDB-to-XML conversion and the rename run only for layouts that are
					// protected without a password. The conversion runs first, so the rename check
					// sees the folder after conversion.
					if (isProtected && !requiresPassword && TemplateMdb2XmlHelper.IsMdbTemplate(layoutFolder))
					{
						using (var converter = new TemplateMdb2XmlConverter(layoutFolder))
						{
							// `Convert` runs only when `CheckThrowConversionPossible` returns
							// true.
							if (converter.CheckThrowConversionPossible())
								converter.Convert(_cancelable);
						}
					}

					if (isProtected && !requiresPassword && TemplateXmlRenamerHelper.IsLegacyTemplateXmlFile(layoutFolder))
					{
						var renamer = new TemplateXmlRenamer(layoutFolder);
						renamer.Convert(_cancelable);
					}

					// The database upgrade runs for every valid layout folder, whatever its
					// protection. The project is stored only when an upgrade actually happened.
					var templateProject = _webProject.TemplateProjectsManager.GetTemplateProjectByFolder(layoutFolder.FullName);

					using (
						var converter = new TemplateProjectUpgradeConverter(null, _host, templateProject, true, null))
					{
						if (converter.NeedUpgradeDatabase)
						{
							converter.UpgradeDatabase();
							templateProject.Store();
						}
					}

					var layout = new Layout(_host, layoutFolder);
					var allVariants = layout.GetAllVariants();

					// A null list and an empty list both mean the layout has no variant. The
					// `created` and `variant` results are not used in this loop.
					if ((allVariants == null) || (allVariants.Count <= 0))
					{
						var layoutSnapshotController = new LayoutSnapshotController(layout);
						bool created;
						LayoutSnapshot variant;
						layoutSnapshotController.CheckCreateDefaultVariant(out created, out variant);
					}
				}
			}

			// Unlike the loop above, the variant's file name is written back to the layout
			// settings and stored.
			if (_webProject.SettingsLayout.ExistsLayout)
				if (string.IsNullOrEmpty(_webProject.SettingsLayout.VariantFileName))
				{
					var layout = _webProject.SettingsLayout.Layout;
					var layoutSnapshotController = new LayoutSnapshotController(layout);
					bool created;
					LayoutSnapshot variant;
					layoutSnapshotController.CheckCreateDefaultVariant(out created, out variant);

					_webProject.SettingsLayout.VariantFileName = variant.VariantFileName;
					_webProject.SettingsLayout.Store();
				}
		}

		/// <summary>
		/// Upgrades every linked template folder without any protection check. Then it upgrades the
		/// selected local layout, but only when that layout is protected without a password. No
		/// variants are created here.
		/// </summary>
		internal void CheckInsertAndModifyV10Templates()
		{
			// converting the templates linked via templatelinks in the meantime
			foreach (var linkX in _webProject.SettingsTemplateLink.TemplateLinks)
			{
				if (TemplateMdb2XmlHelper.IsMdbTemplate(linkX.TemplateFolder))
				{
					using (var converter = new TemplateMdb2XmlConverter(linkX.TemplateFolder))
					{
						if (converter.CheckThrowConversionPossible())
							converter.Convert(_cancelable);
					}
				}

				if (TemplateXmlRenamerHelper.IsLegacyTemplateXmlFile(linkX.TemplateFolder))
				{
					var renamer = new TemplateXmlRenamer(linkX.TemplateFolder);
					renamer.Convert(_cancelable);
				}

				var templateProject = _webProject.TemplateProjectsManager
					.GetTemplateProjectByFolder(linkX.TemplateFolder.FullName);

				using (
					var converter = new TemplateProjectUpgradeConverter(null, _host, templateProject, true, null))
				{
					if (converter.NeedUpgradeDatabase)
					{
						converter.UpgradeDatabase();
						templateProject.Store();
					}
				}
			}

			// converting the single local used template
			{
				if (_webProject.SettingsLayout.ExistsLayout)
				{
					// The folder comes from the settings path, not from the folder enumeration,
					// and is not checked with `IsValidLayoutHeaderFolder`.
					var layoutFolder = new ZlpDirectoryInfo(_webProject.SettingsLayout.LayoutFolderPath);

					bool isProtected, requiresPassword;
					FromV09.WebProjectUpgradeHelper.IsLayoutProtected(layoutFolder.FullName, out isProtected, out requiresPassword);

					if (isProtected && !requiresPassword)
					{
						if (TemplateMdb2XmlHelper.IsMdbTemplate(layoutFolder))
						{
							using (var converter = new TemplateMdb2XmlConverter(layoutFolder))
							{
								if (converter.CheckThrowConversionPossible())
									converter.Convert(_cancelable);
							}
						}

						if (TemplateXmlRenamerHelper.IsLegacyTemplateXmlFile(layoutFolder))
						{
							var renamer = new TemplateXmlRenamer(layoutFolder);
							renamer.Convert(_cancelable);
						}

						var templateProject = _webProject.TemplateProjectsManager.GetTemplateProjectByFolder(layoutFolder.FullName);

						using (
							var converter = new TemplateProjectUpgradeConverter(null, _host, templateProject, true, null))
						{
							if (converter.NeedUpgradeDatabase)
							{
								converter.UpgradeDatabase();
								templateProject.Store();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The data folder is the given directory, or the parent of the given file. If it has no
		/// `web.producer`, the first `.zpweb` file found is moved to that name; any other `.zpweb`
		/// files stay in place.
		/// </summary>
		public static void CheckRenameWebPathBackToVersion10(ZlpFileOrDirectoryInfo path)
		{
			var dataFolder = path.IsDirectory ? path.Directory : path.File.Directory;

			var webProducerFilePath = ZlpPathHelper.Combine(dataFolder.FullName, "web.producer");
			if (!ZlpIOHelper.FileExists(webProducerFilePath))
			{
				var projectFiles = dataFolder.GetFiles("*.zpweb");
				if (projectFiles.Length > 0)
				{
					ZlpIOHelper.MoveFile(projectFiles[0].FullName, webProducerFilePath);
				}
			}
		}

		/// <summary>
		/// Normalises the project file to `&lt;folder name&gt;.zpweb` and returns it. For example,
		/// a folder `Shop` holding `web.producer` and `old.zpweb` ends with `Shop.zpweb`, the
		/// marker deleted, and `Shop.zpweb` returned. With `inMemoryOnly`, nothing on disk changes
		/// and only the resulting path is computed.
		/// </summary>
		public static ZlpFileOrDirectoryInfo CheckRenameWebPathFromVersion10(ZlpFileOrDirectoryInfo path,
			bool inMemoryOnly)
		{
			var dataFolder = path.IsDirectory ? path.Directory : path.File.Directory;

			var webProducerFilePath = ZlpPathHelper.Combine(dataFolder.FullName, "web.producer");
			if (ZlpIOHelper.FileExists(webProducerFilePath))
			{
				var projectFiles = dataFolder.GetFiles("*.zpweb");
				if (projectFiles.Length > 0)
				{
					var projectFile = projectFiles[0];

					if (!inMemoryOnly)
					{
						var projectFileName = dataFolder.Name;
						var projectFilePath2 = ZlpPathHelper.Combine(dataFolder.FullName, projectFileName + ".zpweb");
						// The comparison ignores case, so a file whose name differs only in case
						// counts as already correctly named and is left alone.
						if (String.Compare(projectFile.FullName, projectFilePath2, StringComparison.InvariantCultureIgnoreCase) != 0)
						{
							// When the target name already exists, the other `.zpweb` file is
							// deleted instead of overwriting it; the existing target is kept.
							if (ZlpIOHelper.FileExists(projectFilePath2))
							{
								ZlpIOHelper.DeleteFile(projectFile.FullName);
							}
							else
							{
								ZlpIOHelper.MoveFile(projectFile.FullName, projectFilePath2);
							}
							projectFile = new ZlpFileInfo(projectFilePath2);
						}

						//delete legacy filename marker
						ZlpIOHelper.DeleteFile(webProducerFilePath);
					}

					// This branch always returns the file, even when a directory was passed in.
					// The branch below keeps the kind of the input.
					return new ZlpFileOrDirectoryInfo(projectFile);
				}
				else
				{
					// create new web path
					var projectFileName = dataFolder.Name;
					var projectFilePath2 = ZlpPathHelper.Combine(dataFolder.FullName, projectFileName + ".zpweb");
					// With no `.zpweb` present, the marker file itself becomes the project file,
					// unless a file already has the target name or `inMemoryOnly` is set.
					if (!ZlpIOHelper.FileExists(projectFilePath2) && !inMemoryOnly)
					{
						ZlpIOHelper.MoveFile(webProducerFilePath, projectFilePath2);
					}

					// With `inMemoryOnly`, the returned path names `<folder>.zpweb` even though
					// nothing was moved.
					return path.IsDirectory ? new ZlpFileOrDirectoryInfo(new ZlpFileInfo(projectFilePath2).Directory) : new ZlpFileOrDirectoryInfo(new ZlpFileInfo(projectFilePath2));
				}
			}
			else
			{
				// Without a marker, the first `.zpweb` is normalised exactly as in the marker
				// branch, but no marker is deleted.
				var projectFiles = dataFolder.GetFiles("*.zpweb");
				if (projectFiles.Length > 0)
				{
					var projectFile = projectFiles[0];
					if (!inMemoryOnly)
					{
						var projectFileName = dataFolder.Name;
						var projectFilePath2 = ZlpPathHelper.Combine(dataFolder.FullName, projectFileName + ".zpweb");
						if (String.Compare(projectFile.FullName, projectFilePath2, StringComparison.InvariantCultureIgnoreCase) != 0)
						{
							if (ZlpIOHelper.FileExists(projectFilePath2))
							{
								ZlpIOHelper.DeleteFile(projectFile.FullName);
							}
							else
							{
								ZlpIOHelper.MoveFile(projectFile.FullName, projectFilePath2);
							}
							projectFile = new ZlpFileInfo(projectFilePath2);
						}
					}

					return new ZlpFileOrDirectoryInfo(projectFile);
				}
			}

			// Reached only when there is no marker and no `.zpweb` file; the input is returned
			// unchanged.
			return path;
		}

		public void CheckEnsureHasWwwAddress()
		{
			if (string.IsNullOrEmpty(_webProject.SettingsGeneral.WwwAddress))
			{
				_webProject.SettingsGeneral.WwwAddress = Uri.UriSchemeHttp + @"://www.example.com";
				_webProject.SettingsGeneral.Store();
				_upgradeInfoSink.LogWarning(WebUpgradingResources.NoWwwAddress);
			}
		}

		/// <summary>
		/// Compares each form asset's `ActionUrl` case-insensitively with known older URLs and
		/// stores only the assets that change. An empty URL, or the mailer URL ending in `?sc`,
		/// becomes `PhpScriptUrl`. The same URL without `?sc` becomes `PhpCaptchaScriptUrl`. The
		/// four listed module URLs become the 11.0 module URL. Any other URL is untouched.
		/// </summary>
		public void AdjustFormScriptUrls()
		{
			var formAssetCollection = _webProject.AssetManager.GetAllFormAssets();
			foreach (var formAsset in formAssetCollection)
			{
				if (string.IsNullOrEmpty(formAsset.ActionUrl) ||
				    string.Compare(formAsset.ActionUrl, "_media/../media/Scripting/ServerSideScripting/PHP/formmailer/SendEmail.php?sc",
					    StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					formAsset.ActionUrl = FormAssetUrls.PhpScriptUrl.Url;
					formAsset.Store();
				}
				else if (string.Compare(formAsset.ActionUrl,
					"_media/../media/Scripting/ServerSideScripting/PHP/formmailer/SendEmail.php", StringComparison.InvariantCultureIgnoreCase) ==
				         0)
				{
					formAsset.ActionUrl = FormAssetUrls.PhpCaptchaScriptUrl.Url;
					formAsset.Store();
				}
				else if (string.Compare(formAsset.ActionUrl,
					"http://www.web-builder.example/modules/email-utf-8.html",
					StringComparison.InvariantCultureIgnoreCase) == 0
				         || string.Compare(formAsset.ActionUrl,
					         "http://web-builder.example/modules/8.0/Backend/SendEMails/UTF-8/Index.aspx",
					         StringComparison.InvariantCultureIgnoreCase) == 0
				         || string.Compare(formAsset.ActionUrl,
					         "http://web-builder.example/modules/9.0/Backend/SendEMails/UTF-8/Index.aspx",
					         StringComparison.InvariantCultureIgnoreCase) == 0
				         || string.Compare(formAsset.ActionUrl,
					         "http://www.web-builder.example/modules/10.0/Backend/SendEMails/UTF-8/Index.aspx",
					         StringComparison.InvariantCultureIgnoreCase) == 0
				)
				{
					formAsset.ActionUrl = "http://www.web-builder.example/modules/11.0/Backend/SendEMails/UTF-8/Index.aspx";
					formAsset.Store();
				}
			}
		}

		/// <summary>
		/// Does nothing if the table already exists. Otherwise it creates the table with DDL for
		/// the project's database type and then creates the initial rewrite records. An existing
		/// table is therefore never seeded again.
		/// </summary>
		public void CreatePageUrlRewriteInfoTable()
		{
			if (!_webProject.DataQuerier.ContainsTable("[PageUrlRewriteInfo]"))
			{
				string sqlToExecute;
				var dbType = _webProject.DatabaseInformation.DatabaseType;
				switch (dbType)
				{
					// `COUNTER` gives Access an auto-incrementing `ID`; `MEMO` holds the long URL
					// text.
					case WebDatabaseType.AccessMdb:
						sqlToExecute =
							string.Format(@"
                        CREATE TABLE [PageUrlRewriteInfo] (
	                        [ID] COUNTER,
	                        [PageID] LONG,
	                        [WasLive] BIT NOT NULL,
	                        [PageActiveState] BIT NOT NULL,
	                        [UrlOld] MEMO,
	                        [UrlNew] MEMO,
	                        CONSTRAINT [PrimaryKey] PRIMARY KEY ([ID])
                        )
                        ");
						break;
					case WebDatabaseType.SqlServer:
						sqlToExecute =
							string.Format(@"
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
                        ");
						break;
					// This script has three statements separated by `GO`: create the table without
					// an identity, add the primary key, then alter `ID` into an identity column.
					case WebDatabaseType.VistaDB:
						sqlToExecute =
							string.Format(@"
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
                       ");

						break;
					default:
						// An unknown database type throws before any SQL runs, so no partial table
						// is created.
						throw new ArgumentOutOfRangeException();
				}
				// Every script is passed through `SplitSqlStatementsOnGO` and the pieces are run
				// as one batch. The Access and SQL Server scripts contain no `GO`. The
				// `DataCacheInformation` names the new table.
				_webProject.DataQuerier.ExecuteNonQueryBatch(
					AdoNetBaseQuerier<SqlCommand, SqlConnection, SqlDataAdapter, SqlParameter>.SplitSqlStatementsOnGO(
						sqlToExecute),
					new DataCacheInformation("PageUrlRewriteInfo"));

				// Initial rewrite records are created only right after the table is created.
				var urlRewritingController = new UrlRewritingController(_webProject);
				urlRewritingController.CreateInitialRewriteRecords();
			}
		}
	}
}
