using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using NorvoFen.Tests.TemplateConversion;
using NorvoFen.WidgetConverterRuntime.DatabaseAccess;
using NorvoFen.WidgetConverterRuntime.WidgetConversion;
using VistaDB.Provider;
using Xunit;

namespace NorvoFen.Tests.WidgetConversion
{
    public class HighLevelWidgetsConverterTests
    {
        private const string FieldDefs =
            "<styles requiredFeature=\"17\">" +
            "<style position=\"2\" name=\"text\" fieldType=\"simplehtmlwysiwygeditor\" isRequired=\"true\" />" +
            "<style position=\"1\" id=\"9\" name=\"headline\" fieldType=\"textboxsingleline\" hideLabel=\"true\">" +
            "<values><value>a|b</value><value>plain</value></values></style></styles>";

        private const string DynamicSettings =
            "<settings><add name=\"UIName\">Fliesstext</add><add name=\"AllowedAreaNames\">Standard;News</add>" +
            "<add name=\"RootCategoryInternalName\">content</add><add name=\"CanEntail\">True</add>" +
            "<add name=\"HideMainLabel\">true</add><add name=\"DialogWidthType\">1</add><add name=\"DialogWidthValue\">80</add>" +
            "<add name=\"RawDefaults\">opts:=a#b::c</add><add name=\"largeImage\">iVBORw==</add></settings>";

        private const string RootStyleCategories =
            "<rootCategories>" +
            "<rootCategory orderPosition=\"2\" uiName=\"Extras\" internalName=\"extras\" isMruCategory=\"false\" isSelectable=\"true\" isDefaultCategory=\"false\" />" +
            "<rootCategory orderPosition=\"1\" uiName=\"Inhalt\" internalName=\"content\" isMruCategory=\"false\" isSelectable=\"true\" isDefaultCategory=\"true\">" +
            "<childCategories><childCategory orderPosition=\"1\" uiName=\"Text\" internalName=\"text\" isDefaultChildCategory=\"true\" /></childCategories>" +
            "</rootCategory></rootCategories>";

        // A web database of the VistaDB stand-in with the tables and columns that 012's SQL reads.
        private static string CreateWebDatabase(string folderPath)
        {
            var databaseFilePath = Path.Combine(folderPath, "web.vdb4");
            File.WriteAllBytes(databaseFilePath, new byte[0]);
            using (var connection = new VistaDBConnection(new VistaDBConnectionStringBuilder { DataSource = databaseFilePath }.ConnectionString))
            {
                connection.Open();
                foreach (var sql in new[]
                {
                    "CREATE TABLE [ArticleStyle] ([ID] int IDENTITY (1,1) NOT NULL, [Name] nvarchar(200) NOT NULL, [CategoryName] nvarchar(200) NULL, " +
                    "[IsExplicitInlineEditingStyle] bit NULL, [IncludePageItemInRssFeed] bit NULL, [DefaultItemTemplateName] nvarchar(200) NULL, " +
                    "[PageItemMetaInfo] nvarchar(200) NULL, [FieldDefs] ntext NULL, [DynamicSettings] ntext NULL)",
                    "CREATE TABLE [Attribute] ([Name] nvarchar(200) NOT NULL, [Category] nvarchar(200) NULL, [Value] ntext NULL)",
                    "CREATE TABLE [Settings] ([Name] nvarchar(200) NOT NULL, [Value] ntext NULL)"
                })
                {
                    new VistaDBCommand(sql, connection).ExecuteNonQuery();
                }

                insert(connection, "INSERT INTO [ArticleStyle] ([Name], [CategoryName], [IsExplicitInlineEditingStyle], [IncludePageItemInRssFeed], " +
                                   "[DefaultItemTemplateName], [PageItemMetaInfo], [FieldDefs], [DynamicSettings]) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                    "Text", "text", false, true, "Standard", "form", FieldDefs, DynamicSettings);
                insert(connection, "INSERT INTO [Attribute] ([Name], [Category], [Value]) VALUES (@p0, @p1, @p2)", "color", "Design", "#fff");
                insert(connection, "INSERT INTO [Settings] ([Name], [Value]) VALUES (@p0, @p1)", "RootStyleCategories", RootStyleCategories);
            }
            return databaseFilePath;
        }

        private static void insert(VistaDBConnection connection, string sql, params object[] values)
        {
            var command = new VistaDBCommand(sql, connection);
            for (var i = 0; i < values.Length; i++)
            {
                command.Parameters.Add(new VistaDBParameter("@p" + i, values[i]));
            }
            command.ExecuteNonQuery();
        }

        [Fact]
        public void ArticleStylesOfAWebDatabaseBecomeWidgetFolders()
        {
            var folderPath = VariantConversionTests.NewTempFolderPath();
            Directory.CreateDirectory(folderPath);
            var webDatabase = CreateWebDatabase(folderPath);
            var output = Path.Combine(folderPath, "widgets");
            var zptplFilePath = Path.Combine(VariantConversionTests.DataFolderPath, "Blue", "blue.zptpl");

            HighLevelWidgetsConverter.Convert(webDatabase, zptplFilePath, output);

            var widget = JObject.Parse(File.ReadAllText(Path.Combine(output, "text", "widget.json")));
            var settings = widget["settings"];
            Assert.Equal("Fliesstext", (string)settings["uiName"]);
            Assert.True((bool)settings["includeInRssFeed"]);
            Assert.Equal(new[] { "Standard", "News" }, settings["allowedAreas"].Select(a => (string)a));
            Assert.True((bool)settings["canEntail"]);
            Assert.False((bool)settings["showHeadlineLabel"]);
            Assert.Equal("Percentage", (string)settings["dialogWidthType"]);
            Assert.Equal(JToken.Parse("{\"opts\":[\"a\",{\"b\":\"c\"}]}"), settings["defaults"]);
            Assert.Equal("HasDatabaseStyles", (string)settings["requiredFeature"]);

            // Fields follow their position; old names and field types are mapped to the new ones.
            var fields = (JArray)widget["fields"];
            Assert.Equal(JToken.Parse("{\"name\":\"headline\",\"type\":\"text-singleline\",\"showLabel\":false,\"values\":[{\"a\":\"b\"},\"plain\"]}"), fields[0]);
            Assert.Equal(JToken.Parse("{\"name\":\"text\",\"type\":\"html-wysiwyg-editor\",\"required\":true}"), fields[1]);

            // The item templates of the style come from the template's definition file.
            Assert.Equal("standard.html", (string)widget["itemTemplates"].Single()["fileName"]);
            Assert.Equal("<div class=\"text\"><$= system.partial(\"area.html\", \"News\", 1) $></div>", File.ReadAllText(Path.Combine(output, "text", "standard.html")));
            Assert.Equal(Convert.FromBase64String("iVBORw=="), File.ReadAllBytes(Path.Combine(output, "text", "widget.png")));

            var attributes = JObject.Parse(File.ReadAllText(Path.Combine(output, "attributes.json")));
            Assert.Equal(JToken.Parse("[{\"name\":\"color\",\"category\":\"Design\",\"value\":\"#fff\",\"entail\":true}]"), attributes["attributes"]);

            var categories = (JArray)JObject.Parse(File.ReadAllText(Path.Combine(output, "categories.json")))["categories"];
            Assert.Equal(new[] { "content", "extras" }, categories.Select(c => (string)c["settings"]["internalName"]));
            Assert.Equal("text", (string)categories[0]["categories"][0]["internalName"]);
            Assert.Null(categories[1]["categories"]);

            Directory.Delete(folderPath, true);
        }

        [Fact]
        public void AnExistingFileOfAnotherKindIsNotTakenForADatabase()
        {
            var zptplFilePath = Path.Combine(VariantConversionTests.DataFolderPath, "Blue", "blue.zptpl");

            var exception = Assert.Throws<Exception>(() => DatabaseReaderFactory.CreateFromFilePathOrConnectionString(zptplFilePath));
            Assert.Contains("wird nicht unterstützt", exception.Message);
        }
    }
}
