// Stand-in for the maker's Ralvenor.VoyagerLibrary: one entry of a ZIP file to write, from a file.
namespace Ralvenor.VoyagerLibrary.Common.IO.Compression
{
    public class CompressHeterogeneousInfo
    {
        public enum InfoType
        {
            File
        }

        public InfoType Type { get; set; }

        /// <summary>The file whose content is stored.</summary>
        public string FilePath { get; set; }

        /// <summary>The entry's path inside the ZIP file.</summary>
        public string RelativeFilePath { get; set; }
    }
}
