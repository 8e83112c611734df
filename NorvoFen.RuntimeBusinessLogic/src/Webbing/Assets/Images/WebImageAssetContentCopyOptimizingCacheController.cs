/*
 * Remembers the width at which each image was last processed, for each pair of working-copy and
 * content-copy paths, so a caller can skip work that is already done. The entries sit in _cache,
 * which checkLoad fills lazily from the project's dynamic settings as tab-separated lines.
 * writeBack stores them after every mark, and flush also flushes the settings when the project
 * raises Closing. Callers ask NeedProcessImage before processing and call MarkImageAsProcessed
 * afterwards. While the project is not loaded, the cache stays null: every query then answers true
 * and marks are not kept.
 */
using ZetaShortPaths;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images
{
    public class WebImageAssetContentCopyOptimizingCacheController
    {
        /// <summary>
        /// One cache entry: a path pair and the image width recorded for it.
        /// </summary>
        [DebuggerDisplay("WC = {WorkingCopyFilePath}, CC = {ContentCopyFilePath}, width = {ImageWidthInPixel}")]
        class CacheInfo
        {
            public string WorkingCopyFilePath { get; set; }
            public string ContentCopyFilePath { get; set; }
            public int ImageWidthInPixel { get; set; }
        }



        // ======================================================================

        private readonly WebProject _project;

        /// <summary>
        /// Null until checkLoad runs with a loaded project; ClearCache sets it back to null, so the
        /// next call reloads from the settings.
        /// </summary>
        private List<CacheInfo> _cache;



        // ======================================================================

        public WebImageAssetContentCopyOptimizingCacheController(WebProject project)
        {
            _project = project;
            // Writes pending entries and flushes the settings when the project closes, because
            // marks alone only update the in-memory settings object.
            _project.Events.Closing.Add(new EventHandler((a, b) => flush()));
        }

        // ======================================================================
               
        public bool NeedProcessImage(int maxWidthInPixel, string workingCopyFilePath, string contentCopyFilePath)
        {
            checkLoad();

            // Paths compare case-insensitively, and the stored width must also be close enough to
            // the requested maximum. A null cache is treated as empty, which makes the answer
            // true.
            if ((_cache ?? new List<CacheInfo>()).FirstOrDefault(c => c.ContentCopyFilePath.EqualsNoCase(contentCopyFilePath) && c.WorkingCopyFilePath.EqualsNoCase(workingCopyFilePath) && isCloseEnough(c.ImageWidthInPixel, maxWidthInPixel)) == null)
            {
                LogCentral.Current.LogInfo(string.Format("NeedProcessImage: HAS to process image '{0}' to '{1}', max width: '{2}'.", workingCopyFilePath, contentCopyFilePath, maxWidthInPixel));
                return true;
            }
            LogCentral.Current.LogInfo(string.Format("NeedProcessImage: Does NOT need to process image '{0}' to '{1}', max width: '{2}'.", workingCopyFilePath, contentCopyFilePath, maxWidthInPixel));
            return false;
        }

        // ----------------------------------------------------------------------

        static bool isCloseEnough(int isWidth, int shouldHaveWidth)  // width of image
        {
            // A stored width that is too small never counts. Otherwise it may be at most 20%
            // larger: for a requested 500, a stored 550 gives 1.1 and passes, and 650 gives 1.3
            // and fails. A requested width of 0 gives infinity or NaN, and both fail the test.
            if (isWidth < shouldHaveWidth) return false;
            
            double result = (float)isWidth / shouldHaveWidth;
            return result <= 1.20;
        }

        // ----------------------------------------------------------------------

        public void MarkImageAsProcessed(int imageWidthInPixel, string workingCopyFilePath, string contentCopyFilePath)
        {
            checkLoad();

            if (_cache != null)
            {
                // Looks up by path pair only and ignores width, so marking a pair again overwrites
                // its width instead of adding a second entry.
                CacheInfo cacheInfo =
                    _cache.FirstOrDefault(
                        c =>
                        c.ContentCopyFilePath.EqualsNoCase(contentCopyFilePath) &&
                        c.WorkingCopyFilePath.EqualsNoCase(workingCopyFilePath));
                if (cacheInfo == null)
                {
                    cacheInfo = new CacheInfo();
                    _cache.Add(cacheInfo);
                }

                cacheInfo.ImageWidthInPixel = imageWidthInPixel;
                cacheInfo.WorkingCopyFilePath = workingCopyFilePath;
                cacheInfo.ContentCopyFilePath = contentCopyFilePath;
            }

            // Updates the settings text on every mark; the settings are flushed only by flush.
            writeBack();
        }

        // ----------------------------------------------------------------------

        public void ClearCache()
        {
            LogCentral.Current.LogInfo("NeedProcessImage: Lösche Cache.");
            checkLoad();
            if (_cache != null)
            {
                // Clears and flushes before nulling, so the stored text becomes empty and a later
                // reload finds nothing.
                _cache.Clear();
                flush();
                _cache = null;
            }
        }

        // ----------------------------------------------------------------------

        private void checkLoad()
        {
            if (_cache == null && _project != null && _project.IsLoaded)
            {
                _cache = new List<CacheInfo>();

                // A missing or non-string settings value counts as empty.
                string text = _project.SettingsDynamic["WebImageAssetContentCopyOptimizingCacheController.Data"] as string ?? string.Empty;

                if (!string.IsNullOrWhiteSpace(text))
                {
                    // One entry per line, with the fields working-copy path, content-copy path and
                    // width, separated by tabs. Empty fields are removed, so a line with an empty
                    // path has fewer than three fields and is skipped.
                    string[] lines = text.Split(new string[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string line in lines)
                    {
                        string[] fields = line.Split(new char[] {'\t'}, StringSplitOptions.RemoveEmptyEntries);
                        if (fields.Length == 3)
                        {
                            _cache.Add(new CacheInfo
                                {
                                    WorkingCopyFilePath = fields[0],
                                    ContentCopyFilePath = fields[1],
                                    ImageWidthInPixel = ConvertHelper.ToInt32(fields[2])
                                });
                        }
                    }
                }
            }
        }

        // ----------------------------------------------------------------------

        private void writeBack()
        {
            if (_cache != null && _project != null && _project.IsLoaded)
            {
                StringBuilder sb = new StringBuilder();
                foreach (CacheInfo cacheInfo in _cache)
                {
                    sb.AppendFormat("{0}\t{1}\t{2}", cacheInfo.WorkingCopyFilePath, cacheInfo.ContentCopyFilePath, cacheInfo.ImageWidthInPixel);
                    sb.AppendLine();
                }

                // Trim drops the newline after the last entry.
                _project.SettingsDynamic["WebImageAssetContentCopyOptimizingCacheController.Data"] = sb.ToString().Trim();
            }
        }

        // ----------------------------------------------------------------------

        private void flush()
        {
            if (_cache != null && _project != null && _project.IsLoaded)
            {
                writeBack();

                _project.SettingsDynamic.Flush();
            }
        }
    }
}
