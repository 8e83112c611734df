/*
 * Compresses JPEG, PNG, GIF and WebP images in place by running external tools on each file, and
 * sums the per-file outcomes into one weighted result. CompressImages walks a list of files and
 * checks for cancellation before each one. It skips files whose receipt in the optional cache
 * matches their current bytes, checks magic bytes and leaves animated WebP alone, then hands the
 * rest to CoreSingleFileProcessor. When that step succeeds, ImageCompressionCache stores a receipt
 * with a profile hash and the hash of the file as it now is, so a later run over identical bytes
 * and tooling skips it. CompressImagesInFolder recurses through non-hidden, non-system folders and
 * feeds the files of each folder to CompressImages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Images.Compression.Implementations;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBase.Images.Compression
{
    /// <summary>
    /// A remembered compression result. The receipt stores the hash of the optimized result,
    /// so already compressed files can be skipped without another compression pass.
    /// Changing a tool executable, gifsicle, pingo, jpegtran or the Lossy setting changes the profile.
    /// </summary>
    internal sealed class ImageCompressionCache
    {
        /// <summary>
        /// Absolute path of the receipt folder; it is created on the first Remember call, not in
        /// the constructor.
        /// </summary>
        private readonly string _folder;
        /// <summary>
        /// Hash of the settings and tool files, prefixed to every fingerprint, so any change to it
        /// makes all existing receipts mismatch.
        /// </summary>
        private readonly string _profile;

        public ImageCompressionCache(DirectoryInfo folder, DirectoryInfo tools, bool lossy)
        {
            _folder = folder.FullName;

            // Only executables, libraries and command scripts count, and only those directly in
            // the tools folder. Each contributes name, size and last-write ticks, sorted by name
            // regardless of case so the order GetFiles returns does not alter the hash.
            var tooling = tools.GetFiles()
                .Where(file => file.Extension.ToLowerInvariant() is ".exe" or ".dll" or ".cmd" or ".bat")
                .OrderBy(file => file.Name, StringComparer.OrdinalIgnoreCase)
                .Select(file => $"{file.Name}:{file.Length}:{file.LastWriteTimeUtc.Ticks}");
            // The version tag, lossy flag and tools path are hashed too, so moving the tools
            // folder or toggling Lossy invalidates every receipt.
            _profile = Hash($"v1|{lossy}|{tools.FullName}|{string.Join("|", tooling)}");
        }

        /// <summary>
        /// True only if a receipt exists for this path and holds exactly the fingerprint of content
        /// under the current profile; read errors count as changed, which only costs another
        /// compression.
        /// </summary>
        public bool IsUnchanged(FileInfo file, byte[] content)
        {
            try
            {
                var receipt = ReceiptPath(file);
                return File.Exists(receipt) && File.ReadAllText(receipt) == Fingerprint(content);
            }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }

        /// <summary>
        /// Must run after the file has been rewritten, because it hashes the bytes now on disk;
        /// errors are swallowed, so a missing receipt only means the file is compressed again
        /// later.
        /// </summary>
        public void Remember(FileInfo file)
        {
            string temporaryReceipt = null;

            try
            {
                var fingerprint = Fingerprint(File.ReadAllBytes(file.FullName));
                Directory.CreateDirectory(_folder);

                // Publish atomically. A process killed during a write leaves either
                // no receipt or a complete one; never a half-written, wrongly trusted one.
                var receipt = ReceiptPath(file);
                // A unique temporary name in the receipt folder keeps concurrent writers from
                // sharing a temporary file and keeps the move within one folder.
                temporaryReceipt = receipt + "." + Guid.NewGuid().ToString("N") + ".tmp";
                File.WriteAllText(temporaryReceipt, fingerprint);
                // The move overwrites any older receipt for the same path.
                File.Move(temporaryReceipt, receipt, true);
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            finally
            {
                // After a successful move the temporary file is gone and File.Delete does nothing;
                // after a failed write or move this removes the leftover.
                if (temporaryReceipt is not null)
                {
                    try { File.Delete(temporaryReceipt); }
                    catch (IOException) { }
                    catch (UnauthorizedAccessException) { }
                }
            }
        }

        /// <summary>
        /// Upper-casing the full path before hashing makes paths that differ only in letter case
        /// share one receipt; the hex hash gives a fixed-length file name.
        /// </summary>
        private string ReceiptPath(FileInfo file) => Path.Combine(_folder, Hash(file.FullName.ToUpperInvariant()) + ".receipt");
        /// <summary>
        /// The fingerprint is the profile hash, a colon, then the SHA-256 of the content, all in
        /// uppercase hex.
        /// </summary>
        private string Fingerprint(byte[] content) => _profile + ":" + Convert.ToHexString(SHA256.HashData(content));

        private static string Hash(string text) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
    }

    /// <summary>
    /// Summary of one or more files. PercentageOptimized is the average size reduction in percent
    /// over ProcessedImageCount files, and skipped files count as 0.
    /// </summary>
    public sealed class ImageCompressionResult
    {
        public bool DidCompress { get; set; }
        public int ProcessedImageCount { get; set; }
        public double PercentageOptimized { get; set; }
    }

    public static class ImageCompressionResultExtensions
    {
        /// <summary>
        /// Builds a new result and leaves both inputs unchanged; percentages are weighted by image
        /// count. Example: 2 images at 10 and 1 at 40 give (10*2 + 40*1) / 3 = 20. When both counts
        /// are 0 the percentage is 0 instead of a division by zero.
        /// </summary>
        public static ImageCompressionResult Add(this ImageCompressionResult me, ImageCompressionResult other)
        {
            var newPercentage = (me.ProcessedImageCount + other.ProcessedImageCount <= 0) ? 0 : ((me.PercentageOptimized * me.ProcessedImageCount) + (other.PercentageOptimized * other.ProcessedImageCount)) / (me.ProcessedImageCount + other.ProcessedImageCount);

            return new ImageCompressionResult()
            {
                DidCompress = me.DidCompress || other.DidCompress,
                ProcessedImageCount = me.ProcessedImageCount + other.ProcessedImageCount,
                PercentageOptimized = newPercentage
            };
        }
    }

    public static class ImageCompressor
    {
        /// <summary>
        /// Minimum whole-percent reduction needed before the compressed output replaces the
        /// original; with 1, any gain that truncates to at least one percent is kept.
        /// </summary>
        private const int _threshold = 1;

        /// <summary>
        /// FullName is passed on, so a relative FileInfo is resolved against the current directory
        /// first.
        /// </summary>
        public static bool CanCompress(FileInfo filePath)
        {
            return CanCompress(filePath.FullName);
        }

        /// <summary>
        /// Uses the same extension list as the switch in CompressImages, so both must change
        /// together; matching ignores case, and a null or empty path gives false.
        /// </summary>
        public static bool CanCompress(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }

            switch (ZspPathHelper.GetExtension(filePath)?.ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg":
                case ".jpe":
                case ".png":
                case ".gif":
                case ".webp":
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Handles files strictly in list order and returns the accumulated result; every file adds
        /// 1 to ProcessedImageCount, whether it was compressed or not. A cancellation stops the
        /// loop before the next file, and files already handled stay changed.
        /// </summary>
        public static ImageCompressionResult CompressImages(ImageCompressorInput input)
        {
            ArgumentNullException.ThrowIfNull(input, nameof(input));
            ArgumentNullException.ThrowIfNull(input.ImageFilePaths, nameof(input.ImageFilePaths));
            ArgumentNullException.ThrowIfNull(input.ToolsFolderPath, nameof(input.ToolsFolderPath));

            var result = new ImageCompressionResult() { DidCompress = false };

            // Without a cache folder, no receipts are read or written and every eligible file is
            // compressed again.
            var cache = input.CacheFolderPath == null ? null : new ImageCompressionCache(input.CacheFolderPath, input.ToolsFolderPath, input.Lossy);

            var tempFolder = ZspPathHelper.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempFolder);

            try
            {
                int processedCount = 0;
                foreach (var file in input.ImageFilePaths)
                {
                    // Both the token and the Cancelable are checked before each file, so a cancel
                    // takes effect between files, never during a tool run.
                    input.CancellationToken.ThrowIfCancellationRequested();
                    CancelHelper.CheckThrowCancel(input.Cancelable);

                    switch (file.Extension.ToLowerInvariant())
                    {
                        case ".jpg":
                        case ".jpeg":
                        case ".jpe":
                        case ".png":
                        case ".gif":
                        case ".webp":
                            {
                                // The whole file is read once and reused for both the receipt
                                // check and the magic-byte check.
                                var bytes = file.ReadAllBytes();
                                // Comparing with true turns a null cache into false, so without a
                                // cache nothing is skipped.
                                if (cache?.IsUnchanged(file, bytes) == true)
                                {
                                    LogAndTraceHelper.LogInfo($"Skipping unchanged, already optimized image „{file}“.");
                                    result = result.Add(new ImageCompressionResult { DidCompress = false, ProcessedImageCount = 1 });
                                }
                                else if (isReallyMagicBytesType(file.FullName, bytes))
                                {
                                    // Animated WebP is detected only after the magic bytes confirm
                                    // a real WebP; the break below leaves the switch, so the
                                    // counter and the progress callback still run.
                                    if (file.Extension.ToLowerInvariant() == ".webp" &&
                                        ProducerImageHelper.TryGetWebPImageInfo(file, out var webPImageInfo) &&
                                        webPImageInfo.IsAnimated)
                                    {
                                        LogAndTraceHelper.LogInfo($"Not compressing file „{file}“ because animated WebP files must remain unchanged.");
                                        result = result.Add(new ImageCompressionResult { DidCompress = false, ProcessedImageCount = 1 });
                                        break;
                                    }

                                    LogAndTraceHelper.LogInfo($"Compressing file „{file}“.");
                                    bool didCompress;
                                    // didCompress is the processor's success flag. It is also true
                                    // when the tool ran but the gain stayed below the threshold,
                                    // so such files get a receipt too and are not retried.
                                    var localResult = CoreSingleFileProcessor.Process(file.FullName, _threshold, input.ToolsFolderPath.FullName, input.Lossy, out didCompress);
                                    if (didCompress)
                                    {
                                        // Remember hashes the file as it is after compression,
                                        // which is what IsUnchanged compares against on the next
                                        // run.
                                        cache?.Remember(file);
                                    }
                                    result = result.Add(localResult);

                                    LogAndTraceHelper.LogInfo($"Finished compressing file „{file}“.");
                                }
                                else
                                {
                                    // Extension and content disagree, for example PNG data in a
                                    // .jpg file; the file is counted but left untouched.
                                    LogAndTraceHelper.LogInfo($"Not compression file „{file}“, because file extension „{file.Extension}“ does not match magic bytes.");
                                    result = result.Add(new ImageCompressionResult { DidCompress = false, ProcessedImageCount = 1 });
                                }

                                break;
                            }

                        default:
                            {
                                LogAndTraceHelper.LogInfo($"Not compressing file „{file}“ because unsupported file type.");
                                result = result.Add(new ImageCompressionResult { DidCompress = false, ProcessedImageCount = 1 });
                                break;
                            }
                    }

                    // The counter grows for every file, including skipped and unsupported ones, so
                    // the callback receives 1, 2, 3 and so on up to the list length.
                    processedCount++;
                    input.OneImageProcessedLog?.Invoke(processedCount);
                }
            }
            finally
            {
                // Removes the per-call temporary folder created above, even when a file throws or
                // a cancellation is raised.
                ZspSafeFileOperations.SafeDeleteDirectory(tempFolder);
            }

            return result;
        }

        /// <summary>
        /// Recurses depth first: the files of the current folder are compressed before any
        /// subfolder is entered. Hidden and system entries are skipped at every level, and the
        /// result of each CompressImages call is not returned.
        /// </summary>
        public static void CompressImagesInFolder(ImageInFolderCompressorInput input)
        {
            ArgumentNullException.ThrowIfNull(input, nameof(input));
            ArgumentNullException.ThrowIfNull(input.FolderPath, nameof(input.FolderPath));
            ArgumentNullException.ThrowIfNull(input.ToolsFolderPath, nameof(input.ToolsFolderPath));

            // The pattern matches every file, so non-image files reach CompressImages and are
            // counted there as unsupported.
            var filesInFolder = input.FolderPath.SafeGetFiles("*.*");

            var fileInfos = filesInFolder
                .Where(file => !file.Attributes.HasFlag(FileAttributes.Hidden))
                .Where(file => !file.Attributes.HasFlag(FileAttributes.System));

            // Lossy, Cancelable and the tools folder are passed down unchanged; CacheFolderPath,
            // CancellationToken and the progress callback stay unset in this input, so nothing is
            // cached or reported per image.
            CompressImages(new ImageCompressorInput
            {
                ImageFilePaths = fileInfos.ToList(),
                Lossy = input.Lossy,
                Message = input.Message,
                ThrowExceptions = input.ThrowExceptions,
                Cancelable = input.Cancelable,
                ToolsFolderPath = input.ToolsFolderPath
            });

            var directories = input.FolderPath.SafeGetDirectories();
            foreach (var directory in directories)
            {
                if (!directory.Attributes.HasFlag(FileAttributes.Hidden) &&
                    !directory.Attributes.HasFlag(FileAttributes.System))
                {
                    // Each subfolder gets a new input carrying the same settings.
                    CompressImagesInFolder(new ImageInFolderCompressorInput
                    {
                        FolderPath = directory,
                        ThrowExceptions = input.ThrowExceptions,
                        Cancelable = input.Cancelable,
                        Lossy = input.Lossy,
                        Message = input.Message,
                        ToolsFolderPath = input.ToolsFolderPath
                    });
                }
            }
        }

        /// <summary>
        /// Compares the header bytes in content against the signatures for the file's extension.
        /// </summary>
        static bool isReallyMagicBytesType(string filePath, byte[] content)
        {
            return MagicBytesChecker.IsReallyType(filePath, content);
        }
    }

    /// <summary>
    /// Settings for CompressImages. ImageFilePaths and ToolsFolderPath are required;
    /// ToolsFolderPath is both the working directory for the tool commands and the source of the
    /// cache profile.
    /// </summary>
    public sealed class ImageCompressorInput
    {
        public List<FileInfo> ImageFilePaths { get; set; }
        public StringBuilder Message { get; set; }
        public bool Lossy { get; set; }
        public bool ThrowExceptions { get; set; }
        public Cancelable Cancelable { get; set; }
        /// <summary>
        /// Called after each file with the number of files handled so far.
        /// </summary>
        public Action<int> OneImageProcessedLog { get; set; }
        public DirectoryInfo ToolsFolderPath { get; set; }
        /// <summary>
        /// Optional (usually figure output) folder: remembers inputs whose result is already
        /// optimized, enabling build-to-build reuse where compression dominates build time.
        /// </summary>
        public DirectoryInfo CacheFolderPath { get; set; }
        /// <summary>
        /// The default token never cancels.
        /// </summary>
        public CancellationToken CancellationToken { get; set; }
    }

    /// <summary>
    /// Settings for CompressImagesInFolder; each recursion level builds its own instance.
    /// </summary>
    public sealed class ImageInFolderCompressorInput
    {
        public DirectoryInfo FolderPath { get; set; }
        public StringBuilder Message { get; set; }
        public bool Lossy { get; set; }
        public bool ThrowExceptions { get; set; }
        public Cancelable Cancelable { get; set; }
        public DirectoryInfo ToolsFolderPath { get; set; }
    }
}
