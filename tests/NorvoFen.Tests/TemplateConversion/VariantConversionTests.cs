using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using NorvoFen.TemplateConverterRuntime.TemplateConversion.VariantConversion;
using Xunit;

namespace NorvoFen.Tests.TemplateConversion
{
    public class VariantConversionTests
    {
        internal static string DataFolderPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TemplateConversion", "Data");

        private static string BlueFolderPath => Path.Combine(DataFolderPath, "Blue");

        private static string ConfigurationXmlFilePath => Path.Combine(BlueFolderPath, "meta", "configuration.xml");

        internal static string NewTempFolderPath() => Path.Combine(Path.GetTempPath(), "nf-tc-" + Guid.NewGuid().ToString("N"));

        private static JObject ValueOf(JObject values, string uniqueId) =>
            (JObject)((JArray)values["values"]).Single(v => (string)v["uniqueID"] == uniqueId);

        [Fact]
        public void OneVariantFileBecomesValuesJsonWithDefaultsAndAssets()
        {
            var output = NewTempFolderPath();

            Assert.True(VariantsConverter.ConvertOneFile(Path.Combine(BlueFolderPath, "variants", "Dark.xml"), output, ConfigurationXmlFilePath));

            var values = JObject.Parse(File.ReadAllText(Path.Combine(output, "Dark", "values.json")));
            Assert.Equal("#112233", (string)values["settings"]["guiColor"]);
            // The variant's own value wins over the configuration's default, and keeps its flag.
            Assert.Equal("#000000", (string)ValueOf(values, "headColor")["value"]);
            Assert.True((bool)ValueOf(values, "headColor")["manuallyModified"]);
            Assert.Equal("../assets/bg.png", (string)ValueOf(values, "background")["value"]);
            // Defaults of the configuration fill in what the variant lacks.
            Assert.Equal("#eeeeee", (string)ValueOf(values, "footColor")["value"]);
            Assert.Equal(960, (int)ValueOf(values, "width")["value"]);
            Assert.Null(ValueOf(values, "footColor")["manuallyModified"]);
            // A default pointing at the layout's media is copied into the variant's assets.
            Assert.Equal("../assets/css/style.css", (string)ValueOf(values, "extraCss")["value"]);
            Assert.Equal("h1 { color: #336699; }\n", File.ReadAllText(Path.Combine(output, "Dark", "assets", "css", "style.css")));
            // The snapshot file is decoded into the variant's assets, below _media's own path.
            Assert.Equal("assets/*", (string)values["assets"][0]["fileName"]);
            Assert.Equal("body { background: url(../_media/bg.png); }", File.ReadAllText(Path.Combine(output, "Dark", "assets", "css", "dark.css")));

            Directory.Delete(output, true);
        }

        [Fact]
        public void FullFolderConvertsEveryVariantAndTheMergerAddsOnlyMissingValues()
        {
            var output = NewTempFolderPath();

            VariantsConverter.ConvertFullFolder(Path.Combine(BlueFolderPath, "variants"), output, null);

            var darkValuesFilePath = Path.Combine(output, "Dark", "values.json");
            var lightValuesFilePath = Path.Combine(output, "Light", "values.json");
            var light = JObject.Parse(File.ReadAllText(lightValuesFilePath));
            Assert.Equal(new[] { "headColor", "shadow" }, ((JArray)light["values"]).Select(v => (string)v["uniqueID"]));
            // Without a snapshot file, no assets are included.
            Assert.Empty((JArray)light["assets"]);

            new VariantsMerger().MergeVariantValues(lightValuesFilePath, darkValuesFilePath);

            var dark = JObject.Parse(File.ReadAllText(darkValuesFilePath));
            Assert.Equal(new[] { "headColor", "background", "shadow" }, ((JArray)dark["values"]).Select(v => (string)v["uniqueID"]));
            Assert.Equal("#000000", (string)ValueOf(dark, "headColor")["value"]);
            Assert.True((bool)ValueOf(dark, "shadow")["value"]);
            Assert.True((bool)ValueOf(dark, "shadow")["manuallyModified"]);

            Directory.Delete(output, true);
        }
    }
}
