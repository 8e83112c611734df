/*
 * Lists template files, returns their text and encoding, and extracts "area" definitions from the
 * template project's templates folder, using one of two interchangeable read providers. The memory
 * provider builds a shared set of FileInMemoryInfo entries on first use, under _cacheLock, and
 * each entry reads its text and areas only when first asked. The file-system provider goes to disk
 * on every call. Setting IsCacheActive chooses the provider, and turning it on for a non-widgets
 * project empties the set so it is rebuilt from disk. Scavenge notifications re-apply that setting
 * at most once per two hours, and the manager registers with AppCacheManager when constructed and
 * unregisters on dispose or finalization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.RuntimeBusinessLogic.Template.Core.Managers
{
	/// <summary>
	/// A template file manager singleton instance per application domain.
	/// </summary>
	[DebuggerDisplay("TemplateFileManager")]
	public class TemplateFileManager : IActivatableCache, IDataCacheManagerNotification, IDisposable
	{
		/// <summary>
		/// this has to do with removing stale old items from the cache.
		/// </summary>
		private DateTime _lastScavengeTime = DateTime.MinValue;


		/// <summary>
		/// One template file in the cache. Its text, encoding and area list are each loaded on
		/// first access and then kept for the life of the entry. Comparison is by full path,
		/// ignoring case.
		/// </summary>
		private class FileInMemoryInfo : IComparable, IComparable<FileInMemoryInfo>, IEquatable<FileInMemoryInfo>
		{
			#region Construction
            public FileInMemoryInfo(ZlpFileInfo filePath)
			{
				_filePath = filePath;
			}
			#endregion Construction

			#region Public Properties
            public ZlpFileInfo FilePath
			{
				get
				{
					return _filePath;
				}
			}

			public string FileContent
			{
				get
				{
					// The file is read at most once per entry, so changes on disk are not seen
					// until the set is cleared and rebuilt.
					if (_fileContent == null)
						_fileContent = UnicodeString.ReadTextFile(_filePath, out _encoding);
					return _fileContent;
				}
			}
			/// <summary>
			/// Stays null until FileContent has been read for this entry.
			/// </summary>
			public Encoding Encoding
			{
				get
				{
					return _encoding;
				}
			}

			public WebPageAreaInfoCollection AreaInfos
			{
				get
				{
					// doGetAreaInfos reads the file itself, so the areas and the cached
					// FileContent each cost a separate disk read.
					return _areaInfos ?? (_areaInfos = doGetAreaInfos(_filePath));
				}
			}

			#endregion Public Properties

			#region Base Overrides
			public int CompareTo(object obj)
			{
				return this.CompareTo(obj as FileInMemoryInfo);
			}
			#endregion Base Overrides
			#region IComparable<TemplateFileInfo> Members
			public int CompareTo(TemplateFileManager.FileInMemoryInfo other)
			{
				// Ordinal, case-insensitive comparison of full paths, so "A.html" and "a.html" in
				// the same folder sort as equal.
				return string.Compare(_filePath.FullName, other._filePath.FullName, StringComparison.OrdinalIgnoreCase);
			}
			#endregion
			#region IEquatable<TemplateFileInfo> Members
			public bool Equals(TemplateFileManager.FileInMemoryInfo other)
			{
				return string.Compare(_filePath.FullName, other._filePath.FullName, StringComparison.OrdinalIgnoreCase) == 0;
			}
			#endregion

			#region Private Fields
            private readonly ZlpFileInfo _filePath;
		    private WebPageAreaInfoCollection _areaInfos;
			private Encoding _encoding;
			private string _fileContent;
			#endregion Private Fields
		}



        #region Nested types

        #region IReadProvider
        /// <summary>
        /// The manager forwards all four of its public read methods to whichever implementation
        /// IsCacheActive last installed.
        /// </summary>
        private interface IReadProvider
        {
            ZlpFileInfo[] GetFilePaths(string filePattern);
			string[] GetAllFileNames();
			WebPageAreaInfoCollection GetAreaInfosFromTemplateFile(ZlpFileInfo templateFilePath);
			string GetTemplateFileContent(ZlpFileInfo templateFilePath, out Encoding encoding);
        }
        #endregion IReadProvider


        #region ReadFromMemoryProvider
        private sealed class ReadFromMemoryProvider : IReadProvider
        {
            #region Construction
            public ReadFromMemoryProvider(TemplateFileManager manager)
            {
                _manager = manager;
            }
            #endregion Construction

            #region IReadProvider
            public ZlpFileInfo[] GetFilePaths(string filePattern)
            {
                // A DOS pattern such as "*.html" becomes a regex. It is tested against the file
                // name only, ignoring case.
                string translatedFilePattern = ProducerStringHelper.ConvertDosWildcardsToRegex(filePattern);
                var eitherFound = new HashSet<ZlpFileInfo>();
                // The lock is needed because GetCacheForAllFiles may fill the set, and this must
                // not overlap with ClearCacheForAllFiles.
                lock (_manager._cacheLock)
                {
                    foreach (var info in _manager.GetCacheForAllFiles().Where(info => Regex.IsMatch(info.FilePath.Name, translatedFilePattern, RegexOptions.IgnoreCase)))
                        eitherFound.Add(info.FilePath);
                }
                // A copied array is returned so callers never hold the live cached set.
                return eitherFound.ToArray<ZlpFileInfo>();
            }

            public string[] GetAllFileNames()
            {
                HashSet<string> retVal = new HashSet<string>();
                lock (_manager._cacheLock)
                {
                    // Image files are already left out here, because getAll skips them when the
                    // set is built.
                    foreach (var info in _manager.GetCacheForAllFiles())
                        retVal.Add(info.FilePath.Name);
                }
                return retVal.ToArray();
            }

            /// <summary>
            /// Utility function that gets all areaInfo instances from a given template file.
            /// This is a given as file system path.
            /// </summary>
            /// <param name="templateFilePath"></param>
            /// <returns></returns>
            public WebPageAreaInfoCollection GetAreaInfosFromTemplateFile(ZlpFileInfo templateFilePath)
            {
                WebPageAreaInfoCollection retVal;

                bool lockTaken = false;
                try
                {
                    // lockTaken makes the finally block release the monitor only if Enter actually
                    // acquired it.
                    Monitor.Enter(_manager._cacheLock, ref lockTaken);
                    // A path that no cached file has, for example a file created after the cache
                    // was filled, is read from disk without being cached.
                    var info = _manager.GetCacheForAllFiles().FirstOrDefault(info0 => string.Compare(info0.FilePath.FullName, templateFilePath.FullName, StringComparison.OrdinalIgnoreCase) == 0) ?? new FileInMemoryInfo(templateFilePath);
                    // The first call for a file parses it from disk while holding _cacheLock, so
                    // other readers wait until parsing finishes.
                    retVal = info.AreaInfos;
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(_manager._cacheLock);
                }
                return retVal;
            }

            public string GetTemplateFileContent(ZlpFileInfo templateFilePath, out Encoding encoding)
            {
                Encoding encodingTmp;
                string retVal;

                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_manager._cacheLock, ref lockTaken);

                    // Same lookup as for area infos; an unknown path is read from disk.
                    var info = _manager.GetCacheForAllFiles().FirstOrDefault(info0 => string.Compare(info0.FilePath.FullName, templateFilePath.FullName, StringComparison.OrdinalIgnoreCase) == 0) ?? new FileInMemoryInfo(templateFilePath);
                    // FileContent is read first because reading it is what fills Encoding.
                    retVal = info.FileContent;
                    encodingTmp = info.Encoding;
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(_manager._cacheLock);
                }

                encoding = encodingTmp;
                return retVal;
            }
            #endregion IReadProvider

            private readonly TemplateFileManager _manager;
        }
        #endregion ReadFromMemoryProvider


        #region ReadFromFileSystemProvider
		private sealed class ReadFromFileSystemProvider : IReadProvider
		{
			#region Construction
			public ReadFromFileSystemProvider(TemplateFileManager manager)
			{
				_manager = manager;
			}
			#endregion Construction

			#region IReadProvider
			public ZlpFileInfo[] GetFilePaths(string filePattern)
			{
                // A missing templates folder gives an empty array rather than an error.
                ZlpDirectoryInfo templatesDir = _manager._templateProject.Settings.TemplatesFolder;
				if (!templatesDir.Exists)
				{
                    return new ZlpFileInfo[0];
				}
				// Unlike GetAllFileNames and the memory provider, this does not filter images, so
				// a pattern such as "*.*" also returns png or jpg files.
				return templatesDir.GetFiles(filePattern);
			}

			public string[] GetAllFileNames()
			{
				HashSet<string> retVal = new HashSet<string>();
                ZlpDirectoryInfo templatesDir = _manager._templateProject.Settings.TemplatesFolder;
				if (templatesDir.Exists)
				{
                    ZlpFileInfo[] templateFiles = templatesDir.GetFiles();
                    foreach (var templateFile in templateFiles)
                    {
                        if (IsUnsupportedTemplateFileExtension(templateFile.Extension))
                            continue;
                        retVal.Add(templateFile.Name);
                    }
				}
				return retVal.ToArray();
			}
			/// <summary>
			/// Decides which files are not templates. ".PNG" trims to "png" and returns true, while
			/// ".html" returns false. An empty or null extension also returns true, so files
			/// without an extension are never treated as templates.
			/// </summary>
			internal static bool IsUnsupportedTemplateFileExtension(string extension)
			{
				if (string.IsNullOrEmpty(extension))
					return true;
				extension = extension.Trim('.').ToLowerInvariant();
				switch (extension)
                {
                    case "png":
                    case "gif":
                    case "jpg":
                    case "jpeg":
                    case "bmp":
                        return true;
                }
                return false;
			}
			

			/// <summary>
			/// Utility function that gets all areaInfo instances from a given template file.
			/// This is a given as file system path.
			/// </summary>
            /// <param name="templateFilePath"></param>
			/// <returns></returns>
            public WebPageAreaInfoCollection GetAreaInfosFromTemplateFile(ZlpFileInfo templateFilePath)
            {
                // Parses the file again on every call; nothing is kept.
                return doGetAreaInfos(templateFilePath);
            }


			public string GetTemplateFileContent(ZlpFileInfo templateFilePath, out Encoding encoding)
			{
                string templateContent = UnicodeString.ReadTextFile(templateFilePath, out encoding);
				return templateContent;
			}
			#endregion IReadProvider

			private readonly TemplateFileManager _manager;
		}
		#endregion ReadFromFileSystemProvider

		#endregion Nested types

		#region Construction
        public TemplateFileManager(IRuntimeBusinessLogicHost host, TemplateProject templateProject)
		{
			_host = host;
			_templateProject = templateProject;
			// The memory provider must be in place before the next statement, because the getter
			// checks for it. The getter also needs host application-level caching, so the setter
			// then installs the memory provider only when that caching is on, and the file-system
			// provider otherwise.
			_currentReadProvider = new ReadFromMemoryProvider(this);

			((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
			// Registration with the host's cache manager is undone in doDispose.
			AppCacheManager.SafeRegisterCache(host, this);
		}
		#endregion Construction

		#region Public Methods
		/// <summary>
		/// Returns an array of ZlpFileInfo instances, given a <paramref name="filePattern"/>.
		/// </summary>
		/// <param name="filePattern"></param>
		/// <returns>Return an non-null array of files entities</returns>
        public ZlpFileInfo[] GetFilePaths(string filePattern)
		{
			return _currentReadProvider.GetFilePaths(filePattern);
		}

		/// <summary>
		/// Returns all template file names presently in the the templates directory.
		/// </summary>
		/// <param name="omitExtension"> if true, the extension part of the name is striped off</param>
		/// <returns></returns>
        public string[] GetFileNames(bool omitExtension)
        {
            // The provider already gives bare names. The set below removes duplicates created by
            // stripping extensions; for example, "home.html" and "home.htm" with omitExtension
            // both become "home" and are returned once. A null or empty result is passed through
            // unchanged.
            string[] retVal = _currentReadProvider.GetAllFileNames();

            if (retVal != null && retVal.Length > 0)
            {
                HashSet<string> retVal2 = new HashSet<string>();
                foreach (string templateName0 in retVal)
                    retVal2.Add(omitExtension ? ZlpPathHelper.GetFileNameWithoutExtension(templateName0) : ZlpPathHelper.GetFileNameFromFilePath(templateName0));
                retVal = retVal2.ToArray();
            }

            return retVal;
		}

		/// <summary>
		/// This function reads the template file and yields file content and fills
		/// the <paramref name="encoding"/> with the file encoding type.
		/// Notice that depending upon IsCachingActive, the data might stem from teh cache.
		/// </summary>
		/// <param name="templateFilePath"></param>
		/// <param name="encoding"></param>
		/// <returns></returns>
        public string GetTemplateFileContent(ZlpFileInfo templateFilePath, out Encoding encoding)
		{
            return _currentReadProvider.GetTemplateFileContent(templateFilePath, out encoding);
		}

        public WebPageAreaInfoCollection GetAreaInfosFromTemplateFile(ZlpFileInfo templateFilePath)
		{
            return _currentReadProvider.GetAreaInfosFromTemplateFile(templateFilePath);
		}
		#endregion Public Methods

		#region Private Methods
		private IEnumerable<FileInMemoryInfo> getAll()
		{
			HashSet<FileInMemoryInfo> eitherFound = new HashSet<FileInMemoryInfo>();

            ZlpDirectoryInfo templatesDir = _templateProject.Settings.TemplatesFolder;
			if (templatesDir.Exists)
			{
                ZlpFileInfo[] templateFiles = templatesDir.GetFiles();
                foreach (ZlpFileInfo templateFile in templateFiles)
				{
					if (ReadFromFileSystemProvider.IsUnsupportedTemplateFileExtension(templateFile.Extension))
						continue;
					eitherFound.Add(new FileInMemoryInfo(templateFile));
				}
			}
			return eitherFound;
		}

        /// <summary>
        /// Each grid block of type "area" becomes one WebPageAreaInfo, and the param tags inside it
        /// set that area's fields. For example, a param named "max-columns" with value "3" sets
        /// MaxColumns to 3.
        /// </summary>
        private static WebPageAreaInfoCollection doGetAreaInfos(ZlpFileInfo templateFilePath)
		{
			var retVal = new WebPageAreaInfoCollection();
            var filesToParse = new List<ZlpFileInfo>(new[] { templateFilePath });

            foreach (ZlpFileInfo templateFilePath0 in filesToParse)
			{
				Encoding encoding;
                string fileContent = UnicodeString.ReadTextFile(templateFilePath0, out encoding);

				MatchCollection matches = RxGrid.Matches(fileContent);
				foreach (Match match in matches)
				{
					// pairs[1] is used as the grid body, which holds the param tags.
					var pairs = ProducerStringHelper.GetEffectiveMatchGroups(match);
					var item = new WebPageAreaInfo { RootFileName = templateFilePath.FullName };
					String parameters = pairs[1].Value;
					MatchCollection paramMatches = RxGridParam.Matches(parameters);
					foreach (Match paramMatch in paramMatches)
					{
						var paramPairs = ProducerStringHelper.GetEffectiveMatchGroups(paramMatch);
						string name = paramPairs[1].Value;
						string value = paramPairs[2].Value;
						// Parameter names are matched case-sensitively, and unknown names are
						// ignored. For "rss", the value "allow", or any value ConvertHelper reads
						// as true, enables feeds.
						if ("area-name".Equals(name))
							item.Name = value;
						else if ("area-name-ui".Equals(name))
							item.UIName = value;
						else if ("max-columns".Equals(name))
							item.MaxColumns = ConvertHelper.ToInt32(value);
						else if ("rss".Equals(name))
							item.AllowRssFeedFromPageItems = string.IsNullOrEmpty(value) || "allow".Equals(value) || ConvertHelper.ToBoolean(value);
						else if ("orderposition".Equals(name))
							item.OrderPosition = ConvertHelper.ToInt32(value);
						else if ("valid-articlestyle".Equals(name))
						{
							if (!value.Equals("*")) // means all
							{
								// A list such as "a;b;c" is split into three styles. Regex.Split
								// keeps empty pieces, so "a;;b" also adds an empty style.
								if (!value.Contains(";"))
								{
									item.ValidArticleStyles.Add(value);
								}
								else
								{
									var valueParts = RxSplit.Split(value);
									item.ValidArticleStyles.AddRange(valueParts);
								}
							}
						}

					}
					// An area with the same name as an earlier one replaces it. Each name is
					// placed in front of the existing AreasString, so areas "a" then "b" put "b"
					// before "a".
					retVal.AreaInfos[item.Name] = item;
					retVal.AreasString = item.Name + retVal.AreasString;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Takes the lock itself, so it must not be called by a thread that expects to keep reading
		/// the set. The next GetCacheForAllFiles call rebuilds the set.
		/// </summary>
		private void ClearCacheForAllFiles()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(_cacheLock, ref lockTaken);
				_cacheForAllFiles.Clear();
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(_cacheLock);
			}
		}

		/// <summary>
		/// Callers must already hold _cacheLock. An empty set means "not built yet", so an empty or
		/// missing templates folder is rescanned on every call.
		/// </summary>
		private HashSet<FileInMemoryInfo> GetCacheForAllFiles()
		{
			// Actually an internal method as "Get" needs to be locked!
			if (_cacheForAllFiles.Count <= 0)
			{
				_cacheForAllFiles.UnionWith(getAll());
			}
			return _cacheForAllFiles;
		}
        #endregion Private Methods

        #region Static Members
		/// <summary>
		/// The lazy match with Singleline ends each block at the first closing tag, even across
		/// lines. The attribute must read exactly type="area" in double quotes.
		/// </summary>
		private static readonly Regex RxGrid = new Regex(@"<zp:grid\s+type\s*=\s*""area""\s*>(.*?)</zp:grid>", RegexOptions.Compiled | RegexOptions.Singleline);
        /// <summary>
        /// Requires name before value, both double-quoted, in a self-closing tag. A value cannot be
        /// empty or contain a quote, so such params are skipped.
        /// </summary>
        private static readonly Regex RxGridParam = new Regex(@"<zp:param\s+name\s*=\s*""([\w_-]+)""\s+value\s*=\s*""([^""]+)""\s*/>", RegexOptions.Compiled | RegexOptions.Singleline);
		private static readonly Regex RxSplit = new Regex(@"\;", RegexOptions.Compiled | RegexOptions.Singleline);

		/// <summary>
		/// The minimum gap between two cache clears triggered by scavenge notifications.
		/// </summary>
		private static readonly TimeSpan ScavengeDelta = new TimeSpan(2, 0, 0); // hours
		#endregion Static Members

        #region Implementation of IActivatableCache
        bool IActivatableCache.IsCacheActive
		{
			get
			{
				// Reports false whenever host application-level caching is off, even while the
				// memory provider is installed.
				return _currentReadProvider is ReadFromMemoryProvider && _host.AppCacheManager.UseApplicationLevelCaching;
			}
			set
			{
				// Each assignment installs a new provider object. The cached data itself lives in
				// the manager's set, not in the provider.
				if (value)
				{
					_currentReadProvider = new ReadFromMemoryProvider(this);

					// If we currently are working on a plain web site template, and the cache is active,
					// we must invalidate the cache now.
					if (!this._templateProject.IsWidgetsTemplateProject)
					{
						// For a widgets project, the set survives re-activation and keeps its
						// earlier contents.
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
            // Re-applies the current state through the setter. If caching is active, this empties
            // the set, since the project is non-widgets here. If the host has turned caching off,
            // it switches to the file-system provider instead.
            if (_templateProject != null && _templateProject.IsLoaded && !_templateProject.IsWidgetsTemplateProject)
            {
                ((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
            }
        }
        #endregion Implementation of IActivatableCache

        #region Implementation of IDataCacheManagerNotification
        /// <summary>
        /// Invalidation events are ignored; only ClearCache, via scavenging or a direct call, and
        /// re-activation empty the set.
        /// </summary>
        void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
        {
        }

        void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
        {
            // When cache cleanup time has expired, we don't do it hastily. Below, we only do it every now and then.
            if (this._lastScavengeTime + ScavengeDelta < DateTime.Now)
            {
                ((IActivatableCache) this).ClearCache();
                // The time is recorded even when ClearCache skipped its work because the project
                // was unloaded or a widgets project.
                _lastScavengeTime = DateTime.Now;
            }
        }
        #endregion Implementation of IDataCacheManagerNotification

        #region Implementation of IDisposable
        /// <summary>
        /// Unregisters now and suppresses the finalizer, so unregistering does not run a second
        /// time.
        /// </summary>
        void IDisposable.Dispose()
        {
            this.doDispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unregisters a manager that was never disposed.
        /// </summary>
        ~TemplateFileManager()
		{
			doDispose();
		}

		private void doDispose()
		{
			AppCacheManager.SafeUnregisterCache(_host, this);
        }
        #endregion Implementation of IDisposable

        #region Instance Fields
		private readonly IRuntimeBusinessLogicHost _host;
		private IReadProvider _currentReadProvider;
        private readonly TemplateProject _templateProject;

        /// <summary>
        /// Shared by the memory provider. It must be read, filled and cleared only while holding
        /// _cacheLock.
        /// </summary>
        private readonly HashSet<FileInMemoryInfo> _cacheForAllFiles = new HashSet<FileInMemoryInfo>();
        private readonly object _cacheLock = new object();
		#endregion Instance Fields
	}
}
