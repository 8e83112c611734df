/*
 * Serves a template project's files through one of two read providers: file name lists, text
 * content with its encoding, and page-area definitions parsed from <zp:grid type="area"> markup.
 * The memory provider works from a lazily filled, lock-guarded set of per-file entries, and each
 * entry loads its content and area infos on first use and keeps them. The file-system provider
 * reads the disk on every call. IsCacheActive chooses the provider from the host's
 * application-level caching flag, and ClearCache and the scavenge notification reapply it, which
 * empties the file set for non-widget projects. Each instance registers with AppCacheManager when
 * built and unregisters on dispose or finalization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Create;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBase.Sys;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Data.Caching;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Managers
{
public class TemplateFileManager : IActivatableCache, IDataCacheManagerNotification, IDisposable
{
    private readonly IRuntimeBusinessLogicHost _host;
    private readonly TemplateProject _templateProject;
    /// <summary>
    /// Every public read method delegates to this provider, so callers get cached or on-disk data
    /// depending on the last IsCacheActive assignment.
    /// </summary>
    private IReadProvider _currentReadProvider;
    /// <summary>
    /// Singleline lets the lazy (.*?) capture span line breaks, and the lazy match stops at the
    /// nearest closing tag, so each grid block is matched on its own.
    /// </summary>
    private static readonly Regex RxGrid = new Regex(@"<zp:grid\s+type\s*=\s*""area""\s*>(.*?)</zp:grid>", RegexOptions.Compiled | RegexOptions.Singleline);
    /// <summary>
    /// Captures a parameter name made of word characters, underscores or hyphens, and a value of
    /// one or more non-quote characters; the tag must be self-closing.
    /// </summary>
    private static readonly Regex RxGridParam = new Regex(@"<zp:param\s+name\s*=\s*""([\w_-]+)""\s+value\s*=\s*""([^""]+)""\s*/>", RegexOptions.Compiled | RegexOptions.Singleline);
    /// <summary>
    /// Splits on each semicolon, so "news;teaser" gives "news" and "teaser".
    /// </summary>
    private static readonly Regex RxSplit = new Regex(@"\;", RegexOptions.Compiled | RegexOptions.Singleline);
    /// <summary>
    /// Holds an entry for each non-image file of the templates folder. GetCacheForAllFiles fills it
    /// and ClearCacheForAllFiles empties it; callers hold _cacheLock while reading or filling it.
    /// </summary>
    private readonly HashSet<FileInMemoryInfo> _cacheForAllFiles = new HashSet<FileInMemoryInfo>();
    private readonly Object _cacheLock = new Object();
    /// <summary>
    /// Starts at MinValue, so the first scavenge notification always clears.
    /// </summary>
    private DateTime _lastScavengeTime = DateTime.MinValue;
    /// <summary>
    /// Minimum gap of two hours between clears triggered by scavenging.
    /// </summary>
    private static readonly TimeSpan ScavengeDelta = new TimeSpan(2, 0, 0);

        public TemplateFileManager(IRuntimeBusinessLogicHost host, TemplateProject templateProject)
        {
            _host = host;
            _templateProject = templateProject;
            // The memory provider must be set before the IsCacheActive self-assignment, because
            // the getter consults the host's caching flag only while a memory provider is in
            // place; the setter then either keeps a memory provider or switches to the file-system
            // one.
            _currentReadProvider = new ReadFromMemoryProvider(this);
            ((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
            // Registration lets the application cache manager call ClearCache and the scavenge
            // notification; doDispose undoes it.
            AppCacheManager.SafeRegisterCache(host, this);
        }

        #region IActivatableCache Members

        bool IActivatableCache.IsCacheActive
        {
            get
            {
                // Once the file-system provider is in place this reports false whatever the host
                // setting is, so reapplying the value through the setter keeps reads on disk.
                if (!(_currentReadProvider is ReadFromMemoryProvider))
                {
                    return false;
                }
                bool useApplicationLevelCaching = _host.AppCacheManager.UseApplicationLevelCaching;
                return useApplicationLevelCaching;
            }
            set
            {
                // Enabling always installs a fresh memory provider; for non-widget projects the
                // shared file set is emptied too, so entries and their loaded content are rebuilt
                // on the next access.
                if(value == true)
                {
                    _currentReadProvider = new ReadFromMemoryProvider(this);
                    if (!_templateProject.IsWidgetsTemplateProject)
                    {
                        ClearCacheForAllFiles();
                    }
                }
                else
                {
                    _currentReadProvider = new ReadFromFileSystemProvider(this);
                }
            }
        }

        void IActivatableCache.ClearCache()
        {
            // Reapplies the current value only for a loaded non-widget project: with application
            // caching on, this empties the file set; with it off, reads switch to disk.
            if (_templateProject != null && _templateProject.IsLoaded && _templateProject.IsWidgetsTemplateProject == false)
            {
                ((IActivatableCache) this).IsCacheActive = ((IActivatableCache) this).IsCacheActive;
            }
        }

        #endregion

        /// <summary>
        /// Some data cache (page item data, ProducerScript cache) is cleared. 
        /// If necessary, you could decide, if you want to clear the cache on your own.
        /// </summary>
        void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
        {
        }

        /// <summary>
        /// Expired items are on their own.
        /// </summary>
        void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
        {
            // Clears at most once per ScavengeDelta. After a clear at 10:00, a notification at
            // 11:30 does nothing and one at 12:01 clears and resets the timestamp.
            if (_lastScavengeTime + ScavengeDelta < DateTime.Now)
            {                
                ((IActivatableCache) this).ClearCache();
                _lastScavengeTime = DateTime.Now;
            }
        }


        /// <summary>
        /// Dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            doDispose();
            // Suppressing finalization after an explicit Dispose keeps the unregistration from
            // running a second time from the finalizer.
            GC.SuppressFinalize(this);
        }

        ~TemplateFileManager()
        {
            doDispose();
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        private void doDispose()
        {
            AppCacheManager.SafeUnregisterCache(_host, this);
        }     

        public ZlpFileInfo[] GetFilePaths(string filePattern)
        {
            return _currentReadProvider.GetFilePaths(filePattern);
        }

        /// <summary>
        /// Liefert "*.*"-Dateien fürs ProducerScript-FileDialog
        /// </summary>
        /// <remarks>
        /// Rückweg umrechnen via GetScriptFilePathsFromPhysicalFilePaths.
        /// </remarks>
        public string[] GetFileNames(bool omitExtension)
        {
            // With the memory provider, image files are never listed, because the cache leaves
            // them out.
            string[] allFileNames = _currentReadProvider.GetAllFileNames();
            if (allFileNames != null && allFileNames.Length > 0)
            {
                HashSet<string> fileNames = new HashSet<string>();
                foreach (string path in allFileNames)
                {
                    // Names are collected in a set, so with omitExtension "main.html" and
                    // "main.htm" both become a single "main".
                    fileNames.Add(omitExtension ? ZlpPathHelper.GetFileNameWithoutExtension(path) : ZlpPathHelper.GetFileNameFromFilePath(path));
                }
                return fileNames.ToArray();                
            }
            // A null or empty provider result is returned unchanged.
            return allFileNames; 
        }

        /// <summary>
        /// High-Speed optimized.
        /// </summary>
        public WebPageAreaInfoCollection GetAreaInfosFromTemplateFile(ZlpFileInfo templateFilePath)
        {
           return _currentReadProvider.GetAreaInfosFromTemplateFile(templateFilePath);
        }

        /// <summary>
        /// Get the content of a template file.
        /// </summary>
        public string GetTemplateFileContent(ZlpFileInfo templateFilePath, out Encoding encoding)
        {
            return _currentReadProvider.GetTemplateFileContent(templateFilePath, out encoding);
        }

        private IEnumerable<FileInMemoryInfo> getAll()
        {
            HashSet<FileInMemoryInfo> result = new HashSet<FileInMemoryInfo>();
            ZlpDirectoryInfo templatesFolder = _templateProject.Settings.TemplatesFolder;
            // A missing templates folder yields an empty set rather than an error.
            if (templatesFolder.Exists)
            {
                ZlpFileInfo[] templateFiles = templatesFolder.GetFiles();
                foreach (ZlpFileInfo templateFile in templateFiles)
                {
                    //Avoid caching, if image file, i.e. embedded images.
                    if (!ReadFromFileSystemProvider.IsUnsupportedTemplateFileExtension(templateFile.Extension))
                    {
                        result.Add(new FileInMemoryInfo(templateFile));                        
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Get all relevant tags, i.e. page areas from template file
        /// </summary>
        private static WebPageAreaInfoCollection doGetAreaInfos(ZlpFileInfo templateFilePath)
        {
            WebPageAreaInfoCollection collection = new WebPageAreaInfoCollection();

            // The list holds only the requested file, so the loop runs once and every area gets
            // that file's full path as RootFileName.
            List<ZlpFileInfo> templateFileParts = new List<ZlpFileInfo> {templateFilePath};
            foreach (ZlpFileInfo templateFileInfo in templateFileParts)
            {
                Encoding encoding;
                // Reads the file from disk on every call; the memory provider avoids repeats by
                // keeping the result in each FileInMemoryInfo.
                string content = UnicodeString.ReadTextFile(templateFileInfo,out encoding);
                MatchCollection tagMatches = RxGrid.Matches(content);
                foreach (Match tag in tagMatches)
                {
                    List<Group> effectiveMatchGroups = tag.GetEffectiveMatchGroups();
                    var areaInfo = new WebPageAreaInfo
                    {
                        RootFileName = templateFilePath.FullName
                    };
                    // Index 1 of the effective groups is used as the text between the grid tags,
                    // which is then searched for parameters.
                    string innerTag = effectiveMatchGroups[1].Value;
                    MatchCollection tagValueMatches = RxGridParam.Matches(innerTag);
                    foreach (Match tagValueMatch in tagValueMatches)
                    {
                        List<Group> paramValueMatches = tagValueMatch.GetEffectiveMatchGroups();
                        string paramName = paramValueMatches[1].Value;
                        string paramValue = paramValueMatches[2].Value;

                        // Parameter names other than those tested below are ignored.
                        if (paramName == "area-name")
                        {
                            areaInfo.Name = paramValue;
                        }
                        else if (paramName == "area-name-ui")
                        {
                            areaInfo.UIName = paramValue;
                        }
                        else if (paramName == "max-columns")
                        {
                            areaInfo.MaxColumns = ConvertHelper.ToInt32(paramValue);
                        }
                        else if (paramName == "rss")
                        {
                            // Allowed when the value is empty, is "allow", or converts to true.
                            areaInfo.AllowRssFeedFromPageItems = string.IsNullOrEmpty(paramValue) || paramValue == "allow" ||
                                                                 ConvertHelper.ToBoolean(paramValue);
                        }
                        else if (paramName == "orderposition")
                        {
                            areaInfo.OrderPosition = ConvertHelper.ToInt32(paramValue);
                        }
                        else if (paramName == "valid-articlestyle" && paramValue != "*")
                        {
                            // "*" adds nothing; a single style is added as is, and "news;teaser"
                            // adds two entries.
                            if (!paramValue.Contains(";"))
                            {
                                areaInfo.ValidArticleStyles.Add(paramValue);
                            }
                            else
                            {
                                string[] styleNames = RxSplit.Split(paramValue);
                                areaInfo.ValidArticleStyles.AddRange(styleNames);
                            }
                        }
                    }

                    // A later grid with the same area name replaces the earlier one in the
                    // dictionary.
                    collection.AreaInfos[areaInfo.Name] = areaInfo;

                    //Identifiziere das Schlüsselbund
                    collection.AreasString = areaInfo.Name + collection.AreasString;
                }
            }

            return collection;
        }

        private void ClearCacheForAllFiles()
        {
            lock (_cacheLock)
            {
                _cacheForAllFiles.Clear();
            }
        }

        private IEnumerable<FileInMemoryInfo> GetCacheForAllFiles()
        {
            // Callers must hold _cacheLock. If the folder has no cacheable files, the set stays
            // empty and the folder is scanned again on every call.
            if (_cacheForAllFiles.Count <= 0)
            {
                _cacheForAllFiles.UnionWith(getAll());
            }
            return _cacheForAllFiles;
        }

        /// <summary>
        /// Per-file cache entry: content, encoding and area infos are each loaded once on first
        /// access and kept until the entry is dropped by ClearCacheForAllFiles.
        /// </summary>
        private class FileInMemoryInfo: IComparable, IComparable<FileInMemoryInfo>, IEquatable<FileInMemoryInfo>
        {
            private readonly ZlpFileInfo _filePath;

            private WebPageAreaInfoCollection _areaInfos;
            private Encoding _encoding;
            private string _fileContent;
            
            public FileInMemoryInfo(ZlpFileInfo filePath)
            {
                _filePath = filePath;
            }

            public ZlpFileInfo FilePath
            {
                get { return _filePath; }
            }

            public string FileContent
            {
                get
                {
                    // The encoding is filled by the same read, so Encoding stays null until
                    // FileContent has been read once.
                    if (_fileContent == null)
                    {
                        _fileContent = UnicodeString.ReadTextFile(_filePath, out _encoding);
                    }
                    return _fileContent;
                }
            }

            public Encoding Encoding
            {
                get { return _encoding; }
            }

            public WebPageAreaInfoCollection AreaInfos
            {
                // Parsed by doGetAreaInfos, which reads the file from disk itself rather than
                // using the cached FileContent.
                get { return _areaInfos ?? (_areaInfos = doGetAreaInfos(_filePath)); }
            }

            public int CompareTo(Object obj)
            {
                return CompareTo(obj as FileInMemoryInfo);
            }

            public int CompareTo(FileInMemoryInfo other)
            {
                // Ordering and equality both compare full paths ordinally, ignoring case.
                return String.Compare(_filePath.FullName, other._filePath.FullName, StringComparison.OrdinalIgnoreCase);
            }

            public bool Equals(FileInMemoryInfo other)
            {
                return String.Compare(_filePath.FullName, other._filePath.FullName, StringComparison.OrdinalIgnoreCase) == 0;
            }
        }

        /// <summary>
        /// Implemented by the file-system and memory providers; TemplateFileManager switches
        /// between them through IsCacheActive.
        /// </summary>
        private interface IReadProvider
        {
            ZlpFileInfo[] GetFilePaths(string filePattern);
            string[] GetAllFileNames();
            WebPageAreaInfoCollection GetAreaInfosFromTemplateFile(ZlpFileInfo templateFilePath);
            string GetTemplateFileContent(ZlpFileInfo templateFilePath, out Encoding encoding);
        }

        #region Objects to read from file system

        private sealed class ReadFromFileSystemProvider : IReadProvider
        {
            private readonly TemplateFileManager _manager;

            public ReadFromFileSystemProvider(TemplateFileManager manager)
            {
                _manager = manager;
            }

            /// <summary>
            /// Determines whether this is a supported file type for the template provider.
            /// </summary>
            internal static bool IsUnsupportedTemplateFileExtension(string extension)
            {
                // A null or empty extension counts as unsupported, so files without an extension
                // are excluded too.
                if (String.IsNullOrEmpty(extension))
                {
                    return true;
                }
                // Dots are trimmed and case is lowered, so ".PNG" becomes "png" and is treated as
                // an image.
                extension = extension.Trim(new[] {'.'}).ToLowerInvariant();
                switch (extension)
                {
                    case "png":
                    case "gif":
                    case "jpg":
                    case "jpeg":
                    case "bmp":
                        return true;
                    default:
                        return false;
                }
            }

            /// <summary>
            /// Unlike the memory provider, the pattern is not filtered by extension here, so image
            /// files can appear in the result.
            /// </summary>
            public ZlpFileInfo[] GetFilePaths(string filePattern)
            {
                ZlpDirectoryInfo templateFolder = _manager._templateProject.Settings.TemplatesFolder;
                if (!templateFolder.Exists)
                {
                    return new ZlpFileInfo[0];
                }
                return templateFolder.GetFiles(filePattern);
            }

            public string[] GetAllFileNames()
            {
                HashSet<string> fileNames = new HashSet<string>();
                ZlpDirectoryInfo templateFolder = _manager._templateProject.Settings.TemplatesFolder;
                if (templateFolder.Exists)
                {
                    ZlpFileInfo[] templateFiles = templateFolder.GetFiles();
                    foreach (ZlpFileInfo templateFile in templateFiles)
                    {
                        if (!IsUnsupportedTemplateFileExtension(templateFile.Extension))
                        {
                            fileNames.Add(templateFile.Name);
                        }
                    }
                }
                return fileNames.ToArray();                
            }

            public WebPageAreaInfoCollection GetAreaInfosFromTemplateFile(ZlpFileInfo templateFilePath)
            {
                return TemplateFileManager.doGetAreaInfos(templateFilePath);
            }

            public string GetTemplateFileContent(ZlpFileInfo templateFilePath, out Encoding encoding)
            {
                return UnicodeString.ReadTextFile(templateFilePath, out encoding);
            }
        }
        #endregion

        #region Objects to read from fast memory

        private sealed class ReadFromMemoryProvider : IReadProvider
        {
            private readonly TemplateFileManager _manager;

            public ReadFromMemoryProvider(TemplateFileManager manager)
            {
                _manager = manager;
            }

            public ZlpFileInfo[] GetFilePaths(string filePattern)
            {
                // The DOS pattern is turned into a regular expression, because the cached entries
                // are matched in memory instead of through the directory.
                string translatedFilePattern = ProducerStringHelper.ConvertDosWildcardsToRegex(filePattern);

                HashSet<ZlpFileInfo> set = new HashSet<ZlpFileInfo>();
                lock (_manager._cacheLock)
                {
                    // Only cached entries are searched, so image files and files added after the
                    // cache was filled are not returned; names are matched ignoring case.
                    foreach (FileInMemoryInfo info in _manager.GetCacheForAllFiles().Where(info => Regex.IsMatch(info.FilePath.Name, translatedFilePattern, RegexOptions.IgnoreCase)))
                    {
                        set.Add(info.FilePath);
                    }
                }

                return set.ToArray();
            }

            public string[] GetAllFileNames()
            {
                HashSet<string> fileNames = new HashSet<string>();
                lock (_manager._cacheLock)
                {
                    foreach (FileInMemoryInfo info in _manager.GetCacheForAllFiles())
                    {
                        fileNames.Add(info.FilePath.Name);
                    }
                }

                return fileNames.ToArray();
            } 
        
            public WebPageAreaInfoCollection GetAreaInfosFromTemplateFile(ZlpFileInfo templateFilePath)
            {
                WebPageAreaInfoCollection areaInfoCollection;
                // The lock is held while a cached entry parses its file, so concurrent first reads
                // wait for each other.
                lock (_manager._cacheLock)
                {
                    // A path that is not among the cached files, for example a file created after
                    // the cache was filled, is read from disk without being cached.
                    var fileInfo = _manager.GetCacheForAllFiles().FirstOrDefault(info => String.Compare(info.FilePath.FullName, templateFilePath.FullName, StringComparison.OrdinalIgnoreCase) == 0) ?? new FileInMemoryInfo(templateFilePath);
                    // The result is kept on a cached entry only; a fallback entry created here is
                    // discarded after this call.
                    areaInfoCollection = fileInfo.AreaInfos;
                }
                return areaInfoCollection;
            }

            public string GetTemplateFileContent(ZlpFileInfo templateFilePath, out Encoding encoding)
            {
                string fileContent;
                lock (_manager._cacheLock)
                {
                    var fileInfo = _manager.GetCacheForAllFiles().FirstOrDefault(info => String.Compare(info.FilePath.FullName, templateFilePath.FullName, StringComparison.OrdinalIgnoreCase) == 0) ?? new FileInMemoryInfo(templateFilePath);
                    // FileContent must be read before Encoding, because reading the content is
                    // what sets the encoding.
                    fileContent = fileInfo.FileContent;
                    encoding = fileInfo.Encoding;

                }
                return fileContent;
            }
        }
        #endregion
    }
}
