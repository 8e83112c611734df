/*
 * Brings a web project's database and settings from an older stored schema version up to the
 * newest one by running one numbered step method after another, found by name through reflection.
 * UpgradeDatabase drives the work: it runs two steps that repeat every time, then the versioned
 * steps one at a time, then the after-upgrade work. Each version finished is written at once to
 * the project's dynamic settings. DbExceptions are counted per stored version and in total, so a
 * failing step is skipped and retried in a later pass until a limit is hit. The last part of the
 * file rewrites template files and renames project files between the "web.producer" and
 * "<folder>.zpweb" names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ralvenor.VoyagerLibrary.Data.Base;
using System.Data;
using System.Data.Common;
using System.Xml;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.IO;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using System.Reflection;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Upgrading
{
	/// <summary>
	/// One instance handles one web project and is meant to be disposed when done. Dispose saves
	/// the general settings if any work was done and lowers the static instance count.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude=true)]
	public sealed class WebProjectUpgradeConverter : IDisposable
	{
		/// <summary>
		/// Upper bound on full passes in UpgradeDatabase; a further pass runs only when the
		/// previous one caught errors.
		/// </summary>
		const int MaxLoopRetryCount = 4;
		/// <summary>
		/// Once more than this many DbExceptions have been caught under the same stored database
		/// version, handleLocalDBException tells the caller to rethrow.
		/// </summary>
		const int MaxErrorCountPerVersion = 4;
		/// <summary>
		/// Once more than this many DbExceptions have been caught in one pass,
		/// handleGlobalDBException tells the caller to rethrow.
		/// </summary>
		const int MaxTotalErrorCount = 20;

		/// <summary>
		/// Counts the DbExceptions tolerated in the current pass. UpgradeDatabase sets it back to
		/// zero at the start of each pass and uses it to decide whether a finished step may be
		/// recorded.
		/// </summary>
		int _totalErrorCount = 0;
		/// <summary>
		/// Maps a stored database version to the number of DbExceptions caught while that version
		/// was stored. It is never cleared, so the counts add up across all passes.
		/// </summary>
		readonly Dictionary<int, int> _errorCounts = new Dictionary<int,int>();
		
		/// <summary>
		/// Number of converters created and not yet disposed, shared by all instances. Only the
		/// first one checks the minimum version in its constructor, and UpgradeDatabase does
		/// nothing while more than one exists.
		/// </summary>
		static int _instanceCount;
		/// <summary>
		/// Makes sure the shared count is lowered only once, whether Dispose or the finalizer runs
		/// first.
		/// </summary>
		bool _needDecInstanceCount;

		readonly IRuntimeBusinessLogicHost _host;
		readonly WebProject _webProject;
		readonly bool _force;
		bool _disposed;
		/// <summary>
		/// Holds IsMajorVersionUpgrade as it was before any step ran, because each step raises the
		/// stored version and would change the answer.
		/// </summary>
		bool _initialIsMajorUpgrade;
		/// <summary>
		/// Set once any upgrade work has run; Dispose then saves the general settings.
		/// </summary>
		bool _anythingDone;

		public WebProjectUpgradeConverter(IRuntimeBusinessLogicHost host, WebProject webProject, bool force)
		{
			// The count goes up before the version check. If the check throws, the count comes
			// down only when Dispose or the finalizer runs.
			_instanceCount++;
			_needDecInstanceCount = true;
			_host = host;
			_webProject = webProject;
			_force = force;

			// A missing DatabaseVersion setting reads as 0, so a project with no stored version
			// also fails here. Before throwing, a "<folder>.zpweb" file is renamed back to
			// "web.producer".
			if (_instanceCount <= 1 && currentDatabaseVersion < minimumAllowedDatabaseVersion)
			{
				CheckRenameWebPathBackToVersion10(new Ralvenor.EnterpriseLibrary.Common.IO.FileOrDirectoryInfo(_webProject.SettingsGeneral.BaseFolder));
				throw new ApplicationException(string.Format(WebUpgradingResources.Str_WebProjectUpgradeConverter_TooOld, currentDatabaseVersion, minimumAllowedDatabaseVersion));
			}
		}

		/// <summary>
		/// Runs the same release logic as Dispose if the caller never disposed this instance.
		/// </summary>
		~WebProjectUpgradeConverter()
		{
			((IDisposable)this).Dispose();
		}

		/// <summary>
		/// True when the stored database version is below latestDatabaseVersion or the stored
		/// program version is older than the host build. Reading it can throw when the stored
		/// values are newer.
		/// </summary>
		public bool NeedUpgradeDatabase
		{
			get
			{
				return 
					checkNeedUpgradeDatabase(0)
					|| checkNeedUpgradeDatabaseDueToProgram();
			}
		}

		/// <summary>
		/// The offset lets UpgradeDatabase step over versions whose step failed without changing
		/// the stored value. For example, stored 155 with offset 2 tests 157 against 161 and
		/// returns true. A stored version above 161 throws an exception that is marked as fit for a
		/// message box.
		/// </summary>
		bool checkNeedUpgradeDatabase(int versionOffset)
		{
			int currentVersion = currentDatabaseVersion + versionOffset;
			int latestVersion = latestDatabaseVersion;
			if (currentVersion > latestVersion)
			{
				MustUpdateProgramException exOpen = new MustUpdateProgramException(string.Format(Projects.Import.WebProjectImportResources.WebProjectUpgradeConverter_checkNeedUpgradeDatabase_You_are_cannot_open_a_database_with_version__0__because_it_is_newer_than_version__1___Please_upgrade_your_client_application_, currentVersion, latestVersion));
				exOpen.Data["File path"] = _webProject.SettingsGeneral.BaseFolder.FullName;
				exOpen.Data["Version offset"] = versionOffset;
				MessageExceptionBoxHelper.MarkAsMessageBoxPossible(exOpen, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxButtons.OK);
				throw exOpen;
			}
			return currentVersion < latestVersion;
		}

		/// <summary>
		/// An empty stored ProgramVersion reads as 0.0, which sorts below any real build version,
		/// so an upgrade is reported.
		/// </summary>
		bool checkNeedUpgradeDatabaseDueToProgram()
		{
			Version currentVersion = currentProgramVersion;
			Version latestVersion = latestProgramVersion;
			if (currentVersion > latestVersion)
			{
				throw new Exception(string.Format(NorvoFen.RuntimeBusinessLogic.Properties.Resources.WebProjectUpgradeConverter_checkNeedUpgradeDatabaseDueToProgram_TooOld, currentVersion, latestVersion));
			}
			return currentVersion < latestVersion;
		}

		/// <summary>
		/// A second live converter returns at once so two instances never upgrade the same project
		/// together. The stored program version is set to the host build only after all passes
		/// finish; if any exception escapes, that line is never reached.
		/// </summary>
		public void UpgradeDatabase()
		{
			if (_instanceCount > 1)
			{
				return;
			}

			_initialIsMajorUpgrade = IsMajorVersionUpgrade;

			// One pass: the before-steps if needed, the versioned steps until none are left, then
			// the after-steps. A new pass runs only when the previous one tolerated an error, and
			// at most MaxLoopRetryCount passes run.
			for (int loopCount = 0; loopCount < MaxLoopRetryCount; loopCount++)
			{
				_totalErrorCount = 0;

				// Read once per pass because the stored version changes during the pass and the
				// after-steps must match the before-steps.
				bool initialUpgradeDatabase = NeedUpgradeDatabase;
				if (_force || initialUpgradeDatabase)
				{
					performOneTimeUpdateBefore();
					_anythingDone = true;
				}

				int versionOffset = 0;
				// Baseline for the rule below: once an error is caught in this pass, later steps
				// that finish are not recorded.
				int initialTotalErrorCount = _totalErrorCount;
				// Each iteration runs exactly one step. For example, stored 150 runs step 151,
				// stores 151 and resets the offset, and so on until 161, where the test turns
				// false.
				while (checkNeedUpgradeDatabase(versionOffset))
				{
					try
					{
						// doUpgradeDatabase runs only the first step above the version it is given
						// and returns that step's number, or 0 if there was none.
						int userVersion = doUpgradeDatabase(currentDatabaseVersion + versionOffset, latestDatabaseVersion);

						// This branch is taken only while no error has been caught in this pass;
						// only then is the step's number written back as the stored version.
						if (_totalErrorCount <= initialTotalErrorCount)
						{
							versionOffset = 0;
							if (userVersion != 0
								&& userVersion > currentDatabaseVersion)
							{
								currentDatabaseVersion = userVersion;
							}
						}
						else
						{
							// After an earlier failure in this pass, a finished step is skipped
							// over rather than recorded. The stored version stays below the failed
							// step, so the next pass retries from there.
							versionOffset++;
						}
					}
					catch (TargetInvocationException rfex)
					{
						if (rfex.InnerException is DbException)
						{
							if (handleLocalDBException(rfex.InnerException as DbException))
							{
								// A bare throw rethrows the wrapper, not the inner DbException.
								throw;
							}
							// The failed step is skipped for the rest of this pass. Example:
							// stored 155 and step 156 fails, so the offset becomes 1 and step 157
							// runs next.
							versionOffset++;
						}
						else
						{
							throw;
						}
					}
					catch (DbException dbx)
					{
						if (handleLocalDBException(dbx))
						{
							throw;
						}
						versionOffset++;
					}
				}

				if (_force || initialUpgradeDatabase)
				{
					performOneTimeUpdateAfter();
					_anythingDone = true;
				}

				// Stops when the pass caught no error. Otherwise another pass starts, up to
				// MaxLoopRetryCount.
				if (_totalErrorCount <= 0)
				{
					break;
				}
			}

			currentProgramVersion = latestProgramVersion;
		}

		/// <summary>
		/// Runs at most once. The instance count is lowered even if Store throws, because that step
		/// comes before this one only when work was done.
		/// </summary>
		void IDisposable.Dispose()
		{
			if (!_disposed)
			{
				_disposed = true;

				if (_anythingDone)
				{
					_webProject.SettingsGeneral.Store();
				}

				if (_needDecInstanceCount)
				{
					_needDecInstanceCount = false;
					_instanceCount--;
				}
			}
		}

		/// <summary>
		/// Number of the highest step method (performUpdateToVersion161). A new step needs a
		/// matching method and a higher number here.
		/// </summary>
		static int latestDatabaseVersion
		{
			get
			{
				return 161;
			}
		}

		Version latestProgramVersion
		{
			get
			{
				return _host.ApplicationBuildVersion;
			}
		}

		/// <summary>
		/// Projects stored below this version are rejected in the constructor. Versioned steps
		/// start at the next number, 143.
		/// </summary>
		static int minimumAllowedDatabaseVersion
		{
			get
			{
				return 142;
			}
		}

		/// <summary>
		/// Counts the error under the currently stored version, not under the step that failed, so
		/// failures of later steps in a pass with an offset add to the same count. It returns true,
		/// meaning the caller should rethrow, once that count passes 4 or the pass total passes 20.
		/// </summary>
		bool handleLocalDBException(Exception dbx)
		{
			Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogError("Caught DbException while upgrading web project.", dbx);
			int errorCount;
			_errorCounts.TryGetValue(currentDatabaseVersion, out errorCount);
			errorCount++;
			_errorCounts[currentDatabaseVersion] = errorCount;

			if (errorCount > MaxErrorCountPerVersion)
			{
				Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogError(
					string.Format("Too ({0} of {1} allowed) often caught DbException for upgrading version {2} to {3}. Letting exception pass through now."
					, errorCount
					, MaxErrorCountPerVersion
					, currentDatabaseVersion
					, currentDatabaseVersion + 1
					)
					, dbx);
				return true;
			}

			// Called only when the per-version limit is not yet reached, so the pass total rises
			// for every error that is tolerated.
			if (handleGlobalDBException(dbx))
			{
				return true;
			}

			Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogError(
				string.Format("Ignoring  DbException ({0} of {1} allowed times) for upgrading version {2} to {3}. "
				, errorCount
				, MaxErrorCountPerVersion
				, currentDatabaseVersion
				, currentDatabaseVersion + 1
				)
				, dbx);
			return false;
		}

		/// <summary>
		/// Raises the pass-wide error count. A count above zero makes UpgradeDatabase stop
		/// recording finished steps and run another pass.
		/// </summary>
		bool handleGlobalDBException(Exception dbx)
		{
			Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogError("Caught DbException while upgrading web project.", dbx);
			_totalErrorCount++;

			if (_totalErrorCount > MaxTotalErrorCount)
			{
				Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogError(
					string.Format("Maximum total error count reached ({0} of {1} allowed) often caught while upgrading version {2} to {3}. Letting exception pass through now."
					, _totalErrorCount
					, MaxTotalErrorCount
					, currentDatabaseVersion
					, currentDatabaseVersion + 1
					)
					, dbx);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Steps 153 and 155 run before every forced or needed upgrade. Both only add a Page column
		/// when it is missing, so running them again, and 153's own call to 155, does no harm.
		/// Their DbExceptions count only toward the pass total.
		/// </summary>
		void performOneTimeUpdateBefore()
		{
			try
			{
				performUpdateToVersion153();
				performUpdateToVersion155();
			}
			catch (DbException dbx)
			{
				if (handleGlobalDBException(dbx))
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Widget projects skip this. A backup is marked as created only when the upgrade began at
		/// the minimum version, before the template changes are applied.
		/// </summary>
		void performOneTimeUpdateAfter()
		{
			if (!_webProject.IsWidgetWebProject)
			{
				if (_initialIsMajorUpgrade)
				{
					new NorvoFen.RuntimeBusinessLogic.Webbing.Backup.WebProjectBackupController(_webProject, null, _host)
						.MarkScheduledBackupCreated();
				}

				var trc = new NorvoFen.RuntimeBusinessLogic.Template.Core.Entities.TemplateRefreshController(
					_host,
					_webProject,
					_webProject.TemplateProjectsManager
				);
				trc.ApplyTemplateModificationsToWebProject(true);
			}
		}

		/// <summary>
		/// Each write is persisted at once, so a later crash resumes after the last finished step.
		/// </summary>
		int currentDatabaseVersion
		{
			get
			{
				int version = ConvertHelper.ToInt32(_webProject.SettingsDynamic["DatabaseVersion"], 0);
				return version;
			}
			set
			{
				_webProject.SettingsDynamic["DatabaseVersion"] = value;
				_webProject.SettingsDynamic.Persist();
			}
		}

		Version currentProgramVersion
		{
			get
			{
				// The stored text is trimmed and parsed as a Version. Empty or missing text gives
				// 0.0.
				string sVersion = ConvertHelper.ToString(_webProject.SettingsDynamic["ProgramVersion"]);
				if (string.IsNullOrEmpty(sVersion))
				{
					return new Version();
				}
				return new Version(sVersion.Trim());
			}
			set
			{
				// Storing null removes the version text, which then reads back as 0.0.
				_webProject.SettingsDynamic["ProgramVersion"] = value == null ? null : value.ToString();
				_webProject.SettingsDynamic.Persist();
			}
		}

		/// <summary>
		/// Widget projects are upgraded without asking the user.
		/// </summary>
		public bool ShouldAskConfirm
		{
			get
			{
				return _webProject != null
					&& !_webProject.IsWidgetWebProject;
			}
		}

		public bool IsMajorVersionUpgrade
		{
			get
			{
				// Because the constructor rejects versions below 142, in practice this is true
				// only for a stored version of exactly 142.
				return currentDatabaseVersion <= minimumAllowedDatabaseVersion;
			}
		}

		int doUpgradeDatabase(int currentVersion, int latestVersion)
		{
			Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogInfo(
				string.Format("About to upgrade database/web project '{0}'. Current version is {1}, latest version is {2}...", _webProject.SettingsGeneral.BaseFolder.FullName, currentVersion, latestVersion)
				);

			// Latches after the first step that runs, so each call performs at most one step even
			// when several are pending.
			bool first = false;
			int result = 0;
			// The range starts at 143 whatever currentVersion is. When currentVersion is 161 or
			// higher, no step matches and 0 is returned.
			for (int userVersion = minimumAllowedDatabaseVersion + 1; userVersion <= latestDatabaseVersion; userVersion++)
			{
				if (first == false
					&& currentVersion < userVersion)
				{
					// For example, 151 gives "performUpdateToVersion151". The step methods are
					// private, which is why NonPublic is in the binding flags below.
					string methodName = string.Format("performUpdateToVersion{0:00}", userVersion);

					// Cached query data is cleared before each step so the step sees the schema
					// and data as they are now.
					_webProject.DataQuerier.CacheManager.InvalidateData();

					_anythingDone = true;
					GetType().InvokeMember(
						methodName, 
						BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod,
						null, 
						this, 
						new object[0]);
					_anythingDone = true;

					first = true;
					result = userVersion;
				}
			}

			Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogInfo(
				string.Format("Finished upgrading database/web project '{0}' to version {1}.", _webProject.SettingsGeneral.BaseFolder.FullName, result)
				);

			return result;
		}

		/// <summary>
		/// Brackets are trimmed and then added again, so callers may pass names with or without
		/// them. Any DbException, such as one for a constraint that is not there, is logged and
		/// ignored.
		/// </summary>
		void safeDropConstraint(string tableName, string constrainName)
		{
			try
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					string.Format("ALTER TABLE [{0}] DROP CONSTRAINT [{1}]", tableName.Trim('[',']'), constrainName.Trim('[',']')));
			}
			catch (DbException dbx)
			{
				Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogInfo(
					string.Format("Ignoring DbException while dropping constrain '{0}'.", constrainName)
					, dbx);
			}
		}

		/// <summary>
		/// Names may be passed with or without brackets. A failed drop is only logged, so each
		/// create that follows can start from any state.
		/// </summary>
		void safeDropView(string viewName)
		{
			try
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					string.Format("DROP VIEW [{0}]", viewName.Trim('[',']')));
			}
			catch (DbException dbx)
			{
				Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogInfo(
					string.Format("Ignoring DbException while dropping view '{0}'.", viewName)
					, dbx);
			}
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		void performUpdateToVersion143()
		{
			// Each column is added only when missing, so the step can run again after a partial
			// failure.
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[DateModified]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
					ADD [DateModified] DATETIME");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[Description]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
					ADD [Description] $(memo)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[Value]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
					ADD [Value] $(text)(255)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[Value2]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
					ADD [Value2] $(text)(50)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[SourceFolderAbsolute]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
					ADD [SourceFolderAbsolute] $(memo)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[Settings]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
					ADD [Settings] $(memo)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[DynamicSettings]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
					ADD [DynamicSettings] $(memo)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[IsDynamicallyLinked]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
					ADD [IsDynamicallyLinked] BIT");
			}

			// For every Asset row, the values of its current AssetVersion row (matched on asset ID
			// and VersionCurrentID) are copied into the new Asset columns. Rows without a matching
			// version are left as they are.
			DataTable dtAsset = _webProject.DataQuerier.ExecuteTable("SELECT ID,VersionCurrentID FROM [Asset]");
			if (dtAsset != null
				&& dtAsset.Rows.Count > 0)
			{
				foreach (DataRow drAsset in dtAsset.Rows)
				{
					DataRow drAssetVersion = _webProject.DataQuerier.ExecuteRow(
						string.Format("SELECT * FROM [AssetVersion] WHERE [VersionAssociatedID]={0} AND [ID]={1}", drAsset["ID"], drAsset["VersionCurrentID"]));
					if (drAssetVersion != null)
					{
						using (IAdoNetUpdater updater = _webProject.DataQuerier.CreateUpdater())
						{
							// The updater loads the single Asset row by ID, the copied values are
							// set on it, and Update writes them back.
							updater.Open("SELECT * FROM [Asset] WHERE [ID]=@ID", _webProject.DataQuerier.CreateParameterCollection(_webProject.DataQuerier.CreateParameter("@ID", drAsset["ID"], DbType.Int32)));
							DataRow drAsset2 = updater.CheckGetOrAddNewRow();
							drAsset2["DateModified"] = drAssetVersion["VersionModifiedDate"];
							drAsset2["Description"] = drAssetVersion["Description"];
							drAsset2["Value"] = drAssetVersion["Value"];
							drAsset2["Value2"] = drAssetVersion["Value2"];
							drAsset2["SourceFolderAbsolute"] = drAssetVersion["SourceFolderAbsolute"];
							drAsset2["DynamicSettings"] = drAssetVersion["DynamicSettings"];
							drAsset2["Settings"] = drAssetVersion["Settings"];
							drAsset2["IsDynamicallyLinked"] = drAssetVersion["IsDynamicallyLinked"];
							updater.Update();
						}
					}
				}
			}

			// The version views are dropped before the version columns and tables they may read
			// from are removed below.
			safeDropView("AssetVersionAllView");
			safeDropView("AssetVersionCurrentView");
			safeDropView("AssetVersionLatestView");
			safeDropView("AssetVersionView");
			safeDropView("PageItemVersionAllView");
			safeDropView("PageItemVersionCurrentView");
			safeDropView("PageItemVersionLatestView");
			safeDropView("PageItemVersionView");

			if (_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[WorkflowState]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] DROP COLUMN [WorkflowState]");
			}
			if (_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[VersionCurrentID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] DROP COLUMN [VersionCurrentID]");
			}
			if (_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[VersionLatestID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] DROP COLUMN [VersionLatestID]");
			}
			if (_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[TopWorkflowStackItemID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] DROP COLUMN [TopWorkflowStackItemID]");
			}
			if (_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[TopWorkflowHistoryItemID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] DROP COLUMN [TopWorkflowHistoryItemID]");
			}
			if (_webProject.DataQuerier.ContainsTableColumn("[AssetCategory]", "[WorkflowInstanceUniqueID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [AssetCategory] DROP COLUMN [WorkflowInstanceUniqueID]");
			}
			if (_webProject.DataQuerier.ContainsTableColumn("[AssetCategory]", "[WorkflowDisabled]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [AssetCategory] DROP COLUMN [WorkflowDisabled]");
			}
			if (_webProject.DataQuerier.ContainsTableColumn("[Page]", "[WorkflowInstanceUniqueID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Page] DROP COLUMN [WorkflowInstanceUniqueID]");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Page]", "[SitemapFlag]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Page] 
					ADD [SitemapFlag] BIT");
			}
			if (_webProject.DataQuerier.ContainsTableColumn("[Page]", "[WorkflowDisabled]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Page] DROP COLUMN [WorkflowDisabled]");
			}

			if (!_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[Name]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PageItem] 
					ADD [Name] $(memo)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[FieldValues]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PageItem] 
					ADD [FieldValues] $(memo)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[Excerpt]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PageItem] 
					ADD [Excerpt] $(memo)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[Index]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PageItem] 
					ADD [Index] $(memo)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[RssFlag]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PageItem] 
					ADD [RssFlag] BIT");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[DateModified]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PageItem] 
					ADD [DateModified] DATETIME");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[UserNameModified]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PageItem] 
					ADD [UserNameModified] $(text)(50)");
			}

			{
				DataTable dtAsset = _webProject.DataQuerier.ExecuteTable("SELECT ID, VersionCurrentID FROM [PageItem]");
				if (dtAsset != null
					&& dtAsset.Rows.Count > 0)
				{
					foreach (DataRow drAsset in dtAsset.Rows)
					{
						DataRow drAssetVersion = _webProject.DataQuerier.ExecuteRow(
							string.Format("SELECT * FROM [PageItemVersion] WHERE [VersionAssociatedID]={0} AND [ID]={1}", drAsset["ID"], drAsset["VersionCurrentID"]));
						if (drAssetVersion != null)
						{
							using (IAdoNetUpdater updater = _webProject.DataQuerier.CreateUpdater())
							{
								updater.Open("SELECT * FROM [PageItem] WHERE [ID]=@ID", _webProject.DataQuerier.CreateParameterCollection(_webProject.DataQuerier.CreateParameter("@ID", drAsset["ID"], DbType.Int32)));
								DataRow drAsset2 = updater.CheckGetOrAddNewRow();
								drAsset2["DateModified"] = drAssetVersion["VersionModifiedDate"];
								drAsset2["Name"] = drAssetVersion["Name"];
								drAsset2["FieldValues"] = drAssetVersion["FieldValues"];
								drAsset2["Excerpt"] = drAssetVersion["Excerpt"];
								drAsset2["Index"] = drAssetVersion["Index"];
								drAsset2["RssFlag"] = drAssetVersion["RssFlag"];
								drAsset2["UserNameModified"] = drAssetVersion["VersionModifiedUserName"];
								updater.Update();
							}
						}
					}
				}

				// Each index is dropped and created again over only the columns listed, before
				// PageItem columns are dropped below.
				if (_webProject.DataQuerier.ContainsIndex("[PageItem]", "[_index478593745894375897]"))
				{
					_webProject.DataQuerier.ExecuteNonQuery(
						@"DROP INDEX [_index478593745894375897] ON [PageItem]");
					_webProject.DataQuerier.ExecuteNonQuery(
						@"CREATE INDEX [_index478593745894375897] 
					ON [PageItem] 
					(
						[PageID] ASC,
						[Area], 
						[DontCache],
						[Active]
					) ");
				}

				if (_webProject.DataQuerier.ContainsIndex("[PageItem]", "[_dta_index_PageItem_83_1797581442__K21_1_2]"))
				{
					_webProject.DataQuerier.ExecuteNonQuery(
						@"DROP INDEX [_dta_index_PageItem_83_1797581442__K21_1_2] ON [PageItem]");
					_webProject.DataQuerier.ExecuteNonQuery(
						@"CREATE INDEX [_dta_index_PageItem_83_1797581442__K21_1_2] 
					ON [PageItem] 
					(
						[ID], 
                        [PageID]
					) ");
				}

				// These named constraints are dropped first, with errors ignored, because a column
				// still referenced by a constraint can't be dropped.
				safeDropConstraint("[PageItem]", "[DF__PageItem__Workfl__42E1EEFE]");
				safeDropConstraint("[PageItem]", "[DF__PageItem__Workfl__1A14E395]");
				if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[WorkflowState]"))
				{
					_webProject.DataQuerier.ExecuteNonQuery(
						@"ALTER TABLE [PageItem] DROP COLUMN [WorkflowState]");
				}
				if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[VersionCurrentID]"))
				{
					_webProject.DataQuerier.ExecuteNonQuery(
						@"ALTER TABLE [PageItem] DROP COLUMN [VersionCurrentID]");
				}
				if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[VersionLatestID]"))
				{
					_webProject.DataQuerier.ExecuteNonQuery(
						@"ALTER TABLE [PageItem] DROP COLUMN [VersionLatestID]");
				}
				if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[TopWorkflowStackItemID]"))
				{
					_webProject.DataQuerier.ExecuteNonQuery(
						@"ALTER TABLE [PageItem] DROP COLUMN [TopWorkflowStackItemID]");
				}
				if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[TopWorkflowHistoryItemID]"))
				{
					_webProject.DataQuerier.ExecuteNonQuery(
						@"ALTER TABLE [PageItem] DROP COLUMN [TopWorkflowHistoryItemID]");
				}

				safeDropView("AssetVersionAllView");
				safeDropView("AssetVersionCurrentView");
				safeDropView("AssetVersionLatestView");
				safeDropView("AssetVersionView");
				safeDropView("PageItemVersionAllView");
				safeDropView("PageItemVersionCurrentView");
				safeDropView("PageItemVersionLatestView");
				safeDropView("PageItemVersionView");

				// The version and workflow tables are dropped only after their data has been
				// copied above and the views over them are gone.
				if (_webProject.DataQuerier.ContainsTable("[AssetVersion]"))
				{
					_webProject.DataQuerier.ExecuteNonQuery(
						@"DROP TABLE [AssetVersion]");
				}
				if (_webProject.DataQuerier.ContainsTable("[PageItemVersion]"))
				{
					_webProject.DataQuerier.ExecuteNonQuery(
						@"DROP TABLE [PageItemVersion]");
				}
				if (_webProject.DataQuerier.ContainsTable("[WorkflowHistoryItem]"))
				{
					_webProject.DataQuerier.ExecuteNonQuery(
						@"DROP TABLE [WorkflowHistoryItem]");
				}
				if (_webProject.DataQuerier.ContainsTable("[WorkflowStackItem]"))
				{
					_webProject.DataQuerier.ExecuteNonQuery(
						@"DROP TABLE [WorkflowStackItem]");
				}
			}

			// The remaining views are rebuilt so they reflect the changed Page columns.
			CreateViews();
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		void performUpdateToVersion144()
		{
			// Step 143 already adds this column, so after 143 has run this does nothing and the
			// recalculation happens in step 145 instead.
			if (!_webProject.DataQuerier.ContainsTableColumn("[Page]", "[SitemapFlag]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Page] 
					ADD [SitemapFlag] BIT");

				CreateViews();

				new NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Preparing.ProjectRecalculator(_webProject).Recalculate();
			}
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		void performUpdateToVersion145()
		{
			new NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Preparing.ProjectRecalculator(_webProject).Recalculate();
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		void performUpdateToVersion146()
		{
			// Rows that existed when SitemapFlag was added hold NULL there; this sets them to
			// false.
			_webProject.DataQuerier.ExecuteNonQuery(
				@"UPDATE [Page] 
				SET [SitemapFlag]=$(false) 
				WHERE [SitemapFlag] IS NULL");
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		void performUpdateToVersion147()
		{
			if (_webProject.DataQuerier.ContainsTable("[ChangeLog]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"DROP TABLE [ChangeLog]");
			}
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		void performUpdateToVersion148()
		{
			_webProject.SettingsPublishing.LegacyDeleteNonPrimaryPublishingServers();
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		void performUpdateToVersion149()
		{
			{
				// Steps 149 to 152 each copy one part of the legacy WebSettingsXml into its own
				// dynamic setting. They flush it, then reload the matching settings object so it
				// reads the new XML.
				string webSettingsXml = _webProject.SettingsDynamic["WebSettingsXml"] as string;
				if (!string.IsNullOrEmpty(webSettingsXml))
				{
					XmlDocument webSettingsXmlDoc = new XmlDocument();
					webSettingsXmlDoc.LoadXml(webSettingsXml);
					XmlDocument xmlDoc = new XmlDocument();
					XmlElement settingsXml = xmlDoc.CreateElement("settings");
					xmlDoc.AppendChild(settingsXml);

					// Each templatelinks/link element is copied, with its children, under a new
					// root "settings" element.
					XmlNodeList nodeList = webSettingsXmlDoc.SelectNodes("/settings/templatelinks/link");
					if (nodeList != null)
					{
						foreach (XmlNode node in nodeList)
						{
							XmlNode importNode = xmlDoc.ImportNode(node, true);
							settingsXml.AppendChild(importNode);
						}
					}
					_webProject.SettingsDynamic["templateLinkSettings"] = xmlDoc.OuterXml;

					_webProject.SettingsDynamic.Flush();
				}

				// Loaded even when there was no legacy XML, so the object reflects whatever is
				// stored now.
				_webProject.SettingsTemplateLink.Load();
			}
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		void performUpdateToVersion150()
		{
			{
				string webSettingsXml = _webProject.SettingsDynamic["WebSettingsXml"] as string;
				if (!string.IsNullOrEmpty(webSettingsXml))
				{
					XmlDocument webSettingsXmlDoc = new XmlDocument();
					webSettingsXmlDoc.LoadXml(webSettingsXml);
					XmlDocument xmlDoc = new XmlDocument();
					XmlElement settingsXml = xmlDoc.CreateElement("settings");
					xmlDoc.AppendChild(settingsXml);

					XmlNode nodeList = webSettingsXmlDoc.SelectSingleNode("/settings/general");
					if (nodeList != null)
					{
						if (nodeList.Attributes != null)
						{
							string p;
							// DesktopLayoutFolderName from the legacy general element becomes the
							// layoutFolderName attribute on the new root.
							XmlHelper.ReadAttribute(out p, nodeList.Attributes["DesktopLayoutFolderName"]);
							XmlAttribute pAttrib = xmlDoc.CreateAttribute("layoutFolderName");
							settingsXml.Attributes.Append(pAttrib);
							pAttrib.InnerText = p;
						}
					}
					_webProject.SettingsDynamic["layoutSettings"] = xmlDoc.OuterXml;

					_webProject.SettingsDynamic.Flush();
				}

				_webProject.SettingsLayout.Load();
			}
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		void performUpdateToVersion151()
		{
			{
				string webSettingsXml = _webProject.SettingsDynamic["WebSettingsXml"] as string;
				if (!string.IsNullOrEmpty(webSettingsXml))
				{
					XmlDocument webSettingsXmlDoc = new XmlDocument();
					webSettingsXmlDoc.LoadXml(webSettingsXml);
					XmlDocument xmlDoc = new XmlDocument();
					XmlElement settingsXml = xmlDoc.CreateElement("settings");
					xmlDoc.AppendChild(settingsXml);

					// Each publishservers/server element is copied under a new root "settings"
					// element, the same way as the template links in step 149.
					XmlNodeList nodeList = webSettingsXmlDoc.SelectNodes("/settings/publishservers/server");
					if (nodeList != null)
					{
						foreach (XmlNode node in nodeList)
						{
							XmlNode importNode = xmlDoc.ImportNode(node, true);
							settingsXml.AppendChild(importNode);
						}
					}
					_webProject.SettingsDynamic["publishingSettings"] = xmlDoc.OuterXml;

					_webProject.SettingsDynamic.Flush();
				}

				// After the servers are loaded, all but the primary one are removed and the result
				// is stored.
				_webProject.SettingsPublishing.Load();
				_webProject.SettingsPublishing.LegacyDeleteNonPrimaryPublishingServers();
				_webProject.SettingsPublishing.Store();
			}
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		void performUpdateToVersion152()
		{
			{
				string webSettingsXml = _webProject.SettingsDynamic["WebSettingsXml"] as string;
				if (!string.IsNullOrEmpty(webSettingsXml))
				{
					XmlDocument webSettingsXmlDoc = new XmlDocument();
					webSettingsXmlDoc.LoadXml(webSettingsXml);
					XmlDocument xmlDoc = new XmlDocument();
					XmlElement settingsXml = xmlDoc.CreateElement("settings");
					xmlDoc.AppendChild(settingsXml);

					XmlNode nodeList = webSettingsXmlDoc.SelectSingleNode("/settings/general");
					if (nodeList != null)
					{
						if (nodeList.Attributes != null)
						{
							string p;
							// OutputBaseFolder from the legacy general element becomes the
							// outputBaseFolder attribute stored under "outputSettings".
							XmlHelper.ReadAttribute(out p, nodeList.Attributes["OutputBaseFolder"]);
							XmlAttribute pAttrib = xmlDoc.CreateAttribute("outputBaseFolder");
							settingsXml.Attributes.Append(pAttrib);
							pAttrib.InnerText = p;
						}
					}
					_webProject.SettingsDynamic["outputSettings"] = xmlDoc.OuterXml;

					_webProject.SettingsDynamic.Flush();
				}

				_webProject.SettingsLayout.Load();
			}
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		void performUpdateToVersion153()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[Page]", "[HideInTree]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Page] 
					ADD [HideInTree] BIT");

				// The views are rebuilt only when the column was actually added.
				// CalculatedPageView selects p.*, so the new column shows up in it.
				CreateViews();
			}

			performUpdateToVersion155();
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		void performUpdateToVersion154()
		{
			// Renames "web.producer" in the project folder to "<folder name>.zpweb".
			CheckRenameWebPathFromVersion10(new Ralvenor.EnterpriseLibrary.Common.IO.FileOrDirectoryInfo(_webProject.ProjectFolderPath));
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		void performUpdateToVersion155()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[Page]", "[SeoKeywords]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Page] 
					ADD [SeoKeywords] $(text)(255)");

				CreateViews();
			}
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		void performUpdateToVersion156()
		{
			_webProject.SettingsGeneral.UseInlineEditing = true;
			_webProject.SettingsGeneral.Store();
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		void performUpdateToVersion157()
		{
			// Any DbException from adding the key is logged as a warning, so the step always
			// counts as done.
			try
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Permission] ADD CONSTRAINT PrimaryKey PRIMARY KEY ([ID])");
			}
			catch (DbException dbx)
			{
				Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogWarn(
					"Ignoring SQL exception when trying to add primary key to Permissions table.", dbx);
			}
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		void performUpdateToVersion158()
		{
			if (_webProject.DataQuerier.ContainsTableColumn("[RenderFileOperationJob]", "[ConvertToPdf]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [RenderFileOperationJob] DROP COLUMN [ConvertToPdf]");
			}
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		void performUpdateToVersion159()
		{
			if (!_webProject.IsWidgetWebProject)
			{
				// Styles are compared against the widgets web project. Only the count removed is
				// logged.
				int c = new SimilarArticleStylesDeleter(_webProject, _webProject.WidgetsWebProject).DeleteSimilarStyles();
				Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogInfo(
					string.Format("Removed {0} similar styles from web project.", c));
			}
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		void performUpdateToVersion160()
		{
			if (!_webProject.IsWidgetWebProject)
			{
				checkInsertAndModifyV10Templates();
			}
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		void performUpdateToVersion161()
		{
			if (!_webProject.IsWidgetWebProject)
			{
				checkEnsureEveryLocalLayoutHasAVariant();
			}
		}

		/// <summary>
		/// Order matters: CalculatedPageView joins the two PrecalculatedValue views, so they must
		/// exist first. Each create drops its view first, so this can run again at any time.
		/// </summary>
		public void CreateViews()
		{
			createViewPrecalculatedValueIsReferencedView();
			createViewPrecalculatedValueTreePathView();
			createViewCalculatedPageView();
		}

		void createViewPrecalculatedValueIsReferencedView()
		{
			safeDropView("[PrecalculatedValueIsReferencedView]");
			_webProject.DataQuerier.ExecuteNonQuery(
				@"CREATE VIEW [PrecalculatedValueIsReferencedView]
					AS 
						SELECT PrecalculatedValue.*
						FROM PrecalculatedValue
						WHERE PrecalculatedValue.Name='IsReferenced'");
		}

		void createViewPrecalculatedValueTreePathView()
		{
			safeDropView("[PrecalculatedValueTreePathView]");
			_webProject.DataQuerier.ExecuteNonQuery(
				@"CREATE VIEW [PrecalculatedValueTreePathView]
					AS 
						SELECT PrecalculatedValue.*
						FROM PrecalculatedValue
						WHERE PrecalculatedValue.Name='TreePath'");
		}

		void createViewCalculatedPageView()
		{
			safeDropView("[CalculatedPageView]");
			// Each page gets its project folder's name through a subquery. IsReferenced and
			// TreePath come in through left joins on UniqueStoreID, so pages without precalculated
			// values still appear, with NULL in those columns.
			_webProject.DataQuerier.ExecuteNonQuery(
				@"CREATE VIEW [CalculatedPageView]
					AS 
						SELECT 
							p.*, 
							(SELECT pf.Name FROM Page pf WHERE pf.ID=p.ProjectFolderID) AS ProjectFolderName, 
							PrecalculatedValueIsReferencedView.Value AS IsReferenced, 
							PrecalculatedValueTreePathView.Value AS TreePath
						FROM 
							(Page AS p LEFT JOIN PrecalculatedValueIsReferencedView 
								ON p.UniqueStoreID = PrecalculatedValueIsReferencedView.RefUniqueStoreID) 
							LEFT JOIN PrecalculatedValueTreePathView 
								ON p.UniqueStoreID = PrecalculatedValueTreePathView.RefUniqueStoreID");
		}

		/// <summary>
		/// Only folders that pass the layout header check are opened. Default-variant creation runs
		/// only for a layout that has no variants or returns null for them, and its outputs are
		/// ignored.
		/// </summary>
		void checkEnsureEveryLocalLayoutHasAVariant()
		{
			var layoutDirs = _webProject.SettingsGeneral.LocalLayoutsFolder.GetDirectories();
			foreach (var layoutDir in layoutDirs)
			{
				if (NorvoFen.RuntimeBusinessLogic.Template.Layouts.HeaderInformation.LayoutHeaderInformationController.IsValidLayoutHeaderFolder(layoutDir))
				{
					var layout = new NorvoFen.RuntimeBusinessLogic.Template.Layouts.Layout(_host, layoutDir);

					var variants = layout.GetAllVariants();
					if (variants == null
						|| variants.Count <= 0)
					{
						var hiController = new Template.Layouts.Snapshots.LayoutSnapshotController(layout);
						bool result;
						Template.Layouts.Snapshots.LayoutSnapshot snapshot;
						hiController.CheckCreateDefaultVariant(out result, out snapshot);
					}
				}
			}
		}

		/// <summary>
		/// Rewrites every file of every linked template project, then the templates of the
		/// project's own layout, unless that layout is marked as protected.
		/// </summary>
		void checkInsertAndModifyV10Templates()
		{
			foreach (var tl in _webProject.SettingsTemplateLink.TemplateLinks)
			{
				var tp = tl.GetTemplateProject();
				var filePaths = tp.TemplateFileManager.GetFilePaths("*.*");
				foreach (var filePath in filePaths)
				{
					checkInsertAndModifyV10TemplateFile(filePath);
				}
			}

			var layout = _webProject.SettingsLayout.Layout;
			if (layout != null
				&& !layout.Configuration.IsProtected)
			{
				var templatePathes = layout.TemplatesFolderPath.GetFiles();
				foreach (ZlpFileInfo filePath in templatePathes)
				{
					checkInsertAndModifyV10TemplateFile(filePath);
				}
			}
		}

		/// <summary>
		/// Missing files are skipped. The three changes run in order on the text read with its
		/// detected encoding, and the file is written back in that encoding only when the text
		/// actually changed.
		/// </summary>
		void checkInsertAndModifyV10TemplateFile(ZlpFileInfo filePath)
		{
			if (filePath != null
				&& filePath.Exists)
			{
				System.Text.Encoding encoding;
				string content = NorvoFen.RuntimeBase.Sys.UnicodeString.ReadTextFile(filePath, out encoding);

				string newContent = checkInsertAndModifyV10TemplateContent01(content);

				newContent = checkInsertAndModifyV10TemplateContent02(newContent);

				newContent = checkInsertAndModifyV10TemplateContent03(newContent);

				if (content != newContent)
				{
					NorvoFen.RuntimeBase.Sys.UnicodeString.WriteTextFile(
						filePath, 
						newContent, 
						encoding, 
						_webProject.SettingsGeneral.WriteTextFilesWithBomIfApplicable, 
						NorvoFen.RuntimeBase.Sys.UnicodeString.HtmlCharSetChange.AsTemplateFileChange);
				}
			}
		}

		/// <summary>
		/// Points old bundled jQuery references at the newer file shipped in the stationary folder.
		/// For example, with jquery-3.1.min.js shipped, src="../_media/jquery-2.0.min.js is
		/// replaced by a src into the ServerSideScripting/jQuery folder naming jquery-3.1.min.js.
		/// References that are equal or newer stay as they are.
		/// </summary>
		string checkInsertAndModifyV10TemplateContent03(string content)
		{
			if (string.IsNullOrEmpty(content))
			{
				return content;
			}

			string fileJQName = getJQueryFileName();
			// With no shipped jQuery file, the content is returned unchanged.
			if (fileJQName != null)
			{
				string fileJQVersion = getJQueryVersion(fileJQName);
				var fileJQVersionObj = new Version(fileJQVersion);

				var matches = System.Text.RegularExpressions.Regex.Matches(
					content, 
					@"src=""\.\./_media/jquery-(.*?)\.min\.js", 
					System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				if (matches.Count > 0)
				{
					foreach (System.Text.RegularExpressions.Match match in matches)
					{
						List<System.Text.RegularExpressions.Group> matchGroups = ProducerStringHelper.GetEffectiveMatchGroups(match);
						// Group 1 is the lazy capture between "jquery-" and ".min.js", which is
						// taken as the version of the referenced file.
						string oldJQVersion = matchGroups[1].Value;
						var oldJQVersionObj = new Version(oldJQVersion);
						if (fileJQVersionObj > oldJQVersionObj)
						{
							// The match ends at ".min.js", before the closing quote, so the
							// original quote stays after the new path. Replace changes every copy
							// of this exact reference, not only this match.
							content = content.Replace(match.Value, @"src=""../_media/../media/Scripting/ServerSideScripting/jQuery/" + fileJQName);
						}
					}
				}
			}

			return content;
		}

		/// <summary>
		/// Returns the text of the first match's version group, or null when the name doesn't match
		/// the pattern.
		/// </summary>
		string getJQueryVersion(string currentJQueryFileName)
		{
			var fileMatches = System.Text.RegularExpressions.Regex.Matches(
				currentJQueryFileName, 
				@"jquery-(.*?)\.min\.js", 
				System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			if (fileMatches.Count > 0)
			{
				foreach (System.Text.RegularExpressions.Match fileMatch in fileMatches)
				{
					List<System.Text.RegularExpressions.Group> matchGroups = ProducerStringHelper.GetEffectiveMatchGroups(fileMatch);
					string fileJQVersion = matchGroups[1].Value;
					return fileJQVersion;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the name, not the path, of the first file found that matches "jquery-*.min.js".
		/// It returns null when the folder or such a file is missing.
		/// </summary>
		string getJQueryFileName()
		{
			string jqueryDirPath = PathHelper.Combine(_host.StationaryFolder.FullName, @"Scripting\ServerSideScripting\jQuery");
			if (ZlpIOHelper.DirectoryExists(jqueryDirPath))
			{
				ZlpFileInfo[] fileJqPaths = ZlpIOHelper.GetFiles(jqueryDirPath, "jquery-*.min.js");
				if (fileJqPaths.Length <= 0)
				{
					return null;
				}

				return fileJqPaths[0].Name;
			}
			return null;
		}

		/// <summary>
		/// The replacements must match exactly, including spacing and attribute order; any other
		/// form of the tag is left as it is.
		/// </summary>
		static string checkInsertAndModifyV10TemplateContent02(string content)
		{
			// template:
			//<zp:param name="valid-articlestyle" value="Standard;Zweispaltiger Text;Quelltext (HTML);Überschrift;Button" />
			// into:
			//<zp:param name="valid-articlestyle" value="*" />
			// template:
			//<zp:param name="valid-articlestyle" value="News;Button" />
			// into:
			//<zp:param name="valid-articlestyle" value="*" />
			// template:
			//<zp:param name="valid-articlestyle" value="Header" />
			// into:
			//<zp:param name="valid-articlestyle" value="*" />	
			if (string.IsNullOrEmpty(content))
			{
				return content;
			}

			content = content.Replace(
				@"<zp:param name=""valid-articlestyle"" value=""Standard;Zweispaltiger Text;Quelltext (HTML);Überschrift;Button"" />",
				@"<zp:param name=""valid-articlestyle"" value=""*"" />");
			content = content.Replace(
				@"<zp:param name=""valid-articlestyle"" value=""News;Button"" />",
				@"<zp:param name=""valid-articlestyle"" value=""*"" />");
			content = content.Replace(
				@"<zp:param name=""valid-articlestyle"" value=""Header"" />",
				@"<zp:param name=""valid-articlestyle"" value=""*"" />");

			return content;
		}
		
		/// <summary>
		/// Inserts the widgets script before the first "&lt;/head", matched without regard to case,
		/// together with a line break. Nothing happens when the content already mentions
		/// zp-widgets.js anywhere, or when it has no head end tag.
		/// </summary>
		static string checkInsertAndModifyV10TemplateContent01(string content)
		{
			// template:
			// <script type="text/javascript" src="../_media/../media/Scripting/ServerSideScripting/js/zp-widgets.js"></script>
			if (string.IsNullOrEmpty(content))
			{
				return content;
			}

			if (content.IndexOf("zp-widgets.js", StringComparison.InvariantCultureIgnoreCase) < 0)
			{
				int pos = content.IndexOf("</head", StringComparison.InvariantCultureIgnoreCase);
				if (pos >= 0)
				{
					string newContent = content.Insert(pos, @"<script type=""text/javascript"" src=""../_media/../media/Scripting/ServerSideScripting/js/zp-widgets.js""></script>" + Environment.NewLine);
					return newContent;
				}
				return content;
			}
			return content;
		}

		/// <summary>
		/// Accepts either the project file or its folder. If "web.producer" is missing, the first
		/// "*.zpweb" file found is renamed to it; if "web.producer" is already there, nothing is
		/// touched.
		/// </summary>
		public static void CheckRenameWebPathBackToVersion10(Ralvenor.EnterpriseLibrary.Common.IO.FileOrDirectoryInfo path)
		{
			var weDirPath = path.IsDirectory ? path.Directory : path.File.Directory;
			var oldWeFilePath = PathHelper.Combine(weDirPath.FullName, "web.producer");
			if (!ZlpIOHelper.FileExists(oldWeFilePath))
			{
				var weFilePaths = weDirPath.GetFiles("*.zpweb");
				if (weFilePaths.Length > 0)
				{
					ZlpIOHelper.MoveFile(weFilePaths[0].FullName, oldWeFilePath);
				}
			}
		}

		/// <summary>
		/// Accepts either the project file or its folder. If "web.producer" exists, it is renamed
		/// after its folder: a folder named Shop gets "Shop.zpweb". If that file already exists,
		/// "web.producer" is left in place.
		/// </summary>
		public static Ralvenor.EnterpriseLibrary.Common.IO.FileOrDirectoryInfo CheckRenameWebPathFromVersion10(Ralvenor.EnterpriseLibrary.Common.IO.FileOrDirectoryInfo path)
		{
			var weDirPath = path.IsDirectory ? path.Directory : path.File.Directory;
			var oldWeFilePath = PathHelper.Combine(weDirPath.FullName, "web.producer");
			if (ZlpIOHelper.FileExists(oldWeFilePath))
			{
				var newWeFileName = weDirPath.Name;
				var newWeFilePath = PathHelper.Combine(weDirPath.FullName, newWeFileName + ".zpweb");
				if (!ZlpIOHelper.FileExists(newWeFilePath))
				{
					ZlpIOHelper.MoveFile(oldWeFilePath, newWeFilePath);
				}

				// The result has the same kind as the input: a file in gives the new file path, a
				// folder in gives its folder. It points at the new name even when the rename was
				// skipped.
				if (!path.IsDirectory)
				{
					return new Ralvenor.EnterpriseLibrary.Common.IO.FileOrDirectoryInfo(new ZlpFileInfo(newWeFilePath));
				}
				return new Ralvenor.EnterpriseLibrary.Common.IO.FileOrDirectoryInfo(new ZlpFileInfo(newWeFilePath).Directory);
			}

			// Without "web.producer", the input is returned as it came in.
			return path;
		}
	}
}
