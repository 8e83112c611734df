using System.Collections.Generic;
using NorvoFen.CommonInterfaces;
using Xunit;

namespace NorvoFen.Tests.CommonInterfaces
{
    public class DictionaryTests
    {
        [Fact]
        public void MacroTableReadsKeysIgnoringCaseAndComputesDynamicKeysOnlyWhenRead()
        {
            // As the page macros fill and read their table.
            var macros = new StringStringDictionary();
            macros["name"] = "Home";
            var lookups = 0;
            macros.SetDynamicKeyLookup("url_absolute", delegate
            {
                lookups++;
                return "https://example.org/index.html";
            });

            Assert.Equal(0, lookups);
            Assert.Equal("Home", macros["NAME"]);
            Assert.Equal("https://example.org/index.html", macros["URL_Absolute"]);
            Assert.Equal(1, lookups);
            Assert.Null(macros["title"]);
            Assert.Equal("*", macros.GetValueOrDefault("valid-articlestyle", "*"));
        }

        [Fact]
        public void ElementValuesIgnoreCaseAndCopiesStayApart()
        {
            // As articles, pages and containers keep, copy and merge their values.
            StringObjectDictionary values = [];
            values["Width"] = 100;
            values["css"] = "c3b1478f";

            Assert.Equal(100, values["WIDTH"]);
            Assert.Null(values["height"]);
            Assert.True(values.ContainsValue("c3b1478f"));

            // Merging keeps the existing value of a key.
            Assert.False(values.TryAdd("width", 5));
            Assert.True(values.TryAdd("height", 50));
            Assert.Equal(100, values["Width"]);

            var copy = new StringObjectDictionary(values);
            var clone = (StringObjectDictionary)values.Clone();
            copy["width"] = 1;
            clone.Remove("HEIGHT");
            Assert.Equal(100, values["width"]);
            Assert.Equal(50, values["height"]);
            Assert.Equal(1, copy["WIDTH"]);

            var keys = new List<string>();
            foreach (KeyValuePair<string, object> pair in values)
            {
                keys.Add(pair.Key);
            }
            Assert.Equal(new[] { "Width", "css", "height" }, keys);
        }
    }
}
