// Stand-in for the maker's Ralvenor.EnterpriseLibrary (CompressionHelper): writes ZIP files with System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace Ralvenor.EnterpriseLibrary.Common.IO.Compression
{
    public static class CompressionHelper
    {
        /// <summary>
        /// Writes a new ZIP file (replacing an existing one) with one entry for each info, in
        /// order. The progress callback is asked before each entry; a cancel deletes the partly
        /// written file and throws <see cref="CancelOperationException"/>.
        /// </summary>
        public static void CompressHeterogeneousToFile(CompressHeterogeneousInfos infos, Cancelable progress, string zipFilePath)
        {
            zipFilePath = PathHelper.normalize(zipFilePath);
            var folder = Path.GetDirectoryName(Path.GetFullPath(zipFilePath));
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            var cancelled = false;
            using (var stream = new FileStream(zipFilePath, FileMode.Create, FileAccess.Write))
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                foreach (var info in infos)
                {
                    if (progress != null && progress() == CancelMode.Cancel)
                    {
                        cancelled = true;
                        break;
                    }
                    var entryName = info.RelativeFilePath.Replace('\\', '/').TrimStart('/');
                    var entry = archive.CreateEntry(entryName, CompressionLevel.Optimal);
                    using (var entryStream = entry.Open())
                    {
                        if (info.Type == CompressHeterogeneousInfo.InfoType.Bytes)
                        {
                            entryStream.Write(info.Bytes, 0, info.Bytes.Length);
                        }
                        else
                        {
                            using (var file = new FileStream(PathHelper.normalize(info.FilePath), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                file.CopyTo(entryStream);
                            }
                        }
                    }
                }
            }
            if (cancelled)
            {
                File.Delete(zipFilePath);
                throw new CancelOperationException();
            }
        }
    }
}
