/*
 * Supplies template file listings, raw template text, and the page areas and teaser names declared
 * in templates. It reads either straight from the templates folder or from an in-memory cache of
 * that folder. Every public call is forwarded to the current IReadProvider. The memory provider
 * fills a shared set of FileInMemoryInfo entries on demand under _cacheLock, and each entry reads
 * its file content and area infos on first use. Setting IActivatableCache.IsCacheActive swaps the
 * provider and can empty the cache, and scavenge notifications trigger such a reset at most once
 * every two hours.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

using NorvoFen.RuntimeBase.Code.Caching;
using NorvoFen.RuntimeBase.Code.Sys;

using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.Collections;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Managers
{
    public class TemplateFileManager: TemplateManagerBase, IActivatableCache, IDataCacheManagerNotification
    {
        #region Private fields
        /// <summary>
        /// Strategy that every public read goes through; the IsCacheActive setter replaces it with
        /// a new instance and never mutates it.
        /// </summary>
        private IReadProvider _currentReadProvider;
        private int _scavengeCount;
        /// <summary>
        /// Cached entries for the files in the templates folder. An empty set means not loaded yet,
        /// and getCacheFor_AllFiles refills it on next access. The memory provider reads it under
        /// _cacheLock.
        /// </summary>
        private readonly Set<FileInMemoryInfo> _cacheFor_AllFiles = new Set<FileInMemoryInfo>();
        private readonly object _cacheLock = new object();
        /// <summary>
        /// MinValue makes the first scavenge notification always pass the two-hour check.
        /// </summary>
        private DateTime _lastScavengeTime = DateTime.MinValue;

        /// <summary>
        /// Captures the inner markup of each &lt;zp:grid type="area"&gt;...&lt;/zp:grid&gt; block.
        /// The lazy .*? keeps neighbouring blocks apart, and Singleline lets a block span lines.
        /// </summary>
        private static readonly Regex _rxGrid = new Regex("<zp:grid\\s+type\\s*=\\s*\"area\"\\s*>(.*?)</zp:grid>", RegexOptions.Compiled | RegexOptions.Singleline);
        /// <summary>
        /// Captures the name and value of each self-closing &lt;zp:param name="..."
        /// value="..."/&gt;. Names allow word characters and hyphens, so area-name and
        /// valid-articlestyle match.
        /// </summary>
        private static readonly Regex _rxGridParam = new Regex("<zp:param\\s+name\\s*=\\s*\"([\\w_-]+)\"\\s+value\\s*=\\s*\"([^\"]+)\"\\s*/>", RegexOptions.Compiled | RegexOptions.Singleline);
        private static readonly Regex _rxSplit = new Regex("\\;", RegexOptions.Compiled | RegexOptions.Singleline);
        /// <summary>
        /// Captures the teaser name in #html(name) or #html('name'); optional quotes and
        /// surrounding whitespace stay outside the group.
        /// </summary>
        private static readonly Regex _rxTeaser = new Regex("#html\\(\\s*\\'?([^'\\)]+)\\'?\\s*\\)", RegexOptions.Compiled | RegexOptions.Singleline);
        /// <summary>
        /// Minimum gap of two hours between cache resets caused by scavenging.
        /// </summary>
        private static readonly TimeSpan _scavengeDelta = new TimeSpan(2, 0, 0);
        #endregion

        #region Nested types
        /// <summary>
        /// Both read sources answer the same four queries, so the manager can switch between them
        /// at runtime without callers noticing.
        /// </summary>
        private interface IReadProvider
        {
            FileInfo[] GetFilePaths(string filePattern);
            string[] GetAllFileNames();
            WebPageAreaInfoCollection GetAreaInfosFromTemplateFile(FileInfo templateFilePath);
            string GetTemplateFileContent(FileInfo templateFilePath, out Encoding encoding);
        }

        /// <summary>
        /// Reads from disk on every call and keeps nothing; installed when IsCacheActive is set to
        /// false.
        /// </summary>
        private sealed class ReadFromFileSystemProvider: IReadProvider
        {
            private readonly TemplateFileManager _manager;

            public ReadFromFileSystemProvider(TemplateFileManager manager)
            {
                _manager= manager;
            }

            #region IReadProvider Members
            public FileInfo[] GetFilePaths(string filePattern)
            {
                return _manager.TemplateProject.Settings.TemplatesFolder.GetFiles(filePattern);
            }

            public string[] GetAllFileNames()
            {
                Set<string> myNames = new Set<string>();
                FileInfo[] myFilePaths = _manager.TemplateProject.Settings.TemplatesFolder.GetFiles();
                foreach (var myFilePath in myFilePaths)
                {
                    myNames.Add(myFilePath.Name);
                }
                return myNames.ToArray();
            }

            public WebPageAreaInfoCollection GetAreaInfosFromTemplateFile(FileInfo templateFilePath)
            {
                return doGetAreaInfos(templateFilePath);
            }

            public string GetTemplateFileContent(FileInfo templateFilePath, out Encoding encoding)
            {
                return UnicodeString.ReadTextFile(templateFilePath, out encoding);
            }
            #endregion
        }

        /// <summary>
        /// Serves every query from the manager's shared FileInMemoryInfo set. It holds _cacheLock
        /// while enumerating or searching, so clearCacheFor_AllFiles cannot empty the set mid-read.
        /// </summary>
        private sealed class ReadFromMemoryProvider: IReadProvider
        {
            private readonly TemplateFileManager _manager;

            public ReadFromMemoryProvider(TemplateFileManager manager)
            {
                _manager = manager;
            }

            #region IReadProvider Members
            public FileInfo[] GetFilePaths(string filePattern)
            {
                // The pattern is turned into a regular expression by ConvertDosWildcardsToRegex.
                // That expression is tested case-insensitively against each cached file name, not
                // the full path.
                String myRegEx = filePattern.ConvertDosWildcardsToRegex();
                Set<FileInfo> myRetval = new Set<FileInfo>();

                lock (_manager._cacheLock)
                {
                    foreach (FileInMemoryInfo memoryInfo in _manager.getCacheFor_AllFiles())
                    {
                        if (Regex.IsMatch(memoryInfo.FilePath.Name, myRegEx, RegexOptions.IgnoreCase))
                        {
                            myRetval.Add(memoryInfo.FilePath);
                        }
                    }
                }
                return myRetval.ToArray();
            }

            public string[] GetAllFileNames()
            {
                Set<string> myNames= new Set<string>();
                lock (_manager._cacheLock)
                {
                    foreach (FileInMemoryInfo memoryInfo in _manager.getCacheFor_AllFiles())
                    {
                        myNames.Add(memoryInfo.FilePath.Name);
                    }
                }
                return myNames.ToArray();
            }

            public WebPageAreaInfoCollection GetAreaInfosFromTemplateFile(FileInfo templateFilePath)
            {
                lock (_manager._cacheLock)
                {
                    // Lookup is by case-insensitive full path. The entry's AreaInfos are parsed on
                    // the first request and then kept until the cache is cleared.
                    return _manager.getCacheFor_AllFiles().Find(info => string.Compare(info.FilePath.FullName, templateFilePath.FullName, true) == 0).AreaInfos;
                }
            }

            public String GetTemplateFileContent(FileInfo templateFilePath, out Encoding encoding)
            {
                String myRetval;
                lock (_manager._cacheLock)
                {
                    FileInMemoryInfo memoryInfo = _manager.getCacheFor_AllFiles().Find(info => string.Compare(info.FilePath.FullName, templateFilePath.FullName, true) == 0);
                    // FileContent must be read before Encoding, because the encoding is only
                    // filled in as a side effect of the first content read.
                    myRetval = memoryInfo.FileContent;
                    encoding = memoryInfo.Encoding;
                }
                return myRetval;
            }
            #endregion
        }

        /// <summary>
        /// One cached template file, identified by its full path compared case-insensitively.
        /// Content, encoding and area infos load lazily and stay for the life of the entry.
        /// </summary>
        private class FileInMemoryInfo: IComparable, IComparable<FileInMemoryInfo>, IEquatable<FileInMemoryInfo>
        {
            private readonly FileInfo _filePath;
            private String _fileContent;
            private Encoding _encoding;
            public WebPageAreaInfoCollection _areaInfos;

            public FileInMemoryInfo(FileInfo filePath)
            {
                _filePath = filePath;
            }

            public FileInfo FilePath
            {
                get { return _filePath; }
            }

            public String FileContent
            {
                get
                {
                    // The first access reads the file and captures its encoding together. Later
                    // calls return the stored text even if the file has since changed on disk.
                    if (_fileContent == null)
                    {
                        _fileContent = UnicodeString.ReadTextFile(_filePath, out _encoding);
                    }
                    return _fileContent;
                }
            }

            public Encoding Encoding
            {
                // Null until FileContent has been read at least once.
                get { return _encoding; }
            }

            public WebPageAreaInfoCollection AreaInfos
            {
                get
                {
                    if (_areaInfos == null)
                    {
                        _areaInfos = doGetAreaInfos(_filePath);
                    }
                    return _areaInfos;
                }
            }

            #region IComparable Members
            public Int32 CompareTo(Object obj)
            {
                return CompareTo(obj as FileInMemoryInfo);
            }
            #endregion

            #region IComparable<FileInMemoryInfo> Members
            public Int32 CompareTo(FileInMemoryInfo other)
            {
                // Ordering ignores case, e.g. C:\T\Home.html and c:\t\home.HTML compare equal,
                // which agrees with Equals.
                return String.Compare(_filePath.FullName, other._filePath.FullName, true);
            }
            #endregion

            #region IEquatable<FileInMemoryInfo> Members
            public Boolean Equals(FileInMemoryInfo other)
            {
                return String.Compare(_filePath.FullName, other._filePath.FullName, true) == 0;
            }
            #endregion
        }
        #endregion

        #region Constructors
        public TemplateFileManager(TemplateProject templateProject): base(templateProject)
        {
            // Starts with the memory provider, then writes IsCacheActive back to itself. The
            // getter now reduces to UseApplicationLevelCaching, so the setter either installs a
            // fresh memory provider and clears the cache, or falls back to the file system
            // provider.
            _currentReadProvider = new ReadFromMemoryProvider(this);

            ((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
            // Registers with the application cache manager; doDispose reverses this through
            // SafeUnregisterCache.
            Host.Current.ApplicationCacheManager.RegisterCache(this);
        }

        /// <summary>
        /// Unregisters even when Dispose is never called; Dispose suppresses this finalizer so the
        /// step is not repeated.
        /// </summary>
        ~TemplateFileManager()
        {
            doDispose();
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            doDispose();
            GC.SuppressFinalize(this);
        }

        private void doDispose()
        {
            NorvoFen.RuntimeBase.Code.AppHost.Host.SafeUnregisterCache(this);
        }
        #endregion

        #region Public methods
        public FileInfo[] GetFilePaths(String filePattern)
        {
            return _currentReadProvider.GetFilePaths(filePattern);
        }
        
        /// <summary>
        /// Names containing ".frame." are left out. With omitExtension only the last extension is
        /// dropped, e.g. home.html becomes home, while home.frame.top.html is skipped entirely. A
        /// null or empty list from the provider is returned unchanged.
        /// </summary>
        public String[] GetFileNames(Boolean omitExtension)
        {
            var myFileNames= _currentReadProvider.GetAllFileNames();
            if (myFileNames != null && myFileNames.Length > 0)
            {
                var myNames = new Set<String>();
                foreach (var element in myFileNames)
                {
                    if (element.Contains(".frame.") == false)
                    {
                        if (omitExtension)
                        {
                            myNames.Add(Path.GetFileNameWithoutExtension(element));
                        }
                        else
                        {
                            myNames.Add(element);
                        }
                    }
                }
                return myNames.ToArray();
            }
            return myFileNames;
        }

        public WebPageAreaInfoCollection GetAreaInfosFromTemplateFile(FileInfo templateFilePath)
        {
            return _currentReadProvider.GetAreaInfosFromTemplateFile(templateFilePath);
        }
        
        public string GetTemplateFileContent(FileInfo templateFilePath, out Encoding encoding)
        {
            return _currentReadProvider.GetTemplateFileContent(templateFilePath, out encoding);
        }
        #endregion
        
        #region Private methods
        /// <summary>
        /// Creates unloaded entries for the files currently in the templates folder; no file
        /// content is read here.
        /// </summary>
        private IEnumerable<FileInMemoryInfo> getAll()
        {    
            var myRetval = new Set<FileInMemoryInfo>();

            FileInfo[] myFilePaths = TemplateProject.Settings.TemplatesFolder.GetFiles();
            foreach (FileInfo memoryInfo in myFilePaths)
            {
                myRetval.Add(new FileInMemoryInfo(memoryInfo));
            }

            return myRetval;
        }

        /// <summary>
        /// Parses one template, plus any frame files it references, into area infos and teaser
        /// names. It reads from disk whichever provider is active; the memory provider only keeps
        /// the result.
        /// </summary>
        private static WebPageAreaInfoCollection doGetAreaInfos(FileInfo templateFilePath)
        {
            WebPageAreaInfoCollection myRetval = new WebPageAreaInfoCollection();
            String myFileContent = UnicodeString.ReadTextFile(templateFilePath);

            List<FileInfo> myFileCollection = new List<FileInfo>();
            myFileCollection.Add(templateFilePath);

            Boolean myIsFrameType = HtmlFrameHelper.IsFrameset(myFileContent);
            if (myIsFrameType)
            {
                FileOrDirectoryInfo[] myFrameInfos = HtmlFrameHelper.GetFrameFileNames(myFileContent);
                if (myFrameInfos != null)
                {
                    foreach (FileOrDirectoryInfo frameInfo in myFrameInfos)
                    {
                        // A frame path is formed by replacing the root file name in its full path
                        // with the frame name, e.g. C:\t\home.html with frame top.html gives
                        // C:\t\top.html. Frames whose file doesn't exist are skipped.
                        FileInfo myFramePath = new FileInfo(templateFilePath.FullName.Replace(templateFilePath.Name, frameInfo.FullName));
                        if (myFramePath.Exists)
                        {
                            myFileCollection.Add(myFramePath);
                        }
                    }
                }
            }

            // Read all matching files
            foreach (FileInfo loFilePath in myFileCollection)
            {
                String myContent = UnicodeString.ReadTextFile(loFilePath);

                // <zp:grid type="area"> blocks
                MatchCollection myMatches = _rxGrid.Matches(myContent);
                foreach (Match myMatch in myMatches)
                {
                    List<Group> myGroups = myMatch.GetEffectiveMatchGroups();
                    WebPageAreaInfo myInfo = new WebPageAreaInfo();
                    // RootFileName is the root template even when the area was found in a frame
                    // file.
                    myInfo.RootFileName = templateFilePath.FullName;

                    String myParameterDefinitions = myGroups[1].Value;
                    MatchCollection myGridParameterMatches = _rxGridParam.Matches(myParameterDefinitions);
                    foreach (Match myGridParameterMatch in myGridParameterMatches)
                    {
                        List<Group> myParameterGroups = myGridParameterMatch.GetEffectiveMatchGroups();
                        String myParameterName = myParameterGroups[1].Value;
                        String myParameterValue = myParameterGroups[2].Value;

                        if (myParameterName == "area-name")
                        {
                            myInfo.Name = myParameterValue;
                        }
                        else if (myParameterName == "rss")
                        {
                            // Any value other than allow turns RSS off for the area.
                            myInfo.AllowRssFeedFromPageItems = (String.IsNullOrEmpty(myParameterValue) || myParameterValue == "allow");
                        }
                        else if (myParameterName == "orderposition")
                        {
                            myInfo.OrderPosition = ConvertHelper.ToInt32(myParameterValue);
                        }
                        else if (myParameterName == "valid-articlestyle")
                        {
                            // An asterisk means any style, so nothing is added. A list such as
                            // news;event becomes two entries, news and event.
                            if (myParameterValue != "*")
                            {
                                if (!myParameterValue.Contains(";"))
                                {
                                    myInfo.ValidArticleStyles.Add(myParameterValue);
                                }
                                else
                                {
                                    String[] mySplits = _rxSplit.Split(myParameterValue);
                                    myInfo.ValidArticleStyles.AddRange(mySplits);
                                }
                            }
                        }
                    }

                    // Areas are stored under their area-name. The names are also concatenated into
                    // AreasString newest first, e.g. areas left then right give rightleft.
                    myRetval.AreaInfos[myInfo.Name] = myInfo;
                    myRetval.AreasString = myInfo.Name + myRetval.AreasString;
                }

                // Find teasers
                MatchCollection myTeaserMatches = _rxTeaser.Matches(myContent);
                foreach (Match myMatch in myTeaserMatches)
                {
                    List<Group> myGroups = myMatch.GetEffectiveMatchGroups();
                    String myTeaserName = myGroups[1].Value;
                    // Each teaser name is kept once, and names ending in _title are skipped.
                    if (!myRetval.TeaserNames.Contains(myTeaserName) && !myTeaserName.EndsWith("_title"))
                    {
                        myRetval.TeaserNames.Add(myTeaserName);
                    }
                }
            }

            myRetval.Sort();
            return myRetval;
        }
        #endregion

        #region Interface IActivatableCache
        bool IActivatableCache.IsCacheActive
        {
            get
            {
                // True only when the memory provider is installed and application-level caching is
                // on. Setting true while that global switch is off still installs the memory
                // provider, but this getter keeps returning false.
                Boolean myRetval =
                    _currentReadProvider != null && (_currentReadProvider.GetType() == typeof(ReadFromMemoryProvider)) &&
                    Host.Current.ApplicationCacheManager.UseApplicationLevelCaching;
                return myRetval;
            }
            set
            {
                // Each assignment installs a new provider. Setting true also empties the shared
                // file cache unless this is a smart-object template project, so the next read
                // lists the folder again.
                if (value)
                {
                    _currentReadProvider = new ReadFromMemoryProvider(this);
                    if (!IsSmartObjectTemplateProject)
                    {
                        clearCacheFor_AllFiles();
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
            // Resets by writing the current state back through the setter. An active cache is
            // emptied and reloads on next use; an inactive one keeps reading from disk.
            // Smart-object template projects are not reset.
            if (!IsSmartObjectTemplateProject)
            {
                ((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
            }
        }

        DataCacheManagerStatusInformation IActivatableCache.StatusInformation
        {
            // No status information is reported for this cache.
            get { return null; }
        }
        #endregion

        #region Client methods for all files in memory
        private void clearCacheFor_AllFiles()
        {
            lock (_cacheLock)
            {
                _cacheFor_AllFiles.Clear();
            }
        }

        private Set<FileInMemoryInfo> getCacheFor_AllFiles()
        {
            // Refills whenever the set is empty, so a folder with no files is listed again on
            // every call. The memory provider calls this while already holding _cacheLock.
            if (_cacheFor_AllFiles.Count <= 0)
            {
                _cacheFor_AllFiles.AddRange(getAll());
            }
            return _cacheFor_AllFiles;
        }
        #endregion

        #region Interface IDataCacheManagerNotification
        /// <summary>
        /// Invalidated-data notifications have no effect; only scavenge notifications reset this
        /// cache.
        /// </summary>
        void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
        {
        }

        void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
        {
            // Example: with the last reset at 10:00, a notification at 11:30 does nothing. One at
            // 12:01 clears the cache and moves the mark to 12:01.
            if (_lastScavengeTime + _scavengeDelta < DateTime.Now)
            {
                ((IActivatableCache) this).ClearCache();
                _lastScavengeTime = DateTime.Now;
                _scavengeCount++;
            }
        }
        #endregion
    }
}
