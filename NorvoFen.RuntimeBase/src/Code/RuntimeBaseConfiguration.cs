/*
 * Holds the runtime's settings in two stores and exposes them as properties for a property grid.
 * The SQL and caching switches live in a string dictionary that is loaded lazily from the host's
 * external XML file and rewritten in full on each change, unless writing is switched off. The GUI
 * preferences live in fields that Initialize restores through PersistanceHelper and that are saved
 * together whenever one of them changes. Current builds the shared instance on first access by
 * calling Initialize and then LoadFromXml. Finish deletes the temporary files registered during
 * the run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.Collections;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Logging;
using Zeta.EnterpriseLibrary.Windows;
using Zeta.EnterpriseLibrary.Windows.Forms;
using Zeta.EnterpriseLibrary.Windows.ProcessObject;
using Zeta.EnterpriseLibrary.Windows.Persistance;
using Zeta.EnterpriseLibrary.Tools;
using NorvoFen.RuntimeBase.Code.App;
using NorvoFen.RuntimeBase.Code.AppHost;
using NorvoFen.RuntimeBase.Code.Apps;
using NorvoFen.RuntimeBase.Code.Logging;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBase.Code.Localization;

namespace NorvoFen.RuntimeBase.Code
{
	public class RuntimeBaseConfiguration
	{
		#region Konstanten
		private const string _APPLICATION_TITLE = "NorvoFen 9";
		private const string _APPLICATION_TITLE_DESKTOP = "NorvoFen 9";
		#endregion

		#region Member
		/// <summary>
		/// Null until the external file is first read. After that it holds every key and value as
		/// strings, with boolean settings stored as "True" or "False".
		/// </summary>
		private Dictionary<string, string> _externalConfig;
		/// <summary>
		/// Cached main form handle. Zero means not yet found, so MainWindowHandle searches again.
		/// </summary>
		private int _mainWindowHandle;
		#endregion

		#region Konfiguration-Properties
		public static RuntimeBaseConfiguration Current
		{
			get
			{
				// _current is assigned only after Initialize and LoadFromXml both return, so if
				// either throws it stays null and the next access tries again.
				if (_current == null)
				{
					// Null when the section is absent or not an XmlNode.
					// RuntimeBaseConfigurationSectionHandler returns the raw node for a section it
					// handles.
					XmlNode configSection = System.Configuration.ConfigurationManager.GetSection("norvoFenRuntimeBase") as XmlNode;

					RuntimeBaseConfiguration config = new RuntimeBaseConfiguration();
					config.Initialize();
					config.LoadFromXml(configSection);
					_current = config;
				}

				return _current;
			}
		}
		#endregion

		#region Members für Eigenschaften
		private bool _useColoredPageTreeTexts;
		private bool _useExtendedAreaListInfos;
		private StartupBehaviour _startupBehaviour;
		private bool _singleClickEditing;
		private bool _doubleClickOnPageTreeOpensProperties;
		private bool _advancedGuiMode;
		private bool _showLatestNews;
		#endregion

		#region Konstruktoren
		public void Initialize()
		{
			// Each self-assignment below reads the stored value through the getter and pushes it
			// back through the setter, so the setters' side effects run. Writing is turned off
			// meanwhile so this replay does not rewrite the external file, and the finally block
			// turns it back on even if a setter throws.
			_writeConfig = false;

			try
			{
				// Both caching setters call ActivateAll or DeactivateAll, so the second one
				// decides the cache manager's final state. For example, with UseSqlCaching true
				// and UseApplicationLevelCaching false, DeactivateAll runs last.
				UseSqlCaching = UseSqlCaching;
				UseApplicationLevelCaching = UseApplicationLevelCaching;
				// Applies the stored tracing flag to the OleDb querier type's static WantTrace.
				WantTraceSql = WantTraceSql;
				SqlContinueUpdateOnError = SqlContinueUpdateOnError;
			}
			finally
			{
				_writeConfig = true;
			}

			// The second argument is the value used when nothing was saved. StartupBehaviour is
			// stored as its int value and defaults to ShowStartupCenter.
			_useColoredPageTreeTexts = Convert.ToBoolean(PersistanceHelper.RestoreValue("UseColoredPageTreeTexts", true));
			_useExtendedAreaListInfos = Convert.ToBoolean(PersistanceHelper.RestoreValue("UseExtendedAreaListInfos", true));

			_startupBehaviour = (StartupBehaviour) ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("StartupBehaviour"), (int) StartupBehaviour.ShowStartupCenter);
			_doubleClickOnPageTreeOpensProperties = Convert.ToBoolean(PersistanceHelper.RestoreValue("DoubleClickOnPageTreeOpensProperties", true));

			_advancedGuiMode = Convert.ToBoolean(PersistanceHelper.RestoreValue("AdvancedGuiMode", false));
			_showLatestNews = Convert.ToBoolean(PersistanceHelper.RestoreValue("ShowLatestNews", true));

			// A non-empty showLatestNews app setting overrides the persisted preference, with the
			// persisted value passed as the fallback if the text does not convert.
			if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["showLatestNews"]))
			{
				_showLatestNews = ConvertHelper.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["showLatestNews"], _showLatestNews);
			}

			_singleClickEditing = Convert.ToBoolean(PersistanceHelper.RestoreValue("SingleClickEditing", true));
		}

		/// <summary>
		/// Deletes every path passed to AddTempFileToDelete. The list is not cleared, so a second
		/// call tries the same paths again.
		/// </summary>
		public void Finish()
		{
			foreach (string filePath in _tempFilesToDelete)
			{
				SafeFileOperations.SafeDeleteFile(filePath);
			}
		}

		public void LoadFromXml(XmlNode node)
		{
		}
		#endregion

		#region Öffentliche Methoden
		/// <summary>
		/// Replaces each {ApplicationTitle} placeholder with the non-desktop title constant,
		/// whatever the installation type. For example, "About {ApplicationTitle}" becomes "About "
		/// followed by that title. Null or empty input comes back unchanged.
		/// </summary>
		public string ReplaceApplicationTitle(string searchInside)
		{
			if (string.IsNullOrEmpty(searchInside))
				return searchInside;

			searchInside = searchInside.Replace("{ApplicationTitle}", _APPLICATION_TITLE);
			return searchInside;
		}

		/// <summary>
		/// Paths are only remembered here and deleted when Finish runs. Duplicates are kept.
		/// </summary>
		public void AddTempFileToDelete(string filePath)
		{
			_tempFilesToDelete.Add(filePath);
		}

		/// <summary>
		/// Returns null for a key that is neither in the external file nor set during this run.
		/// </summary>
		public string ReadConfigurationValue(string key)
		{
			checkReadExternalConfiguration();

			string value;
			_externalConfig.TryGetValue(key, out value);
			return value;
		}

		/// <summary>
		/// Stores the value, replacing any earlier one for the key, then rewrites the whole
		/// external file.
		/// </summary>
		public void PersistConfigurationValue(string key, string value)
		{
			checkReadExternalConfiguration();

			_externalConfig[key] = value;
			checkWriteExternalConfiguration();
		}
		#endregion

		#region Öffentliche Hilfs-Properties
		/// <summary>
		/// Guards only the file rewrite in checkWriteExternalConfiguration.
		/// </summary>
		private readonly object _thisLock = new object();

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public static string ApplicationTitle
		{
			get
			{
				// Both constants hold the same text, so either branch yields the same title.
				return Host.Current.IsDesktopInstallation
					? _APPLICATION_TITLE_DESKTOP
					: _APPLICATION_TITLE;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IWin32Window MainWindow
		{
			// Returns the first open form that implements IMainForm, or null when none does.
			get
			{
				var openForms = Application.OpenForms;

				// note: openForms is null when the program starts running *or* has already ended running

				if (openForms == null)
				{
					// this happens little in button-clicks during destruction of the program
					return Form.ActiveForm;
				}

				// find main window...
				foreach (Form existingForm in openForms)
				{
					if (existingForm is IMainForm)
						return existingForm;
				}

				return null;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MainWindowHandle
		{
			get 
			{
				// Only a zero cache triggers the search. If no IMainForm is open, the handle stays
				// 0 and the next read searches again.
				if (_mainWindowHandle == 0)
				{
					var openForms = Application.OpenForms;

					// note: openForms is null when the program starts running *or* has already ended running
					if (openForms == null)
					{
						// this happens little in button-clicks during destruction of the program
						return 0;
					}

					// find main window...
					foreach (Form existingForm in openForms)
					{
						// The loop does not stop at a match, so with several IMainForm forms open,
						// the last one's handle is cached.
						if (existingForm is IMainForm)
						{
							_mainWindowHandle = existingForm.Handle.ToInt32();
						}
					}

					return _mainWindowHandle;
				}
				else
				{
					return _mainWindowHandle;
				}
			}
			set
			{
				// Overrides the cached handle. Setting 0 makes the next read search the open forms
				// again.
				_mainWindowHandle = value;
			}
		}
		#endregion

		#region Konfiguration
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool UseSqlCaching
		{
			get
			{
				checkReadExternalConfiguration();

				string value;
				_externalConfig.TryGetValue("UseSqlCaching", out value);
				// true is passed as the fallback for a missing entry, while
				// SqlContinueUpdateOnError and RowUpdatedZeroRecordsAffectedChangeStatus pass
				// false.
				bool useSqlCaching = ConvertHelper.ToBoolean(value, true);
				return useSqlCaching;
			}
			set
			{
				checkReadExternalConfiguration();

				// Calls the same cache manager method as UseApplicationLevelCaching, so whichever
				// of the two is set last decides whether the caches are active.
				if (value)
					Host.Current.ApplicationCacheManager.ActivateAll();
				else
					Host.Current.ApplicationCacheManager.DeactivateAll();

				// bool.ToString stores "True" or "False", which the getter converts back.
				_externalConfig["UseSqlCaching"] = value.ToString();
				checkWriteExternalConfiguration();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool UseApplicationLevelCaching
		{
			get
			{
				checkReadExternalConfiguration();

				string value;
				_externalConfig.TryGetValue("UseApplicationLevelCaching", out value);
				return ConvertHelper.ToBoolean(value, true);
			}
			set
			{
				checkReadExternalConfiguration();

				if (value)
					Host.Current.ApplicationCacheManager.ActivateAll();
				else
					Host.Current.ApplicationCacheManager.DeactivateAll();

				_externalConfig["UseApplicationLevelCaching"] = value.ToString();
				checkWriteExternalConfiguration();
			}
		}

		[LocalizableCategory("Str_Category_Sql", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		[DefaultValue(false)]
		[Browsable(true)]
		[LocalizableDisplayName("Str_WantTraceSql_DisplayName", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[LocalizableDescription("Str_WantTraceSql_Description", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		public bool WantTraceSql
		{
			get
			{
				checkReadExternalConfiguration();

				string value;
				_externalConfig.TryGetValue("WantTraceSql", out value);
				// An empty or missing entry is false. Otherwise the value is converted with no
				// fallback argument, unlike the other getters.
				if (string.IsNullOrEmpty(value))
					return false;

				return (ConvertHelper.ToBoolean(value));
			}
			set
			{
				checkReadExternalConfiguration();

				// The flag is pushed into the querier type before it is stored, so tracing changes
				// even when the file write is skipped.
				AdoNetBaseQuerier<OleDbCommand, OleDbConnection, OleDbDataAdapter, OleDbParameter>.WantTrace = value;

				_externalConfig["WantTraceSql"] = value.ToString();
				checkWriteExternalConfiguration();
			}
		}

		[LocalizableCategory("Str_Category_Sql", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		[DefaultValue(false)]
		[LocalizableDisplayName("Str_SqlContinueUpdateOnError_DisplayName", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[LocalizableDescription("Str_SqlContinueUpdateOnError_Description", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[Browsable(true)]
		public bool SqlContinueUpdateOnError
		{
			get
			{
				checkReadExternalConfiguration();

				string value;
				_externalConfig.TryGetValue("SqlContinueUpdateOnError", out value);
				return ConvertHelper.ToBoolean(value, false);
			}
			set
			{
				// Only stored. No side effect runs when it changes, though Initialize still
				// replays it.
				checkReadExternalConfiguration();

				_externalConfig["SqlContinueUpdateOnError"] = value.ToString();
				checkWriteExternalConfiguration();
			}
		}

		[LocalizableCategory("Str_Category_Sql", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		[DefaultValue(false)]
		[LocalizableDisplayName("Str_RowUpdatedZeroRecordsAffectedChangeStatus_DisplayName", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[LocalizableDescription("Str_RowUpdatedZeroRecordsAffectedChangeStatus_Description", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[Browsable(true)]
		public bool RowUpdatedZeroRecordsAffectedChangeStatus
		{
			get
			{
				checkReadExternalConfiguration();

				string value;
				_externalConfig.TryGetValue("RowUpdatedZeroRecordsAffectedChangeStatus", out value);
				return ConvertHelper.ToBoolean(value, false);
			}
			set
			{
				checkReadExternalConfiguration();

				_externalConfig["RowUpdatedZeroRecordsAffectedChangeStatus"] = value.ToString();
				checkWriteExternalConfiguration();
			}
		}

		[LocalizableCategory("Str_Category_Sql", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[LocalizableDisplayName("Str_RowUpdatedZeroRecordsAffectedUpdateStatusToSet_DisplayName", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[DefaultValue(UpdateStatus.ErrorsOccurred)]
		[LocalizableDescription("Str_RowUpdatedZeroRecordsAffectedUpdateStatusToSet_Description", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[Browsable(true)]
		public UpdateStatus RowUpdatedZeroRecordsAffectedUpdateStatusToSet
		{
			get
			{
				checkReadExternalConfiguration();

				string value;
				_externalConfig.TryGetValue("RowUpdatedZeroRecordsAffectedUpdateStatusToSet", out value);
				// The enum is stored by name via ToString and read back through ConvertHelper.ToT,
				// with ErrorsOccurred as the fallback.
				return ConvertHelper.ToT(value, UpdateStatus.ErrorsOccurred);
			}
			set
			{
				checkReadExternalConfiguration();

				_externalConfig["RowUpdatedZeroRecordsAffectedUpdateStatusToSet"] = value.ToString();
				checkWriteExternalConfiguration();
			}
		}

		[Browsable(true)]
		[LocalizableCategory("Str_Category_Gui", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		[DefaultValue(true)]
		[LocalizableDisplayName("Str_UseColoredPageTreeTexts_DisplayName", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[LocalizableDescription("Str_UseColoredPageTreeTexts_Description", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		public bool UseColoredPageTreeTexts
		{
			get { return _useColoredPageTreeTexts; }
			// Each GUI setter saves all seven preferences through saveSettings, not just the one
			// that changed.
			set
			{
				_useColoredPageTreeTexts = value;
				saveSettings();
			}
		}

		[LocalizableCategory("Str_Category_Gui", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[Browsable(true)]
		[DefaultValue(true)]
		[LocalizableDisplayName("Str_UseExtendedAreaListInfos_DisplayName", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[LocalizableDescription("Str_UseExtendedAreaListInfos_Description", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool UseExtendedAreaListInfos
		{
			get { return _useExtendedAreaListInfos; }
			set
			{
				_useExtendedAreaListInfos = value;
				saveSettings();
			}
		}

		[LocalizableCategory("Str_Category_Gui", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[TypeConverter(typeof(EnumDescriptionConverter))]
		[DefaultValue(StartupBehaviour.ShowStartupCenter)]
		[LocalizableDisplayName("SR_StartupBehaviour_DisplayName", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[LocalizableDescription("SR_StartupBehaviour_Description", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		public StartupBehaviour StartupBehaviour
		{
			get { return _startupBehaviour; }
			set
			{
				_startupBehaviour = value;
				saveSettings();
			}
		}

		[LocalizableCategory("Str_Category_Gui", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		[Browsable(true)]
		[DefaultValue(true)]
		[LocalizableDisplayName("Str_SingleClickEditing_DisplayName", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[LocalizableDescription("Str_SingleClickEditing_Description", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		public bool SingleClickEditing
		{
			get { return _singleClickEditing; }
			set
			{
				_singleClickEditing = value;
				saveSettings();
			}
		}

		[LocalizableCategory("Str_Category_Gui", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[DefaultValue(true)]
		[Browsable(true)]
		[LocalizableDisplayName("Str_DoubleClickOnPageTreeOpensProperties_DisplayName", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[LocalizableDescription("Str_DoubleClickOnPageTreeOpensProperties_Description", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool DoubleClickOnPageTreeOpensProperties
		{
			get { return _doubleClickOnPageTreeOpensProperties; }
			set
			{
				_doubleClickOnPageTreeOpensProperties = value;
				saveSettings();
			}
		}

		[Browsable(true)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		[DefaultValue(false)]
		[LocalizableCategory("Str_Category_Gui", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[LocalizableDisplayName("Str_AdvancedGuiMode_DisplayName", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[LocalizableDescription("Str_AdvancedGuiMode_Description", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		public bool AdvancedGuiMode
		{
			get { return _advancedGuiMode; }
			set
			{
				_advancedGuiMode = value;
				saveSettings();
			}
		}

		[DefaultValue(true)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		[Browsable(true)]
		[LocalizableCategory("Str_Category_Gui", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[LocalizableDisplayName("Str_ShowLatestNews_DisplayName", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		[LocalizableDescription("Str_ShowLatestNews_Description", typeof(NorvoFen.RuntimeBase.Properties.Resources))]
		public bool ShowLatestNews
		{
			get { return _showLatestNews; }
			set
			{
				_showLatestNews = value;
				saveSettings();
			}
		}
		#endregion

		#region Hilfsmethoden
		/// <summary>
		/// Loads the external file once. Later calls return at once because the dictionary is no
		/// longer null.
		/// </summary>
		private void checkReadExternalConfiguration()
		{
			if (_externalConfig == null)
			{
				// Assigned before the file is read, so a missing or blank file leaves an empty
				// dictionary. If reading or parsing throws, later calls see it as loaded and do
				// not retry.
				_externalConfig = new Dictionary<string, string>();

				if (Host.Current.ExternalConfigurationFilePath != null && Host.Current.ExternalConfigurationFilePath.Exists == true)
				{
					string content = UnicodeString.ReadTextFile(Host.Current.ExternalConfigurationFilePath);
					if (!string.IsNullOrEmpty(content) && content.Trim().Length > 0)
					{
						XmlDocument doc = XmlHelper.CreateDocument();
						doc.LoadXml(content);

						// Reads add elements directly under a settings root, each with key and
						// value attributes, which is the shape checkWriteExternalConfiguration
						// writes. A repeated key keeps its last value.
						XmlNodeList addNodes = doc.SelectNodes("/settings/add");
						if (addNodes != null)
						{
							string key, value;
							foreach (XmlNode node in addNodes)
							{
								XmlHelper.ReadAttribute(out key, node.Attributes["key"]);
								XmlHelper.ReadAttribute(out value, node.Attributes["value"]);

								_externalConfig[key] = value;
							}
						}
					}
				}
			}
		}

		private void checkWriteExternalConfiguration()
		{
			lock (_thisLock)
			{
				// Writes nothing while Initialize has writing switched off, or when the
				// dontWriteExternalConfiguration app setting converts to true. Otherwise it
				// rebuilds the file from the whole dictionary, not just the changed key.
				if (_writeConfig)
				{
					bool dontWrite = ConvertHelper.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["dontWriteExternalConfiguration"]);
					if (dontWrite == false)
					{
						checkReadExternalConfiguration();

						// create xml document, fill it with configuration...
						XmlDocument doc = XmlHelper.CreateDocument();
						XmlElement settingsElement = doc.CreateElement("settings");
						doc.AppendChild(settingsElement);

						foreach (string key in _externalConfig.Keys)
						{
							XmlElement add = doc.CreateElement("add");

							add.SetAttribute("key", key);
							add.SetAttribute("value", _externalConfig[key]);

							settingsElement.AppendChild(add);
						}

						System.IO.FileInfo file = Host.Current.ExternalConfigurationFilePath;

						// With no configured path, changes stay in memory for this run only.
						if (file != null)
						{
							// The settings are saved to a temporary file first, and the old file is
							// only replaced once that save has succeeded.
							string tempFilePath = file.FullName + ".tmp";

							// Only UnauthorizedAccessException is logged and swallowed. Any other
							// failure of the save, delete or move reaches the caller, such as the
							// property setter that triggered the write.
							try
							{
								doc.Save(tempFilePath);
								SafeFileOperations.SafeDeleteFile(file.FullName);
								File.Move(tempFilePath, file.FullName);
							}
							catch (UnauthorizedAccessException ex)
							{
								LogCentral.Current.LogWarn(string.Format("Ignoring exception while storing external configuration file '{0}'.", file.FullName), ex);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes every GUI field under the same key Initialize restores it from.
		/// </summary>
		private void saveSettings()
		{
			PersistanceHelper.SaveValue("UseColoredPageTreeTexts", _useColoredPageTreeTexts);
			PersistanceHelper.SaveValue("UseExtendedAreaListInfos", _useExtendedAreaListInfos);
			PersistanceHelper.SaveValue("StartupBehaviour", (int) _startupBehaviour);
			PersistanceHelper.SaveValue("DoubleClickOnPageTreeOpensProperties", _doubleClickOnPageTreeOpensProperties);

			PersistanceHelper.SaveValue("AdvancedGuiMode", _advancedGuiMode);
			PersistanceHelper.SaveValue("ShowLatestNews", _showLatestNews);
			PersistanceHelper.SaveValue("SingleClickEditing", _singleClickEditing);
		}

		/// <summary>
		/// Filled by AddTempFileToDelete and read only by Finish.
		/// </summary>
		private readonly List<string> _tempFilesToDelete = new List<string>();
		/// <summary>
		/// Starts true. Only Initialize clears it, and only while its replay runs.
		/// </summary>
		private bool _writeConfig = true;
		#endregion

		#region Static
		/// <summary>
		/// Backs Current and is set once initialization succeeds.
		/// </summary>
		private static RuntimeBaseConfiguration _current;
		#endregion
	}

	/// <summary>
	/// Returns the section's XmlNode unchanged, which is the type Current casts GetSection's result
	/// to.
	/// </summary>
	internal sealed class RuntimeBaseConfigurationSectionHandler : System.Configuration.IConfigurationSectionHandler
	{
		#region IConfigurationSectionHandler Members
		public object Create(object parent, object configContext, XmlNode section)
		{
			return section;
		}
		#endregion
	}
}
