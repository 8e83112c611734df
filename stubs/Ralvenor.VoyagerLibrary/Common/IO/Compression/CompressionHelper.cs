// Stand-in for the maker's Ralvenor.VoyagerLibrary: writes ZIP files and ZIP bytes with System.IO.Compression.
namespace Ralvenor.VoyagerLibrary.Common.IO.Compression
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Text;

    public static class CompressionHelper
    {
        /// <summary>
        /// Writes a new ZIP file with one entry for each info, in order. The progress callback is
        /// asked before each entry; a cancel deletes the partly written file and throws OperationCanceledException.
        /// </summary>
        public static void CompressHeterogeneousToFile(CompressHeterogeneousInfos infos, Cancelable progress, string zipFilePath)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(zipFilePath));
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
            try
            {
                using (var archive = ZipFile.Open(zipFilePath, ZipArchiveMode.Create))
                {
                    foreach (var info in infos)
                    {
                        if (progress != null && progress(info) != CancelMode.None) throw new OperationCanceledException();
                        archive.CreateEntryFromFile(info.FilePath, info.RelativeFilePath.Replace('\\', '/').TrimStart('/'), CompressionLevel.Optimal);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                File.Delete(zipFilePath);
                throw;
            }
        }

        /// <summary>A ZIP file (as bytes) holding each text as a UTF-8 entry.</summary>
        public static byte[] CompressStrings(CompressStringsInfo info)
        {
            using (var stream = new MemoryStream())
            {
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    foreach (var entry in info.Entries)
                    {
                        using (var writer = new StreamWriter(archive.CreateEntry(entry.Key, CompressionLevel.Optimal).Open(), new UTF8Encoding(false)))
                        {
                            writer.Write(entry.Value ?? string.Empty);
                        }
                    }
                }
                return stream.ToArray();
            }
        }
    }
}
