/*
 * Reads every row of the Attribute table and writes them together to one attributes.json in the
 * output base folder. Each row becomes an object with name, category, value and an entail flag.
 * Nothing is deleted first; the single file is simply overwritten.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using NorvoFen.ToolsConverterRuntime.Tools;
using ZetaShortPaths;
using NorvoFen.WidgetConverterRuntime.DatabaseAccess;

namespace NorvoFen.WidgetConverterRuntime.WidgetConversion
{
    public class AttributesToJsonConverter
    {
        public void Convert(IDatabaseReader databaseReader, string outputBaseFolderPath)
        {
            Log.Instance.Info("Starte mit Konvertierung von Attributen nach JSON.");
            var sourceTable = databaseReader.Execute("SELECT * FROM [Attribute]");
            Log.Instance.Info("{0} Attribut-Datensätze in Quelldatenbank gefunden.", sourceTable.Rows.Count);

            var fileContent = new JObject();
            var attributesArray = new JArray();
            int i = 0;
            foreach (var row in sourceTable.AsEnumerable())
            {
                Log.Instance.Info("{0}/{1} - Verarbeite Datensatz.", ++i, sourceTable.Rows.Count);
                var fieldNode = processRow(row);
                attributesArray.Add(fieldNode);
            }
            fileContent.Add("attributes", attributesArray);
            //
            var jsonString = JsonHelper.AsString(fileContent);
            var fullPath = Path.Combine(outputBaseFolderPath, "attributes.json");
            // Creates the base folder if it is missing, so this step also works when no earlier
            // step has created it.
            Directory.CreateDirectory(outputBaseFolderPath);
            File.WriteAllText(fullPath, jsonString, Encoding.UTF8);
        }

        static JObject processRow(DataRow row)
        {
            // Database nulls become JSON nulls, and entail is true for every attribute whatever
            // the row holds.
            return new JObject(new JProperty("name", row.Field<string>("Name")),
                new JProperty("category", row.Field<string>("Category")),
                new JProperty("value", row.Field<string>("Value")),
                new JProperty("entail", true));
        }
    }
}
