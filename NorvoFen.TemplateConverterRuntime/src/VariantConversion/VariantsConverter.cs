/*
 * Drives variant conversion from files on disk: ConvertOneFile handles one XML file and
 * ConvertFullFolder every *.xml file in a folder, and both give each variant a fresh output folder
 * named after the source file's base name. doConvertVariant copies an optional preview image, then
 * hands the parsed XML to OneVariantXmlConverter.Convert without an extra assets folder, copy
 * filter or settings. All variants of one call share the same configuration XML path.
 */
using System;
using System.Text;
using System.IO;
using NorvoFen.ToolsConverterRuntime.Tools;

namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.VariantConversion
{
    public static class VariantsConverter
    {
        /// <summary>
        /// Konvertiert eine einzelne Variantendatei (xml) als Variante nach ProducerLight.
        /// </summary>
        /// <param name="configurationXmlFilePath">xml.config für Variable in der Variante.</param>
        /// <param name="additionalRewriter">Optional. Weiterer rewriter, der noch weitere Attribute ersetzt.</param>
        public static bool ConvertOneFile(string variantSourceFilePath, string variantsOutputFolderPath, string configurationXmlFilePath, Func<Object, Object> additionalRewriter = null)
        {
            Log.Instance.Info("Beginne mit Varianten-Konvertierung. Quelldatei '{0}', Zielordner '{1}'.", variantSourceFilePath, variantsOutputFolderPath);
            if (File.Exists(variantSourceFilePath))
            {
                Directory.CreateDirectory(variantsOutputFolderPath);

                // Example: source C:\in\red.xml with output C:\out gives C:\out\red; an existing
                // folder of that name is deleted with its content first.
                String variantFolderName = Path.Combine(variantsOutputFolderPath, Path.GetFileNameWithoutExtension(variantSourceFilePath));
                if (Directory.Exists(variantFolderName))
                {
                    Directory.Delete(variantFolderName, true);
                }
                Directory.CreateDirectory(variantFolderName);

                // Returns the converter's result directly, so the end log entry below is written
                // only when the source file is missing.
                return doConvertVariant(variantSourceFilePath, variantFolderName, configurationXmlFilePath, additionalRewriter);
            }
            else
            {
                Log.Instance.Info("Quelldatei existiert nicht. Überspringe.");
            }

            Log.Instance.Info("Ende der Varianten-Konvertierung.");
            // false here means the source file did not exist.
            return false;
        }


        /// <summary>
        /// Deletes the whole output folder before converting, so earlier variants with no source
        /// left in the folder disappear too.
        /// </summary>
        public static void ConvertFullFolder(string variantsSourceFolderPath, string variantsOutputFolderPath, string configurationXmlFilePath)
        {
            Log.Instance.Info("Beginne mit Varianten-Konvertierung. Quellordner '{0}', Zielordner '{1}'.", variantsSourceFolderPath, variantsOutputFolderPath);
            if (Directory.Exists(variantsSourceFolderPath))
            {
                if (Directory.Exists(variantsOutputFolderPath))
                {
                    Directory.Delete(variantsOutputFolderPath, true);
                }
                Directory.CreateDirectory(variantsOutputFolderPath);

                // Only the top folder is searched; subfolders are ignored.
                String[] files = Directory.GetFiles(variantsSourceFolderPath, "*.xml");
                int cnt = 0;
                foreach (String file in files)
                {
                    // cnt is 1-based for the log: the first of three files logs "1 von 3".
                    Log.Instance.Info("Konvertiere Variante {0} von {1}.", ++cnt, files.Length);
                    String sourceFile = file;
                    String variantFolderName = Path.Combine(variantsOutputFolderPath, Path.GetFileNameWithoutExtension(sourceFile));
                    if (Directory.Exists(variantFolderName))
                    {
                        Directory.Delete(variantFolderName, true);
                    }
                    Directory.CreateDirectory(variantFolderName);

                    // Its return value is not used here, and no additional rewriter is passed.
                    doConvertVariant(sourceFile, variantFolderName, configurationXmlFilePath, null);
                }
            }
            else
            {
                Log.Instance.Info("Quellordner existiert nicht. Überspringe.");
            }
            Log.Instance.Info("Ende der Varianten-Konvertierung.");
        }

        private static bool doConvertVariant(string variantSourceFilePath, string variantDestinationFolderPath, string configurationXmlFilePath, Func<Object, Object> additionalRewriter = null)
        {
            Log.Instance.Info("Konvertiere Variante von '{0}' nach '{1}'.", variantSourceFilePath, variantDestinationFolderPath);

            // A preview is a .jpg beside the source with the same base name, e.g. red.jpg for
            // red.xml, and is stored as preview.jpg.
            var possiblePreviewJpgFilePath = Path.ChangeExtension(variantSourceFilePath, ".jpg");
            if (File.Exists(possiblePreviewJpgFilePath))
            {
                var destinationJpgFilePath = Path.Combine(variantDestinationFolderPath, "preview.jpg");
                File.Copy(possiblePreviewJpgFilePath, destinationJpgFilePath, true);
            }

            // The source is read as UTF-8 text and parsed through XmlHelper; the remaining
            // arguments are null except the rewriter.
            return File.Exists(variantSourceFilePath) ? OneVariantXmlConverter.Convert(XmlHelper.CreateXmlDocumentFromString(File.ReadAllText(variantSourceFilePath, Encoding.UTF8)), variantDestinationFolderPath, configurationXmlFilePath, null, null, null, additionalRewriter) : false;
        }
    }
}
