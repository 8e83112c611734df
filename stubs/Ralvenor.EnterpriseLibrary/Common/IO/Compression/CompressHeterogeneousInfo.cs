// Stand-in for the maker's Ralvenor.EnterpriseLibrary (CompressHeterogeneousInfo): one entry of a ZIP file to write, from a file or from bytes.
namespace Ralvenor.EnterpriseLibrary.Common.IO.Compression
{
    public class CompressHeterogeneousInfo
    {
        public enum InfoType
        {
            File,
            Bytes
        }

        public InfoType Type { get; set; }

        /// <summary>
        /// The file whose content is stored, for <see cref="InfoType.File"/>.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// The content stored, for <see cref="InfoType.Bytes"/>.
        /// </summary>
        public byte[] Bytes { get; set; }

        /// <summary>
        /// The entry's path inside the ZIP file.
        /// </summary>
        public string RelativeFilePath { get; set; }
    }
}
