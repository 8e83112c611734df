// Stand-in for dotless' Importer: reads an imported .less file (relative to the importing paths) and parses it into the @import node.
using System;
using System.Collections.Generic;
using System.IO;
using dotless.Core.Parser.Tree;

namespace dotless.Core.Importers
{
    public class Importer
    {
        // The importing files' folders, innermost last; subclasses reach it by reflection.
        private readonly List<string> _paths = new List<string>();

        public Importer()
        {
            FileReader = new FileReader();
        }

        public FileReader FileReader { get; set; }

        public List<string> Imports { get; } = new List<string>();

        public Func<Parser.Parser> Parser { get; set; }

        public virtual ImportAction Import(Import import)
        {
            var path = Path.Combine(Path.Combine(_paths.ToArray()), import.Path);
            if (!FileReader.DoesFileExist(path) && !path.EndsWith(".less", StringComparison.OrdinalIgnoreCase))
            {
                path += ".less";
            }
            if (!FileReader.DoesFileExist(path))
            {
                return ImportAction.LeaveImport;
            }

            Imports.Add(path);
            _paths.Add(Path.GetDirectoryName(import.Path) ?? string.Empty);
            try
            {
                import.InnerRoot = Parser().Parse(FileReader.GetFileContents(path), path);
            }
            finally
            {
                _paths.RemoveAt(_paths.Count - 1);
            }
            return ImportAction.ImportLess;
        }
    }
}
