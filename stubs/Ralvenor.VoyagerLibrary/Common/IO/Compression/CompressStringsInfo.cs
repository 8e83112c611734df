// Stand-in for the maker's Ralvenor.VoyagerLibrary: texts to put into a ZIP file, each under its file name.
namespace Ralvenor.VoyagerLibrary.Common.IO.Compression
{
    using System.Collections.Generic;

    public class CompressStringsInfo
    {
        public List<KeyValuePair<string, string>> Entries { get; } = new List<KeyValuePair<string, string>>();

        public void AddString(string text, string fileName) => Entries.Add(new KeyValuePair<string, string>(fileName, text));
    }
}
