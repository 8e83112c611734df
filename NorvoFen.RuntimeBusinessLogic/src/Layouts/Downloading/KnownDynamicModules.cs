/*
 * String keys of known dynamic modules: HTML-to-PDF printing, project and template upgrade, a
 * 32-bit MDB version reader, an HTML spider and an HTML importer.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Downloading;

public static class KnownDynamicModules
{
    public const string ModulePdfFromHtmlGenerator = "print";

    public const string ModuleUpgradingProjectAndTemplate = "upgrade";

    public const string ModuleUpgrading32BitMdbVersionReader = "upgrade-32bitmdbversionreader";

    public const string ModuleZetaHtmlSpider = "htmlspider";

    public const string ModuleZetaHtmlImporter = "htmlimporter";
}
