/*
 * Drives the article style conversion, turning each row of the ArticleStyle table into a folder
 * named after the style. The folder holds widget.json, an optional widget.png and one file per
 * matching item template. processRow parses the row's XML columns and gets the JSON and image from
 * ArticleStyleJsonCreator. It then recreates the folder and lets processItemTemplates write the
 * templates, adding their file names under itemTemplates before the JSON is saved. Rows are
 * processed one after another, and an exception ends the whole run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Newtonsoft.Json.Linq;
using NorvoFen.ToolsConverterRuntime.Tools;
using NorvoFen.TemplateConverterRuntime.TemplateConversion;
using ZetaShortPaths;
using NorvoFen.WidgetConverterRuntime.DatabaseAccess;

namespace NorvoFen.WidgetConverterRuntime.WidgetConversion
{
    public class ArticleStyleXmlToJsonConverter
    {
        public void Convert(IDatabaseReader databaseReader, string outputBaseFolderPath, string templateDatabaseFilePath)
        {
            Log.Instance.Info("Starte mit Konvertierung von XML nach JSON.");
            var sourceTable = databaseReader.Execute("SELECT * FROM [ArticleStyle]");
            Log.Instance.Info("{0} Artikelstil-Datensätze in Quelldatenbank gefunden.", sourceTable.Rows.Count);
            int i = 0;
            foreach (var row in sourceTable.AsEnumerable())
            {
                // The counter is incremented before logging, so the log reads 1/N through N/N.
                Log.Instance.Info("{0}/{1} - Verarbeite Datensatz.", ++i, sourceTable.Rows.Count);
                processRow(row, outputBaseFolderPath, templateDatabaseFilePath);
            }
        }

        static void processRow(DataRow row, string outputBaseFolderPath, string templateDatabaseFilePath)
        {
            // attributes:
            var fieldDefs = XmlHelper.CreateXmlDocumentFromString(row.Field<string>("FieldDefs"));
            var dynSettings = XmlHelper.CreateXmlDocumentFromString(row.Field<string>("DynamicSettings"));
            var name = row.Field<string>("Name");
            //
            byte[] largeImage;
            var fileContent = ArticleStyleJsonCreator.CreateJson(row, fieldDefs, dynSettings, out largeImage, name);
            //
            var folderPath = Path.Combine(outputBaseFolderPath, PathHelper.MakeValidFolderName(name));
            // The folder is deleted and recreated so that files from an earlier run do not linger.
            // Two styles whose names reduce to the same folder name share one folder, and the
            // later row wins.
            if (Directory.Exists(folderPath))
                Directory.Delete(folderPath, recursive: true);
            Directory.CreateDirectory(folderPath);
            Log.Instance.Info("Erstelle Ordner '{0}'.", folderPath);
            //
            var itemTemplateItems = new JArray();
            // Must run after the folder exists, since the templates are written into it.
            foreach (var item in processItemTemplates(name, folderPath, templateDatabaseFilePath))
            {
                itemTemplateItems.Add(new JObject(new JProperty("fileName", item)));
            }
            fileContent.Add(new JProperty("itemTemplates", itemTemplateItems));
            //
            var jsonString = JsonHelper.AsString(fileContent);
            File.WriteAllText(Path.Combine(folderPath, "widget.json"), jsonString, Encoding.UTF8);
            if (largeImage != null && largeImage.Length > 0)
                File.WriteAllBytes(Path.Combine(folderPath, "widget.png"), largeImage);
        }

        static string[] processItemTemplates(string articleStyleName, string baseFolderPath, string templateDatabaseFilePath)
        {
            // attributes:
            var result = new List<string>();
            // The whole template database file is read and parsed on every call, so once per
            // article style.
            var templateDatabaseContent = XmlHelper.CreateXmlDocumentFromString(File.ReadAllText(templateDatabaseFilePath));

            // Selects item elements whose articlestyle attribute equals the style name, ignoring
            // ASCII case.
            var nodeSet = templateDatabaseContent.SelectNodes("/template/items/item[translate(@articlestyle, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')=" + toXPathLiteral(articleStyleName.ToLowerInvariant()) + "]");
            if (nodeSet != null)
            {
                foreach (XmlNode n in nodeSet)
                {
                    // The extension is normalised to a single leading dot: a missing one gives
                    // ".html", "htm" gives ".htm", and ".aspx" stays ".aspx".
                    string fileExtension = (XmlHelper.ReadAttributeValue(n, "requiredPageFileType") ?? string.Empty);
                    if (string.IsNullOrEmpty(fileExtension))
                        fileExtension = ".html";
                    fileExtension = "." + fileExtension.Trim('.');

                    string fileName = PathHelper.MakeValidFileName(XmlHelper.ReadAttributeValue(n, "name"));
                    // The template body is the text of the first child node of the item's first
                    // child node. It is then converted by SyntaxConverter in mixed-content mode,
                    // and an item without children throws here.
                    string itemContent = n.ChildNodes[0].ChildNodes[0].InnerText;

                    itemContent = SyntaxConverter.Convert(itemContent, SyntaxConverterContext.MixedContent);
                    var path = Path.Combine(baseFolderPath, fileName + fileExtension);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllText(path, itemContent);
                    // Only the bare file name is recorded, relative to the style folder. Items
                    // with the same name and extension overwrite each other on disk but are listed
                    // twice.
                    result.Add(Path.GetFileName(path));
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Builds an XPath string literal for any text, since XPath 1.0 has no escape character. It
        /// uses single quotes, or double quotes when the text holds a single quote, or concat when
        /// it holds both. Example: a'b"c gives concat('a', "'", 'b"c').
        /// </summary>
        static string toXPathLiteral(string value)
        {
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "', \"'\", '") + "')";
        }
    }
}
