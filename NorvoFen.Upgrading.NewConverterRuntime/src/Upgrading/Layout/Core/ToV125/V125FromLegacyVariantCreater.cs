/*
 * Builds a new-format variant for a layout from an old layout folder or from a template folder
 * inside the web project. CreateVariant finds the source .zptpl file and converts it with
 * OneVariantXmlConverter into the layout's variants folder. During conversion it copies image
 * assets and rewrites image object IDs to relative paths. It then merges values from the first
 * variant folder, moves everything in the layout folder except "variants" to the recycle bin, and
 * converts .less/.css files in the new variant. It returns the variant name, or null when no
 * source is found.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using MoreLinq;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.TemplateConverterRuntime.TemplateConversion;
using NorvoFen.TemplateConverterRuntime.TemplateConversion.VariantConversion;
using NorvoFen.ToolsConverterRuntime.Tools;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Core;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Layout.Core.ToV125
{
    internal sealed class V125FromLegacyVariantCreater
    {
        private readonly WebProject _webProject;
        private readonly IExternalFunctionsProvider _externalFunctionsProvider;

        [DebuggerStepThrough]
        public V125FromLegacyVariantCreater(WebProject webProject, IExternalFunctionsProvider externalFunctionsProvider)
        {
            _webProject = webProject;
            _externalFunctionsProvider = externalFunctionsProvider;
        }

        public string CreateVariant(NorvoFen.RuntimeBusinessLogic.Layouts.Core.Layout layout, string oldLayoutFolderName, string suggestedVariantName)
        {
            // The template folder, when present, takes precedence over the old layout folder as
            // the .zptpl source.
            var templateFolder = getTemplateBaseFolder();
            var layoutOldFolder = _webProject.SettingsGeneral.LocalLayoutsFolder.CombineDirectory(oldLayoutFolderName);
            // Without either source there is nothing to convert, and no folders are touched.
            if (templateFolder == null && !layoutOldFolder.Exists)
            {
                return null;
            }

            // These conversions run before the *.zptpl search below, on the layout, the old folder
            // and the template folder.
            if (_externalFunctionsProvider != null)
            {
                _externalFunctionsProvider.ConvertTemplateMdb2Xml(layout.BaseFolderPath);
                _externalFunctionsProvider.ConvertTemplateMdb2Xml(layoutOldFolder);
                _externalFunctionsProvider.ConvertTemplateMdb2Xml(templateFolder);
            }

            // Variante suchen
            var xmlFile = (templateFolder ?? layoutOldFolder).GetFiles("*.zptpl").FirstOrDefault();
            if (xmlFile == null)
            {
                return null;
            }

            var metaFolder = layoutOldFolder.CombineDirectory("meta");
            var configurationFile = metaFolder.Exists ? metaFolder.GetFiles("configuration.xml").FirstOrDefault() : null;
            var variantNameSuggestion = string.IsNullOrEmpty(suggestedVariantName) ? "Angepasst" : suggestedVariantName;

            var variantsFolderPath = _webProject.SettingsGeneral.LocalLayoutsFolder.CombineDirectory(layout.FolderNameIntelligent).CombineDirectory("variants");
            var variantDestinationFolderPath = variantsFolderPath.CombineDirectory(variantNameSuggestion);
            // An existing values.json means this variant was already created. Its name is returned
            // at once and nothing below runs, so a repeated run ends here.
            if (variantDestinationFolderPath.CombineFile("values.json").Exists)
            {
                return variantNameSuggestion;
            }

            var xmlDoc = XmlHelper.CreateXmlDocumentFromString(xmlFile.ReadAllText());

            var variantDestination = variantDestinationFolderPath.FullName;
            var manipulationFile = configurationFile?.FullName;
            var isLocalLayout = LocalLayoutHelper.IsLocalLayout(_webProject, oldLayoutFolderName);
            // Local media is taken from the old folder's "_media" only for local layouts;
            // otherwise no assets folder is passed.
            var localAssetsSourceFolder = isLocalLayout ? layoutOldFolder.CombineDirectory("_media").FullName : null;
            // Only .ico, .gif, .png, .jpg and .jpeg files, matched by extension ignoring case, are
            // copied.
            Func<string, string, bool> shouldInclude = (source, destination) =>
            {
                if (source.EndsWithNoCase(".ico") || source.EndsWithNoCase(".gif") || source.EndsWithNoCase(".png") || source.EndsWithNoCase(".jpg") || source.EndsWithNoCase(".jpeg"))
                {
                    return true;
                }
                return false;
            };

            OneVariantXmlConverter.Convert(
                xmlDoc,
                variantDestination,
                manipulationFile,
                localAssetsSourceFolder, 
                shouldInclude,
                new VariantSettings()
                {
                    IsAutomatic = true,
                    IsProtected = false,
                    Version = ProducerAssemblyInformation.ApplicationBuildVersion.ToString(),
                    ForceManuallyModified = true
                },
                value =>
                {
                    if (value == null)
                    {
                        return null;
                    }
                    var strValue = value.ToString();
                    if (string.IsNullOrEmpty(strValue) || !strValue.StartsWithNoCase("oid://image/"))
                    {
                        return value;
                    }

                    var asset = _webProject.AssetManager.GetImageAssetByObjectIDLazy(strValue);
                    if (asset == null)
                    {
                        return value;
                    }
                    var legacyFilePath = new ZlpFileInfo(asset.GetFilePath(ImageFileVersion.Original));
                    if (!legacyFilePath.Exists)
                    {
                        return value;
                    }

                    var legacyNewFilePath = variantDestinationFolderPath.CombineFile("assets", legacyFilePath.Name);
                    legacyNewFilePath.Directory.Create();
                    legacyFilePath.CopyTo(legacyNewFilePath.FullName, true);

                    return string.Format("../assets/{0}", legacyNewFilePath.Name);
                });


            // Values from the first subfolder of the layout's variants folder, in enumeration
            // order, are merged into the new values.json.
            var oldLayoutFolderPath = layout.VariantsFolderPath.GetDirectories().FirstOrDefault();
            if (oldLayoutFolderPath != null)
            {
                var newValuesFile = oldLayoutFolderPath.CombineFile("values.json");
                if (newValuesFile.Exists)
                {
                    var variantValuesFile = variantDestinationFolderPath.CombineFile("values.json");
                    var merger = new VariantsMerger();
                    merger.MergeVariantValues(newValuesFile.FullName, variantValuesFile.FullName);
                }
            }

            // Ordner "Inhalt" des Layouts durch "variants" ersetzen, weil eigene variants vorhanden sind,
            // die man leicht finden sollte

            var oldLayoutBaseFolder = variantsFolderPath.Parent;
            // The backup folder name combines the layout folder's name with the current tick
            // count, so each run gets a distinct folder next to it.
            var newLayoutBaseFolder = oldLayoutBaseFolder.Parent.CombineDirectory(string.Format("_old-layout.{0}.{1}",
                oldLayoutBaseFolder.Name, DateTime.Now.Ticks));

            // The backup copy is made only when the layout folder holds more than one subfolder;
            // when only "variants" is present nothing is copied.
            if (oldLayoutBaseFolder.GetDirectories().Length > 1)
            {
                // Verschieben reicht nicht sauber, seltsame Fehler (variants-Ordner wird quasi gelöscht berichtet, 
				// Hirachieproblem (_old-layout.Inhalt wird in Content eingefügt)
				// Besser: alles verschieben außer variants und danach den Rest in die Recyclebin
                LayoutCloneController.CopyFolderContent(oldLayoutBaseFolder, newLayoutBaseFolder, null, 0);
            }

            // Every subfolder except "variants" goes to the recycle bin; the name test is exact
            // and case-sensitive.
            oldLayoutBaseFolder.GetDirectories().Where(d => !d.Name.Equals("variants")).ForEach(d =>
            {
                d.MoveToRecycleBin();
            });
            oldLayoutBaseFolder.GetFiles().ForEach(f =>
            {
                new ZlpFileInfo(f.FullName).MoveToRecycleBin();
            });

            // Loose files directly in the variants folder are removed, but the variant subfolders
            // stay.
            variantsFolderPath.GetFiles().ForEach(f =>
            {
                new ZlpFileInfo(f.FullName).MoveToRecycleBin();
            });

            // Every .less and .css file below the new variant, at any depth, is converted, and it
            // is written back only when its text changed.
            variantDestinationFolderPath.GetFiles("*", SearchOption.AllDirectories)
                .Where(f => f.Extension.EqualsNoCase(".less") || f.Extension.EqualsNoCase(".css"))
                .ForEach(cf =>
                {
                    var text = File.ReadAllText(cf.FullName);
                    var newText = SyntaxConverter.Convert(text, SyntaxConverterContext.LayoutStyle);
                    if (text != newText)
                    {
                        cf.WriteAllText(newText);
                    }
                });

            return variantNameSuggestion;
        }

        private ZlpDirectoryInfo getTemplateBaseFolder()
        {
            // The match is a case-insensitive substring, so names such as "Vorlagen" or
            // "MyTemplates" count, and the first folder found wins.
            return _webProject.BaseFolderPath.GetDirectories().FirstOrDefault(folder => folder.Name.ContainsNoCase("vorlage") || folder.Name.ContainsNoCase("template"));
        }
    }
}
