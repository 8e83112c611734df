/*
 * Turns the style category tree, stored as XML in one settings row, into a categories.json file.
 * Convert queries the row, sorts the root category nodes by their numeric orderPosition and hands
 * each node to processRow. processRow builds the node's settings object and a child category list
 * sorted the same way. The file is written as UTF-8 into the output folder and replaces any file
 * of that name.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;
using Newtonsoft.Json.Linq;
using NorvoFen.ToolsConverterRuntime.Tools;
using NorvoFen.WidgetConverterRuntime.DatabaseAccess;

namespace NorvoFen.WidgetConverterRuntime.WidgetConversion
{
    public sealed class StyleCategoriesToJsonConverter
    {
        public void Convert(IDatabaseReader databaseReader, string outputBaseFolderPath)
        {
            Log.Instance.Info("Starte mit Konvertierung von XML nach JSON.");

            // Only the first returned row is used below, while the count logged next covers all
            // matching rows.
            var queryResult = databaseReader.Execute("SELECT [Value] FROM [Settings] WHERE [Name] = 'RootStyleCategories'");

            Log.Instance.Info("{0} Artikelstil-Datensätze in Quelldatenbank gefunden.", queryResult.Rows.Count);

            var jObjectComplete = new JObject();
            var jArrayRoot = new JArray();

            var firstDataRow = queryResult.AsEnumerable().FirstOrDefault();

            // With no matching row the file is still written and holds an empty categories array.
            if (firstDataRow != null)
            {
                var xmlDocument = XmlHelper.CreateXmlDocumentFromString(firstDataRow.Field<string>("Value"));
                var rootCategoryNodes = xmlDocument.SelectNodes("/rootCategories/rootCategory");

                if (rootCategoryNodes != null)
                {
                    var sortedCollection = rootCategoryNodes.Cast<XmlNode>().ToList();
                    // Sorting is numeric, so positions "10", "2" and "1" give the order 1, 2, 10.
                    // List.Sort is not stable, so nodes with equal positions may come out in any
                    // order.
                    sortedCollection.Sort((x, y) => System.Convert.ToInt32(XmlHelper.ReadAttributeValue(x, "orderPosition")).CompareTo(System.Convert.ToInt32(XmlHelper.ReadAttributeValue(y, "orderPosition"))));

                    foreach (var node in sortedCollection)
                    {
                        jArrayRoot.Add(processRow(node));
                    }
                }
            }

            jObjectComplete.Add("categories", jArrayRoot);

            var json = JsonHelper.AsString(jObjectComplete);

            System.IO.File.WriteAllText(System.IO.Path.Combine(outputBaseFolderPath, "categories.json"), json, Encoding.UTF8);
        }

        /// <summary>
        /// Builds one root entry: a settings object from the root's attributes, with the three
        /// flags parsed by Convert.ToBoolean, plus the sorted child list.
        /// </summary>
        private static JObject processRow(XmlNode rootNode)
        {
            var rootJObject = new JObject();

            var settingsJObject = new JObject
            {
                new JProperty("uiName", XmlHelper.ReadAttributeValue(rootNode, "uiName")),
                new JProperty("internalName", XmlHelper.ReadAttributeValue(rootNode, "internalName")),
                new JProperty("isMruCategory", System.Convert.ToBoolean(XmlHelper.ReadAttributeValue(rootNode, "isMruCategory"))),
                new JProperty("isSelectable", System.Convert.ToBoolean(XmlHelper.ReadAttributeValue(rootNode, "isSelectable"))),
                new JProperty("isDefaultCategory", System.Convert.ToBoolean(XmlHelper.ReadAttributeValue(rootNode, "isDefaultCategory"))),
            };
            rootJObject.Add("settings", settingsJObject);

            var jArray = new JArray();

            // The path is relative to this root, so only this root's own childCategory nodes are
            // taken, not those of other roots.
            var childCategoryNodes = rootNode.SelectNodes("childCategories/childCategory");

            if (childCategoryNodes != null)
            {
                var sortedCollection = childCategoryNodes.Cast<XmlNode>().ToList();
                sortedCollection.Sort((x, y) => System.Convert.ToInt32(XmlHelper.ReadAttributeValue(x, "orderPosition")).CompareTo(System.Convert.ToInt32(XmlHelper.ReadAttributeValue(y, "orderPosition"))));

                foreach (var node in sortedCollection)
                {
                    var jObject = new JObject
                    {
                            new JProperty("uiName", XmlHelper.ReadAttributeValue(node, "uiName")),
                            new JProperty("internalName", XmlHelper.ReadAttributeValue(node, "internalName")),
                            new JProperty("isDefaultChildCategory", System.Convert.ToBoolean(XmlHelper.ReadAttributeValue(node, "isDefaultChildCategory"))),
                    };

                    jArray.Add(jObject);
                }
            }

            // A root without children gets no categories key at all rather than an empty array, so
            // readers of the JSON must treat that key as optional.
            if (jArray.Count > 0)
            {
                rootJObject.Add("categories", jArray);
            }

            return rootJObject;
        }
    }
}
