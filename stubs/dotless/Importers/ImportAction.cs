// Stands in for the dotless LESS compiler (not served): what the parser does with an @import.
namespace dotless.Core.Importers
{
    public enum ImportAction
    {
        /// <summary>The imported LESS (in Import.InnerRoot) takes the place of the @import.</summary>
        ImportLess,
        /// <summary>The imported file is plain CSS; the @import stays in the output.</summary>
        ImportCss,
        /// <summary>The @import stays in the output as it is written.</summary>
        LeaveImport,
        /// <summary>The @import is dropped.</summary>
        ImportNothing
    }
}
