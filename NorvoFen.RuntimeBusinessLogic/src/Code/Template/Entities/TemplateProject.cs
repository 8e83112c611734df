/*
 * Represents one template project that is read either from a template XML file or, when that file
 * is missing, from a Microsoft Access database, and exposes its settings, its template managers
 * and a data querier. Load chooses the container. It then opens the XML document, or builds the
 * Jet connection string and querier, loads TemplateProjectSettings and raises Loaded; Close and
 * Dispose undo this. Cached values such as the project folder and connection string are cleared on
 * load, close and store, and whenever the settings store an item. The instance registers itself
 * with the application cache manager, whose ClearCache call makes an XML project reload its
 * document from disk.
 */
using System;
using System.IO;
using System.Xml;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Common;
using Zeta.EnterpriseLibrary.Data.OleDB;
using Zeta.EnterpriseLibrary.Logging;
using NorvoFen.RuntimeBase.Code.Caching;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Data;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Entities
{
	public class TemplateProject : IDisposable, IActivatableCache
	{
		#region Enums (1) 

		/// <summary>
		/// Chosen by Load: XmlFile when the template XML file exists, MicrosoftAccessDatabase
		/// otherwise.
		/// </summary>
		public enum TemplateDataContainerType
		{
			MicrosoftAccessDatabase = 0,
			XmlFile = 1
		}

		#endregion Enums 

		#region Fields (13) 

		private FileInfo _databaseFilePath;
		private FileInfo _xmlFilePath;
		/// <summary>
		/// Last write time of the XML file taken at Load, which HasTemplateXmlChanged compares
		/// against.
		/// </summary>
		private DateTime _xmlFileChangeDateOnLoad;
		/// <summary>
		/// Built lazily by ConnectionString and reset whenever the database path changes or the
		/// in-memory cache is cleared.
		/// </summary>
		private SmartConnectionString _cacheFor_ConnectionString;
		private TemplateProjectSettings _settings;
		private TemplateFileManager _templateFileManager;
		private TagTemplateManager _tagTemplateManager;
		private TextTemplateManager _textTemplateManager;
		private ItemTemplateManager _itemTemplateManager;
		private GridTemplateManager _gridTemplateManager;
		private readonly TemplateProjectsManager _templateProjectsManager;

		private DirectoryInfo _cacheFor_ProjectFolderPath;
		/// <summary>
		/// Opened for Access projects at the end of Load and passed by ref to SafeCloseFully on
		/// reload, Close and Dispose.
		/// </summary>
		private ConnectionPoolGuardingConnection _connectionPoolGuard;

		/// <summary>
		/// Assigned only on the Access branch of Load.
		/// </summary>
		private IAdoNetQuerier _dataQuerier;

		private XmlDocument _templateXml;
		private TemplateDataContainerType _templateDataContainer;

		#endregion Fields 


		#region Constructors (1) 

		public TemplateProject(TemplateProjectsManager templateProjectsManager)
		{
			this._templateProjectsManager = templateProjectsManager;
			// Registering here puts the IActivatableCache members below under the control of the
			// application cache manager for the whole life of the instance.
			Host.Current.ApplicationCacheManager.RegisterCache(this);
		}

		#endregion Constructors 


		#region Events (3) 

		public event EventHandler Loaded;

		public event EventHandler Closing;

		public event EventHandler Closed;

		#endregion Events 

		#region Destructors (1) 

		~TemplateProject()
		{
			// The finalizer passes false, and that flag reaches the pool guard close in doDispose.
			this.doDispose(false);
		}

		#endregion Destructors 


		#region Properties (35) 

		public IAdoNetQuerier DataQuerier
		{
			get
			{
				return _dataQuerier;
			}
		}

		public int ID
		{
			get
			{
				return this.Settings.ID;
			}
		}

		public bool IsLoaded
		{
			get
			{
				// True for an existing database file, or for an existing XML file whose settings are
				// loaded.
				return (_databaseFilePath != null
					&& _databaseFilePath.Exists)
					|| (_templateDataContainer == TemplateDataContainerType.XmlFile
					&& _xmlFilePath != null
					&& _xmlFilePath.Exists
					&& _settings != null);
			}
		}

		public bool IsEmpty
		{
			get
			{
				return !IsLoaded;
			}
		}

		/// <summary>
		/// Each manager is created on first access with this project as its owner, and doDispose
		/// disposes it only if it was created.
		/// </summary>
		public TagTemplateManager TagTemplateManager
		{
			get
			{
				if (this._tagTemplateManager == null)
				{
					this._tagTemplateManager = new TagTemplateManager(this);
				}
				return this._tagTemplateManager;
			}
		}

		public TemplateFileManager TemplateFileManager
		{
			get
			{
				if (this._templateFileManager == null)
				{
					this._templateFileManager = new TemplateFileManager(this);
				}
				return this._templateFileManager;
			}
		}

		public TextTemplateManager TextTemplateManager
		{
			get
			{
				if (this._textTemplateManager == null)
				{
					this._textTemplateManager = new TextTemplateManager(this);
				}
				return this._textTemplateManager;
			}
		}

		public ItemTemplateManager ItemTemplateManager
		{
			get
			{
				if (this._itemTemplateManager == null)
				{
					this._itemTemplateManager = new ItemTemplateManager(this);
				}
				return this._itemTemplateManager;
			}
		}

		public GridTemplateManager GridTemplateManager
		{
			get
			{
				if (this._gridTemplateManager == null)
				{
					this._gridTemplateManager = new GridTemplateManager(this);
				}
				return this._gridTemplateManager;
			}
		}

		public TemplateProjectsManager TemplateProjectsManager
		{
			get
			{
				return this._templateProjectsManager;
			}
		}

		public TemplateDataContainerType TemplateDataContainer
		{
			get
			{
				return this._templateDataContainer;
			}
			set
			{
				this._templateDataContainer = value;
			}
		}

		public FileInfo DatabaseFilePath
		{
			get
			{
				return this._databaseFilePath;
			}
			private set
			{
				this._databaseFilePath = value;
				// Dropping the cached string makes the next ConnectionString read rebuild it from
				// the new path.
				this._cacheFor_ConnectionString = null;
			}
		}

		public FileInfo XmlFilePath
		{
			get
			{
				return this._xmlFilePath;
			}
			private set
			{
				this._xmlFilePath = value;
			}
		}

		public XmlDocument TemplateXml
		{
			get
			{
				return this._templateXml;
			}
			set
			{
				this._templateXml = value;
			}
		}

		public DirectoryInfo ProjectFolderPath
		{
			get
			{
				// Derived once from the directory of the database or XML file, whichever the
				// container uses, and kept until clearInMemoryCache runs.
				if (this._cacheFor_ProjectFolderPath == null)
				{
					if (this._templateDataContainer == TemplateDataContainerType.MicrosoftAccessDatabase)
					{
						this._cacheFor_ProjectFolderPath = new DirectoryInfo(this._databaseFilePath.DirectoryName);
					}
					else if (this._templateDataContainer == TemplateDataContainerType.XmlFile)
					{
						this._cacheFor_ProjectFolderPath = new DirectoryInfo(this._xmlFilePath.DirectoryName);
					}
				}
				return this._cacheFor_ProjectFolderPath;
			}
		}

		public SmartConnectionString ConnectionString
		{
			get
			{
				// Only Access projects build a connection string here. A null path or a file that
				// does not exist throws, which is how Load fails when neither container file was
				// found.
				if (this._cacheFor_ConnectionString == null
					&& this.TemplateDataContainer == TemplateDataContainerType.MicrosoftAccessDatabase)
				{
					if (this._databaseFilePath == null)
					{
						throw new Exception(Resources.SR_TemplateProject_ConnectionString_NoDatabaseFilePathForTemplateSpecified);
					}
					if (!this._databaseFilePath.Exists)
					{
						throw new Exception(string.Format(Resources.SR_TemplateProject_ConnectionString_DatabaseFileForTemplateDoesNotExist, this._databaseFilePath.FullName));
					}
					this._cacheFor_ConnectionString = AdoNetOleDBQuerier.GetJetFilePathConnectionString(this._databaseFilePath);
				}
				return this._cacheFor_ConnectionString;
			}
		}

		public bool IsSmartObjectTemplateProject
		{
			get
			{
				FileOrDirectoryInfo activeObjectDir = new FileOrDirectoryInfo(Host.Current.ActiveObjectsFolder);
				// Compare returns zero when the active objects folder and the project's base
				// folder are the same location.
				return (activeObjectDir.Compare(this.Settings.BaseFolder) == 0);
			}
		}

		public bool IsPrimaryTemplateProject
		{
			get
			{
				TemplateProject primaryTp = this.TemplateProjectsManager.WebProject.Settings.PrimaryTemplateLink.TemplateProject;
				// False when no primary template project is linked or it is empty; otherwise the
				// projects match by ID.
				return primaryTp != null
						&& !primaryTp.IsEmpty
						&& primaryTp.ID == this.ID;
			}
		}

		public TemplateProjectSettings Settings
		{
			get
			{
				return this._settings;
			}
		}
		#endregion Properties 

		#region Methods (17) 


		// Public Methods (7) 

		public void Close()
		{
			// Uses the database file path, or the XML file path for a project loaded from XML.
			var templateProjectFilePath = this._databaseFilePath != null
				? this._databaseFilePath.FullName
				: (this._xmlFilePath != null ? this._xmlFilePath.FullName : null);
			LogCentral.Current.LogInfo(string.Format("Closing template project '{0}'...", templateProjectFilePath));
			this.onClosing(EventArgs.Empty);
			// With the database path and settings cleared, IsLoaded is false for both container
			// types before Closed is raised.
			this.DatabaseFilePath = null;
			this._settings = null;
			this.onClosed(EventArgs.Empty);
			LogCentral.Current.LogInfo(string.Format("Closed template project '{0}'.", templateProjectFilePath));
			// The pool guard is closed only after the Closed handlers have run.
			ConnectionPoolGuardingConnection.SafeCloseFully(ref this._connectionPoolGuard, false);
			this.clearInMemoryCache();
		}

		public void Dispose()
		{
			this.doDispose(true);
			GC.SuppressFinalize(this);
		}

		public WebPageAreaInfoCollection GetAreaInfos(WebPage page)
		{
			// The page's template file is resolved through the projects manager for this project,
			// then parsed for its area infos.
			FileInfo templateFile = TemplateProjectsManager.GetPageTemplateFilePath(page, this);
			return TemplateFileManager.GetAreaInfosFromTemplateFile(templateFile);
		}

		public TemplateProject GetNextTemplateProjectInBubbleChain()
		{
			return TemplateProjectsManager.GetNextTemplateProjectInBubbleChain(this);
		}

		public bool HasTemplateXmlChanged()
		{
			// FileInfo caches file attributes from its first read, so Refresh is needed to see a
			// newer write time.
			this.XmlFilePath.Refresh();
			// Any difference, earlier or later, counts as a change. SaveXML does not update the
			// recorded time, so a save through it also counts.
			if (this._xmlFileChangeDateOnLoad != this.XmlFilePath.LastWriteTime)
				return true;
			return false;
		}

		public void Load(FileOrDirectoryInfo path)
		{
			LogCentral.Current.LogInfo(string.Format("Loading template project from path '{0}'...", path.FullName));

			// A path with the XML extension is used as given; any other path is combined with the
			// fixed XML file name.
			FileInfo xmlFilePath = makeValidTemplateXmlPath(path);
			LogCentral.Current.LogInfo(string.Format("Proposed template.xml path is '{0}'. (Does exist?: {1})", xmlFilePath.FullName, xmlFilePath.Exists));
			if (xmlFilePath.Exists)
			{
				LogCentral.Current.LogInfo(string.Format("Proposed template data container is xml, because found it here: '{0}'", xmlFilePath.FullName));
				this.XmlFilePath = xmlFilePath;
				this._templateDataContainer = TemplateDataContainerType.XmlFile;
				// The whole document is held in memory, and its write time is recorded for change
				// detection.
				this._templateXml = new XmlDocument();
				this._templateXml.Load(this.XmlFilePath.FullName);
				this._xmlFileChangeDateOnLoad = this.XmlFilePath.LastWriteTime;
			}
			else
			{
				LogCentral.Current.LogInfo(string.Format("Template.xml not found, trying to read from Microsoft-Access-Database."));
				this.XmlFilePath = null;
				this._templateDataContainer = TemplateDataContainerType.MicrosoftAccessDatabase;
			}

			if (this._templateDataContainer == TemplateDataContainerType.MicrosoftAccessDatabase)
			{
				// Reached only when no XML file exists, so an Access database is the fallback
				// container.
				FileInfo dbFilePath = makeValidTemplateDBPath(path);
				LogCentral.Current.LogInfo(string.Format("Proposed template database path is '{0}'. (Does exist?: {1})", dbFilePath.FullName, dbFilePath.Exists));
				if (dbFilePath.Exists)
				{
					this.DatabaseFilePath = dbFilePath;
				}
				else
				{
					this.DatabaseFilePath = null;
				}
				// Throws when no database file was found, so Load stops before creating settings
				// or raising Loaded.
				SmartConnectionString connectionString = this.ConnectionString;
				ConnectionStringInfo oConnectionStringInfo = new ConnectionStringInfo(connectionString);
				// The querier type comes from the connection string info, and it is initialized
				// with the host cache manager before receiving the connection string.
				this._dataQuerier = oConnectionStringInfo.CreateQuerierInstance();
				this._dataQuerier.Initialize(Host.Current.CacheManager);
				this._dataQuerier.ConnectionString = this.ConnectionString;
			}

			this._settings = new TemplateProjectSettings(this);
			this._settings.Load();

			if (this._templateDataContainer == TemplateDataContainerType.MicrosoftAccessDatabase)
			{
				// Closes any guard left from a previous Load before the new one is created.
				ConnectionPoolGuardingConnection.SafeCloseFully(ref this._connectionPoolGuard, false);
				this._connectionPoolGuard = new ConnectionPoolGuardingConnection(this.ConnectionString);
			}

			// Each Load attaches this handler to its new settings object, so storing any settings
			// item drops the cached folder and connection string.
			this._settings.ItemStored += (sender, e) => { this.clearInMemoryCache(); };
			// onLoaded clears the in-memory cache before raising Loaded, so handlers see freshly
			// derived values.
			onLoaded(EventArgs.Empty);
			LogCentral.Current.LogInfo(string.Format("Loaded template project from path '{0}'.", path.FullName));
		}

		public void Store()
		{
			// Settings are stored first; an XML project then writes its whole document to disk.
			this.Settings.Store();
			switch (this.TemplateDataContainer)
			{
				case TemplateDataContainerType.XmlFile:
					this.SaveXML();
					this.clearInMemoryCache();
					break;
				case TemplateDataContainerType.MicrosoftAccessDatabase:
					this.clearInMemoryCache();
					break;
				default:
					// Reached only for values other than the two declared container types.
					throw new ArgumentOutOfRangeException();
			}
		}

		public void SaveXML()
		{
			// Overwrites the XML file the project was loaded from with the current in-memory
			// document.
			this._templateXml.Save(_xmlFilePath.FullName);
		}

		// Private Methods (6) 

		private static FileInfo makeValidTemplateDBPath(FileOrDirectoryInfo path)
		{
			// Example: a path to a file whose lower-cased extension matches the database extension
			// is used as is. A folder holding the fixed database file name resolves to that file.
			// Any other path is returned unchanged, and the existence check in Load decides.
			if (path.File.Extension.ToLowerInvariant() == TemplateProjectSettings.FixDatabaseFileExtension)
				return path.File;
			if (path.Combine(TemplateProjectSettings.FixDatabaseFileName).File.Exists)
				return path.Combine(TemplateProjectSettings.FixDatabaseFileName).File;
			return path.File;
		}

		private static FileInfo makeValidTemplateXmlPath(FileOrDirectoryInfo path)
		{
			if (path.File.Extension.ToLowerInvariant() == TemplateProjectSettings.FixXmlFileExtension)
				return path.File;
			// Unlike the database lookup, the fixed XML file name is appended whether or not that
			// file exists.
			return path.Combine(TemplateProjectSettings.FixXmlFileName).File;
		}

		private void clearInMemoryCache()
		{
			this._cacheFor_ProjectFolderPath = null;
			this._cacheFor_ConnectionString = null;
		}

		/// <summary>
		/// The template projects manager passed in belongs to the caller and is not disposed here.
		/// </summary>
		private void doDispose(bool isDisposing)
		{
			// Managers that were never accessed stay null and are skipped.
			if (this._templateFileManager != null)
			{
				this._templateFileManager.Dispose();
			}
			if (this._tagTemplateManager != null)
			{
				this._tagTemplateManager.Dispose();
			}
			if (this._textTemplateManager != null)
			{
				this._textTemplateManager.Dispose();
			}
			if (this._itemTemplateManager != null)
			{
				this._itemTemplateManager.Dispose();
			}
			if (this._gridTemplateManager != null)
			{
				this._gridTemplateManager.Dispose();
			}
			// isDisposing is true from Dispose and false from the finalizer.
			ConnectionPoolGuardingConnection.SafeCloseFully(ref this._connectionPoolGuard, isDisposing);
		}

		private void onClosed(EventArgs eventArgs)
		{
			// The cache is cleared before the Closed handlers run.
			clearInMemoryCache();
			if (this.Closed != null)
				this.Closed(this, eventArgs);
		}

		private void onClosing(EventArgs eventArgs)
		{
			if (this.Closing != null)
				this.Closing(this, eventArgs);
		}

		private void onLoaded(EventArgs eventArgs)
		{
			this.clearInMemoryCache();
			if (this.Loaded != null)
				this.Loaded(this, eventArgs);
		}
		#endregion Methods 
		
		
		#region IActivatableCache Members
		bool IActivatableCache.IsCacheActive
		{
			get
			{
				// Always reports active; assigned values are discarded.
				return true;
			}
			set
			{}
		}

		void IActivatableCache.ClearCache()
		{
			// For XML projects this reloads the document from disk into the same XmlDocument,
			// discarding unsaved in-memory edits; for Access projects it does nothing.
			if (this.TemplateDataContainer == TemplateDataContainerType.XmlFile)
			{
				this._templateXml.Load(this.XmlFilePath.FullName);
			}
		}
		Zeta.EnterpriseLibrary.Data.Caching.DataCacheManagerStatusInformation IActivatableCache.StatusInformation
		{
			get
			{
				return null;
			}
		}
		#endregion
	}
}
