// Stands in for the dotless LESS compiler (not served): one @import of a LESS file.
namespace dotless.Core.Parser.Tree
{
    public class Import
    {
        public Import(string path) => Path = path;

        /// <summary>The path as the @import names it, without quotes.</summary>
        public string Path { get; }

        /// <summary>The parsed imported file, set by the importer for ImportAction.ImportLess.</summary>
        public Ruleset InnerRoot { get; set; }
    }
}
