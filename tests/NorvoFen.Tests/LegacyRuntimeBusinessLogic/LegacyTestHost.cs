using System;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Windows.Forms;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Moving;
using Ralvenor.VoyagerLibrary.Data.Sql;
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
        /// (web\web.vdb4) holding the settings table; without the home page, the project folder is empty.
        /// </summary>
        public static string MakeProject(string folder, int databaseVersion, bool withHomePage = true)
        {
            Directory.CreateDirectory(Path.Combine(folder, "web", "media", "images"));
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
            var templateLinks = "<settings><link symbolicname=\"Main\" templatefolder=\"..\" primary=\"true\" /></settings>";

            var file = Path.Combine(folder, "web", "web.vdb4");
            File.WriteAllBytes(file, new byte[0]);
            using (DbConnection connection = new VistaDBConnection("Data Source=" + file))
            {
                connection.Open();
                // The project's own schema, as the project mover creates a VistaDB database.
                var schema = new VistaDBMoveConfiguration();
                foreach (var sql in AdoNetSqlQuerier.SplitSqlStatementsOnGO(schema.Sql1Tables + "\nGO\n" + schema.Sql2Views)) run(connection, sql);
                run(connection, "INSERT INTO [Settings] ([Name], [Value]) VALUES ('DatabaseVersion', @Value)", databaseVersion.ToString());
                run(connection, "INSERT INTO [Settings] ([Name], [Value]) VALUES ('WebSettingsXml', @Value)", "<settings><general RssGenerationOption=\"DoNotGenerateRssFeed\" /></settings>");
                run(connection, "INSERT INTO [Settings] ([Name], [Value]) VALUES ('templateLinkSettings', @Value)", templateLinks);
                // The article styles: text and the page header; the project folder, one page in it and one
                // text article in a paragraph of the page's area.
                run(connection, "INSERT INTO [ArticleStyle] ([Name], [PageItemMetaInfo], [Type], [IsUserSelectable], [FieldDefs]) VALUES ('Text', 'Unknown', 0, 1, @Value)", "<styles><style id=\"1\" name=\"Text\" type=\"text-multiline\" position=\"1\" /></styles>");
                run(connection, "INSERT INTO [ArticleStyle] ([Name], [PageItemMetaInfo], [Type], [IsUserSelectable], [FieldDefs]) VALUES ('Header', 'SlidingPageHeader', 0, 0, '<styles />')");
                run(connection, "INSERT INTO [Page] ([Type], [Name], [ObjectID], [Folder], [Active], [Visible], [Position]) VALUES (1, 'Web', 'web', '/', 1, 1, 0)");
                // The root category of file assets (the media files folder).
                run(connection, "INSERT INTO [AssetCategory] ([ParentID], [Name], [Type], [IsSelectable]) VALUES (0, 'Files', 0, 1)");
                if (!withHomePage) return folder;
                run(connection, "INSERT INTO [Page] ([Type], [ProjectFolderID], [ParentPageID], [ParentPageIDs], [Name], [Title], [FileName], [FileType], [Folder], [Active], [Visible], [Position]) VALUES (0, 1, 1, '', 'Home', 'Home', 'index', '.html', '', 1, 1, 0)");
                run(connection, "INSERT INTO [Paragraph] ([PageID], [AreaName], [OrderPosition]) VALUES (2, 'Standard', 0)");
                run(connection, "INSERT INTO [ParagraphColumn] ([PageID], [ParagraphID], [AreaName], [OrderPosition]) VALUES (2, 1, 'Standard', 0)");
                run(connection, "INSERT INTO [PageItem] ([Type], [PageID], [ParagraphID], [ParagraphColumnID], [Name], [Style], [ItemTemplate], [Area], [Active], [Position], [RssFlag], [FieldValues]) VALUES (0, 2, 1, 1, 'Hello', 'Text', 'Standard', 'Standard', 1, 0, 0, @Value)", "<fields><field name=\"Text\">Hello legacy world.</field></fields>");
            }
            return folder;
        }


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
