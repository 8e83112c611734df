using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using NorvoFen.TemplateConverterRuntime.TemplateConversion;
using Xunit;

namespace NorvoFen.Tests.TemplateConversion
{
    // One conversion of the small legacy template folder Data/Blue into a layout folder, as 014 runs it.
    public sealed class ConvertedBlueLayout : IDisposable
    {
        public ConvertedBlueLayout()
        {
            var dataFolderPath = VariantConversionTests.DataFolderPath;
            LayoutFolderPath = VariantConversionTests.NewTempFolderPath();
            new TemplateConverter(Path.Combine(dataFolderPath, "LegacyPackaging"), Path.Combine(dataFolderPath, "Packaging"))
                .Convert(Path.Combine(dataFolderPath, "Blue"), LayoutFolderPath);
        }

        public string LayoutFolderPath { get; }

        public string Read(params string[] relativePath) => File.ReadAllText(Path.Combine(new[] { LayoutFolderPath }.Concat(relativePath).ToArray()));

        public void Dispose() => Directory.Delete(LayoutFolderPath, true);
    }

    public class TemplateConverterTests : IClassFixture<ConvertedBlueLayout>
    {
        private readonly ConvertedBlueLayout _layout;

        public TemplateConverterTests(ConvertedBlueLayout layout)
        {
            _layout = layout;
        }

        [Fact]
        public void ConfigurationXmlBecomesLayoutAndVariantsJson()
        {
            var settings = JObject.Parse(_layout.Read("layout.json"))["settings"];
            Assert.Equal(new[] { "name", "columns" }, ((JObject)settings).Properties().Select(p => p.Name));
            Assert.Equal(3, (int)settings["columns"]);

            var variants = JObject.Parse(_layout.Read("variants", "variants.json"));
            Assert.True((bool)variants["settings"]["hasSimpleMode"]);
            Assert.Equal("Arial", (string)variants["fonts"][0]);
            var items = variants["categories"][0]["groups"][0]["items"];
            Assert.Equal("Kopffarbe", (string)items[0]["name"]);
            Assert.Equal(new JObject(new JProperty("linkToUniqueID", "headColor"), new JProperty("formula", "lighten(10%)")), items[2]);
            Assert.Equal(1200, (int)items[3]["listEntries"][1]["Breit"]);
        }

        [Fact]
        public void ZptplMenuBecomesNavigationPartials()
        {
            var page = _layout.Read("templates", "index.html");
            Assert.Contains("<$= system.partial(\"mainmenu.html\") $>", page);
            Assert.DoesNotContain("zp:grid", page);
            Assert.Contains("<title><$= page.title $></title>", page);
            Assert.Contains("<$= system.partial(\"area.html\", \"Standard\", 4) $>", page);

            // The grid template gives the frame; active and open share one item template.
            var grid = _layout.Read("templates", "partials", "mainmenu.html");
            Assert.Contains("<ul class=\"menu\">", grid);
            Assert.Contains("if ( !isNull(p) && p.level!=1 ) { return; }", grid);
            Assert.Contains("<$= system.partial(\"item-menuitemactive.html\", p.id, 1) $>", grid);
            Assert.Contains("<$= system.partial(\"item-menuitem.html\", p.id, 1) $>", grid);

            var item = _layout.Read("templates", "partials", "item-menuitem.html");
            Assert.Contains("<li><a href=\"<$= p.url $>\"><$= p.name $></a></li>", item);
            Assert.True(File.Exists(Path.Combine(_layout.LayoutFolderPath, "blue.zptpl")));
        }

        [Fact]
        public void ArticleItemTemplatesBecomeWidgetFiles()
        {
            Assert.Equal("<div class=\"text\"><$= system.partial(\"area.html\", \"News\", 1) $></div>", _layout.Read("widgets", "text", "standard.html"));

            // The packaged widget.json is copied, without the item template that no file stands for.
            var widget = JObject.Parse(_layout.Read("widgets", "text", "widget.json"));
            Assert.Equal(new[] { "standard.html" }, ((JArray)widget["itemTemplates"]).Select(t => (string)t["fileName"]));
        }

        [Fact]
        public void MediaFilesBecomeBundledLayoutAssets()
        {
            Assert.Equal("h1 { color: #336699; }\n", _layout.Read("assets", "css", "style.css"));
            Assert.True(File.Exists(Path.Combine(_layout.LayoutFolderPath, "assets", "js", "site.js")));

            // Each bundle call stands where the first reference of its kind was; other links stay.
            var page = _layout.Read("templates", "index.html");
            Assert.Single(page.Split(new[] { "<$= project.bundleCss() $>" }, StringSplitOptions.None).Skip(1));
            Assert.Contains("<$= project.bundleJs() $>", page);
            Assert.DoesNotContain("_media", page);
            Assert.Contains("http://fonts.example/font.css", page);
            // A link tag that is not self-closing is kept and does not hide the stylesheet after it.
            Assert.Contains("<link rel=\"icon\" href=\"favicon.ico\">", page);

            var assets = (JArray)JObject.Parse(_layout.Read("layout.json"))["assets"];
            Assert.Equal(new[] { "/css/style.css", "/css/print.css", "/js/site.js" }, assets.Select(a => (string)a["fileName"]));
            Assert.Equal(new[] { 50, 51, 100 }, assets.Select(a => (int)a["order"]));
            Assert.Equal("print", (string)assets[1]["media"]);
            Assert.Null(assets[0]["media"]);
        }

        [Fact]
        public void ConvertingIntoAFolderWithALayoutJsonIsRefused()
        {
            var converter = new TemplateConverter(null, null);
            var source = Path.Combine(VariantConversionTests.DataFolderPath, "Blue");

            Assert.Throws<Exception>(() => converter.Convert(source, _layout.LayoutFolderPath));
        }
    }
}
