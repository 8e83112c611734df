// Stand-in for dotless' Parser: splits a style sheet into its @import statements and the text around them.
using System.Text.RegularExpressions;
using dotless.Core.Importers;
using dotless.Core.Parser.Tree;

namespace dotless.Core.Parser
{
    public class Parser
    {
        private static readonly Regex ImportRegex = new Regex(
            @"@import\s+(?:\((?:less|css|inline|reference|optional|multiple|once)(?:\s*,\s*\w+)*\)\s*)?(?:url\(\s*)?[""']?(?<path>[^""'\)\s;]+)[""']?\s*\)?[^;]*;",
            RegexOptions.IgnoreCase);

        private Importer _importer;

        public bool Debug { get; set; }

        public Importer Importer
        {
            get { return _importer; }
            set
            {
                _importer = value;
                if (value != null)
                {
                    value.Parser = () => new Parser { Debug = Debug, Importer = value };
                }
            }
        }

        public Ruleset Parse(string input, string fileName)
        {
            var root = new Ruleset();
            var position = 0;
            foreach (Match match in ImportRegex.Matches(input))
            {
                root.Parts.Add(input.Substring(position, match.Index - position));
                var import = new Import(match.Groups["path"].Value, match.Value);
                if (Importer == null || Importer.Import(import) != ImportAction.ImportLess || import.InnerRoot == null)
                {
                    root.Parts.Add(match.Value);
                }
                else
                {
                    root.Parts.Add(import.InnerRoot);
                }
                position = match.Index + match.Length;
            }
            root.Parts.Add(input.Substring(position));
            return root;
        }
    }
}
