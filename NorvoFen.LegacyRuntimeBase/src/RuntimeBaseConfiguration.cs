/*
 * Keeps application settings in two stores. SQL and caching values live in a string dictionary
 * that is loaded on first use from an XML file at the host's external configuration path, and is
 * rewritten in full after each change. GUI preferences live in fields that are restored in
 * Initialize and saved through PersistanceHelper. Create stores the host and then calls
 * Initialize, which pushes four dictionary-backed values back through their setters, so their side
 * effects take hold while file writing is switched off. Temporary files registered during the run
 * are deleted when Finish is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Text;
using System.Xml;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.AppHost;
using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBase.Properties;
using NorvoFen.LegacyRuntimeBase.Sys;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.Tools.Storage;

namespace NorvoFen.LegacyRuntimeBase {
	/// <summary>
	/// Easy access to the application-level settings.
	/// </summary>
	public class RuntimeBaseConfiguration {
		/// <summary>
		/// Paths registered through AddTempFileToDelete; they are only deleted in Finish, and the
		/// list is never cleared.
		/// </summary>
		private readonly List<string> _tempFilesToDelete = new List<string>();
		/// <summary>
		/// Held while checkWriteExternalConfiguration builds and saves the XML file, so two saves
		/// cannot run at the same time.
		/// </summary>
		private readonly object _thisLock = new object();
		private bool _advancedGuiMode;
		private bool _doubleClickOnPageTreeOpensProperties;
		/// <summary>
		/// Null until checkReadExternalConfiguration first runs; after that it holds the file's
		/// key/value pairs plus every value set since, and it is never reloaded from disk.
		/// </summary>
		private Dictionary<string, string> _externalConfig;
		/// <summary>
		/// Set only in Initialize; every dictionary-backed member reaches the file path through it,
		/// so it must be set before any of them is used.
		/// </summary>
		private IRuntimeBaseHost _host;
		private bool _showTaskList;
		private bool _singleClickEditing;
		/// <summary>
		/// Persisted as its int value; see Initialize for how an unknown stored number is handled.
		/// </summary>
		private StartupBehaviour _startupBehaviour;
		private bool _useColoredPageTreeTexts;
		private bool _useExtendedAreaListInfos;
		/// <summary>
		/// While false, checkWriteExternalConfiguration does nothing; Initialize clears it while it
		/// reapplies stored values.
		/// </summary>
		private bool _writeConfig = true;

		/// <summary>
		/// The title of the application.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public static string ApplicationTitle {
			// Fixed text, not read from either settings store.
			get { return "NorvoFen 12"; }
		}

		/// <summary>
		/// Setting of the SQL caching. Only editable on startup of the application.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool UseSqlCaching {
			// TryGetValue leaves s null when the key is absent; that null goes to
			// ConvertHelper.ToBoolean along with true as its fallback argument.
			get {
				checkReadExternalConfiguration();
				string s;
				_externalConfig.TryGetValue("UseSqlCaching", out s);
				return ConvertHelper.ToBoolean(s, true);
			}
			// Switches every cache on the host's cache manager before storing the value, which is
			// written as "True" or "False" using the invariant culture.
			set {
				checkReadExternalConfiguration();
				if (value) {
					_host.AppCacheManager.ActivateAll();
				} else {
					_host.AppCacheManager.DeactivateAll();
				}
				_externalConfig["UseSqlCaching"] = value.ToString(CultureInfo.InvariantCulture);
				checkWriteExternalConfiguration();
			}
		}

		/// <summary>
		/// Setting of the application-level caching. Only editable on startup of the application.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool UseApplicationLevelCaching {
			get {
				checkReadExternalConfiguration();
				string s;
				_externalConfig.TryGetValue("UseApplicationLevelCaching", out s);
				return ConvertHelper.ToBoolean(s, true);
			}
			// Calls the same ActivateAll/DeactivateAll as UseSqlCaching. Initialize sets
			// UseSqlCaching first and this property second, so after startup this property's
			// stored value decides the cache manager's state.
			set {
				checkReadExternalConfiguration();
				if (value) {
					_host.AppCacheManager.ActivateAll();
				} else {
					_host.AppCacheManager.DeactivateAll();
				}
				_externalConfig["UseApplicationLevelCaching"] = value.ToString(CultureInfo.InvariantCulture);
				checkWriteExternalConfiguration();
			}
		}

		/// <summary>
		/// If true than trace sql statements.
		/// </summary>
		[LocalizableCategory("Str_Category_Sql", typeof (Resources))]
		[Browsable(true)]
		[TypeConverter(typeof (BooleanLocalizedConverter))]
		[DefaultValue(false)]
		[LocalizableDescription("Str_WantTraceSql_Description", typeof (Resources))]
		[LocalizableDisplayName("Str_WantTraceSql_DisplayName", typeof (Resources))]
		public bool WantTraceSql {
			get {
				checkReadExternalConfiguration();
				string s;
				_externalConfig.TryGetValue("WantTraceSql", out s);
				// A missing or empty entry gives false without calling ConvertHelper.
				return (!string.IsNullOrEmpty(s)) && ConvertHelper.ToBoolean(s);
			}
			set {
				checkReadExternalConfiguration();
				// Sets a static flag on the OleDb instantiation of the querier, so tracing changes
				// for that whole closed generic type, not only for this instance.
				AdoNetBaseQuerier<OleDbCommand, OleDbConnection, OleDbDataAdapter, OleDbParameter>.WantTrace = value;
				_externalConfig["WantTraceSql"] = value.ToString(CultureInfo.InvariantCulture);
				checkWriteExternalConfiguration();
			}
		}

		/// <summary>
		/// If true than when updating rows the updates will continue even on errors.
		/// </summary>
		[Browsable(true)]
		[LocalizableCategory("Str_Category_Sql", typeof (Resources))]
		[TypeConverter(typeof (BooleanLocalizedConverter))]
		[DefaultValue(false)]
		[LocalizableDescription("Str_SqlContinueUpdateOnError_Description", typeof (Resources))]
		[LocalizableDisplayName("Str_SqlContinueUpdateOnError_DisplayName", typeof (Resources))]
		public bool SqlContinueUpdateOnError {
			get {
				checkReadExternalConfiguration();
				string s;
				_externalConfig.TryGetValue("SqlContinueUpdateOnError", out s);
				// Storage only; unlike the settings above, this setter has no side effect beyond
				// the dictionary and the file.
				return ConvertHelper.ToBoolean(s, false);
			}
			set {
				checkReadExternalConfiguration();
				_externalConfig["SqlContinueUpdateOnError"] = value.ToString(CultureInfo.InvariantCulture);
				checkWriteExternalConfiguration();
			}
		}

		/// <summary>
		/// In <see cref="AdoNetBaseQuerier{TC,TCN,TA,TP}.WriteToDbStore"/> this value is used.
		/// </summary>
		[Browsable(true)]
		[LocalizableCategory("Str_Category_Sql", typeof (Resources))]
		[DefaultValue(false)]
		[TypeConverter(typeof (BooleanLocalizedConverter))]
		[LocalizableDescription("Str_RowUpdatedZeroRecordsAffectedChangeStatus_Description", typeof (Resources))]
		[LocalizableDisplayName("Str_RowUpdatedZeroRecordsAffectedChangeStatus_DisplayName", typeof (Resources))]
		public bool RowUpdatedZeroRecordsAffectedChangeStatus {
			get {
				checkReadExternalConfiguration();
				string s;
				_externalConfig.TryGetValue("RowUpdatedZeroRecordsAffectedChangeStatus", out s);
				return ConvertHelper.ToBoolean(s, false);
			}
			set {
				checkReadExternalConfiguration();
				_externalConfig["RowUpdatedZeroRecordsAffectedChangeStatus"] = value.ToString(CultureInfo.InvariantCulture);
				checkWriteExternalConfiguration();
			}
		}

		/// <summary>
		/// In <see cref="AdoNetBaseQuerier{TC,TCN,TA,TP}.WriteToDbStore"/> this value is used.
		/// </summary>
		[Browsable(true)]
		[LocalizableCategory("Str_Category_Sql", typeof (Resources))]
		[DefaultValue(UpdateStatus.ErrorsOccurred)]
		[LocalizableDescription("Str_RowUpdatedZeroRecordsAffectedUpdateStatusToSet_Description", typeof (Resources))]
		[LocalizableDisplayName("Str_RowUpdatedZeroRecordsAffectedUpdateStatusToSet_DisplayName", typeof (Resources))]
		public UpdateStatus RowUpdatedZeroRecordsAffectedUpdateStatusToSet {
			get {
				checkReadExternalConfiguration();
				string s;
				_externalConfig.TryGetValue("RowUpdatedZeroRecordsAffectedUpdateStatusToSet", out s);
				// The setter stores the enum member name, for example "ErrorsOccurred", and the
				// getter parses it back. A missing or unparsable entry gives ErrorsOccurred, if
				// ConvertHelper.ToEnum uses its second argument as the fallback.
				return ConvertHelper.ToEnum<UpdateStatus>(s, UpdateStatus.ErrorsOccurred);
			}
			set {
				checkReadExternalConfiguration();
				_externalConfig["RowUpdatedZeroRecordsAffectedUpdateStatusToSet"] = value.ToString();
				checkWriteExternalConfiguration();
			}
		}

		/// <summary>
		/// Indicates whether in the Pagetree the textcolor is... colored.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[LocalizableCategory("Str_Category_Gui", typeof (Resources))]
		[LocalizableDisplayName("Str_UseColoredPageTreeTexts_DisplayName", typeof (Resources))]
		[TypeConverter(typeof (BooleanLocalizedConverter))]
		[LocalizableDescription("Str_UseColoredPageTreeTexts_Description", typeof (Resources))]
		public bool UseColoredPageTreeTexts {
			get { return _useColoredPageTreeTexts; }
			set {
				// saveSettings writes all seven GUI values, not only this one.
				_useColoredPageTreeTexts = value;
				saveSettings();
			}
		}

		/// <summary>
		/// Indicates if the Area Lists in edit mode display more information.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[LocalizableCategory("Str_Category_Gui", typeof (Resources))]
		[LocalizableDisplayName("Str_UseExtendedAreaListInfos_DisplayName", typeof (Resources))]
		[TypeConverter(typeof (BooleanLocalizedConverter))]
		[LocalizableDescription("Str_UseExtendedAreaListInfos_Description", typeof (Resources))]
		public bool UseExtendedAreaListInfos {
			get { return _useExtendedAreaListInfos; }
			set {
				_useExtendedAreaListInfos = value;
				saveSettings();
			}
		}

		/// <summary>
		/// What should the application do when it starts.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public StartupBehaviour StartupBehaviour {
			get { return _startupBehaviour; }
			set {
				_startupBehaviour = value;
				saveSettings();
			}
		}

		/// <summary>
		/// Whether the text-editors (TextBoxes) operate with single-click-editing(true) or with double-click-editing(false).
		/// </summary>
		[DefaultValue(true)]
		[Browsable(true)]
		[LocalizableCategory("Str_Category_Gui", typeof (Resources))]
		[LocalizableDisplayName("Str_SingleClickEditing_DisplayName", typeof (Resources))]
		[TypeConverter(typeof (BooleanLocalizedConverter))]
		[LocalizableDescription("Str_SingleClickEditing_Description", typeof (Resources))]
		public bool SingleClickEditing {
			get { return _singleClickEditing; }
			set {
				_singleClickEditing = value;
				saveSettings();
			}
		}

		/// <summary>
		/// Whether the page tree should open the properties area after double click. Otherwise it opens the working area.
		/// </summary>
		[LocalizableCategory("Str_Category_Gui", typeof (Resources))]
		[DefaultValue(true)]
		[Browsable(true)]
		[LocalizableDisplayName("Str_DoubleClickOnPageTreeOpensProperties_DisplayName", typeof (Resources))]
		[TypeConverter(typeof (BooleanLocalizedConverter))]
		[LocalizableDescription("Str_DoubleClickOnPageTreeOpensProperties_Description", typeof (Resources))]
		public bool DoubleClickOnPageTreeOpensProperties {
			get { return _doubleClickOnPageTreeOpensProperties; }
			set {
				_doubleClickOnPageTreeOpensProperties = value;
				saveSettings();
			}
		}

		/// <summary>
		/// Whether the application should appear the edit-gui in the advanced mode.
		/// </summary>
		[Browsable(true)]
		[LocalizableDisplayName("Str_AdvancedGuiMode_DisplayName", typeof (Resources))]
		[LocalizableDescription("Str_AdvancedGuiMode_Description", typeof (Resources))]
		[DefaultValue(false)]
		[LocalizableCategory("Str_Category_Gui", typeof (Resources))]
		[TypeConverter(typeof (BooleanLocalizedConverter))]
		public bool AdvancedGuiMode {
			get { return _advancedGuiMode; }
			set {
				_advancedGuiMode = value;
				saveSettings();
			}
		}


		/// <summary>
		/// Initialize.
		/// </summary>
		internal static RuntimeBaseConfiguration Create(IRuntimeBaseHost host) {
			// Any dictionary-backed member needs _host, which is set only by Initialize; Create
			// runs Initialize before returning the instance.
			RuntimeBaseConfiguration rc = new RuntimeBaseConfiguration();
			rc.Initialize(host);
			return rc;
		}

		private void Initialize(IRuntimeBaseHost host) {
			// Must come first: the property reads in the try block below load the file through
			// _host.
			_host = host;

			// read values
			_writeConfig = false;
			// Each line reads the stored value and assigns it back, so the setter side effects run
			// (cache activation, SQL trace flag). Because _writeConfig is false, the file is not
			// rewritten. The finally block turns writing back on even if a setter throws.
			try {
				UseSqlCaching = UseSqlCaching;
				UseApplicationLevelCaching = UseApplicationLevelCaching;
				WantTraceSql = WantTraceSql;
				SqlContinueUpdateOnError = SqlContinueUpdateOnError;
			} finally {
				_writeConfig = true;
			}

			// read values
			_useColoredPageTreeTexts = Convert.ToBoolean(PersistanceHelper.RestoreValue("UseColoredPageTreeTexts", true));
			_useExtendedAreaListInfos = Convert.ToBoolean(PersistanceHelper.RestoreValue("UseExtendedAreaListInfos", true));
			// A missing or unparsable value becomes LoadLastProject here, before the range check
			// below.
			int startBehaviour = ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("StartupBehaviour"), (int) StartupBehaviour.LoadLastProject);
			// A stored number that is not a defined StartupBehaviour falls back to LoadLastProject. For
			// example, a stored 99 becomes LoadLastProject, while a missing value is already LoadLastProject
			// from the line above.
			_startupBehaviour = (StartupBehaviour) (Enum.IsDefined(typeof (StartupBehaviour), startBehaviour) ? startBehaviour : (int) StartupBehaviour.LoadLastProject);
			_doubleClickOnPageTreeOpensProperties = Convert.ToBoolean(PersistanceHelper.RestoreValue("DoubleClickOnPageTreeOpensProperties", true));
			_advancedGuiMode = Convert.ToBoolean(PersistanceHelper.RestoreValue("AdvancedGuiMode", false));
			// No property exposes this field in this class; it is only restored here and written
			// back by saveSettings.
			_showTaskList = Convert.ToBoolean(PersistanceHelper.RestoreValue("ShowTaskList", true));
			_singleClickEditing = Convert.ToBoolean(PersistanceHelper.RestoreValue("SingleClickEditing", true));
		}

		/// <summary>
		/// Called on application shutdown.
		/// </summary>
		public void Finish() {
			// The list is kept after deletion, so calling Finish twice tries the same deletes
			// again.
			foreach (string tempFile in _tempFilesToDelete) {
				ZlpSafeFileOperations.SafeDeleteFile(tempFile);
			}
		}

		/// <summary>
		/// Add temporary file to delete.
		/// </summary>
		public void AddTempFileToDelete(string filePath) {
			// Neither null nor duplicate paths are rejected; each entry is handed to
			// SafeDeleteFile in Finish.
			_tempFilesToDelete.Add(filePath);
		}

		/// <summary>
		/// Read configuration value.
		/// </summary>
		public string ReadConfigurationValue(string key) {
			// Returns null when the key is absent. Any key may be read, including the ones the
			// typed properties use.
			checkReadExternalConfiguration();
			string s;
			_externalConfig.TryGetValue(key, out s);
			return s;
		}

		/// <summary>
		/// Save configuration value.
		/// </summary>
		public void PersistConfigurationValue(string key, string value) {
			checkReadExternalConfiguration();
			// Shares the dictionary and the file with the typed properties. For example, writing
			// key "WantTraceSql" changes what WantTraceSql returns, but the trace flag is not set.
			_externalConfig[key] = value;
			checkWriteExternalConfiguration();
		}

		/// <summary>
		/// Loads the file only once, on the first call. If the path is null, the file does not
		/// exist, or its text is only whitespace, the dictionary stays empty and every getter
		/// returns its default.
		/// </summary>
		private void checkReadExternalConfiguration() {
			if (_externalConfig == null) {
				_externalConfig = new Dictionary<string, string>();

				// read configuration file
				if ((_host.ExternalConfigurationFilePath != null) && (_host.ExternalConfigurationFilePath.Exists)) {
					Encoding ecu;
					string sc = UnicodeString.ReadTextFile(_host.ExternalConfigurationFilePath, out ecu);
					if ((!string.IsNullOrEmpty(sc)) && (sc.Trim().Length > 0)) {
						XmlDocument doc = XmlHelper.CreateDocument();
						// With no resolver, external resources named in the document are not
						// fetched while it loads.
						doc.XmlResolver = null;
						doc.LoadXml(sc);
						// Reads only add elements directly under a settings root, for example
						// <settings><add key="WantTraceSql" value="True"/></settings>. A repeated
						// key keeps the last value read.
						XmlNodeList xnc = doc.SelectNodes("/settings/add");
						if (xnc != null) {
							foreach (XmlNode xn in xnc) {
								if (xn.Attributes != null) {
									string key;
									XmlHelper.ReadAttribute(out key, xn.Attributes["key"]);
									string value;
									XmlHelper.ReadAttribute(out value, xn.Attributes["value"]);
									_externalConfig[key] = value;
								}
							}
						}
					}
				}
			}
		}

		private void checkWriteExternalConfiguration() {
			lock (_thisLock) {
				if (_writeConfig) {
					// Setting dontWriteExternalConfiguration to true in the application's config
					// file leaves in-memory changes in place but never writes them to disk.
					if (!ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["dontWriteExternalConfiguration"])) {
						// Makes sure the existing file contents are loaded, so the rewrite below
						// keeps keys that were never touched in this session.
						checkReadExternalConfiguration();

						// build xml document
						XmlDocument doc = XmlHelper.CreateDocument();
						XmlElement xe = doc.CreateElement("settings");
						doc.AppendChild(xe);
						// Writes every dictionary entry, not just the changed one, so the new file
						// replaces the old one entirely.
						foreach (string key in _externalConfig.Keys) {
							XmlElement xeUser = doc.CreateElement("add");
							xeUser.SetAttribute("key", key);
							xeUser.SetAttribute("value", _externalConfig[key]);
							xe.AppendChild(xeUser);
						}

						// write xml document
						ZlpFileInfo fi = _host.ExternalConfigurationFilePath;
						if (fi != null) {
							// The settings are saved to a temporary file first; the old file is
							// replaced only once that save succeeded.
							string tempFile = fi.FullName + ".tmp";
							try {
								doc.Save(tempFile);
								// The old file is removed so that the temporary file can take its
								// name.
								ZlpSafeFileOperations.SafeDeleteFile(fi.FullName);
								ZlpIOHelper.MoveFile(tempFile, fi.FullName);
							} catch (UnauthorizedAccessException e) {
								// Only access-denied errors are caught: the change stays in memory
								// and a warning is logged. Any other exception goes to the caller
								// of the setter.
								LogCentral.Current.LogWarn(string.Format("Ignoring exception while storing external configuration file '{0}'.", fi.FullName), e);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes all seven GUI values on every call. StartupBehaviour is cast to int, which
		/// matches the ToInt32 read in Initialize.
		/// </summary>
		private void saveSettings() {
			PersistanceHelper.SaveValue("UseColoredPageTreeTexts", _useColoredPageTreeTexts);
			PersistanceHelper.SaveValue("UseExtendedAreaListInfos", _useExtendedAreaListInfos);
			PersistanceHelper.SaveValue("StartupBehaviour", (int) _startupBehaviour);
			PersistanceHelper.SaveValue("DoubleClickOnPageTreeOpensProperties", _doubleClickOnPageTreeOpensProperties);
			PersistanceHelper.SaveValue("AdvancedGuiMode", _advancedGuiMode);
			PersistanceHelper.SaveValue("ShowTaskList", _showTaskList);
			PersistanceHelper.SaveValue("SingleClickEditing", _singleClickEditing);
		}
	}
}
