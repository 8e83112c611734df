// Stand-in for dotless' ImportAction: what the importer did with an @import.
namespace dotless.Core.Importers
{
    public enum ImportAction
    {
        ImportLess,
        ImportCss,
        LeaveImport,
        ImportNothing,
    }
}
