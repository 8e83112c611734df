using NorvoFen.TemplateConverterRuntime.TemplateConversion.AssetsConversion;
using NorvoFen.TemplateConverterRuntime.TemplateConversion.PageTemplateConversion;
using NorvoFen.TemplateConverterRuntime.TemplateConversion.VariantConversion;
using NorvoFen.TemplateConverterRuntime.TemplateConversion.ZptplConversion;
using NorvoFen.TemplateConverterRuntime.TemplateConversion.ZptplConversion.Article;
using NorvoFen.ToolsConverterRuntime.Tools;

namespace NorvoFen.TemplateConverterRuntime.TemplateConversion;

/// <summary>
/// Converts a legacy template folder (meta/configuration.xml, _media, templates, variants and its
/// .zptpl definition file) into a layout folder.
/// </summary>
public sealed class TemplateConverter
{
    private readonly string _legacyPackagingBaseFolderPath;
    private readonly string _newPackagingBaseFolderPath;

    public TemplateConverter(string legacyPackagingBaseFolderPath, string newPackagingBaseFolderPath)
    {
        _legacyPackagingBaseFolderPath = legacyPackagingBaseFolderPath;
        _newPackagingBaseFolderPath = newPackagingBaseFolderPath;
    }

    public void Convert(string sourceFolderPath, string destinationFolderPath)
    {
        Log.Instance.Info("Beginne mit Template-Konvertierung von '{0}' nach '{1}'.", sourceFolderPath, destinationFolderPath);
        Directory.CreateDirectory(destinationFolderPath);

        // layout.json is written first: the page templates add their assets to it.
        var configurationXmlFilePath = Path.Combine(sourceFolderPath, "meta", "configuration.xml");
        ConfigurationXmlConverter.ConvertForLayout(configurationXmlFilePath, destinationFolderPath);

        var assetsOutputFolderPath = Path.Combine(destinationFolderPath, "assets");
        new LayoutAssetsConverter().Convert(Path.Combine(sourceFolderPath, "_media"), assetsOutputFolderPath);

        // The page templates must stand in the destination before the .zptpl conversion reads them.
        convertPageTemplates(Path.Combine(sourceFolderPath, "templates"), Path.Combine(destinationFolderPath, "templates"), assetsOutputFolderPath);
        Directory.CreateDirectory(Path.Combine(destinationFolderPath, "templates", "pages"));

        var variantsOutputFolderPath = Path.Combine(destinationFolderPath, "variants");
        VariantsConverter.ConvertFullFolder(Path.Combine(sourceFolderPath, "variants"), variantsOutputFolderPath, configurationXmlFilePath);
        Directory.CreateDirectory(variantsOutputFolderPath);
        ConfigurationXmlConverter.ConvertForVariants(configurationXmlFilePath, variantsOutputFolderPath);

        new ZptplConverter().Convert(Directory.GetFiles(sourceFolderPath, "*.zptpl").FirstOrDefault(), destinationFolderPath);

        new ArticleItemTemplatesConverter(sourceFolderPath, destinationFolderPath, _legacyPackagingBaseFolderPath, _newPackagingBaseFolderPath)
            .ConvertArticleItemTemplates();

        Log.Instance.Info("Ende der Template-Konvertierung.");
    }

    private static void convertPageTemplates(string templatesSourceFolderPath, string templatesOutputFolderPath, string assetsOutputFolderPath)
    {
        if (!Directory.Exists(templatesSourceFolderPath))
        {
            return;
        }

        foreach (var source in Directory.GetFiles(templatesSourceFolderPath, "*", SearchOption.AllDirectories))
        {
            var destination = Path.Combine(templatesOutputFolderPath, source.Substring(templatesSourceFolderPath.Length).TrimStart(Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(destination)!);

            if (source.EndsWith(".html", StringComparison.OrdinalIgnoreCase) || source.EndsWith(".php", StringComparison.OrdinalIgnoreCase))
            {
                var content = SyntaxConverter.Convert(File.ReadAllText(source), SyntaxConverterContext.Html);
                File.WriteAllText(destination, AssetDetectorAndConverter.Convert(content, assetsOutputFolderPath));
            }
            else
            {
                File.Copy(source, destination, true);
            }
        }
    }
}
