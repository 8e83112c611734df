// Stand-in for dotless' @import node: the imported path and, once imported, the sheet it names.
namespace dotless.Core.Parser.Tree
{
    public class Import
    {
        public Import(string path, string statement)
        {
            Path = path;
            Statement = statement;
        }

        public string Path { get; }

        public string Statement { get; }

        public Ruleset InnerRoot { get; set; }
    }
}
