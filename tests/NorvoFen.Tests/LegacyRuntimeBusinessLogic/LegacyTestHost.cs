using System;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Windows.Forms;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using Ralvenor.VoyagerLibrary.Data.Caching;
using VistaDB.Provider;
using ZetaLongPaths;

namespace NorvoFen.Tests.LegacyRuntimeBusinessLogic
{
    /// <summary>
    /// A host as 027's MinimumLegacyHost is one: its folders below a temporary folder.
    /// </summary>
    internal sealed class LegacyTestHost : RuntimeBusinessLogicHost
    {
        private readonly ZlpDirectoryInfo _baseFolder;
        private DataCacheManager _sqlCacheManager;
        private LayoutManager _layoutManager;

        public LegacyTestHost(string baseFolder, int widgetsDatabaseVersion = 194)
        {
            _baseFolder = new ZlpDirectoryInfo(baseFolder);
            InitializeInstance();
            ClearSqlCacheManager();
            // Read at the start, as 027's host does, so that the caching configuration is set before a project opens.
            SqlContinueUpdateOnError = RuntimeBaseConfiguration.SqlContinueUpdateOnError;
            // The program's widgets web project, which every project's attribute lookups fall back to.
            MakeProject(Path.Combine(CurrentUserStorageBaseFolderPath.FullName, "Stationary", "Widgets"), widgetsDatabaseVersion);
        }

        public bool SqlContinueUpdateOnError { get; }

        public override ZlpDirectoryInfo OverridePackagingBaseFolderPath => _baseFolder;
        public override void ShellExecute(string url) { }
        public override string HighLevelExpandParameters(string url) => url;
        public override LayoutManager LayoutManager => _layoutManager ?? (_layoutManager = new LayoutManager(this));
        public override string PreviewWebServerBaseUrl => "http://127.0.0.1:12345/edit";
        public override string PreviewWebServerGetFileUrl => "http://127.0.0.1:12345/_getlocalfile";
        public override string OutputPreviewWebServerBaseUrl => "http://127.0.0.1:12345/preview";
        public override string PreviewWebServerInlineEditingBaseUrl => "/_inline-editing";
        public override IWebProxy GetProxy() => null;
        public override void ClearSqlCacheManager()
        {
            _sqlCacheManager = new DataCacheManager();
            _sqlCacheManager.Initialize(new DataCacheManagerConfiguration());
        }

        public override void ClearAppCacheManager() { }
        public override string ExpandCommonUrlParameters(string url) => url;
        public override ZlpFileInfo ExternalConfigurationFilePath => new ZlpFileInfo(Path.Combine(_baseFolder.FullName, "external.config"));
        public override IntPtr MainFormHandle => IntPtr.Zero;
        public override string ApplicationLicenseShortName => "legacy";
        public override ZlpDirectoryInfo ApplicationResourcesFolder => _baseFolder;
        public override ZlpDirectoryInfo ApplicationPlugInsFolder => _baseFolder;
        public override DataCacheManager SqlCacheManager => _sqlCacheManager;
        public override void HideSplash() { }
        public override bool PauseAllIdleProcessing { get; set; }
        public override void NotifyAboutException(Exception x, IWin32Window hint) => throw x;
        public override void ShowPdfManual() { }

        /// <summary>
        /// A legacy web project of the database version: the settings file and a VistaDB database
        /// (web\web.vdb4) holding the settings table.
        /// </summary>
        public static string MakeProject(string folder, int databaseVersion)
        {
            Directory.CreateDirectory(Path.Combine(folder, "web"));
            // The local layouts folder, with a layout that was never finished (no template file): the
            // upgrade passes it by.
            Directory.CreateDirectory(Path.Combine(folder, "Layouts", "Draft"));
            File.WriteAllText(Path.Combine(folder, "Layouts", "Draft", "notes.txt"), "draft");
            File.WriteAllText(Path.Combine(folder, "Test.zpweb"), "<norvoFen><webProject><configuration version=\"12.0\" /></webProject></norvoFen>");
            // The project's template project (converted to XML) beside it, as the widgets project has
            // it: the standard item template of the text style.
            var templateFolder = folder;
            File.WriteAllText(Path.Combine(templateFolder, "Template.zptpl"),
                "<template><settings><general ID=\"0\" /><databaseversion>27</databaseversion></settings>" +
                "<items><item name=\"Standard\" articlestyle=\"Text\" type=\"article\"><text><![CDATA[<div class=\"article\">#data(Text)</div>]]></text></item></items>" +
                "<grids><grid name=\"Main\" type=\"area\"><start><![CDATA[<div id=\"main\">]]></start><end><![CDATA[</div>]]></end></grid></grids><tags /><texts /></template>");
            Directory.CreateDirectory(Path.Combine(templateFolder, "templates"));
            File.WriteAllText(Path.Combine(templateFolder, "templates", "default.html"),
                "<html><head><title>#page(title)</title></head><body>" +
                "<zp:grid type=\"area\">Main<zp:param name=\"grid-template\" value=\"Main\" /><zp:param name=\"area-name\" value=\"Standard\" /></zp:grid></body></html>");
            Directory.CreateDirectory(Path.Combine(templateFolder, "_media"));
            File.WriteAllText(Path.Combine(templateFolder, "_media", "site.css"), "body { margin: 0; }");
            var templateLinks = "<settings><link symbolicname=\"Main\" templatefolder=\"" + templateFolder + "\" primary=\"true\" /></settings>";

            var file = Path.Combine(folder, "web", "web.vdb4");
            File.WriteAllBytes(file, new byte[0]);
            using (DbConnection connection = new VistaDBConnection("Data Source=" + file))
            {
                connection.Open();
                run(connection, "CREATE TABLE [Settings] ([ID] int IDENTITY(1,1) PRIMARY KEY, [Name] nvarchar(255) NOT NULL, [Value] ntext NULL, [UserName] nvarchar(255) NULL, [ComputerName] nvarchar(255) NULL)");
                foreach (var table in LegacyTables) run(connection, table);
                run(connection, "INSERT INTO [Settings] ([Name], [Value]) VALUES ('DatabaseVersion', @Value)", databaseVersion.ToString());
                run(connection, "INSERT INTO [Settings] ([Name], [Value]) VALUES ('WebSettingsXml', @Value)", "<settings><general RssGenerationOption=\"DoNotGenerateRssFeed\" /></settings>");
                run(connection, "INSERT INTO [Settings] ([Name], [Value]) VALUES ('templateLinkSettings', @Value)", templateLinks);
                // The article styles: text and the page header; the project folder, one page in it and one
                // text article in a paragraph of the page's area.
                run(connection, "INSERT INTO [ArticleStyle] ([Name], [PageItemMetaInfo], [Type], [IsUserSelectable], [FieldDefs]) VALUES ('Text', 'Unknown', 0, 1, @Value)", "<styles><style id=\"1\" name=\"Text\" type=\"text-multiline\" position=\"1\" /></styles>");
                run(connection, "INSERT INTO [ArticleStyle] ([Name], [PageItemMetaInfo], [Type], [IsUserSelectable], [FieldDefs]) VALUES ('Header', 'SlidingPageHeader', 0, 0, '<styles />')");
                run(connection, "INSERT INTO [Page] ([Type], [Name], [Folder], [Active], [Visible], [Position]) VALUES (1, 'Web', '/', 1, 1, 0)");
                run(connection, "INSERT INTO [Page] ([Type], [ProjectFolderID], [ParentPageID], [ParentPageIDs], [Name], [Title], [FileName], [FileType], [Folder], [Active], [Visible], [Position]) VALUES (0, 1, 1, '', 'Home', 'Home', 'index', '.html', '', 1, 1, 0)");
                run(connection, "INSERT INTO [Paragraph] ([PageID], [AreaName], [OrderPosition]) VALUES (2, 'Standard', 0)");
                run(connection, "INSERT INTO [ParagraphColumn] ([PageID], [ParagraphID], [AreaName], [OrderPosition]) VALUES (2, 1, 'Standard', 0)");
                run(connection, "INSERT INTO [PageItem] ([Type], [PageID], [ParagraphID], [ParagraphColumnID], [Name], [Style], [ItemTemplate], [Area], [Active], [Position], [FieldValues]) VALUES (0, 2, 1, 1, 'Hello', 'Text', 'Standard', 'Standard', 1, 0, @Value)", "<fields><field name=\"Text\">Hello legacy world.</field></fields>");
            }
            return folder;
        }

        /// <summary>
        /// The tables of a legacy project's database, with the columns that 020's entities read and write.
        /// </summary>
        private static readonly string[] LegacyTables =
        {
            "CREATE TABLE [Page] ([ID] int IDENTITY(1,1) PRIMARY KEY, [0] ntext NULL, [Active] bit NULL, [ActiveBegin] datetime NULL, [ActiveEnd] datetime NULL, [AlwaysBuild] bit NULL, [BuildState] int NULL, [ChildCount] ntext NULL, [Creator] ntext NULL, [CurrentEditor] ntext NULL, [DateChanged] datetime NULL, [DateCreated] datetime NULL, [Description] ntext NULL, [DirtyCount] ntext NULL, [ExpirationDate] datetime NULL, [FileName] ntext NULL, [FileType] ntext NULL, [Folder] ntext NULL, [HideInTree] bit NULL, [IndexKeyword] ntext NULL, [IsReferenced] bit NULL, [LastEditor] ntext NULL, [Name] ntext NULL, [ObjectID] ntext NULL, [PageID] int NULL, [PageItem] ntext NULL, [PageItemInheritanceRootPageID] int NULL, [ParentPageID] int NULL, [ParentPageIDs] ntext NULL, [Position] int NULL, [PreviewBuildState] int NULL, [ProjectFolderID] int NULL, [ProjectFolderName] ntext NULL, [Remarks] ntext NULL, [ResponsibleUserSamName] ntext NULL, [ResponsibleUserSamName2] ntext NULL, [RootFolder] ntext NULL, [SeoKeywords] ntext NULL, [Settings] ntext NULL, [SitemapFlag] int NULL, [TargetTarget] ntext NULL, [TargetUrl] ntext NULL, [Template] ntext NULL, [Title] ntext NULL, [TreePath] ntext NULL, [Type] int NULL, [UniqueStoreID] ntext NULL, [Visible] bit NULL)",
            "CREATE TABLE [PageItem] ([ID] int IDENTITY(1,1) PRIMARY KEY, [Active] bit NULL, [ActiveBegin] datetime NULL, [ActiveEnd] datetime NULL, [AlwaysBuild] bit NULL, [Area] ntext NULL, [Creator] ntext NULL, [DateCreated] datetime NULL, [DateModified] datetime NULL, [DontCache] bit NULL, [DynamicSettings] ntext NULL, [Excerpt] ntext NULL, [FieldValues] ntext NULL, [Index] ntext NULL, [InheritedFromPageItemID] int NULL, [ItemTemplate] ntext NULL, [MetaInfo] int NULL, [Name] ntext NULL, [ObjectID] ntext NULL, [PageID] int NULL, [ParagraphColumnID] int NULL, [ParagraphID] int NULL, [Position] int NULL, [RssFlag] int NULL, [SortBy] ntext NULL, [SortType] int NULL, [Style] ntext NULL, [Type] int NULL, [UniqueStoreID] ntext NULL, [UseInheritanceFromParent] bit NULL, [UseInheritanceToChildren] bit NULL, [UserNameModified] ntext NULL, [WasCopiedFromPageItemID] int NULL)",
            "CREATE TABLE [Asset] ([ID] int IDENTITY(1,1) PRIMARY KEY, [AssetCategory] ntext NULL, [Attributes] ntext NULL, [CategoryID] int NULL, [CategoryName] ntext NULL, [ContentCopyHeight] ntext NULL, [ContentCopyWidth] ntext NULL, [DateCreated] datetime NULL, [DateModified] datetime NULL, [Description] ntext NULL, [DynamicSettings] ntext NULL, [FormActionUrl] ntext NULL, [FormEMail] ntext NULL, [FormErrorUrl] ntext NULL, [FormErrorUrlTarget] ntext NULL, [FormFieldValues] ntext NULL, [FormGridTemplate] ntext NULL, [FormSubject] ntext NULL, [FormSuccessUrl] ntext NULL, [FormSuccessUrlTarget] ntext NULL, [FoundationFilePath] ntext NULL, [ID1] ntext NULL, [ID2] ntext NULL, [IsDynamicallyLinked] bit NULL, [Name] ntext NULL, [Name1] ntext NULL, [Name2] ntext NULL, [ObjectID] ntext NULL, [OrderPosition] int NULL, [OriginalFileName] ntext NULL, [OutputFileName] ntext NULL, [PrecalculatedRelativeOutputPath] ntext NULL, [Settings] ntext NULL, [SourceFolderAbsolute] ntext NULL, [Type] int NULL, [UICategoryName] ntext NULL, [UniqueID] ntext NULL, [UniqueStoreID] ntext NULL, [Value] ntext NULL, [Value2] ntext NULL, [VisualContentCopyOutputFileName] ntext NULL, [VisualOutputFileNamePrefix] ntext NULL, [VisualWorkingCopyOutputFileName] ntext NULL, [WorkingCopyFileName] ntext NULL)",
            "CREATE TABLE [Attribute] ([ID] int IDENTITY(1,1) PRIMARY KEY, [ArticleID] int NULL, [Category] ntext NULL, [DynamicSettings] ntext NULL, [Entail] bit NULL, [Name] ntext NULL, [PageID] int NULL, [PageItemID] int NULL, [UIName] ntext NULL, [UniqueStoreID] ntext NULL, [Value] ntext NULL)",
            "CREATE TABLE [ArticleStyle] ([ID] int IDENTITY(1,1) PRIMARY KEY, [CategoryName] ntext NULL, [DefaultItemTemplateName] ntext NULL, [Description] ntext NULL, [DynamicSettings] ntext NULL, [FieldDefs] ntext NULL, [IncludePageItemInRssFeed] ntext NULL, [IsExplicitInlineEditingStyle] bit NULL, [IsUserSelectable] bit NULL, [Name] ntext NULL, [OrderPosition] int NULL, [PageItemMetaInfo] ntext NULL, [Type] int NULL, [UniqueStoreID] ntext NULL)",
            "CREATE TABLE [DatabaseStyle] ([ID] int IDENTITY(1,1) PRIMARY KEY, [CategoryName] ntext NULL, [DefaultItemTemplateName] ntext NULL, [Description] ntext NULL, [DynamicSettings] ntext NULL, [FieldDefs] ntext NULL, [IncludePageItemInRssFeed] ntext NULL, [IsExplicitInlineEditingStyle] bit NULL, [IsUserSelectable] bit NULL, [Name] ntext NULL, [OrderPosition] int NULL, [PageItemMetaInfo] ntext NULL, [Type] int NULL, [UniqueStoreID] ntext NULL)",
            "CREATE TABLE [Paragraph] ([ID] int IDENTITY(1,1) PRIMARY KEY, [AreaName] ntext NULL, [OrderPosition] int NULL, [PageID] int NULL, [UniqueStoreID] ntext NULL)",
            "CREATE TABLE [ParagraphColumn] ([ID] int IDENTITY(1,1) PRIMARY KEY, [AreaName] ntext NULL, [OrderPosition] int NULL, [PageID] int NULL, [ParagraphID] int NULL, [UniqueStoreID] ntext NULL)",
            "CREATE TABLE [AssetCategory] ([ID] int IDENTITY(1,1) PRIMARY KEY, [DynamicSettings] ntext NULL, [IsSelectable] bit NULL, [Name] ntext NULL, [ObjectID] ntext NULL, [ParentID] int NULL, [Type] int NULL, [UIName] ntext NULL, [UniqueStoreID] ntext NULL)",
            "CREATE TABLE [User] ([ID] int IDENTITY(1,1) PRIMARY KEY, [Active] bit NULL, [CategoryName] ntext NULL, [Description] ntext NULL, [DomainName] ntext NULL, [DynamicSettings] ntext NULL, [EMail] ntext NULL, [ImportConfigurationUniqueID] ntext NULL, [ImportSourceGuid] ntext NULL, [IsActiveDirectoryUser] bit NULL, [Name] ntext NULL, [Password] ntext NULL, [SamName] ntext NULL, [UniqueStoreID] ntext NULL)",
            "CREATE TABLE [UserGroup] ([ID] int IDENTITY(1,1) PRIMARY KEY, [Active] bit NULL, [CategoryName] ntext NULL, [Description] ntext NULL, [ImportConfigurationUniqueID] ntext NULL, [ImportSourceGuid] ntext NULL, [Name] ntext NULL, [Role] ntext NULL)",
            "CREATE TABLE [UserMemberShip] ([ID] int IDENTITY(1,1) PRIMARY KEY)",
            "CREATE TABLE [Permission] ([ID] int IDENTITY(1,1) PRIMARY KEY, [DynamicSettings] ntext NULL, [EditPage] ntext NULL, [EditPageItem] ntext NULL, [Entail] bit NULL, [P_AddSubPages] int NULL, [P_Audience] int NULL, [P_EditPage] int NULL, [P_EditPageItem] int NULL, [P_Read] int NULL, [PageID] int NULL, [UniqueStoreID] ntext NULL, [UserGroupID] int NULL, [UserID] int NULL, [UserMemberShip] ntext NULL)",
            "CREATE TABLE [Lock] ([ID] int IDENTITY(1,1) PRIMARY KEY, [Computer] ntext NULL, [ElementID] int NULL, [Type] int NULL)",
            "CREATE TABLE [PublishFileOperationJob] ([ID] int IDENTITY(1,1) PRIMARY KEY, [Date] datetime NULL, [DynamicSettings] ntext NULL, [IsPublishingAsset] bit NULL, [OriginalID] int NULL, [OriginalSubType] ntext NULL, [OriginalType] ntext NULL, [Path] ntext NULL, [ProjectFolderID] int NULL, [TemplateID] int NULL, [Type] int NULL, [UserReadableName] ntext NULL)",
            "CREATE TABLE [RenderFileOperationJob] ([ID] int IDENTITY(1,1) PRIMARY KEY, [Date] datetime NULL, [IsPublishingAsset] bit NULL, [OriginalID] int NULL, [OriginalSubType] ntext NULL, [OriginalType] ntext NULL, [OutputFlavor] ntext NULL, [Path1] ntext NULL, [Path2] ntext NULL, [ProjectFolderID] int NULL, [TemplateID] int NULL, [Type] int NULL, [UserReadableName] ntext NULL)",
            "CREATE TABLE [FileChange] ([ID] int IDENTITY(1,1) PRIMARY KEY, [FileDate] datetime NULL, [FilePath] ntext NULL, [RecordCreateDate] datetime NULL, [Unique] ntext NULL)",
            "CREATE TABLE [BackpackInfo] ([ID] int IDENTITY(1,1) PRIMARY KEY)",
            "CREATE TABLE [PageUrlRewriteInfo] ([ID] int IDENTITY(1,1) PRIMARY KEY, [PageID] int NULL, [UrlNew] ntext NULL, [UrlOld] ntext NULL, [WasLive] ntext NULL)",
            "CREATE VIEW [CalculatedPageView] AS SELECT * FROM [Page]",
            "CREATE TABLE [KeepAlive] ([ID] int IDENTITY(1,1) PRIMARY KEY, [Computer] ntext NULL, [LastDate] datetime NULL, [MainWindowHandle] int NULL, [User] ntext NULL)",
            "CREATE TABLE [PageIndexKeyword] ([ID] int IDENTITY(1,1) PRIMARY KEY, [IndexKeyword] ntext NULL, [PageID] int NULL)",
            "CREATE TABLE [PageKeyword] ([ID] int IDENTITY(1,1) PRIMARY KEY, [Keywords] ntext NULL, [PageID] int NULL)",
            "CREATE TABLE [PrecalculatedValue] ([ID] int IDENTITY(1,1) PRIMARY KEY, [Name] ntext NULL, [RefUniqueStoreID] int NULL, [Value] ntext NULL)",
            "CREATE TABLE [DependencyDirtyReason] ([ID] int IDENTITY(1,1) PRIMARY KEY)"
        };

        /// <summary>
        /// Sets a value of the project's settings table.
        /// </summary>
        public static void SetSetting(string folder, string name, string value)
        {
            using (DbConnection connection = new VistaDBConnection("Data Source=" + Path.Combine(folder, "web", "web.vdb4")))
            {
                connection.Open();
                run(connection, "INSERT INTO [Settings] ([Name], [Value]) VALUES ('" + name + "', @Value)", value);
            }
        }

        private static void run(DbConnection connection, string sql, string value = null)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                if (value != null)
                {
                    var parameter = command.CreateParameter();
                    parameter.ParameterName = "@Value";
                    parameter.Value = value;
                    command.Parameters.Add(parameter);
                }
                command.ExecuteNonQuery();
            }
        }
    }
}
