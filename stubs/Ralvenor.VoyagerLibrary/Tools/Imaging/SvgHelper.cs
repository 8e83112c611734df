// Stand-in for the maker's Ralvenor.VoyagerLibrary: tells SVG image files.
namespace Ralvenor.VoyagerLibrary.Tools.Imaging
{
    using System;
    using System.IO;

    public static class SvgHelper
    {
        /// <summary>True for ".svg" and ".svgz" files.</summary>
        public static bool IsSvgImage(string filePath)
        {
            var extension = Path.GetExtension(filePath ?? string.Empty);
            return extension.Equals(".svg", StringComparison.OrdinalIgnoreCase) || extension.Equals(".svgz", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsSvgImage(this FileInfo file) => IsSvgImage(file?.FullName);
    }
}
