/*
 * Turns one variant XML document into a variant folder holding an assets subfolder and a
 * values.json file. Convert first writes the embedded snapshot files and, if a folder is given,
 * copies an extra asset folder, so it knows whether any assets exist before doConvertValues builds
 * the JSON. The JSON takes settings from VariantSettings and the snapshot GUI color, then values
 * from the template texts, then defaults from a configuration XML for ids not yet present. Asset
 * files that those defaults point to are copied along. Every value passes through
 * checkRewriteAssetUrls, which maps ../_media/ references to ../assets/ before the optional caller
 * rewriter runs.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Xml;
using NorvoFen.TemplateConverterRuntime.TemplateConversion.ZptplConversion.Article;
using System.IO;
using NorvoFen.ToolsConverterRuntime.Tools;
using ZetaShortPaths;

namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.VariantConversion
{
    /// <summary>
    /// Stateless: all members are static and share nothing but the paths and delegates passed in.
    /// </summary>
    public static class OneVariantXmlConverter
    {
        /// <summary>
        /// Always returns true; a failure surfaces as an exception from the file, XML or Base64
        /// calls, and files already written stay in place.
        /// </summary>
        public static bool Convert(
            XmlDocument variantSource,
            string variantDestinationFolderPath,
            string configurationXmlFilePath,
            string additionalAssetsFolderPathToConvert = null,
            Func<string, string, bool> wantCopy = null,
            VariantSettings variantSettings = null,
            Func<object, object> additionalRewriter = null)
        {
            var assetsDestinationFolderPath = Path.Combine(variantDestinationFolderPath, "assets");
            // The assets folder is created even when no asset ends up in it.
            Directory.CreateDirectory(assetsDestinationFolderPath);
            // Assets are written before values because anyAssets decides the assets include rule
            // written into values.json.
            var anyAssets = doConvertAssets(variantSource, assetsDestinationFolderPath);
            if (!string.IsNullOrEmpty(additionalAssetsFolderPathToConvert))
            {
                // The folder overload always returns true, so any non-empty folder path marks the
                // variant as having assets, even if wantCopy rejects every file.
                if (doConvertAssets(additionalAssetsFolderPathToConvert, assetsDestinationFolderPath, wantCopy))
                {
                    anyAssets = true;
                }
            }
            doConvertValues(variantSource, variantDestinationFolderPath, configurationXmlFilePath, anyAssets, variantSettings, additionalRewriter);
            return true;
        }

        /// <summary>
        /// Builds root with the properties settings, values, assets and attributes in that order,
        /// serializes it and writes values.json into the variant folder, replacing any existing
        /// file.
        /// </summary>
        private static void doConvertValues(XmlNode variantSource, string variantDestinationFolderPath, string configurationXmlFilePath, bool anyAssets, VariantSettings variantSettings, Func<object, object> additionalRewriter)
        {
            var root = new JObject();
            var settings = new JObject();
            root.Add(new JProperty("settings", settings));
            // Each setting is written only when present; an empty Version counts as absent.
            if (variantSettings != null && !string.IsNullOrEmpty(variantSettings.Version))
            {
                settings.Add(new JProperty("version", variantSettings.Version));
            }
            if (variantSettings != null && variantSettings.IsAutomatic != null)
            {
                settings.Add(new JProperty("isAutomatic", variantSettings.IsAutomatic));
            }
            if (variantSettings != null && variantSettings.IsProtected != null)
            {
                settings.Add(new JProperty("isProtected", variantSettings.IsProtected));
            }
            // The XPath is absolute, so it is evaluated from the owning document's root whatever
            // node is passed in.
            var snapShotInfoNode = variantSource.SelectSingleNode("/template/snapShotInfo");
            if (snapShotInfoNode != null && snapShotInfoNode.Attributes != null)
            {
                var guiColorAttribute = snapShotInfoNode.Attributes["guiColor"];
                if (guiColorAttribute != null)
                {
                    settings.Add(new JProperty("guiColor", guiColorAttribute.InnerText));
                }
            }
            // Each text becomes {uniqueID, value[, manuallyModified]}; texts with an empty id are
            // dropped.
            XmlNodeList textsNodes = variantSource.SelectNodes("/template/texts/text");
            if (textsNodes != null)
            {
                var value = new JArray();
                foreach (XmlNode t in textsNodes)
                {
                    // Expects referenceuniqueid and value child elements, each with at least one
                    // child node; only the first child node's text is read.
                    var uniqueId = t.SelectSingleNode("referenceuniqueid").ChildNodes[0].InnerText;
                    var xmlWrappedValue = t.SelectSingleNode("value").ChildNodes[0].InnerText;
                    var manuallyModified = ConvertHelper.ToBoolean(XmlHelper.ReadAttributeValue(t, "manuallyModified"), false);
                    if (!String.IsNullOrEmpty(uniqueId))
                    {
                        // The value string is turned into a typed JSON value by
                        // JsonHelper.GetRealTypedForJson, then passed through the asset URL
                        // rewrite.
                        var obj = new JObject(new JProperty("uniqueID", uniqueId),
                            new JProperty("value",
                                checkRewriteAssetUrls(JsonHelper.GetRealTypedForJson(xmlWrappedValue),
                                    additionalRewriter))
                        );
                        // ForceManuallyModified marks every text from the variant XML, whatever
                        // its own attribute says.
                        if (manuallyModified || (variantSettings != null && variantSettings.ForceManuallyModified == true))
                        {
                            obj.Add(new JProperty("manuallyModified", true));
                        }
                        value.Add(obj);
                    }
                }
                root.Add(new JProperty("values", value));
            }
            if (configurationXmlFilePath != null && File.Exists(configurationXmlFilePath))
            {
                var value = root["values"] as JArray;
                // Creates the values array when the texts block above did not add one.
                if (value == null)
                {
                    value = new JArray();
                    root.Add(new JProperty("values", value));
                }

                // //item matches item elements at any depth of the configuration XML.
                var nodes = XmlHelper.CreateXmlDocumentFromString(File.ReadAllText(configurationXmlFilePath, Encoding.UTF8)).SelectNodes("//item");
                if (nodes != null)
                {
                    foreach (XmlNode n in nodes)
                    {
                        var uniqueId = XmlHelper.ReadAttributeValue(n, "uniqueID");
                        var defaultForceJsonString = XmlHelper.ReadAttributeValue(n, "defaultValue");
                        var manuallyModified = ConvertHelper.ToBoolean(XmlHelper.ReadAttributeValue(n, "manuallyModified"), false);
                        if (!String.IsNullOrEmpty(uniqueId) && !String.IsNullOrEmpty(defaultForceJsonString))
                        {
                            // Ordinal id match: a value from the variant XML, or an earlier item
                            // with the same id, wins, so a repeated id in the configuration keeps
                            // its first default.
                            if (!value.Any(v => v.Type == JTokenType.Object && string.Equals(v["uniqueID"]?.ToString(), uniqueId, StringComparison.Ordinal)))
                            {
                                var realValue = checkRewriteAssetUrls(JsonHelper.GetRealTypedForJson(defaultForceJsonString), additionalRewriter);
                                var obj = new JObject(new JProperty("uniqueID", uniqueId),
                                    new JProperty("value",
                                        realValue)
                                );
                                // Only the item's own attribute counts here; ForceManuallyModified
                                // is not read.
                                if (manuallyModified) obj.Add(new JProperty("manuallyModified", true));
                                value.Add(obj);
                                // The referenced file is resolved relative to the configuration
                                // XML's folder and copied into the variant.
                                if (realValue.ToString().StartsWithNoCase("../assets/"))
                                {
                                    // realValue is already rewritten, so a ../_media/ default
                                    // arrives here as ../assets/.
                                    var realRelativeAssetPath = realValue.ToString().Replace('/', Path.DirectorySeparatorChar);
                                    var realAssetPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(configurationXmlFilePath), realRelativeAssetPath));
                                    if (!File.Exists(realAssetPath))
                                    {
                                        // Falls back to _media, mirroring the earlier rewrite;
                                        // every \assets\ segment of the full path is replaced.
                                        // Example: config folder C:\t\cfg and value
                                        // ../assets/a.png resolve to C:\t\assets\a.png, else
                                        // C:\t\_media\a.png.
                                        realAssetPath = realAssetPath.Replace(Path.DirectorySeparatorChar + "assets" + Path.DirectorySeparatorChar, Path.DirectorySeparatorChar + "_media" + Path.DirectorySeparatorChar);
                                    }
                                    // Strips every ..\ so the file lands inside the variant:
                                    // ../assets/a.png becomes <variant>\assets\a.png.
                                    var destinationAssetPath = Path.Combine(variantDestinationFolderPath, realRelativeAssetPath.Replace(".." + Path.DirectorySeparatorChar, string.Empty));
                                    var destinationAssetFolderPath = Path.GetDirectoryName(destinationAssetPath);
                                    // A file found at neither location is skipped, while its value
                                    // stays in the JSON.
                                    if (File.Exists(realAssetPath))
                                    {
                                        Directory.CreateDirectory(destinationAssetFolderPath);
                                        File.Copy(realAssetPath, destinationAssetPath, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            root.Add(new JProperty("assets", anyAssets ? getAllAssetsInclude() : new JArray()));
            root.Add(new JProperty("attributes", new JArray()));
            // The whole JSON text goes through the same SyntaxConverter Css conversion that
            // doConvertAssets applies to .less and .css files.
            var jsonString = SyntaxConverter.Convert(JsonHelper.AsString(root), SyntaxConverterContext.Css);
            File.WriteAllText(Path.Combine(variantDestinationFolderPath, "values.json"), jsonString, Encoding.UTF8);
        }
        /// <summary>
        /// Builds a new array on each call, so each root owns its own token tree.
        /// </summary>
        private static JArray getAllAssetsInclude()
        {
            return new JArray(
                new JObject(
                    new JProperty("fileName", "assets/*"),
                    new JProperty("mode", "copy")
                )
            );
        }

        /// <summary>
        /// Only strings containing ../_media/ change here; every value, string or not, then goes
        /// through checkRewriteExternally. Example: "url(../_media/x.png)" becomes
        /// "url(../assets/x.png)".
        /// </summary>
        private static object checkRewriteAssetUrls(object value, Func<object, object> additionalRewriter)
        {
            var stringValue = value as string;
            if (stringValue == null)
            {
                return checkRewriteExternally(value, additionalRewriter);
            }
            if (stringValue.ContainsNoCase("../_media/"))
            {
                return checkRewriteExternally(stringValue.ReplaceNoCase("../_media/", "../assets/"), additionalRewriter);
            }
            return checkRewriteExternally(value, additionalRewriter);
        }
        /// <summary>
        /// Without a rewriter the value is returned unchanged; otherwise whatever the rewriter
        /// returns is used.
        /// </summary>
        private static object checkRewriteExternally(object value, Func<object, object> additionalRewriter)
        {
            if (additionalRewriter != null)
            {
                return additionalRewriter(value);
            }
            return value;
        }

        /// <summary>
        /// Copies the folder content via DirectoryCopyHelper, with wantCopy defaulting to accept
        /// every entry; returns true however many files were copied.
        /// </summary>
        private static bool doConvertAssets(string additionalAssetsFolderPathToConvert, string assetsDestinationFolderPath, Func<string, string, bool> wantCopy)
        {
            DirectoryCopyHelper.CopyFolderContent(additionalAssetsFolderPathToConvert, assetsDestinationFolderPath, wantCopy ?? ((a, n) => { return true; }));
            return true;
        }
        /// <summary>
        /// Writes the Base64 content of each snapshotfiles/file element to
        /// assets\&lt;folderpath&gt;\&lt;filename&gt; and returns true once at least one file was
        /// written.
        /// </summary>
        private static bool doConvertAssets(XmlNode variantSource, string assetsDestinationFolderPath)
        {
            var anyAssets = false;
            XmlNodeList assetsNodes = variantSource.SelectNodes("/template/snapshotfiles/file");
            if (assetsNodes != null)
            {
                foreach (XmlNode a in assetsNodes)
                {
                    // Both filename and folderpath attributes are required on each file element.
                    var fileName = a.Attributes["filename"].InnerText;
                    var relativeAssetsFolderPath = adjustRelativeAssetsFolderPath(a.Attributes["folderpath"].InnerText);
                    // An empty element yields a zero-byte file.
                    var base64Value = String.IsNullOrEmpty(a.InnerText) ? new byte[] { } : System.Convert.FromBase64String(a.InnerText);
                    var fullFileName = Path.GetFullPath(Path.Combine(assetsDestinationFolderPath, Path.Combine(relativeAssetsFolderPath, fileName)));
                    // The trailing separator keeps a sibling such as C:\v\assets2\x from passing
                    // the prefix test for C:\v\assets\.
                    var assetsRootPath = Path.GetFullPath(assetsDestinationFolderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    // Entries whose resolved path leaves the assets folder, for example via ..\ in
                    // folderpath or filename, are skipped and do not count as assets.
                    if (!fullFileName.StartsWith(assetsRootPath, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(fullFileName));
                    File.WriteAllBytes(fullFileName, base64Value);
                    anyAssets = true;
                    // Stylesheets are read back and converted; the file is rewritten only when the
                    // conversion changed its text.
                    if (fullFileName.EndsWithNoCase(".less") || fullFileName.EndsWithNoCase(".css"))
                    {
                        var textValue = File.ReadAllText(fullFileName);
                        var convertedValue = SyntaxConverter.Convert(textValue, SyntaxConverterContext.Css);
                        if (textValue != convertedValue)
                        {
                            File.WriteAllText(fullFileName, convertedValue);
                        }
                    }
                }
            }
            return anyAssets;
        }
        /// <summary>
        /// Turns folderpath into a path relative to assets, dropping a leading _media. Example on
        /// Windows: "/_media/img/" becomes "_media\img", then "\img", then "img". Blank input gives
        /// an empty string.
        /// </summary>
        private static string adjustRelativeAssetsFolderPath(string folderPath)
        {
            if (String.IsNullOrWhiteSpace(folderPath))
            {
                return String.Empty;
            }
            folderPath = folderPath.Replace('/', Path.DirectorySeparatorChar);
            // Trimming first keeps a leading separator from hiding the _media prefix.
            folderPath = folderPath.Trim(Path.DirectorySeparatorChar);
            if (folderPath.StartsWith("_media"))
            {
                folderPath = folderPath.Substring("_media".Length);
            }
            folderPath = folderPath.Trim(Path.DirectorySeparatorChar);
            return folderPath;
        }
    }
}
