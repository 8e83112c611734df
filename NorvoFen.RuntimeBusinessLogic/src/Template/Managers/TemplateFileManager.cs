/*
 * Serves the files of the template project's templates folder through a swappable read provider:
 * lookup by wildcard pattern, name listing, content with encoding, and the area and teaser names
 * found in each template. ReadFromMemoryProvider answers from a lazily built set of
 * FileInMemoryInfo entries, each of which reads its content and parses its areas once.
 * ReadFromFileSystemProvider goes to disk on every call. The IsCacheActive setter picks the
 * provider. ClearCache and scavenge notifications, at most once per two hours, run it again, so
 * the in-memory set is emptied and rebuilt on next use. The constructor registers with the host's
 * app cache manager, and Dispose or finalization unregisters.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Ralvenor.EnterpriseLibrary;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.Collections;
using Ralvenor.EnterpriseLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Template.Base;
using NorvoFen.RuntimeBusinessLogic.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using WebPageAreaInfo = NorvoFen.RuntimeBusinessLogic.Webbing.Pages.WebPageAreaInfo;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Template.Managers
{


	public class TemplateFileManager : TemplateManagerBase, IActivatableCache, IDataCacheManagerNotification
	{


			public TemplateFileManager(TemplateProject templateProject)
				: base(templateProject)
			{
				// This must come before the self-assignment below: the getter reports true only
				// while a memory provider is in place, so starting with a null provider would
				// always end on the file system provider.
				_currentReadProvider = new ReadFromMemoryProvider(this);
				((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
				// Unlike the item template manager, this dereferences TemplateProjectsManager
				// without a check, so a projects manager is required.
				TemplateProject.TemplateProjectsManager.WebProject.Host.AppCacheManager.RegisterCache((IActivatableCache)this);

			}


			/// <summary>
			/// Dispose suppresses this finalizer, so unregistering happens once.
			/// </summary>
			~TemplateFileManager()
			{
				doDispose();
			}



			public void Dispose()
			{
				doDispose();
				GC.SuppressFinalize(this);
			}



			private void doDispose()
			{
				RuntimeBase.AppHost.RuntimeBaseHost.SafeUnregisterCache(TemplateProject.TemplateProjectsManager.WebProject.Host, (IActivatableCache)this);
			}



			public FileInfo[] GetFilePaths(String filePattern)
			{
				return _currentReadProvider.GetFilePaths(filePattern);
			}



			/// <summary>
			/// Frame files (names containing ".frame.") are left out, duplicates collapse in the
			/// set, and the extension is stripped only when omitExtension is set.
			/// </summary>
			public IEnumerable<String> GetFileNames(Boolean omitExtension)
			{
				// A null or empty result from the provider is returned unchanged, so callers can
				// get null.
				String[] candidates = _currentReadProvider.GetAllFileNames();
				if ((candidates != null) && (candidates.Length > 0))
				{
					Set<String> fileNames = new Set<String>();
					foreach (String candidate in candidates)
					{
						// The test is case-sensitive, so ".FRAME." names stay in the list.
						if (!candidate.Contains(".frame."))
						{
							if (omitExtension)
							{
								fileNames.Add(Path.GetFileNameWithoutExtension(candidate));
							}
							else
							{
								fileNames.Add(candidate);
							}
						}
					}
					return fileNames.ToArray();
				}
				return candidates;
			}



			public WebPageAreaInfoCollection GetAreaInfosFromTemplateFile(FileInfo templateFilePath)
			{
				return _currentReadProvider.GetAreaInfosFromTemplateFile(templateFilePath);
			}



			public String GetTemplateFileContent(FileInfo templateFilePath, out Encoding encoding)
			{
				return _currentReadProvider.GetTemplateFileContent(templateFilePath, out encoding);
			}



			/// <summary>
			/// GetFiles without a search option lists only the folder's top level; a missing folder
			/// yields an empty set.
			/// </summary>
			private IEnumerable<FileInMemoryInfo> getAll()
			{
				Set<FileInMemoryInfo> info = new Set<FileInMemoryInfo>();
				if (TemplateProject.Settings.TemplatesFolder.Exists)
				{
					FileInfo[] fileInfos = TemplateProject.Settings.TemplatesFolder.GetFiles();
					foreach (FileInfo fileInfo in fileInfos)
					{
						info.Add(new FileInMemoryInfo(fileInfo));
					}
				}
				return info;
			}



			/// <summary>
			/// Reads the root file. If it is a frameset, each referenced frame file that exists is
			/// added. Every area grid block found in any of these files becomes a WebPageAreaInfo
			/// whose RootFileName is the root file, and "#html(...)" references become teaser
			/// names.
			/// </summary>
			private static WebPageAreaInfoCollection doGetAreaInfos(FileInfo templateFilePath)
			{
				WebPageAreaInfoCollection result = new WebPageAreaInfoCollection();
				String templateFileContent = UnicodeString.ReadTextFile(templateFilePath);
				List<FileInfo> allTemplateFiles = new List<FileInfo>
				{templateFilePath};
				Boolean isFrameSet = HtmlFrameHelper.IsFrameset(templateFileContent);
				if (isFrameSet)
				{
					FileOrDirectoryInfo[] frameFileInfos = HtmlFrameHelper.GetFrameFileNames(templateFileContent);
					if (frameFileInfos != null)
					{
						foreach (FileOrDirectoryInfo frameFileInfo in frameFileInfos)
						{
							// The frame path is formed by replacing the root's file name inside
							// its full path with the frame entry's FullName, so frames resolve
							// next to the root file.
							FileInfo innerFileInfo = new FileInfo(templateFilePath.FullName.Replace(templateFilePath.Name, frameFileInfo.FullName));
							if (innerFileInfo.Exists)
							{
								allTemplateFiles.Add(innerFileInfo);
							}
						}
					}

				}
				foreach (FileInfo templateFileInfo in allTemplateFiles)
				{
					String templateFile = UnicodeString.ReadTextFile(templateFileInfo);
					// Matches "<zp:grid type="area">...</zp:grid>" lazily, so each block ends at
					// its first closing tag; Singleline lets a block span lines.
					MatchCollection matches = RXGrid.Matches(templateFile);
					foreach (Match match in matches)
					{
						List<Group> effectiveMatchGroups = ProducerStringHelper.GetEffectiveMatchGroups(match);
						WebPageAreaInfo info = new WebPageAreaInfo { RootFileName = templateFilePath.FullName };
						String inner = effectiveMatchGroups[1].Value;
						// Each parameter needs a name of word characters, underscores or hyphens
						// and a value of at least one character other than a quote.
						MatchCollection gridParams = RXGridParam.Matches(inner);
						foreach (Match gridParam in gridParams)
						{
							List<Group> paramMatchGroups = ProducerStringHelper.GetEffectiveMatchGroups(gridParam);
							String paramName = paramMatchGroups[1].Value;
							String paramValue = paramMatchGroups[2].Value;
							if (paramName == "area-name")
							{
								info.Name = paramValue;
							}
							if (paramName == "rss")
							{
								// Only "allow" permits feeds, so value="deny" sets false. Without
								// an rss parameter the property is left as it was.
								info.AllowRssFeedFromPageItems = (String.IsNullOrEmpty(paramValue) || (paramValue == "allow"));
							}
							if (paramName == "orderposition")
							{
								info.OrderPosition = ConvertHelper.ToInt32(paramValue);
							}
							// "*" means no restriction, so no style is added. "news;blog" is split
							// on semicolons and adds "news" and "blog".
							if (paramName == "valid-articlestyle" && paramValue != "*")
							{
								if (!paramValue.Contains(";"))
								{
									info.ValidArticleStyles.Add(paramValue);
								}
								else
								{
									String[] splitArticleStyleNames = RXSplit.Split(paramValue);
									info.ValidArticleStyles.AddRange(splitArticleStyleNames);
								}
							}
						}
						// Keyed by area name, so a later block with the same name, even in a frame
						// file, replaces the earlier one.
						result.AreaInfos[info.Name] = info;
						// Each name is put in front, so areas "a" then "b" give "ba" followed by
						// the earlier text.
						result.AreasString = info.Name + result.AreasString;
					}
					// Matches "#html(name)" or "#html('name')" with optional whitespace. The name
					// stops at a quote or closing parenthesis.
					matches = RXTeaser.Matches(templateFile);
					foreach (Match match in matches)
					{
						List<Group> effectiveMatchGroups = ProducerStringHelper.GetEffectiveMatchGroups(match);
						String teaserName = effectiveMatchGroups[1].Value;
						if (!result.TeaserNames.Contains(teaserName))
						{
							// Names ending "_title" are skipped, so "#html('intro')" and
							// "#html(intro_title)" yield only "intro".
							if (!teaserName.EndsWith("_title"))
							{
								result.TeaserNames.Add(teaserName);
							}
						}
					}
				}
				result.Sort();
				return result;
			}



			private IReadProvider _currentReadProvider;

			private int _scavengeCount;

			Boolean IActivatableCache.IsCacheActive
			{
				get
				{
					// Once the file system provider is in place this stays false, so ClearCache
					// and scavenging keep it. Only assigning true from outside brings back memory
					// reading.
					return (_currentReadProvider != null) && (_currentReadProvider.GetType() == typeof(ReadFromMemoryProvider)) && TemplateProject.TemplateProjectsManager.WebProject.Host.AppCacheManager.UseApplicationLevelCaching;
				}
				set
				{
					// Assigning true always installs a new memory provider; the cached set is
					// emptied except in the smart object project.
					if (value)
					{
						_currentReadProvider = new ReadFromMemoryProvider(this);
						if (!IsSmartObjectTemplateProject)
						{
							ClearCacheForAllFiles();
						}
					}
					else
					{
						// The cached set is not emptied here; it keeps its entries while the disk
						// is read directly.
						_currentReadProvider = new ReadFromFileSystemProvider(this);
					}
				}
			}



			/// <summary>
			/// Reassigning the current value re-creates the memory provider and empties the set, or
			/// keeps the file system provider.
			/// </summary>
			void IActivatableCache.ClearCache()
			{
				if (!IsSmartObjectTemplateProject)
				{
					((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
				}
			}



			DataCacheManagerStatusInformation IActivatableCache.StatusInformation
			{
				get
				{
					return null;
				}
			}



			private void ClearCacheForAllFiles()
			{
				lock (_cacheLock)
				{
					_cacheForAllFiles.Clear();
				}
			}



			private readonly Set<FileInMemoryInfo> _cacheForAllFiles = new Set<FileInMemoryInfo>();
			private readonly Object _cacheLock = new Object();

			/// <summary>
			/// The caller must hold _cacheLock; every shown caller is a memory provider method
			/// inside that lock. An empty or missing folder is scanned again on each call.
			/// </summary>
			private Set<FileInMemoryInfo> GetCacheForAllFiles()
			{
				if (_cacheForAllFiles.Count <= 0)
				{
					_cacheForAllFiles.AddRange(getAll());
				}
				return _cacheForAllFiles;
			}



			void IDataCacheManagerNotification.OnInvalidatedData(Object sender, InvalidatedDataEventArgs args)
			{
			}



			/// <summary>
			/// Same two-hour throttle as the item template manager: the first notification clears,
			/// later ones only clear once ScavengeDelta has passed.
			/// </summary>
			void IDataCacheManagerNotification.OnScavenged(Object sender, EventArgs args)
			{
				if (!(_lastScavengeTime + ScavengeDelta < DateTime.Now))
				{
					return;
				}
				((IActivatableCache)this).ClearCache();
				_lastScavengeTime = DateTime.Now;
				_scavengeCount += 1;
			}



			private DateTime _lastScavengeTime = DateTime.MinValue;

			private static readonly Regex RXGrid = new Regex("<zp:grid\\s+type\\s*=\\s*\"area\"\\s*>(.*?)</zp:grid>", RegexOptions.Compiled | RegexOptions.Singleline);

			private static readonly Regex RXGridParam = new Regex("<zp:param\\s+name\\s*=\\s*\"([\\w_-]+)\"\\s+value\\s*=\\s*\"([^\"]+)\"\\s*/>", RegexOptions.Compiled | RegexOptions.Singleline);

			private static readonly Regex RXSplit = new Regex("\\;", RegexOptions.Compiled | RegexOptions.Singleline);

			private static readonly Regex RXTeaser = new Regex("#html\\(\\s*\\'?([^'\\)]+)\\'?\\s*\\)", RegexOptions.Compiled | RegexOptions.Singleline);

			private static readonly TimeSpan ScavengeDelta = new TimeSpan(2, 0, 0);

			#region IReadProvider

			/// <summary>
			/// Both providers expose these four operations, so the manager's public methods
			/// delegate without knowing which one is active.
			/// </summary>
			private interface IReadProvider
			{


					FileInfo[] GetFilePaths(String filePattern);
					String[] GetAllFileNames();
					WebPageAreaInfoCollection GetAreaInfosFromTemplateFile(FileInfo templateFilePath);
					String GetTemplateFileContent(FileInfo templateFilePath, out Encoding encoding);




			} // End of the interface


			#endregion
			#region FileInMemoryInfo

			/// <summary>
			/// Holds a template file's path with lazily loaded content, encoding and area infos.
			/// Entries compare and equal by full path, ignoring case.
			/// </summary>
			private class FileInMemoryInfo : IComparable, IComparable<FileInMemoryInfo>, IEquatable<FileInMemoryInfo>
			{


					public FileInMemoryInfo(FileInfo filePath)
					{
						_filePath = filePath;
					}



					public FileInfo FilePath
					{
						get
						{
							return _filePath;
						}
					}



					public String FileContent
					{
						get
						{
							if (_fileContent == null)
							{
								// Fills _encoding in the same read, so Encoding stays null until
								// FileContent has been read once.
								_fileContent = UnicodeString.ReadTextFile(_filePath, out _encoding);
							}
							return _fileContent;
						}
					}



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
							// Parsed once per entry, so later edits to the file or its frames show
							// only after the cache is cleared.
							return _areaInfos ?? (_areaInfos = doGetAreaInfos(_filePath));
						}
					}



					public Int32 CompareTo(Object obj)
					{
						// An argument that is null or not a FileInMemoryInfo reaches the typed
						// overload as null, where reading its path throws NullReferenceException.
						return CompareTo(obj as FileInMemoryInfo);
					}



					public Int32 CompareTo(FileInMemoryInfo other)
					{
						return String.Compare(_filePath.FullName, other._filePath.FullName, true);
					}



					public Boolean Equals(FileInMemoryInfo other)
					{
						return String.Compare(_filePath.FullName, other._filePath.FullName, true) == 0;
					}



					private readonly FileInfo _filePath;
					private String _fileContent;
					private Encoding _encoding;
					private WebPageAreaInfoCollection _areaInfos;




			} // End of the class


			#endregion
			#region PhysicalReadProvider

			private sealed class ReadFromFileSystemProvider : IReadProvider
			{


					public ReadFromFileSystemProvider(TemplateFileManager manager)
					{
						_manager = manager;
					}



					public FileInfo[] GetFilePaths(String filePattern)
					{
						// Hits the disk on every call, applying the pattern through
						// DirectoryInfo.GetFiles.
						return _manager.TemplateProject.Settings.TemplatesFolder.GetFiles(filePattern);
					}



					/// <summary>
					/// Lists only file names, not paths, from the folder's top level.
					/// </summary>
					public String[] GetAllFileNames()
					{
						Set<String> result = new Set<String>();
						FileInfo[] fileInfos = _manager.TemplateProject.Settings.TemplatesFolder.GetFiles();
						foreach (FileInfo fileInfo in fileInfos)
						{
							result.Add(fileInfo.Name);
						}
						return result.ToArray();
					}



					public WebPageAreaInfoCollection GetAreaInfosFromTemplateFile(FileInfo templateFilePath)
					{
						return doGetAreaInfos(templateFilePath);
					}



					public String GetTemplateFileContent(FileInfo templateFilePath, out Encoding encoding)
					{
						return UnicodeString.ReadTextFile(templateFilePath, out encoding);
					}



					private readonly TemplateFileManager _manager;




			} // End of the class


			#endregion
			#region MemoryReadProvider

			private sealed class ReadFromMemoryProvider : IReadProvider
			{


					public ReadFromMemoryProvider(TemplateFileManager manager)
					{
						_manager = manager;
					}



					public FileInfo[] GetFilePaths(String filePattern)
					{
						// DOS wildcards become a regex that is tested, ignoring case, against each
						// cached file's name rather than its path.
						String regex = ProducerStringHelper.ConvertDosWildcardsToRegex(filePattern);
						Set<FileInfo> result = new Set<FileInfo>();
						lock (_manager._cacheLock)
						{
							foreach (FileInMemoryInfo fileInfo in _manager.GetCacheForAllFiles())
							{
								if (Regex.IsMatch(fileInfo.FilePath.Name, regex, RegexOptions.IgnoreCase))
								{
									result.Add(fileInfo.FilePath);
								}
							}
						}
						return result.ToArray();
					}



					public String[] GetAllFileNames()
					{
						Set<String> result = new Set<String>();
						lock (_manager._cacheLock)
						{
							foreach (FileInMemoryInfo fileInfo in _manager.GetCacheForAllFiles())
							{
								result.Add(fileInfo.FilePath.Name);
							}
						}
						return result.ToArray();
					}



					public WebPageAreaInfoCollection GetAreaInfosFromTemplateFile(FileInfo templateFilePath)
					{
						// Holding the lock while parsing keeps an entry's lazy AreaInfos from
						// being built twice at once.
						lock (_manager._cacheLock)
						{
							// Find returns null when the path is not in the cache, in which case
							// the file is parsed from disk.
							FileInMemoryInfo areaFileInfo = _manager.GetCacheForAllFiles().Find
							(
								info => String.Compare(info.FilePath.FullName, templateFilePath.FullName, true) == 0
							);
							return (areaFileInfo != null) ? areaFileInfo.AreaInfos : doGetAreaInfos(templateFilePath);
						}
					}



					public String GetTemplateFileContent(FileInfo templateFilePath, out Encoding encoding)
					{
						lock (_manager._cacheLock)
						{
							FileInMemoryInfo fileInMemoryInfo = _manager.GetCacheForAllFiles().Find
							(
								info => String.Compare(info.FilePath.FullName, templateFilePath.FullName, true) == 0
							);
							if (fileInMemoryInfo == null)
							{
								// Files outside the cached set are read from disk and not added to
								// it.
								return UnicodeString.ReadTextFile(templateFilePath, out encoding);
							}
							// FileContent is read before Encoding, since the encoding is only
							// known once the content has loaded.
							String content = fileInMemoryInfo.FileContent;
							encoding = fileInMemoryInfo.Encoding;
							return content;
						}
					}



					private readonly TemplateFileManager _manager;




			} // End of the class


			#endregion





	} // End of the class


} // End of the namespace
