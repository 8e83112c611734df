// Stands in for the dotless LESS compiler (not served): resolves an @import to a file and parses it.
using System;
using System.Collections.Generic;
using System.IO;
using dotless.Core.Input;
using dotless.Core.Parser.Tree;

namespace dotless.Core.Importers
{
    public class Importer
    {
        /// <summary>
        /// The folders of the imports being parsed, outermost first; a nested import resolves against them.
        /// (Callers that derive from the importer read and push this list too.)
        /// </summary>
        private readonly List<string> _paths = new List<string>();

        public Importer() : this(new FileReader())
        {
        }

        public Importer(IFileReader fileReader) => FileReader = fileReader;

        public IFileReader FileReader { get; set; }

        /// <summary>The files imported so far.</summary>
        public List<string> Imports { get; } = new List<string>();

        /// <summary>Makes the parser for an imported file; the parser that owns the importer sets it.</summary>
        public Func<dotless.Core.Parser.Parser> Parser { get; set; }

        /// <summary>The folder of the file being compiled, that the first import resolves against.</summary>
        internal string RootFolder { get; set; }

        public virtual ImportAction Import(Import import)
        {
            var path = import.Path;
            if (path.EndsWith(".css", StringComparison.OrdinalIgnoreCase) || path.Contains("://")) return ImportAction.LeaveImport;

            var parts = new List<string>();
            if (!string.IsNullOrEmpty(RootFolder)) parts.Add(RootFolder);
            parts.AddRange(_paths);
            parts.Add(path);
            var filePath = System.IO.Path.Combine(parts.ToArray());
            if (!FileReader.DoesFileExist(filePath) && !filePath.EndsWith(".less", StringComparison.OrdinalIgnoreCase)) filePath += ".less";
            if (!FileReader.DoesFileExist(filePath)) return ImportAction.LeaveImport;

            _paths.Add(System.IO.Path.GetDirectoryName(path) ?? string.Empty);
            try
            {
                Imports.Add(filePath);
                import.InnerRoot = Parser().Parse(FileReader.GetFileContents(filePath), filePath);
            }
            finally
            {
                _paths.RemoveAt(_paths.Count - 1);
            }

            return ImportAction.ImportLess;
        }
    }
}
