/*
 * Upgrades a web project's database schema one version step at a time, calling private methods
 * named performUpdateToVersionNNN by reflection. The DatabaseVersion setting picks the next step.
 * UpgradeDatabase repeatedly calls doUpgradeDatabase, which runs a single step, and persists the
 * reached number after a clean run, while DbExceptions are counted per version and in total to
 * choose between retry and rethrow. A static instance count lets only the first live converter
 * check the minimum version and run upgrades. CheckPerformQuickUpdateWithoutDatabase runs the
 * chain as a quick update when every pending step is marked OnlyExecuteWithoutBackup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Rendering;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.Upgrading.ClientLibrary.Helper;
using ConvertHelper = Ralvenor.VoyagerLibrary.Common.ConvertHelper;
using SyvaZa.Runtime.Protocols.FtpProtocol;
using ZetaShortPaths;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Helper;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Helper;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web
{
	/// <summary>
	/// WebProject-Upgradeconverter
	/// </summary>
	internal sealed class WebProjectUpgradeConverter : IDisposable
	{
		#region Constants

		/// <summary>
		/// Maximale Anzahl an Ausführungsversuchen innerhalb einer Hauptroutine.
		/// Diese Variable kontrolliert die Endlosschleife bei Fehlern in der 
		/// Ausführung der Aktualisierungsroutine pro Versionssprung.
		/// </summary>
		const int MaxLoopRetryCount = 4;

		/// <summary>
		/// Maximale Anzahl an Fehlern pro Version
		/// </summary>
		const int MaxErrorCountPerVersion = 4;

		/// <summary>
		/// Maximale Anzahl an Fehlern insgesamt
		/// </summary>
		const int MaxTotalErrorCount = 20;
		#endregion

		#region Static Fields

		/// <summary>
		/// Counts live converters across the process: the constructor increments it and Dispose
		/// decrements it once. Only while it is at most 1 does the constructor check the minimum
		/// version and UpgradeDatabase do any work.
		/// </summary>
		static int _instanceCount = 0;

		#endregion

		#region Fields

		readonly WebProject _webProject;

	    readonly UpgradeInformation _upgradeInformation;
	    readonly UpgradeResult _upgradeResult;

	    /// <summary>
	    /// Set when a step ran, or when an upgrade was needed or forced. It makes Dispose store
	    /// SettingsGeneral.
	    /// </summary>
	    bool _anythingDone;

		bool _disposed;

		/// <summary>
		/// Instanz wird im Konstruktor mitgezählt, muss auch im Dispose-Destruktor/Finalizer durch
		/// den Destruktor des Garbage-Collectors runtergezählt werden.
		/// </summary>
		bool _needDecInstanceCount = false;

		/// <summary>
		/// DbExceptions counted across all versions within one retry pass of UpgradeDatabase. It is
		/// reset at the start of each pass and is limited by MaxTotalErrorCount.
		/// </summary>
		int _totalErrorCount;
		/// <summary>
		/// DbException counts keyed by the stored version being upgraded from. They are never
		/// reset, and each key is limited by MaxErrorCountPerVersion.
		/// </summary>
		readonly Dictionary<int, int> _errorCounts = new Dictionary<int, int>();

		#endregion

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="webProject">Webprojekt</param>
		/// <exception cref="ApplicationException">Fehler</exception>
		public WebProjectUpgradeConverter(
            
            WebProject webProject,
            
            UpgradeInformation upgradeInformation,
            
            UpgradeResult upgradeResult)
		{
			_instanceCount++;
			_needDecInstanceCount = true;

			_webProject = webProject;
		    _upgradeInformation = upgradeInformation;
		    _upgradeResult = upgradeResult;

            // Projects stored below version 199 are rejected, and the exception is marked so a
            // caller may show it as a warning box. Converters created while another is alive skip
            // this check.
            if (_instanceCount <= 1 && currentDatabaseVersion < minimumAllowedDatabaseVersion)
			{
				var appEx = new ApplicationException(
					string.Format(
						WebUpgradingResources.WebProjectTooOldByVersionNumber,
						currentDatabaseVersion,
						minimumAllowedDatabaseVersion));
				MessageExceptionBoxHelper.MarkAsMessageBoxPossible(appEx, MessageBoxIcon.Warning, MessageBoxButtons.OK);

				throw appEx;
			}			
		}

		#region Properties

		/// <summary>
		/// Wurde, unabhängig von Force, überhaupt etwas im Aktualisierer gemacht?
		/// </summary>
		public bool ReallyAnythingDone { get; private set; }

        /// <summary>
        /// Flag zur Kennzeichnung, dass die Datenbank aktualisiert werden muss (anhand der aktuellen Versionsnummer)
        /// </summary>
        public bool NeedUpgradeDatabase
		{
			get
			{
				// Either check may throw when the project is newer than this program. The
				// program-version check is not evaluated when the schema check already returns
				// true.
				return
					checkNeedUpgradeDatabase() ||
					checkNeedUpgradeDatabaseDueToProgram();
			}
		}

		/// <summary>
		/// Aktuellste Version als Objekt
		/// </summary>
		System.Version latestProgramVersion
		{
			get { return _upgradeInformation.LatestProgramVersion; }
		}

		/// <summary>
		/// Minimal benötigte Datenbankversion, mit der das Upgrade noch gemacht werden kann
		/// </summary>
		static int minimumAllowedDatabaseVersion
		{
			get { return 199; }
		}

		/// <summary>
		/// current database version
		/// </summary>
		/// <param name="webProject">the web project</param>
		/// <returns></returns>
		public static int GetCurrentDatabaseVersion(WebProject webProject)
		{
			// ConvertHelper.ToInt32 is given 0 as its fallback value.
			return ConvertHelper.ToInt32(webProject.SettingsDynamic["DatabaseVersion"], 0);
		}

		/// <summary>
		/// Aktuelle Datenbankversion.
		/// </summary>
		int currentDatabaseVersion
		{
			get
			{
				return GetCurrentDatabaseVersion(_webProject);
			}
			set
			{
				_webProject.SettingsDynamic["DatabaseVersion"] = value;
				// Each assignment is persisted at once, so a completed step's number survives a
				// later failure.
				_webProject.SettingsDynamic.Persist();
			}
		}

		/// <summary>
		/// Aktuelle Programmversion.
		/// </summary>
		System.Version currentProgramVersion
		{
			get
			{
				string s = ConvertHelper.ToString(_webProject.SettingsDynamic["ProgramVersion"]);

				if (!string.IsNullOrEmpty(s))
				{
					return new System.Version(s.Trim());
				}
				// An empty setting yields version 0.0, which is lower than any real program
				// version and so makes the program-version check ask for an upgrade.
				return new System.Version();
			}
			set
			{
				_webProject.SettingsDynamic["ProgramVersion"] = value == null ? null : value.ToString();
				_webProject.SettingsDynamic.Persist();
			}
		}

		#endregion

		#region Event Handlers

		void IDisposable.Dispose()
		{
			if (!_disposed)
			{
				_disposed = true;

				// Geänderte Einstellungen schreiben
				if (_anythingDone)
				{
					// Settings are stored only when some step ran or the upgrade was needed or
					// forced.
					_webProject.SettingsGeneral.Store();
				}

				if (_needDecInstanceCount)
				{
					_needDecInstanceCount = false;
					// The flag makes the count drop only once, even when both Dispose and the
					// finalizer run.
					_instanceCount--;
				}
			}
		}

		// Use C# destructor syntax for finalization code.
		~WebProjectUpgradeConverter()
		{
			((IDisposable)this).Dispose();
		}
		#endregion

		/// <summary>
		/// Prüft, ob ein Datenbankupgrade stattfinden muss
		/// </summary>
		/// <returns></returns>
		bool checkNeedUpgradeDatabase()
		{
			int curVersion = currentDatabaseVersion;
			int latVersion = VersionNumbers.LatestWebProjectDatabaseVersion;

			// A project whose schema is newer than the newest known version throws instead of
			// returning, with the project folder attached to the exception data.
			if (curVersion > latVersion)
			{
				var ex = new MustUpdateProgramException(
					string.Format(
						WebUpgradingResources.WebDatabaseTooNewByDatabaseVersion,
						curVersion,
						latVersion));

				ex.Data["File path"] = _webProject.SettingsGeneral.BaseFolder?.FullName;

				MessageExceptionBoxHelper.MarkAsMessageBoxPossible(ex, MessageBoxIcon.Warning, MessageBoxButtons.OK);

				throw ex;
			}

			// Equal versions mean no further step. This result serves both as part of
			// NeedUpgradeDatabase and as the loop condition in UpgradeDatabase.
			return curVersion < latVersion;
		}

		/// <summary>
		/// Prüft, ob ein Datenbankupgrade stattfinden muss basierend auf der Programmversion
		/// </summary>
		/// <returns></returns>
		bool checkNeedUpgradeDatabaseDueToProgram()
		{
			var prgVersion = currentProgramVersion;
			var prgLatVersion = latestProgramVersion;

			// A project saved by a newer program than LatestProgramVersion throws a plain
			// Exception.
			if (prgVersion > prgLatVersion)
			{
				throw new Exception(string.Format(WebUpgradingResources.WebDatabaseTooNewByProgramVersion, prgVersion, prgLatVersion));
			}

			// An older stored program version makes NeedUpgradeDatabase true even when the schema
			// number is current; for example, stored 0.0 against any set latest version.
			return prgVersion < prgLatVersion;
		}

		/// <summary>
		/// Datenbankupgrade durchführen
		/// </summary>
		public void UpgradeDatabase()
		{
            // Any converter created while another is alive returns here without running steps or
            // updating the program version.
            if (_instanceCount <= 1)
			{
			    // Retry-Schleife.
			    for (int i = 0; i < MaxLoopRetryCount; i++)
				{
					// Gesamte Fehleranzahl zurücksetzen, damit bisherige Versuche keinen Einfluss auf zukünftige
					// Versuche haben (zum Anstoß einer kompletten Aktualisierung)
					_totalErrorCount = 0;

				    // This read can also throw through the too-new checks before any step runs.
				    bool remNeedUpgradeDatabaseDueToProgram = NeedUpgradeDatabase;
                    // Force alone also marks the run as done, so Dispose still stores the
                    // settings.
                    if (_upgradeInformation.Force | remNeedUpgradeDatabaseDueToProgram)
					{
						_anythingDone = true;
						// Sicher, dass es am Ende noch gespeichert wird.
					}

					// currentDatabaseVersion has not changed at all, if
					// one occurs.
					int errorCountBefore = _totalErrorCount;

					// Each iteration runs one step. A step that throws a tolerated DbException is
					// simply tried again, because the stored version did not advance.
					while (checkNeedUpgradeDatabase())
					{
					    // Cancellation is checked before each step, so a cancel leaves the last
					    // completed step persisted.
					    CancelHelper.CheckThrowCancel(_upgradeInformation.Progress);

						try
						{
							// Suppose step 243 fails once with a tolerated DbException, so the
							// total is 1 and errorCountBefore is 0. The next successful run of 243
							// only raises errorCountBefore to 1 without storing. The run after
							// that stores 243, so after an error a step runs twice before its
							// number is kept.
							int curVer = doUpgradeDatabase(currentDatabaseVersion, VersionNumbers.LatestWebProjectDatabaseVersion);

                            // Änderung Version muss persistiert werden! (im Zweifel 2mal solange error total count hat sich nicht geändert)
                            if (_totalErrorCount <= errorCountBefore)
							{
								// A result of 0, meaning no step ran, and versions not above the
								// stored one are ignored, so the number only moves forward.
								if (curVer != 0 && curVer > currentDatabaseVersion)
								{
									currentDatabaseVersion = curVer;
								}
							}
							else
							{
                                // reset beim Fehler Statement-wiederholung
                                errorCountBefore = _totalErrorCount;
                            }
						}
						catch (TargetInvocationException tie)
						{
							// InvokeMember wraps a step's exceptions in TargetInvocationException.
							// Only a wrapped DbException is judged here; anything else is
							// rethrown.
							var dbx = tie.InnerException as System.Data.Common.DbException;
							if (dbx != null)
							{
								if (handleLocalDBException(dbx))
								{
									// The rethrown exception is the wrapping
									// TargetInvocationException, not the inner DbException.
									throw;
								}
							}
							else
							{
								throw;
							}
						}
						catch (System.Data.Common.DbException dbx)
						{
							// When the handler allows a retry, the exception is swallowed and the
							// while loop repeats the same step.
							if (handleLocalDBException(dbx))
							{
								throw;
							}
						}
					}// while

					if (_upgradeInformation.Force | remNeedUpgradeDatabaseDueToProgram)
					{
						_anythingDone = true;
						// Sicher, dass es am Ende noch gespeichert wird.
					}

					// Abbruch falls keine Fehler mehr auftraten bei der letzten Aktualisierung
					if (_totalErrorCount <= 0)
					{
						// A pass that caught any DbException triggers another full pass, up to
						// MaxLoopRetryCount (4) passes in all.
						break;
					}
				} // for MaxLoopRetryCount

				// Programmversion nun zuletzt auf aktuelle Programmversion setzen
				currentProgramVersion = latestProgramVersion;
			}
		}

		/// <summary>
		/// Datenbank-Fehlerbehandlung
		/// </summary>
		/// <param name="dbx">Exception</param>
		/// <returns>
		/// <c>true</c>, if the exception should be thrown further,
		/// <c>false</c>, if a simple retry would make sense.
		/// </returns>
		bool handleLocalDBException(Exception dbx)
		{
			LogAndTraceHelper.LogError(dbx, "Caught DbException while upgrading web project.");

			int errorCountSpecific;
			// The key is the stored version, so errors for the step it leads to are grouped
			// together. For example, the fifth DbException while upgrading from 243 gives a count
			// of 5, exceeds the limit of 4 and is rethrown.
			_errorCounts.TryGetValue(currentDatabaseVersion, out errorCountSpecific);

			errorCountSpecific++;

			_errorCounts[currentDatabaseVersion] = errorCountSpecific;

			if (errorCountSpecific > MaxErrorCountPerVersion)
			{
				LogAndTraceHelper.LogError(
					dbx,
					$"Too ({errorCountSpecific} of {MaxErrorCountPerVersion} allowed) often caught " +
					$"DbException for upgrading version {currentDatabaseVersion} to {currentDatabaseVersion + 1}. " +
					"Letting exception pass through now.");

				return true;
			}

			// The total count is consulted only while the per-version limit holds. Every tolerated
			// error increments both counts.
			if (handleGlobalDBException(dbx))
			{
				return true;
			}

			LogAndTraceHelper.LogError(
				dbx,
				$"Ignoring  DbException ({errorCountSpecific} of {MaxErrorCountPerVersion} allowed " +
				$"times) for upgrading version {currentDatabaseVersion} to {currentDatabaseVersion + 1}. ");

			return false;
		}

		bool handleGlobalDBException(Exception dbx)
		{
			LogAndTraceHelper.LogError(dbx, "Caught DbException while upgrading web project.");

			// The 21st error in one pass exceeds MaxTotalErrorCount and is rethrown.
			// UpgradeDatabase resets this count at the start of each pass.
			_totalErrorCount++;

			if (_totalErrorCount > MaxTotalErrorCount)
			{
				LogAndTraceHelper.LogError(
					dbx,
					$"Maximum total error count reached ({_totalErrorCount} of {MaxTotalErrorCount} allowed) often caught while upgrading " +
					$"version {currentDatabaseVersion} to {currentDatabaseVersion + 1}. " +
					"Letting exception pass through now.");

				return true;
			}

			return false;
		}

		/// <summary>
		/// Prüft, ob ein quick update ohne database (backup) möglich ist.
		/// </summary>
		/// <param name="startFromVersion">Version, ab der gestartet wird</param>
		/// <returns>Ja/Nein</returns>
		bool canQuickUpdateWithoutBackup(int startFromVersion)
		{
			// A quick update needs every step from startFromVersion+1 to the latest to exist and
			// be marked OnlyExecuteWithoutBackup = true. With no pending steps the result stays
			// false. For example, starting from 242 gives false because step 243 is marked false.
			bool result = false;

			for (int i = startFromVersion + 1; i <= VersionNumbers.LatestWebProjectDatabaseVersion; i++)
			{
				// The 00 format pads to at least two digits, so three-digit versions give names
				// like performUpdateToVersion244.
				string funcname = string.Format("performUpdateToVersion{0:00}", i);
				MethodInfo mi = this.GetType().GetMethod(
					funcname,
					BindingFlags.InvokeMethod |
					BindingFlags.Instance |
					BindingFlags.Public |
					BindingFlags.NonPublic);

				// A version without a step method ends the check with false.
				if (mi == null)
				{
                    // keinen Grund mehr abzuschließen
					return false;
				}

				IEnumerable<UpgradeControlAttribute> upgradeControls = mi.GetCustomAttributes(true).OfType<UpgradeControlAttribute>();

				var upgradeControl = upgradeControls.FirstOrDefault();

				if (upgradeControl == null || !upgradeControl.OnlyExecuteWithoutBackup)
				{
					return false;
				}

				result = true;
			}

			return result;
		}

        public bool CheckPerformQuickUpdateWithoutDatabase(Action quickBeforeAction = null)
        {
            if (canQuickUpdateWithoutBackup(currentDatabaseVersion))
            {
                // The flag is set before the action and the upgrade run, because step 246 reads it
                // to skip the list clearing and template asset copy.
                IsQuickUpdate = true;

                if (quickBeforeAction != null)
                {
                    quickBeforeAction();
                }

                // This runs the normal upgrade, which does nothing while another converter
                // instance is alive, yet true is still returned.
                UpgradeDatabase();

                return true;
            }

            IsQuickUpdate = false;

            return false;
        }

        public bool IsQuickUpdate { get; set; }

		/// <summary>
		/// Datenbankupgrade durchführen
		/// </summary>
		/// <param name="currentVersion">Aktuelle Versionsnummer</param>
		/// <param name="latestVersion">Neueste (zu aktualisierende) Versionsnummer</param>
		/// <returns>Aktuelle Versionsnummer</returns>
		int doUpgradeDatabase(int currentVersion, int latestVersion)
		{
			LogAndTraceHelper.LogInfo($"About to upgrade database/web project '{_webProject.SettingsGeneral.BaseFolder?.FullName}'. " +
										$"Current version is {currentVersion}, latest version is {latestVersion}...");

			// The loop scans every version from 200 to the latest, but branchSwitchDone stops work
			// after the first version above currentVersion, so each call runs at most one step.
			// For example, current 244 runs only performUpdateToVersion245 and returns 245.
			bool branchSwitchDone = false;

			int result = 0;

			for (int i = minimumAllowedDatabaseVersion + 1; i <= VersionNumbers.LatestWebProjectDatabaseVersion; i++)
			{
				if (branchSwitchDone)
				{
					continue;
				}

				if (currentVersion < i)
				{
					string funcname = $"performUpdateToVersion{i:00}";

					// No caching, since the file was migrated by a function before the StoreModifiedObjectCache-call !
					this._webProject.DataQuerier?.CacheManager?.InvalidateData();

					_anythingDone = true;
					ReallyAnythingDone = true;

					LogAndTraceHelper.LogInfo($"Upgrading database/web project '{_webProject.SettingsGeneral.BaseFolder?.FullName}' " +
												$"to version {i} by calling member '{funcname}'.");

					// The step method is found by name, so a missing method makes InvokeMember
					// throw. A step's own exception arrives wrapped in TargetInvocationException.
					GetType().InvokeMember(
						funcname,
						BindingFlags.InvokeMethod |
						BindingFlags.Instance |
						BindingFlags.Public |
						BindingFlags.NonPublic,
						null,
						this,
						Array.Empty<Object>());


					LogAndTraceHelper.LogInfo($"Successfully upgrading database/web project '{_webProject.SettingsGeneral.BaseFolder?.FullName}' " +
						$"to version {i} and called member '{funcname}'.");

					_anythingDone = true;
					ReallyAnythingDone = true;

					// Build branch switch here
					// prevent continue with further database upgrading!
					branchSwitchDone = true;
					// Returning i hands the reached version to UpgradeDatabase, which persists it;
					// the initial 0 means no step ran.
					result = i;
				}
			}

			LogAndTraceHelper.LogInfo($"Finished upgrading database/web project '{_webProject.SettingsGeneral.BaseFolder?.FullName}' to version {result}.");

			return result;
		}

        #region Database Upgrade functions

        [UpgradeControl(OnlyExecuteWithoutBackup = true)]
        object performUpdateToVersion242()
        {
            // Only projects with TLS settings are changed.
            if (_webProject.SettingsPublishing?.PublishingServer?.TlsSettings != null)
            {
                // Every project that has TLS settings is set to TLS 1.2, whatever version it had
                // before.
                _webProject.SettingsPublishing.PublishingServer.TlsSettings.TlsVersion = TlsVersion.TLS12;

                _webProject.SettingsPublishing.Store();
                _webProject.SettingsDynamic.Flush();
            }

            return null;
        }


        [UpgradeControl(OnlyExecuteWithoutBackup = false)]

        object performUpdateToVersion243()
        {
            // Removes empty target attributes from every string value of every article, active or
            // not.
            foreach (var article in _webProject.ArticleManager.GetAllArticles(ArticleActiveMode.All))
            {
                bool changed = false;

                // The loop iterates a copy, so writing back into article.Values does not change
                // the collection being enumerated.
                foreach (var keyValuePair in new StringObjectDictionary(article.Values))
                {
                    var strValue = keyValuePair.Value as string;
                    if (strValue != null && strValue.ContainsNoCase("target=\"\""))
                    {
                        // The spaced form is removed first so that removing the bare form
                        // afterward leaves no extra space. For example, <a href="x" target="">
                        // becomes <a href="x">.
                        strValue = strValue.Replace(" target=\"\"", string.Empty);
                        strValue = strValue.Replace("target=\"\"", string.Empty);
                        article.Values[keyValuePair.Key] = strValue;
                        changed = true;
                    }
                }

                if (changed)
                {
                    // The article is stored only when one of its values changed.
                    article.Store(StoreInformation.All);
                }
            }
            return null;
        }

        /// <summary>
        /// Upgrade from version “243” to “244”
        /// </summary>
        [UpgradeControl(OnlyExecuteWithoutBackup = true)]
        object performUpdateToVersion244()
        {
            // The links are counted first so the end-user notice can state how many were removed.
            int numLinked = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToInt32(
                _webProject.DataQuerier.ExecuteValue(
                    "SELECT COUNT (*) FROM Asset WHERE IsDynamicallyLinked = $(true)"));

            if (numLinked > 0)
            {
                _webProject.DataQuerier.ExecuteNonQuery(
                    "DELETE FROM Asset WHERE IsDynamicallyLinked = $(true)");

                // Info für Endbenutzer
                string endUserInfo = "Dynamisch verknüpfte Dateien werden nicht mehr unterstützt. ";

                // Chooses singular or plural German wording, inserting the count for more than one
                // link.
                if (numLinked == 1)
                {
                    endUserInfo += "Es wurde eine Verknüpfung entfernt.";
                }
                else
                {
                    endUserInfo += $"Es wurden {numLinked} Verknüpfungen entfernt.";
                }

                _upgradeResult.AddEndUserInfo(endUserInfo);
            }

            return null;
        }

        /// <summary>
        /// Upgrade from version “244” to “245”
        /// </summary>
        [UpgradeControl(OnlyExecuteWithoutBackup = true)]
        object performUpdateToVersion245()
        {
            // The setting is cleared and flushed only when it holds text, so projects without it
            // stay untouched.
            if (!string.IsNullOrEmpty(_webProject.SettingsDynamic["zp_creator_link"]?.ToString()))
            {
                _webProject.SettingsDynamic["zp_creator_link"] = null;
                _webProject.SettingsDynamic.Flush();
            }

            return null;
        }

        /// <summary>
        /// Upgrade from version “245” to “246”
        /// </summary>
        [UpgradeControl(OnlyExecuteWithoutBackup = true)]
        private object performUpdateToVersion246()
        {
            // Skipped during a quick update. Otherwise lists are cleared and template assets
            // copied using a clone of the web project context.
            if (!IsQuickUpdate)
            {
                UpgradeController.ClearLists(_webProject);

                UpgradeController.ForceTemplateAssetsCopied(
                    _upgradeInformation.WebProjectContext.Clone(),
                    _upgradeInformation.CurrentProjectBaseFolderPath,
                    _upgradeInformation.Progress,
                    _upgradeInformation.AdditionalProgressInfoAction,
                    _upgradeResult,
                    false);
            }

            return null;
        }

        /// <summary>
        /// Upgrade from version “246” to “247”
        /// </summary>
        [UpgradeControl(OnlyExecuteWithoutBackup = true)]
        private object performUpdateToVersion247()
        {
            var wfafelch = new WebFontsAfterLayoutEditorCloseHandler(_webProject, null);

            // The handler is created with null as its second argument, and only its check for an
            // upgraded existing website is called.
            wfafelch.CheckHandleExistingWebsiteUpgraded();

            return null;
        }

        /// <summary>
        /// Upgrade from version “247” to “248”
        /// </summary>
        [UpgradeControl(OnlyExecuteWithoutBackup = true)]
        private object performUpdateToVersion248()
        {
            var cacheFolder = _webProject.Context?.GlobalFolderEnvironment?.FolderStorageManager.MiscSettingsFolderPath;

            FileInfo oldFile = cacheFolder?.CombineFile("cache.db");
            FileInfo newFile = cacheFolder?.CombineFile("cache-v5.db");
            // The old cache file is copied, never moved or overwritten, and only when the new name
            // is still free, so rerunning the step keeps an existing cache-v5.db.
            if (oldFile != null && oldFile.Exists && newFile != null && !newFile.Exists)
            {
                oldFile.CopyTo(newFile.FullName, false);
            }

            // Then requests post-processing monitoring and forces all template assets to be
            // copied, passing a text that names this step.
            TbUpgradeConverterHelper.NotifyNeedPostProcessMonitorOrUnmonitor(_webProject, true);
            LayoutController.HighLevelForceAllTemplateAssetsCopied(_webProject, true, false, "Upgrading, Schritt 248.");

            return null;
        }

        /// <summary>
        /// Steps 249 and 250 change nothing. They exist so the version number can advance through
        /// them and so the quick-update check finds a mark for each.
        /// </summary>
        [UpgradeControl(OnlyExecuteWithoutBackup = true)]
        private object performUpdateToVersion249()
        {
            return null;
        }

        [UpgradeControl(OnlyExecuteWithoutBackup = true)]
        private object performUpdateToVersion250()
        {
            return null;
        }

		#endregion
	}
}
