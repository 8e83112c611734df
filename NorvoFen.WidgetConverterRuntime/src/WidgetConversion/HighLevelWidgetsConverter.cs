/*
 * Runs three conversions in sequence against one database reader, all under the same output
 * folder. Article styles go into per-style folders, attributes into attributes.json, and then the
 * style categories are converted. The first argument is a file path or a connection string, and
 * the template database is used only by the article style step.
 */
using System;
using System.Text;
using NorvoFen.ToolsConverterRuntime.Tools;
using NorvoFen.WidgetConverterRuntime.DatabaseAccess;

namespace NorvoFen.WidgetConverterRuntime.WidgetConversion
{
    public static class HighLevelWidgetsConverter
    {
        public static void Convert(string webDatabase, string templateDataBase, string outputFolderPath)
        {
            var databaseReader = DatabaseReaderFactory.CreateFromFilePathOrConnectionString(webDatabase);
            var xToJConverter = new ArticleStyleXmlToJsonConverter();
            xToJConverter.Convert(databaseReader, outputFolderPath, templateDataBase);
            var aToJConverter = new AttributesToJsonConverter();
            aToJConverter.Convert(databaseReader, outputFolderPath);
            var sToJConverter = new StyleCategoriesToJsonConverter();
            sToJConverter.Convert(databaseReader, outputFolderPath);
        }
    }
}
