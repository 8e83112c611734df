/*
 * Represents one template project backed by an XML file on disk. Load turns a file or folder path
 * into the project file path, and it upgrades a legacy folder layout on the spot when it finds
 * one. It then resets the cached XML document, builds TemplateProjectSettings, and stores the file
 * once if the settings ask for it. The XML document and project folder are cached lazily, and the
 * five managers are created on first access and disposed together. One static lock guards the
 * cached document across Load, saving and cache clearing, and the instance registers itself with
 * the app cache manager so ClearCache can drop the document.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Managers;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Template.Core.FromV11;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Template.Core.Entities
{
	public class TemplateProject : IDisposable, IActivatableCache
	{
		/// <summary>
		/// The lock is static, so all TemplateProject instances share this one lock.
		/// </summary>
		public static readonly object TemplateSyncAccessLock = new object();

		#region Fields

		private readonly IRuntimeBusinessLogicHost _host;
		private readonly TemplateProjectsManager _templateProjectsManager;
		private ZlpDirectoryInfo _cacheForProjectFolderPath;
		private GridTemplateManager _gridTemplateManager;
		private ItemTemplateManager _itemTemplateManager;
		private TagTemplateManager _tagTemplateManager;
		private TemplateFileManager _templateFileManager;
		private XmlDocument _templateXmlDocument;
		private TextTemplateManager _textTemplateManager;

		#endregion

		#region Constructors

		public TemplateProject(IRuntimeBusinessLogicHost host, TemplateProjectsManager templateProjectsManager)
		{
			_host = host;
			_templateProjectsManager = templateProjectsManager;
			AppCacheManager.SafeRegisterCache(host, this);
		}

		#endregion

		#region Properties

		public int ID
		{
			// Zero stands for an unloaded project, and Settings is read only when the project file
			// exists.
			get { return (IsLoaded == false) ? 0 : Settings.ID; }
		}

		public bool IsLoaded
		{
			// The file system is checked on each call, so a project whose file is deleted stops
			// counting as loaded without Close being called.
			get { return (XmlFilePath != null && ZlpIOHelper.FileExists(XmlFilePath)); }
		}

		public bool IsEmpty
		{
			get { return !IsLoaded; }
		}

		public TagTemplateManager TagTemplateManager
		{
			// Each manager is created on first access and kept until disposal, and doDispose
			// disposes only the managers already created.
			get { return _tagTemplateManager ?? (_tagTemplateManager = new TagTemplateManager(_host, this)); }
		}

		public TemplateFileManager TemplateFileManager
		{
			get
			{
				if (_templateFileManager == null)
				{
					_templateFileManager = new TemplateFileManager(_host, this);
				}
				return _templateFileManager;
			}
		}

		public TextTemplateManager TextTemplateManager
		{
			get { return _textTemplateManager ?? (_textTemplateManager = new TextTemplateManager(_host, this)); }
		}

		public ItemTemplateManager ItemTemplateManager
		{
			get { return _itemTemplateManager ?? (_itemTemplateManager = new ItemTemplateManager(_host, this)); }
		}

		public GridTemplateManager GridTemplateManager
		{
			get { return _gridTemplateManager ?? (_gridTemplateManager = new GridTemplateManager(_host, this)); }
		}

		public TemplateProjectsManager TemplateProjectsManager
		{
			get { return _templateProjectsManager; }
		}

		public string XmlFilePath { get; private set; }

		internal XmlDocument TemplateXmlDocument
		{
			get
			{
				// The document is loaded from XmlFilePath on the first read after Load or
				// ClearCache sets it to null, and it stays null while no path is set.
				if (_templateXmlDocument == null && XmlFilePath != null)
				{
					_templateXmlDocument = XmlHelper.LoadXmlDocumentFromFile(XmlFilePath);
				}

				return _templateXmlDocument;
			}
		}

		public ZlpDirectoryInfo ProjectFolderPath
		{
			get
			{
				// The folder is derived from the directory of XmlFilePath and cached, and
				// clearInMemoryCache resets it so a new path gets a fresh folder. A null result
				// leaves the cache null, so the next read computes it again.
				if (ReferenceEquals(_cacheForProjectFolderPath, null))
				{
					string xmlDirectoryPathName = ZlpPathHelper.GetDirectoryPathNameFromFilePath(XmlFilePath);
					_cacheForProjectFolderPath = xmlDirectoryPathName == null ? null : new ZlpDirectoryInfo(xmlDirectoryPathName);
				}

				return _cacheForProjectFolderPath;
			}
		}

		/// <summary>
		/// This directory is (re)created here...
		/// </summary>
		public ZlpDirectoryInfo StockImagesFolderPath
		{
			get
			{
				// The folder is built under ProjectFolderPath and passed through CheckCreate on
				// every read, so this property needs a project folder: a null ProjectFolderPath
				// throws when FullName is read.
				ZlpDirectoryInfo stockImagesFolderPath = new ZlpDirectoryInfo(ZlpPathHelper.Combine(ProjectFolderPath.FullName, "_media\\stock-images"));
				return stockImagesFolderPath.CheckCreate();
			}
		}

		public bool IsWidgetsTemplateProject
		{
			get
			{
				// Without a manager or a loaded file there are no Settings to compare, so the
				// result is false.
				if ((_templateProjectsManager == null) || (IsLoaded == false))
				{
					return false;
				}

				ZlpFileOrDirectoryInfo widgetsFolder = new ZlpFileOrDirectoryInfo(_host.WidgetsFolder);
				// Compare returns 0 when the host's widgets folder and the project's base folder
				// are the same location.
				int comparison = widgetsFolder.Compare(Settings.BaseFolder);

				return (comparison == 0);
			}
		}

		public TemplateProjectSettings Settings { get; private set; }

		#endregion

		#region IActivatableCache members

		bool IActivatableCache.IsCacheActive
		{
			// The cache always reports itself active and ignores writes, so the cache manager
			// cannot switch it off.
			get { return true; }
			set { }
		}

		void IActivatableCache.ClearCache()
		{
			lock (TemplateSyncAccessLock)
			{
				// Only the XML document is dropped, and the next TemplateXmlDocument read reloads
				// it from disk.
				if (IsLoaded)
				{
					_templateXmlDocument = null;
				}
			}
		}

		#endregion

		#region IDisposable Members

		void IDisposable.Dispose()
		{
			doDispose();
			// Finalization is suppressed after an explicit Dispose, so doDispose does not run a
			// second time from the finalizer.
			GC.SuppressFinalize(this);
		}

		#endregion

		~TemplateProject()
		{
			doDispose();
		}

		#region Public methods

		public void Load(ZlpFileOrDirectoryInfo path)
		{
			LogCentral.Current.LogInfo(string.Format("Loading template project from path '{0}'...", path.FullName));

			// This call may convert a legacy folder layout on disk before it returns the path.
			string pathToWorkOn = makeValidTemplateXmlPath(path);
			LogCentral.Current.LogInfo(string.Format("Proposed template file path is '{0}'. (Does exist?: {1})", pathToWorkOn,
				ZlpIOHelper.FileExists(pathToWorkOn)));

			if (ZlpIOHelper.FileExists(pathToWorkOn))
			{
				LogCentral.Current.LogInfo(
					string.Format("Proposed template data container is XML, because found it here: '{0}'", pathToWorkOn));
				// XmlFilePath must be set before Settings is built, because the settings
				// constructor reads it and ProjectFolderPath.
				XmlFilePath = pathToWorkOn;
				lock (TemplateSyncAccessLock)
				{
					// Resetting the document and the folder cache under the shared lock makes the
					// following reads use the new file instead of one from an earlier Load.
					_templateXmlDocument = null;
					clearInMemoryCache();
				}
				DateTime lastWriteTime = ZlpIOHelper.GetFileLastWriteTime(XmlFilePath);
			}
			else
			{
				LogCentral.Current.LogInfo(string.Format("Template file path not found."));
				throw new FileNotFoundException(string.Format(Resources.TemplateProject_Load_NotFound, pathToWorkOn), pathToWorkOn);
			}

			// A new Settings object is built on each Load from the template/settings node of the
			// freshly loaded document.
			Settings = new TemplateProjectSettings(this);
			Settings.LoadFromXml(TemplateXmlDocument.SelectSingleNode("template/settings"));
			// When the stored ID does not match the folder hash, CheckNeedStore resets ID to 0,
			// and Store then writes a recalculated ID back to the file.
			if (Settings.CheckNeedStore())
			{
				Store();
			}

			LogCentral.Current.LogInfo(string.Format("Loaded template project from path '{0}'.", path.FullName));
		}

		public void Close()
		{
			string xmlFilePath = XmlFilePath;
			LogCentral.Current.LogInfo(string.Format("Closing template project '{0}'...", xmlFilePath));

			// Clearing XmlFilePath makes IsLoaded false, so afterwards ID returns 0 and
			// IsWidgetsTemplateProject returns false.
			XmlFilePath = null;
			Settings = null;

			AppCacheManager.SafeUnregisterCache(_host, this);
			LogCentral.Current.LogInfo(string.Format("Closed template project '{0}'.", xmlFilePath));

			clearInMemoryCache();
		}

		public void Store()
		{
			// Settings must already exist, so Store works only after Load has run.
			Settings.StoreToXml(TemplateXmlDocument);

			saveXml();
			// Clearing the folder cache after the save makes the next ProjectFolderPath read
			// derive the folder again from XmlFilePath.
			clearInMemoryCache();
		}

		public void Reload()
		{
			if (IsLoaded)
			{
				string path = XmlFilePath;
				Close();
				// Close unregistered this cache, so it is registered again before the same path is
				// loaded.
				AppCacheManager.SafeRegisterCache(_host, this);
				Load(new ZlpFileOrDirectoryInfo(path));
			}
		}

		public WebPageAreaInfoCollection GetAreaInfos(WebPage page)
		{
			// TemplateHelper resolves the page's template file, and the lazily created
			// TemplateFileManager reads its area infos.
			ZlpFileInfo pageTemplateFile = TemplateHelper.GetPageTemplateFilePath(page, this);
			return TemplateFileManager.GetAreaInfosFromTemplateFile(pageTemplateFile);
		}

		#endregion

		/// <summary>
		/// Normalize the first parameter to a full template data container file path.
		/// There is something special, because in the past the template data container was a directory containing a "template.xml" file (V11)
		/// Handle that, because there are old templates around...
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		private static string makeValidTemplateXmlPath(ZlpFileOrDirectoryInfo path)
		{
			string fileExtension = path.File.Extension;

			// A path with the project extension, compared lower-cased, is used as is when the file
			// exists. Otherwise the name of the project file found in that folder is joined to the
			// folder: for example, a missing C:\Sites\Shop\old.zptpl in a folder holding
			// shop.zptpl resolves to C:\Sites\Shop\shop.zptpl.
			if (fileExtension.ToLowerInvariant() == TemplateProjectSettings.FixXmlFileExtension)
			{
				if (path.File.Exists)
				{
					return path.File.FullName;
				}
				// path is pointing to "template.zptpl" which ... does not exist.
				return ZlpPathHelper.Combine(path.File.Directory.FullName, TemplateProjectSettings.GetFixConfigurationFileName(path.File.Directory));
			}

			// there is something here that we need to handle...
			// we need to check if the specified file is in V11 format.
			// ok, let's check the path since the old template.xml files are always in the top dix dir...
			if (TemplateXmlRenamerHelper.IsLegacyTemplateXmlFile(path.EffectiveDirectory))
			{
				// let's do the FromV11 conversion on the spot.
				TemplateXmlRenamer renamer = new TemplateXmlRenamer(path.EffectiveDirectory);
				// The conversion runs before the lookups below, so they search the folder as it
				// stands after conversion.
				renamer.Convert(null);
			}

			// is this the new preferred folder template project file?
			if (path.Combine(TemplateProjectSettings.GetFixConfigurationFileName(path.EffectiveDirectory)).File.Exists)
			{
				return path.Combine(TemplateProjectSettings.GetFixConfigurationFileName(path.EffectiveDirectory)).File.FullName;
			}

			// is this a "*.zptpl" file?
			if (path.File.FullName.EndsWith(TemplateProjectSettings.FixXmlFileExtension, StringComparison.InvariantCultureIgnoreCase))
			{
				// A path that names a .zptpl file is returned as is at this point, even when no
				// such file exists yet.
				return path.File.FullName;
			}
			// ok, we have an odd file name, or we got directory path name...
			path.LookupType();
			// LookupType finds out whether the path is a directory. A folder path gets the project
			// file name joined to itself, and any other path gets it joined to its parent
			// directory.
			if (path.IsDirectory)
			{
				return ZlpPathHelper.Combine(path.FullName, TemplateProjectSettings.GetFixConfigurationFileName(path.EffectiveDirectory));
			}

			return ZlpPathHelper.Combine(path.File.DirectoryName, TemplateProjectSettings.GetFixConfigurationFileName(path.EffectiveDirectory));
		}

		private void doDispose()
		{
			AppCacheManager.SafeUnregisterCache(_host, this);
			// Managers that were never accessed are still null, and checkDispose skips them.
			checkDispose(_templateFileManager);
			checkDispose(_tagTemplateManager);
			checkDispose(_textTemplateManager);
			checkDispose(_itemTemplateManager);
			checkDispose(_gridTemplateManager);
			// The shared projects manager passed in through the constructor belongs to the caller
			// and is not disposed here.
		}

		private static void checkDispose(IDisposable disposable)
		{
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}

		private void saveXml()
		{
			// The stack trace is logged with each save to show which caller triggered the write.
			LogCentral.Current.LogInfo(string.Format("Saving template XML file to '{0}'. Stack trace is {1}.", XmlFilePath,
				Environment.StackTrace));

			lock (TemplateSyncAccessLock)
			{
				// The shared lock keeps ClearCache and Load from setting the document to null
				// while it is being written.
				XmlHelper.SaveXmlDocumentToFile(TemplateXmlDocument, XmlFilePath);
			}
		}

		private void clearInMemoryCache()
		{
			_cacheForProjectFolderPath = null;
		}
	}
}
