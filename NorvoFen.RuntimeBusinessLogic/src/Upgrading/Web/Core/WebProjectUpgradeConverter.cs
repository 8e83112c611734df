/*
 * Brings a web project's database, settings and files from an older schema version up to
 * LatestDatabaseVersion, one numbered step at a time. The constructor rejects projects below
 * version 47 or failing the pre-V09 check. UpgradeDatabase then runs an optional "before" pass and
 * repeatedly calls doUpgradeDatabase, which uses reflection to invoke the private method named
 * performUpdateToVersionNN for the next version; each new version number is persisted as soon as
 * its step returns. It finishes with an optional "after" pass and stamps the program version. Many
 * steps call other steps directly, and most schema changes test for the table, column or index
 * first, so most steps can run again without error. DbExceptions are counted per version and in
 * total: below the limits the failing step is retried, above them the exception escapes; a static
 * instance counter lets only the first live converter do the checks and the upgrade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Common;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Downloading;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.HeaderInformation;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Core;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Template.Core.FromV10;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV09;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV10;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV11;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Deletion;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Preparing;
using NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.DefaultHtmlForHeadersConverter;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using System.Reflection.Emit;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Import;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
	#region WebProjectUpgradeConverter

	/// <summary>
	/// This class is for the updating of the WebProject (projectinf).
	/// </summary>
	[Obfuscation(Exclude = true)]
	public sealed class WebProjectUpgradeConverter : IDisposable
	{
	    /// <summary>
	    /// Database version numbers that mark the last schema of each major program line.
	    /// MajorUpgradeFromVersion and IsMajorVersionUpgrade compare the version recorded at
	    /// construction against them. LatestDatabaseVersion is both the target of the upgrade loop
	    /// and the upper bound of the step dispatch in doUpgradeDatabase, so adding a step method
	    /// means raising it.
	    /// </summary>
	    private const int LatestVersion9DBVersion = 126;
        private const int LatestVersion10DBVersion = 142;
        private const int LatestVersion11DBVersion = 170;
        private const int LatestDatabaseVersion = 194;
		/// <summary>
		/// Number of outer passes UpgradeDatabase may make. A further pass is started only when the
		/// previous pass swallowed at least one DbException.
		/// </summary>
		private const int MaxLoopRetryCount = 4;
	    /// <summary>
	    /// handleLocalDBException swallows the first four DbExceptions caught while the stored
	    /// database version has a given value. The fifth makes it return true, and the caller
	    /// rethrows.
	    /// </summary>
	    private const int MaxErrorCountPerVersion = 4;

        /// <summary>
        /// Limit for _totalErrorCount in handleGlobalDBException: the 21st counted DbException in
        /// one outer pass is rethrown. The counter is reset at the start of every pass.
        /// </summary>
        private const int MaxTotalErrorCount = 20;

	    /// <summary>
	    /// Set by step 142 and read and cleared by step 167. The field exists only in this
	    /// instance, so step 167 does its work only when step 142 ran in the same converter run,
	    /// for example when the project starts at version 141.
	    /// </summary>
	    private bool _mustAdjustFormMultilineHeight;

        /// <summary>
        /// Shared guard for the ArticleFieldsAdjuster calls in steps 163 and 164 and in the V11
        /// after-pass, so at most one of them adjusts fields per converter. Step 191 calls the
        /// adjuster without looking at this flag.
        /// </summary>
        private bool _didAdjustFields;

		/// <summary>
		/// Static count of live converters across the whole process. It is incremented in the
		/// constructor and decremented once in Dispose. While it is above one, new instances skip
		/// the version checks and UpgradeDatabase returns at once.
		/// </summary>
		private static int _instanceCount;

		/// <summary>
		/// Per-version DbException counts, keyed by the stored database version at the time of the
		/// error. The dictionary is never cleared, so counts carry over between the outer passes of
		/// UpgradeDatabase.
		/// </summary>
		private readonly Dictionary<int, int> _errorCounts = new Dictionary<int, int>();
	    /// <summary>
	    /// When true, UpgradeDatabase runs the before-pass and after-pass even if
	    /// NeedUpgradeDatabase reports nothing to do.
	    /// </summary>
	    private readonly bool _force;
	    private readonly IRuntimeBusinessLogicHost _host;
	    private readonly string _originalWebProjectFolderPath;
        /// <summary>
        /// Checked for cancellation before each step and handed to the helpers and converters that
        /// steps create.
        /// </summary>
        private readonly Ralvenor.VoyagerLibrary.Common.IO.Cancelable _progress;
	    /// <summary>
	    /// May be null; step 190 then skips the layout download.
	    /// </summary>
	    private readonly ILayoutDownloadProcessImplementer _layoutDownloader;
	    /// <summary>
	    /// Handed to LocalLayoutDefaultHtmlAdjuster in step 175 and again when step 192 calls step
	    /// 175. One instance per converter, so anything it stores lasts for the whole run.
	    /// </summary>
	    private readonly PersistentInMemoryPairStorage _converterScopeStorage 
            = new PersistentInMemoryPairStorage();
        /// <summary>
        /// Stays -1 unless this converter was the only live one at construction. In that case it
        /// holds the stored version read before any step ran. IsMajorVersionUpgrade,
        /// MajorUpgradeFromVersion and performOneTimeUpdateBeforeV10 therefore reflect the starting
        /// point, not the current version.
        /// </summary>
        private readonly int _initialDatabaseVersion = -1;

	    /// <summary>
	    /// May be null; the V11 after-pass checks it before logging a warning, and it is also
	    /// passed on to helpers and template upgrades.
	    /// </summary>
	    private readonly IUpgradeInfoSink _upgradeInfoSink;

		private readonly WebProject _webProject;
		/// <summary>
		/// Set by the one-time passes and by every invoked step. Dispose stores the general
		/// settings only when this is true.
		/// </summary>
		private bool _anythingDone;

		private bool _disposed;
		/// <summary>
		/// True from construction until the first Dispose. It ensures the static counter is
		/// decremented once, even if both Dispose and the finalizer run.
		/// </summary>
		private bool _needDecInstanceCount;
		/// <summary>
		/// Count of DbExceptions accepted by handleGlobalDBException in the current outer pass. A
		/// non-zero value at the end of a pass causes another pass.
		/// </summary>
		private int _totalErrorCount;

		/// <summary>
		/// Set when an invoked step returns null (the void steps) or a value convertible to true.
		/// It makes the after-pass run even without force or a detected need, and it is never reset
		/// within the instance.
		/// </summary>
		private bool _wantPerformOneTimeUpdateAfter;

		/// <summary>Constructor</summary>
		public WebProjectUpgradeConverter(
            IUpgradeInfoSink upgradeInfoSink, 
            IRuntimeBusinessLogicHost host, 
            WebProject webProject, 
            bool force, 
            string originalWebProjectFolderPath,
            Ralvenor.VoyagerLibrary.Common.IO.Cancelable progress,
            ILayoutDownloadProcessImplementer layoutDownloader
            )
		{
			// The increment comes first, so the check below can tell whether another converter is
			// already alive.
			_instanceCount++;
			_needDecInstanceCount = true;
		    _upgradeInfoSink = upgradeInfoSink;
		    _host = host;
			_webProject = webProject;
			_force = force;
		    _originalWebProjectFolderPath = originalWebProjectFolderPath;
		    _progress = progress;
		    _layoutDownloader = layoutDownloader;
		    // Only the first live converter records the starting version and validates it. A
		    // nested converter keeps _initialDatabaseVersion at -1.
		    if (_instanceCount <= 1)
		    {
                _initialDatabaseVersion = currentDatabaseVersion;
		        // Versions below 47 are rejected. Before the exception is thrown, the V11 helper
		        // may rename the web path back to its V10 form. For example, a stored version of
		        // 40 produces the too-old message formatted with 40 and 47.
		        if (currentDatabaseVersion < minimumAllowedDatabaseVersion)
		        {
                    // Before throwing exception checking for renaming Web-path back to Version10
                    FromV11.WebProjectUpgradeHelper.CheckRenameWebPathBackToVersion10(new ZlpFileOrDirectoryInfo(_webProject.SettingsGeneral.BaseFolder));

                    var ex = new ApplicationException(
                        string.Format(
                            WebUpgradingResources.WebProjectTooOldByVersionNumber
                            , currentDatabaseVersion
                            , minimumAllowedDatabaseVersion
                        )
                    );
                    // Marks the exception so that callers may show it as a message box with an
                    // exclamation icon and an OK button.
                    MessageExceptionBoxHelper.MarkAsMessageBoxPossible(
                        ex
                        , MessageBoxIcon.Exclamation
                        , MessageBoxButtons.OK
                    );
		            throw ex;
		        }
                // This second gate catches projects whose version number passes but which the V09
                // helper does not accept as V09 or newer. The rename step and the exception shape
                // are the same as above; only the resource text differs.
                if (!new FromV09.WebProjectUpgradeHelper(
                            _host
                            , _webProject
                            , _originalWebProjectFolderPath
                    ).IsV09OrGreater())
                {
                    FromV11.WebProjectUpgradeHelper.CheckRenameWebPathBackToVersion10(new ZlpFileOrDirectoryInfo(_webProject.SettingsGeneral.BaseFolder));

                    var ex = new ApplicationException(
                        string.Format(
                            WebUpgradingResources.WebProjectTooOldByAdditionalChecks
                            , currentDatabaseVersion
                            , minimumAllowedDatabaseVersion
                        )
                    );
                    MessageExceptionBoxHelper.MarkAsMessageBoxPossible(
                        ex
                        , MessageBoxIcon.Exclamation
                        , MessageBoxButtons.OK
                    );
                    throw ex;
                }
		    }
		}
		
		#region Public

        /// <summary>Find out whether we really did anything.</summary>
	    public bool ReallyAnythingDone { get; private set; }

		/// <summary>NeedUpgradeDatabase</summary>
		public bool NeedUpgradeDatabase
		{
			get
			{
				// True when the stored database version is below the latest or the stored program
				// version is older than the running build. Both checks throw instead when the
				// project is newer than this program, so reading this property can raise an
				// exception.
				return checkNeedUpgradeDatabase(0) || checkNeedUpgradeDatabaseDueToProgram();
			}
		}

		#endregion

		/// <summary>
		/// Build version reported by the host; UpgradeDatabase writes it into the project after all
		/// passes.
		/// </summary>
		private Version latestProgramVersion
		{
			get { return _host.ApplicationBuildVersion; }
		}

        /// <summary>
        /// Lowest stored version accepted by the constructor. doUpgradeDatabase starts dispatching
        /// at the next number, 48.
        /// </summary>
        private static int minimumAllowedDatabaseVersion
        {
            get { return 47; }
        }

	    private int initialDatabaseVersion
	    {
	        get { return _initialDatabaseVersion; }
	    }

		/// <summary>AllowUpgrade</summary>
		public bool AllowUpgrade
		{
			get
			{
				// Reads the project-wide attribute (PageID is NULL) named AllowUpgrade, with true
				// passed to ConvertHelper as the default.
				return ConvertHelper.ToBoolean(_webProject.DataQuerier.ExecuteValue(@"SELECT [Value] FROM [Attribute] WHERE [PageID] IS NULL AND [Name]='AllowUpgrade'"), true);
			}
		}

		private int currentDatabaseVersion
		{
			// 0 is passed to ConvertHelper as the default when DatabaseVersion is absent. The
			// setter persists at once, so each finished step survives a crash or cancellation, and
			// the next run resumes after the last persisted version.
			get { return ConvertHelper.ToInt32(_webProject.SettingsDynamic["DatabaseVersion"], 0); }
			set
			{
				_webProject.SettingsDynamic["DatabaseVersion"] = value;
				_webProject.SettingsDynamic.Persist();
			}
		}

		private Version currentProgramVersion
		{
			get
			{
				// A missing or empty value yields Version() (0.0), which compares lower than any
				// real build version, so checkNeedUpgradeDatabaseDueToProgram then reports an
				// upgrade. Whitespace is trimmed before parsing.
				string programVersionString = ConvertHelper.ToString(_webProject.SettingsDynamic["ProgramVersion"]);
                if (!string.IsNullOrEmpty(programVersionString))
                {
                    return new Version(programVersionString.Trim());
                }
                return new Version();
			}
			set
			{
				// Null clears the stored value; like the database version, the change is persisted
				// immediately.
				_webProject.SettingsDynamic["ProgramVersion"] = value == null ? null : value.ToString();
				_webProject.SettingsDynamic.Persist();
			}
		}

        /// <summary>ShouldAskConfirm</summary>
        public bool ShouldAskConfirm
        {
            get
            {
                // Confirmation is asked only for an existing project that is not the widget
                // project.
                return _webProject != null && !_webProject.IsWidgetWebProject;
            }
        }

        /// <summary>IsMajorVersionUpgrade</summary>
        public bool IsMajorVersionUpgrade
        {
            get
            {
                if (Assembly.GetExecutingAssembly().GetName().Version.Major > 12)
                    throw new Exception("Must adjust major version checking below.");

                return _initialDatabaseVersion <= LatestVersion11DBVersion;
            }
        }

	    /// <summary>MajorUpgradeFromVersion</summary>
	    public int MajorUpgradeFromVersion
	    {
	        get
	        {
                if (Assembly.GetExecutingAssembly().GetName().Version.Major > 12)
                    throw new Exception("Must adjust major version checking below.");

                // Thresholds are tested from oldest to newest. Examples: 126 returns 9, 127
                // returns 10, 150 returns 11, 171 returns 12, and -1 (nested converter) returns 9.
                if (_initialDatabaseVersion <= LatestVersion9DBVersion)
                {
                    return 9;
                }
                if (_initialDatabaseVersion <= LatestVersion10DBVersion)
                {
                    return 10;
                }
                if (_initialDatabaseVersion <= LatestVersion11DBVersion)
                {
                    return 11;
                }
                return 12;
	        }
	    }

	    #region IDisposable Members

        void IDisposable.Dispose()
		{
			// Guards against repeated calls from user code and from the finalizer.
			if (!_disposed)
			{
				_disposed = true;

                // Stores the general settings only when a pass or step actually ran, so an
                // untouched project is not rewritten.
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

		#endregion

		/// <summary>
		/// Routes to the same Dispose, whose flags turn every call after the first into a no-op.
		/// </summary>
		~WebProjectUpgradeConverter()
		{
			((IDisposable) this).Dispose();
		}

		/// <summary>
		/// The offset is added to the stored version; UpgradeDatabase always passes 0. Example:
		/// stored 150 returns true; 194 returns false; 195 throws MustUpdateProgramException
		/// carrying the base folder path and the offset in its Data, marked for a message box.
		/// </summary>
		private bool checkNeedUpgradeDatabase(int versionOffset)
		{
			int ver = currentDatabaseVersion + versionOffset;
			bool tooNew = ver > LatestDatabaseVersion;

			if (tooNew)
			{
                var ex = new MustUpdateProgramException(
                    string.Format(
                        WebProjectImportResources.WebDatabaseTooNewByDatabaseVersion
                        , ver
                        , LatestDatabaseVersion
                    )
                );
                ex.Data["File path"] = _webProject.SettingsGeneral.BaseFolder.FullName;
                ex.Data["Version offset"] = versionOffset;
                MessageExceptionBoxHelper.MarkAsMessageBoxPossible(
                    ex
                    , MessageBoxIcon.Exclamation
                    , MessageBoxButtons.OK
                );
                throw ex;
			}

			// Return weather current version is not same version as ours.
			return ver < LatestDatabaseVersion;
		}

		/// <summary>
		/// Compares the stored program version with the host build. A stored version newer than the
		/// build throws a plain Exception; an older one returns true.
		/// </summary>
		private bool checkNeedUpgradeDatabaseDueToProgram()
		{
			Version progVer = currentProgramVersion;
			Version thisVer = latestProgramVersion;

			bool tooNew = progVer > thisVer;
			if (tooNew)
			{
				throw new Exception(
                    string.Format(
                        WebProjectImportResources.WebDatabaseTooNewByProgramVersion
                        , progVer
                        , thisVer
                    )
                );
			}

			return progVer < thisVer;
		}

		/// <summary>Upgrade</summary>
		public void UpgradeDatabase()
		{
			// A nested converter does nothing; the outer converter is responsible for the upgrade.
			if (_instanceCount > 1)
				return;

		    // Each pass resets the total error count and runs the before-pass when forced or
		    // needed. It then advances one step at a time to the latest version, runs the
		    // after-pass if wanted, and stops unless a DbException was swallowed during the pass.
		    for (int errorRestart = 0; errorRestart < MaxLoopRetryCount; errorRestart++)
		    {
                _totalErrorCount = 0;

                // Evaluated once per pass, before any step changes the stored version. The local
                // value also decides whether the after-pass runs at the end of this pass.
                bool shouldUpgrade = NeedUpgradeDatabase;
                if (_force || shouldUpgrade)
                {
                    performOneTimeUpdateBefore();
                    _anythingDone = true;
                }

                int versionOffset = 0;
                int retryCount = 0;
                int initialTotalErrorCount = _totalErrorCount;

                // Each iteration re-reads the persisted version and runs exactly one step. The
                // loop ends when the stored version reaches 194; a value above 194 makes the check
                // throw.
                while (checkNeedUpgradeDatabase(versionOffset))
                {
                    // Checked between steps, so a cancellation raised here leaves the project at
                    // the last persisted version.
                    CancelHelper.CheckThrowCancel(_progress);
                    initialTotalErrorCount = _totalErrorCount;
                    try
                    {
                        // The offset is always 0, so this requests the step that follows the
                        // stored version.
                        int newDatabaseVersion = doUpgradeDatabase(currentDatabaseVersion + versionOffset, LatestDatabaseVersion);

                        // Looks like everything went well, so reset retry counter!
                        if (_totalErrorCount <= initialTotalErrorCount)
                        {
                            // Reached only when the step returned normally. newDatabaseVersion is
                            // 0 when no step was invoked, and the version is persisted only when
                            // it rises. Example: stored 142 and step 143 returns, so 143 is
                            // persisted.
                            versionOffset = 0;

                            if (newDatabaseVersion != 0 && newDatabaseVersion > currentDatabaseVersion)
                            {
                                currentDatabaseVersion = newDatabaseVersion;
                            }
                        }
                    }
                    catch (TargetInvocationException tx)
                    {
                        // InvokeMember wraps any exception a step throws in
                        // TargetInvocationException. A wrapped DbException goes to the counting
                        // handler; anything else is rethrown as the wrapper. When the handler
                        // returns false, the version has not advanced, so the same step runs
                        // again.
                        if (tx.InnerException is DbException)
                        {
// ReSharper disable PossiblyMistakenUseOfParamsMethod
                            if (handleLocalDBException(tx.InnerException as DbException))
                                throw;
// ReSharper restore PossiblyMistakenUseOfParamsMethod
                        }
                        else
                        {
                            throw;
                        }
                    }
                    catch (DbException dbx)
                    {
                        // Catches DbExceptions raised outside the invoked step, for example by
                        // reading the version or invalidating the cache, and counts them the same
                        // way.
                        if (handleLocalDBException(dbx))
                            throw;
                    }
                }

				if (_force || shouldUpgrade || _wantPerformOneTimeUpdateAfter)
				{
					// The after-pass runs when forced, when an upgrade was needed at the start of
					// the pass, or when any invoked step asked for it.
					performOneTimeUpdateAfter();
					_anythingDone = true;
				}

			    // Ends the retries when nothing was swallowed. The next pass starts from the
			    // persisted version; if that is already the latest, only the before-pass and
			    // after-pass run again, and only when force or the still-unchanged program version
			    // asks for them.
			    if (_totalErrorCount <= 0)
			    {
			        break;
			    }
			}

			// Reached after the last pass, even if nothing was done. If an exception escaped
			// above, this is skipped, so the next run checks the program version again.
			currentProgramVersion = latestProgramVersion;
		}

        /// <summary>
        /// Returns true when the caller must rethrow. Trace for one version: errors 1 to 4 are
        /// logged, pass through the global counter, and return false, so the step is retried. Error
        /// 5 exceeds MaxErrorCountPerVersion and returns true. An earlier error can also return
        /// true when the total limit is passed.
        /// </summary>
        private bool handleLocalDBException(DbException dbx)
        {
            LogCentral.Current.LogError("Caught DbException while upgrading web project.", dbx);

            // Increment error count for this version.
            int errorCount;
            // TryGetValue leaves the count at 0 for a version not seen yet, so the first error
            // counts as 1.
            _errorCounts.TryGetValue(currentDatabaseVersion, out errorCount);
            errorCount++;
            _errorCounts[currentDatabaseVersion] = errorCount;

            if (errorCount > MaxErrorCountPerVersion)
            {
                LogCentral.Current.LogError(
                    string.Format(
                        @"Too ({0} of {1} allowed) often caught DbException for upgrading version {2} to {3}. Letting exception pass through now."
                        , errorCount
                        , MaxErrorCountPerVersion
                        , currentDatabaseVersion
                        , currentDatabaseVersion + 1
                    )
                    , dbx
                );
                return true;
            }

            // Every swallowed per-version error also counts toward the pass-wide total, which may
            // force a rethrow first.
            if (handleGlobalDBException(dbx))
            {
                return true;
            }

            LogCentral.Current.LogError(
                string.Format(
                    @"Ignoring  DbException ({0} of {1} allowed times) for upgrading version {2} to {3}. "
                    , errorCount
                    , MaxErrorCountPerVersion
                    , currentDatabaseVersion
                    , currentDatabaseVersion + 1
                )
                , dbx
            );
            return false;
        }

        /// <summary>
        /// Used by handleLocalDBException and by both one-time passes. It returns true once more
        /// than MaxTotalErrorCount DbExceptions have been counted in the current outer pass.
        /// </summary>
        private bool handleGlobalDBException(Exception dbx)
        {
            LogCentral.Current.LogError("Caught DbException while upgrading web project.", dbx);

            // we have an unknown exception...

            _totalErrorCount++;

            if (_totalErrorCount > MaxTotalErrorCount)
            {
                LogCentral.Current.LogError(
                    string.Format(
                        @"Maximum total error count reached ({0} of {1} allowed) often caught while upgrading version {2} to {3}. Letting exception pass through now."
                        , _totalErrorCount
                        , MaxTotalErrorCount
                        , currentDatabaseVersion
                        , currentDatabaseVersion + 1
                    )
                    , dbx
                );
                return true;
            }
            return false;
        }

		/// <summary>
		/// Runs the V09 to V12 before-work in that order. One catch covers all four calls, so a
		/// swallowed DbException skips the remaining calls of this pass.
		/// </summary>
		private void performOneTimeUpdateBefore()
		{
            try
            {
                performOneTimeUpdateBeforeV09();
                performOneTimeUpdateBeforeV10();
                performOneTimeUpdateBeforeV11();
                performOneTimeUpdateBeforeV12();
            }
            catch (DbException dbx)
            {
                if (handleGlobalDBException(dbx))
                    throw;
            }
		}

        /// <summary>
        /// Runs step 190, the layout download check, for non-widget projects. The after-pass calls
        /// it again.
        /// </summary>
        private void performOneTimeUpdateBeforeV12()
        {
            if (!_webProject.IsWidgetWebProject)
            {
                performUpdateToVersion190();
            }
        }

	    /// <summary>
	    /// For non-widget projects, directly calls several step methods out of numeric order. Step
	    /// 48 rewrites script syntax in every string column of every table, and it does so each
	    /// time the before-pass runs.
	    /// </summary>
	    private void performOneTimeUpdateBeforeV09()
		{
			if (!_webProject.IsWidgetWebProject)
			{
			    performUpdateToVersion112();
				performUpdateToVersion92();
				performUpdateToVersion85();
				performUpdateToVersion48();
				performUpdateToVersion55();
				performUpdateToVersion63();
			}
		}

	    /// <summary>
	    /// Same structure as the before-pass: V09 to V12 after-work under one catch, so a swallowed
	    /// DbException skips the remaining calls.
	    /// </summary>
	    private void performOneTimeUpdateAfter()
		{
            try
            {
                performOneTimeUpdateAfterV09();
                performOneTimeUpdateAfterV10();
                performOneTimeUpdateAfterV11();
                performOneTimeUpdateAfterV12();
            }
            catch (DbException dbx)
            {
                if (handleGlobalDBException(dbx))
                    throw;
            }
		}

        /// <summary>
        /// The body is empty, so V09 contributes no after-work.
        /// </summary>
        private void performOneTimeUpdateAfterV09()
        {
            if (!_webProject.IsWidgetWebProject)
            {
            }
        }

        private void performOneTimeUpdateAfterV12()
        {
            if (!_webProject.IsWidgetWebProject)
            {
                performUpdateToVersion190();
            }
        }

        /// <summary>
        /// Scans from 48 to 194 and invokes only the first version above currentVersion, returning
        /// that version, or 0 when none is above it. Example: currentVersion 142 invokes
        /// performUpdateToVersion143 and returns 143. The loop keeps running after that but does
        /// nothing more.
        /// </summary>
        private int doUpgradeDatabase(int currentVersion, int latestVersion)
        {
            LogCentral.Current.LogInfo(
                string.Format(
                    "About to upgrade database/web project '{0}'. Current version is {1}, latest version is {2}..."
                    , _webProject.SettingsGeneral.BaseFolder.FullName
                    , currentVersion
                    , latestVersion
                )
            );

            bool didUpgradeOneVersion = false;
            int upgradedVersion = 0;

            for (int version = minimumAllowedDatabaseVersion + 1; version <= LatestDatabaseVersion; version++)
            {
                if (!didUpgradeOneVersion && currentVersion < version)
                {
                    // The method is found by name among private and public instance methods, so
                    // renaming a step or giving it parameters breaks dispatch. The "00" format
                    // only pads numbers below 10, which never occur here.
                    string methodName = string.Format("performUpdateToVersion{0:00}", version);

                    // Cached query results are discarded before each step, since the previous step
                    // may have changed the schema or the data.
                    _webProject.DataQuerier.CacheManager.InvalidateData();
                    _anythingDone = true;
                    ReallyAnythingDone = true;

                    // Void steps yield null here; the steps from 143 onward return a boxed bool or
                    // another object.
                    object result = GetType().InvokeMember(
                        methodName
                        , BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod
                        , null
                        , this
                        , new object[0]
                    );

                    _anythingDone = true;
                    ReallyAnythingDone = true;
                    didUpgradeOneVersion = true;
                    upgradedVersion = version;

                    // Null (the void steps) or a true result switches on the after-pass. False
                    // leaves the flag unchanged; once set, it stays set.
                    if (result == null)
                    {
                        _wantPerformOneTimeUpdateAfter = true;
                    }
                    else if (ConvertHelper.ToBoolean(result))
                    {
                        _wantPerformOneTimeUpdateAfter = true;
                    }
                }
            }

            LogCentral.Current.LogInfo(
                string.Format(
                    "Finished upgrading database/web project '{0}' to version {1}."
                    , _webProject.SettingsGeneral.BaseFolder.FullName
                    , upgradedVersion
                )
            );

            return upgradedVersion;
        }

		/// <summary>
		/// Runs every string value of every table through ReplaceScriptSyntax. Steps 73, 78, 81, 82
		/// and 96 and the V09 before-pass call it again.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion48()
		{
			string[] tableNames = _webProject.DataQuerier.GetTableNames();
			if (tableNames != null)
			{
				bool doSomethingWithControlFile;

				foreach (string tableName in tableNames)
				{
					// One updater per table. A table's rows are written back in one batch, and
					// only when at least one value changed.
					using (
					    IAdoNetUpdater aup
					        = _webProject.DataQuerier.CreateUpdater()
	                    )
					{
						aup.Open(String.Format("SELECT * FROM [{0}]", tableName));
						if (aup.Rows != null)
						{
							doSomethingWithControlFile = false;

							int rowCount = 0;

							foreach (DataRow row in aup.Rows)
							{
								bool doSomethingThisRow = false;
								foreach (DataColumn column in aup.Table.Columns)
								{
									// Only string-typed columns are read; DBHelper.ReadField and
									// WriteField wrap the value before and after conversion.
									if (column.DataType == typeof (string))
									{
										string scriptValue;
										DBHelper.ReadField(out scriptValue, row[column]);
										string value = TemplateProjectUpgradeHelper.ReplaceScriptSyntax(scriptValue);
										if (value != scriptValue)
										{
											row[column] = DBHelper.WriteField(value);
											doSomethingWithControlFile = true;
											doSomethingThisRow = true;
										}
									}
								}

								++rowCount;
							}

							if (doSomethingWithControlFile)
							{
								aup.Update(IdentityControl.DontGetIdentity);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds columns to the two file-operation job tables. A table whose schema lookup returns
		/// null is skipped entirely.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion49()
		{
			DataColumnCollection dcc = _webProject.DataQuerier.GetTableSchema("RenderFileOperationJob");
			if (dcc != null)
			{
				if (!dcc.Contains("ProjectFolderID"))
				{
					_webProject.DataQuerier.ExecuteNonQuery(
						@"ALTER TABLE [RenderFileOperationJob] 
						ADD [ProjectFolderID] INTEGER");
				}
				if (!dcc.Contains("UserReadableName"))
				{
					_webProject.DataQuerier.ExecuteNonQuery(
						@"ALTER TABLE [RenderFileOperationJob] 
						ADD [UserReadableName] $(text)(255)");
				}
			}
			dcc = _webProject.DataQuerier.GetTableSchema("PublishFileOperationJob");
			if (dcc != null)
			{
				if (!dcc.Contains("UserReadableName"))
				{
					_webProject.DataQuerier.ExecuteNonQuery(
						@"ALTER TABLE [PublishFileOperationJob] 
						ADD [UserReadableName] $(text)(255)");
				}
			}
		}

		/// <summary>
		/// Adds the form columns to Asset, ensures UICategoryName through step 107, copies each
		/// legacy Form row into the Asset row with the same ID, and then drops the Form table and
		/// the AssetFormView view.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion50()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[FormActionUrl]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
						ADD [FormActionUrl] $(text)(255)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[FormSuccessUrl]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
						ADD [FormSuccessUrl] $(text)(255)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[FormErrorUrl]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
						ADD [FormErrorUrl] $(text)(255)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[FormEMail]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
						ADD [FormEMail] $(text)(255)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[FormSubject]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
						ADD [FormSubject] $(text)(255)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[FormFieldValues]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
						ADD [FormFieldValues] $(memo)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[FormGridTemplate]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
						ADD [FormGridTemplate] $(text)(255)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[FormSuccessUrlTarget]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
						ADD [FormSuccessUrlTarget] $(text)(255)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[FormErrorUrlTarget]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
						ADD [FormErrorUrlTarget] $(text)(255)");
			}

			performUpdateToVersion107();

			// The copy needs the columns added above; rows without a matching Asset ID are left
			// out silently.
			if (_webProject.DataQuerier.ContainsTable("[Form]"))
			{
				DataTable dtForm = _webProject.DataQuerier.ExecuteTable("SELECT * FROM [Form]");
				if (dtForm != null)
				{
					foreach (DataRow rowForm in dtForm.Rows)
					{
						using (IAdoNetUpdater aup = _webProject.DataQuerier.CreateUpdater())
						{
							aup.Open(
								String.Format(
									@"SELECT TOP 1 * 
									FROM [Asset]
									WHERE [ID]={0}", rowForm["ID"]));
							if (aup.HasRow)
							{
								aup.Row["FormActionUrl"] = rowForm["ActionUrl"];
								aup.Row["FormSuccessUrl"] = rowForm["SuccessUrl"];
								aup.Row["FormErrorUrl"] = rowForm["ErrorUrl"];
								aup.Row["FormEMail"] = rowForm["EMail"];
								aup.Row["FormSubject"] = rowForm["Subject"];
								aup.Row["FormFieldValues"] = rowForm["FieldValues"];
								aup.Row["FormGridTemplate"] = rowForm["GridTemplate"];
								aup.Row["FormSuccessUrlTarget"] = rowForm["SuccessUrlTarget"];
								aup.Row["FormErrorUrlTarget"] = rowForm["ErrorUrlTarget"];
								aup.Update(IdentityControl.DontGetIdentity);
							}
						}
					}
				}
			}

			// The table is dropped only after all rows have been copied.
			if (_webProject.DataQuerier.ContainsTable("[Form]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"DROP TABLE [Form]");
			}

			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView("[AssetFormView]");
		}

		/// <summary>
		/// Adds the Asset columns of step 59, then runs 51A.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion51()
		{
		    performUpdateToVersion59();
            DoPerformUpdateToVersion51A();
		}

        /// <summary>
        /// Adds PrecalculatedRelativeOutputPath, then calls step 111. Step 111 calls 51B, which
        /// calls 51A again. That second call reaches 111 after the UniqueID column exists, so 111
        /// does nothing and the mutual recursion ends.
        /// </summary>
        private void DoPerformUpdateToVersion51A()
        {
            if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[PrecalculatedRelativeOutputPath]"))
            {
                _webProject.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [Asset] ADD [PrecalculatedRelativeOutputPath] $(text)(255)");
            }

            performUpdateToVersion111();
        }

        /// <summary>
        /// Bundle of Asset column additions reused by steps 64, 66, 77, 79, 84, 93, 106, 108 and
        /// 111.
        /// </summary>
        private void PerformUpdateToVersion51B()
        {
            DoPerformUpdateToVersion51A();
            performUpdateToVersion59();
            PerformUpdateToVersion66A();
            performUpdateToVersion107();
        }

		/// <summary>
		/// Folds the legacy Article and Database tables into PageItem. It adds the shared columns,
		/// copies each row into the PageItem with the same ID with Type set to Classic or Database,
		/// then drops the constraints and the view, and finally the two tables.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion52()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[Type]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PageItem] ADD [Type] INTEGER");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[Style]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PageItem] ADD [Style] $(text)(50)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[ItemTemplate]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PageItem] ADD [ItemTemplate] $(text)(255)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[FieldValues]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PageItem] ADD [FieldValues] $(memo)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[Excerpt]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PageItem] ADD [Excerpt] $(memo)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[Index]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PageItem] ADD [Index] $(memo)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[MetaInfo]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PageItem] ADD [MetaInfo] $(text)(50)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[ImportSettings]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PageItem] ADD [ImportSettings] $(memo)");
			}

			if (_webProject.DataQuerier.ContainsTable("[Article]"))
			{
				DataTable dtArticle = _webProject.DataQuerier.ExecuteTable("SELECT * FROM [Article]");
				if (dtArticle != null)
				{
					foreach (DataRow rowArticle in dtArticle.Rows)
					{
						using (IAdoNetUpdater aup = _webProject.DataQuerier.CreateUpdater())
						{
							aup.Open(
								String.Format(
									@"SELECT TOP 1 * 
									FROM [PageItem]
									WHERE [ID]={0}", rowArticle["ID"]));
							if (aup.HasRow)
							{
								// Article rows become Classic page items and carry no import
								// settings. Database rows below get Database type and no template
								// or excerpt.
								aup.Row["Type"] = DBHelper.WriteField((int) PageItemTypeUsage.Classic);
								aup.Row["Style"] = rowArticle["ArticleStyle"];
								aup.Row["ItemTemplate"] = rowArticle["ItemTemplate"];
								aup.Row["FieldValues"] = rowArticle["FieldValues"];
								aup.Row["Excerpt"] = rowArticle["Excerpt"];
								aup.Row["Index"] = rowArticle["Index"];
								aup.Row["MetaInfo"] = rowArticle["MetaInfo"];
								aup.Row["ImportSettings"] = DBNull.Value;
								aup.Update(IdentityControl.DontGetIdentity);
							}
						}
					}
				}
			}

			if (_webProject.DataQuerier.ContainsTable("[Database]"))
			{
				DataTable dtDatabase = _webProject.DataQuerier.ExecuteTable("SELECT * FROM [Database]");
				if (dtDatabase != null)
				{
					foreach (DataRow rowDatabase in dtDatabase.Rows)
					{
						using (IAdoNetUpdater aup = _webProject.DataQuerier.CreateUpdater())
						{
							aup.Open(
								String.Format(
									@"SELECT TOP 1 * 
									FROM [PageItem]
									WHERE [ID]={0}", rowDatabase["ID"]));
							if (aup.HasRow)
							{
								aup.Row["Type"] = DBHelper.WriteField((int) PageItemTypeUsage.Database);
								aup.Row["Style"] = rowDatabase["DatabaseStyle"];
								aup.Row["ItemTemplate"] = DBNull.Value;
								aup.Row["FieldValues"] = rowDatabase["FieldValues"];
								aup.Row["Excerpt"] = DBNull.Value;
								aup.Row["Index"] = rowDatabase["Index"];
								aup.Row["MetaInfo"] = rowDatabase["MetaInfo"];
								aup.Row["ImportSettings"] = rowDatabase["ImportSettings"];
								aup.Update(IdentityControl.DontGetIdentity);
							}
						}
					}
				}
			}

			// The constraints and the PageItemView view are removed before the tables they involve
			// are dropped.
			_webProject.DataQuerier.DropConstraint("[Attribute]", "[ArticleAttribute]");
			_webProject.DataQuerier.DropConstraint("[Article]", "[PageItemArticle]");
			_webProject.DataQuerier.DropConstraint("[Database]", "[PageItemDatabase]");
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView("[PageItemView]");

            if (_webProject.DataQuerier.ContainsTable("[Article]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"DROP TABLE [Article]");
			}
			if (_webProject.DataQuerier.ContainsTable("[Database]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"DROP TABLE [Database]");
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion53()
		{
			performUpdateToVersion53A();
		}

		/// <summary>
		/// Adds the workflow columns of 66A and the RssFlag column of step 119. Step 119 calls back
		/// into this method only after adding its column, so the cycle stops on the second round.
		/// </summary>
		private void performUpdateToVersion53A()
		{
			PerformUpdateToVersion66A();
			performUpdateToVersion119();
		}

		/// <summary>
		/// Replaces Attribute.ArticleID with PageItemID. When ArticleID still exists, it copies the
		/// values, rebuilds the three indexes around the new column, and then drops the old column.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion54()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[Attribute]", "[PageItemID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Attribute] ADD [PageItemID] INTEGER");
			}
			if (_webProject.DataQuerier.ContainsTableColumn("[Attribute]", "[ArticleID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"UPDATE [Attribute] SET [PageItemID]=[ArticleID]");
				_webProject.DataQuerier.DropIndex(
					@"[Attribute]", "[ArticleID]");
				_webProject.DataQuerier.DropIndex(
					@"[Attribute]", "[Name]");
				_webProject.DataQuerier.DropIndex(
					@"[Attribute]", "[PageItemID]");
				// Plain index on PageItemID, together with the unique composite Name index below.
				_webProject.DataQuerier.ExecuteNonQuery(
					@"CREATE INDEX [PageItemID]
					ON [Attribute] ([PageItemID])");
				// The unique index makes the pair of Name and owner unique across PageItemID and
				// PageID together.
				_webProject.DataQuerier.ExecuteNonQuery(
					@"CREATE UNIQUE INDEX [Name]
					ON [Attribute] ([Name], [PageItemID], [PageID])");
				_webProject.DataQuerier.DropTableColumn(
					@"[Attribute]", "[ArticleID]");
			}
		}


		/// <summary>
		/// Introduces user groups and memberships. It creates or completes the UserGroup,
		/// UserMembership and User tables, turns the legacy Administrator, Webmaster and Editor
		/// flags into memberships, maps permission rows from user names to group IDs, drops the
		/// legacy columns, and adds foreign keys.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion55()
		{
			if (!_webProject.DataQuerier.ContainsTable("UserGroup"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"CREATE TABLE [UserGroup] 
					(
						[ID] COUNTER CONSTRAINT PrimaryKey PRIMARY KEY, 
						[UniqueStoreID] $(text)(50),
						
						[Name] $(text)(100),
						[Role] INTEGER,
						[Description] $(memo),
						[ADID] $(text)(255),
						[CategoryName] $(text)(255),
						[Active] BIT
					)");
			}
			// These checks cover tables that already existed from an older schema without the
			// listed columns.
			if (!_webProject.DataQuerier.ContainsTableColumn("UserGroup", "UniqueStoreID"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [UserGroup] ADD [UniqueStoreID] $(text)(250)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("UserGroup", "Name"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [UserGroup] ADD [Name] $(text)(100)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("UserGroup", "Role"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [UserGroup] ADD [Role] INTEGER");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("UserGroup", "Active"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [UserGroup] ADD [Active] BIT");
			}
			if (!_webProject.DataQuerier.ContainsTable("UserMembership"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"CREATE TABLE [UserMembership] 
					(
						[ID] COUNTER CONSTRAINT PrimaryKey PRIMARY KEY, 
						[UniqueStoreID] $(text)(50),
						
						[UserID] INTEGER,
						[UserGroupID] INTEGER
					)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("UserMembership", "UniqueStoreID"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [UserMembership] ADD [UniqueStoreID] $(text)(250)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("UserMembership", "UserID"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [UserMembership] ADD [UserID] INTEGER");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("UserMembership", "UserGroupID"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [UserMembership] ADD [UserGroupID] INTEGER");
			}

			if (!_webProject.DataQuerier.ContainsTableColumn("[User]", "[SamName]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [User] ADD [SamName] $(text)(100)");
			}
			// When the legacy Name column exists, SamName is filled from Name wherever it is still
			// empty. Permission constraints are dropped, and the old primary-key index is removed
			// so that the counter ID below can become the new key.
			if (_webProject.DataQuerier.ContainsTableColumn("[User]", "[Name]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"UPDATE [User] 
						SET [SamName]=[Name] 
						WHERE [SamName] IS NULL OR [SamName]=''");
				_webProject.DataQuerier.DropAllTableConstraints("[Permission]");
				if (!_webProject.DataQuerier.ContainsTableColumn("[User]", "[ID]"))
				{
					_webProject.DataQuerier.DropIndex("[User]", "[PrimaryKey]");
				}
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[User]", "[ID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [User] ADD [ID] COUNTER CONSTRAINT PrimaryKey PRIMARY KEY");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[User]", "[DomainName]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [User] ADD [DomainName] $(text)(100)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[User]", "[EMail]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [User] ADD [EMail] $(text)(250)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[User]", "[IsActiveDirectoryUser]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [User] ADD [IsActiveDirectoryUser] BIT");
			}
			performUpdateToVersion94();

            // Looks up (or, through the helper, obtains) the group ID for each of the three roles
            // before the memberships are inserted.
            int adminId = new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath).checkGetUserGroup(UserRole.Administrator);
            int webmasterId = new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath).checkGetUserGroup(UserRole.Webmaster);
            int editorId = new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath).checkGetUserGroup(UserRole.Editor);

            if (_webProject.DataQuerier.ContainsTableColumn("[User]", "[Administrator]"))
            {
                // INSERT from SELECT adds one membership per flagged user. The NOT IN clause skips
                // users already in the group, so a rerun adds no duplicates. One GUID is generated
                // per statement, so all rows inserted by one statement share the same
                // UniqueStoreID.
                _webProject.DataQuerier.ExecuteNonQuery(String.Format(
                    @"INSERT INTO [UserMembership] 
						([UserID], [UserGroupID], [UniqueStoreID])

						SELECT [User].[ID], {0}, '{1}' 
						FROM [User] 
						WHERE [User].[Administrator]=$(true) AND [User].[ID] NOT IN
						(SELECT [UserMembership].[UserID] FROM [UserMembership] WHERE [UserMembership].[UserGroupID]={0})", adminId, Guid.NewGuid()));
            }
            if (_webProject.DataQuerier.ContainsTableColumn("[User]", "[Webmaster]"))
            {
                _webProject.DataQuerier.ExecuteNonQuery(String.Format(
                    @"INSERT INTO [UserMembership] 
							([UserID], [UserGroupID], [UniqueStoreID])

							SELECT [User].[ID], {0}, '{1}' 
							FROM [User] 
							WHERE [User].[Webmaster]=$(true) AND [User].[ID] NOT IN
							(SELECT [UserMembership].[UserID] FROM [UserMembership] WHERE [UserMembership].[UserGroupID]={0})", webmasterId, Guid.NewGuid()));
            }
            if (_webProject.DataQuerier.ContainsTableColumn("[User]", "[Editor]"))
            {
                _webProject.DataQuerier.ExecuteNonQuery(String.Format(
                    @"INSERT INTO [UserMembership] 
						([UserID], [UserGroupID], [UniqueStoreID])

						SELECT [User].[ID], {0}, '{1}' 
						FROM [User] 
						WHERE [User].[Editor]=$(true) AND [User].[ID] NOT IN
						(SELECT [UserMembership].[UserID] FROM [UserMembership] WHERE [UserMembership].[UserGroupID]={0})", editorId, Guid.NewGuid()));
            }

			if (!_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[UserGroupID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Permission] ADD [UserGroupID] INTEGER");
			}
			// As with User, the old primary-key index is dropped before a counter ID takes over as
			// the key.
			if (!_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[ID]"))
			{
				_webProject.DataQuerier.DropIndex(
					@"[Permission]", "[PrimaryKey]");
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Permission] ADD [ID] COUNTER CONSTRAINT PrimaryKey PRIMARY KEY");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_Read]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Permission] ADD [P_Read] BIT");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_Audience]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Permission] ADD [P_Audience] BIT");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_Release]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Permission] ADD [P_Release] BIT");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_EditPage]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Permission] ADD [P_EditPage] BIT");
			}

			// Old permission columns are copied into their P_ counterparts and then dropped.
			if (_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[EditPage]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"UPDATE [Permission] SET [P_EditPage]=[EditPage]");
				_webProject.DataQuerier.DropTableColumn(
					@"[Permission]", "[EditPage]");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_EditPageItem]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Permission] ADD [P_EditPageItem] BIT");
			}
			if (_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[EditPageItem]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"UPDATE [Permission] SET [P_EditPageItem]=[EditPageItem]");
				_webProject.DataQuerier.DropTableColumn(
					@"[Permission]", "[EditPageItem]");
			}


			// Each permission row's user name is resolved to a group through User.SamName and
			// UserMembership. Single quotes in the name are doubled before being placed in the SQL
			// literal.
			if (_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[UserName]"))
			{
				using (IAdoNetUpdater aup = _webProject.DataQuerier.CreateUpdater())
				{
					aup.Open(
						@"SELECT *
					FROM [Permission]");
					if (aup.HasRow)
					{
						foreach (DataRow rowPermission in aup.Rows)
						{
							string userName;
							DBHelper.ReadField(out userName, rowPermission["UserName"]);
							string escapedUserName = userName == null ? null : userName.Replace("'", "''");

							int userGroupID = Convert.ToInt32(_webProject.DataQuerier.ExecuteValue(
								String.Format(
									@"SELECT [UserGroup].[ID] 
									FROM [UserGroup] 
									WHERE [UserGroup].[ID] IN
									(
										SELECT [UserMembership].[UserGroupID]
										FROM [UserMembership]
										WHERE [UserMembership].[UserID] IN
										(
											SELECT [User].[ID]
											FROM [User]
											WHERE [User].[SamName]='{0}'
										)
									)", escapedUserName)));

							rowPermission["UserGroupID"] = userGroupID;
						}
						aup.Update(IdentityControl.DontGetIdentity);
					}
				}
				_webProject.DataQuerier.DropTableColumn(
					@"[Permission]", "[UserName]");
			}
			_webProject.DataQuerier.DropTableColumn(
				@"[User]", "[Administrator]");
			_webProject.DataQuerier.DropTableColumn(
				@"[User]", "[Webmaster]");
			_webProject.DataQuerier.DropTableColumn(
				@"[User]", "[Editor]");
			_webProject.DataQuerier.DropTableColumn(
				@"[User]", "[EditorInChief]");

			// The foreign keys are added last, after UserGroupID has been filled for every
			// permission row.
			if (!_webProject.DataQuerier.ContainsConstraint(
				@"[UserMemberShip]", "[UserGroupUserMembership]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [UserMemberShip] 
						ADD CONSTRAINT [UserGroupUserMembership] 
						FOREIGN KEY ([UserGroupID]) 
						REFERENCES [UserGroup] ([ID]) ");
			}
			if (!_webProject.DataQuerier.ContainsConstraint("[Permission]", "[PermissionUserGroup]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Permission] 
						ADD CONSTRAINT [PermissionUserGroup] 
						FOREIGN KEY ([UserGroupID]) 
						REFERENCES [UserGroup] ([ID]) ");
			}
		}


		/// <summary>
		/// Drops Page.WorkflowState, then adds the workflow and category columns of step 85.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion56()
		{
            _webProject.DataQuerier.DropTableColumn("[Page]", "[WorkflowState]");
		    performUpdateToVersion85();
		}


		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion57()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[PublishFileOperationJob]", "[ProjectFolderID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PublishFileOperationJob] 
					ADD [ProjectFolderID] INTEGER");
			}
		}

		/// <summary>
		/// If Settings has no ID column, its old primary-key index is replaced by a counter ID
		/// primary key.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion58()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[Settings]", "[ID]"))
			{
				_webProject.DataQuerier.DropIndex(
					"[Settings]", "[PrimaryKey]");
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Settings] ADD [ID] COUNTER CONSTRAINT PrimaryKey PRIMARY KEY");
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion59()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[OutputFileName]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
					ADD [OutputFileName] $(text)(255)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[ConvertToPdf]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
					ADD [ConvertToPdf] BIT");
			}
		}


		/// <summary>
		/// Adds page maintenance columns. It also creates PageIndexKeyword with a composite primary
		/// index over keyword and page.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion60()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[Page]", "[ExpirationDate]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Page] 
					ADD [ExpirationDate] DATETIME");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Page]", "[ResponsibleUserSamName]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Page] 
					ADD [ResponsibleUserSamName] $(text)(100)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Page]", "[ResponsibleUserSamName2]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Page] 
					ADD [ResponsibleUserSamName2] $(text)(100)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Page]", "[Remarks]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Page] 
					ADD [Remarks] $(memo)");
			}
			if (!_webProject.DataQuerier.ContainsTable("[PageIndexKeyword]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"CREATE TABLE [PageIndexKeyword] 
					(
						[IndexKeyword] $(text)(255), 
						[PageID] INTEGER
					)");
				_webProject.DataQuerier.ExecuteNonQuery(
					@"CREATE INDEX [PrimaryKey] 
					ON [PageIndexKeyword]  ([IndexKeyword], [PageID]) 
					WITH PRIMARY");
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion61()
		{
			if (!_webProject.DataQuerier.ContainsTable("[ChangeLog]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"CREATE TABLE [ChangeLog] 
					(
						[ID] COUNTER CONSTRAINT PrimaryKey PRIMARY KEY, 
						[DateOfOperation] DATETIME,
						[UserSamName] $(text)(100),
						[OperationType] $(text)(50),
						[TableID] INTEGER,
						[TableName] $(text)(200)
					)");
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion62()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[RenderFileOperationJob]", "[ConvertToPdf]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [RenderFileOperationJob] 
					ADD [ConvertToPdf] BIT");
			}
		}

		/// <summary>
		/// Adds ImportSourceGuid to User and UserGroup; the V09 before-pass calls this step too.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion63()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[User]", "[ImportSourceGuid]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [User] 
					ADD [ImportSourceGuid] $(text)(255)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[UserGroup]", "[ImportSourceGuid]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [UserGroup] 
					ADD [ImportSourceGuid] $(text)(255)");
			}
		}

		/// <summary>
		/// Runs several column bundles and the file-category steps 80 and 91, then stores every
		/// file and image asset again after those changes.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion64()
		{
			performUpdateToVersion59();
            PerformUpdateToVersion51B();

			performUpdateToVersion80();            
            
			performUpdateToVersion91();

			IEnumerable<WebFileAsset> fileAssets = _webProject.AssetManager.GetAllFileAssets();
			foreach (WebFileAsset fileAsset in fileAssets)
			{
				fileAsset.Store();
			}

			IEnumerable<WebImageAsset> imageAssets = _webProject.AssetManager.GetAllImageAssets();
			foreach (WebImageAsset imageAsset in imageAssets)
			{
				imageAsset.Store();
			}
		}

		/// <summary>
		/// Creates the workflow history and stack tables if they are missing; step 143 drops both
		/// tables later.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion65()
		{
			if (!_webProject.DataQuerier.ContainsTable("[WorkflowHistoryItem]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"CREATE TABLE [WorkflowHistoryItem] 
					(
						[ID] COUNTER CONSTRAINT PrimaryKey PRIMARY KEY, 
						[Date] DATETIME,
						[Comment] $(memo),
						[UserSamNameComesFrom] $(text)(100),
						[UserSamNameGoesTo] $(text)(100),
						[UserGroupIDComesFrom] INTEGER,
						[UserGroupIDGoesTo] INTEGER,
						[StateComesFrom] $(text)(100),
						[StateGoesTo] $(text)(100),
						[TableID] INTEGER,
						[TableName] $(text)(200)
					)");
			}
			if (!_webProject.DataQuerier.ContainsTable("[WorkflowStackItem]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"CREATE TABLE [WorkflowStackItem] 
					(
						[ID] COUNTER CONSTRAINT PrimaryKey PRIMARY KEY, 
						[WorkflowHistoryItemID] INTEGER,
						[Position] INTEGER
					)");
			}
		}

		/// <summary>
		/// Runs 51B and 53A; 53A already includes 66A, so the last call finds every column present.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion66()
		{
            PerformUpdateToVersion51B();
			performUpdateToVersion53A();
            PerformUpdateToVersion66A();
		}

		/// <summary>
		/// Adds the workflow pointer columns and DateCreated and Attributes to Asset, adds the
		/// workflow pointers to PageItem, and drops PageItem.CurrentEditor.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void PerformUpdateToVersion66A()
        {
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[TopWorkflowStackItemID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
					ADD [TopWorkflowStackItemID] INTEGER");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[TopWorkflowHistoryItemID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
					ADD [TopWorkflowHistoryItemID] INTEGER");
			}

			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[DateCreated]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
					ADD [DateCreated] DATETIME");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[Attributes]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
					ADD [Attributes] $(memo)");
			}

			if (!_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[TopWorkflowStackItemID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PageItem] 
					ADD [TopWorkflowStackItemID] INTEGER");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[TopWorkflowHistoryItemID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PageItem] 
					ADD [TopWorkflowHistoryItemID] INTEGER");
			}

			_webProject.DataQuerier.DropTableColumn(
				@"[PageItem]", "[CurrentEditor]");
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion67()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[WorkflowHistoryItem]", "[Comment]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [WorkflowHistoryItem] 
					ADD [Comment] $(memo)");
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion68()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_Custom1]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Permission] ADD [P_Custom1] BIT");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_Custom2]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Permission] ADD [P_Custom2] BIT");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_Custom3]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Permission] ADD [P_Custom3] BIT");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_Custom4]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Permission] ADD [P_Custom4] BIT");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_Custom5]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Permission] ADD [P_Custom5] BIT");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_AddSubPages]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Permission] ADD [P_AddSubPages] BIT");
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion69()
		{
			// Drops the table if it exists and recreates it, so its rows are discarded. Step 70
			// does the same again with an added PageID column.
			if (_webProject.DataQuerier.ContainsTable("[DependencyDirtyReason]"))
				_webProject.DataQuerier.ExecuteNonQuery(
					@"DROP TABLE [DependencyDirtyReason]");
			_webProject.DataQuerier.ExecuteNonQuery(
				@"CREATE TABLE [DependencyDirtyReason] 
				(
					[ID] COUNTER CONSTRAINT PrimaryKey PRIMARY KEY, 
					[Reason] $(memo),
					[Date] DATETIME,
					[LoggedInUserName] $(text)(255),
					[WindowsUserName] $(text)(255),
					[WindowsMachineName] $(text)(255),
					[Type] INTEGER,
					[PageName] $(text)(255)
				)");
		}

		/// <summary>
		/// Drops DependencyDirtyReason if it exists and creates it again, now with PageID, so any
		/// existing rows are discarded.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion70()
		{
			if (_webProject.DataQuerier.ContainsTable("[DependencyDirtyReason]"))
				_webProject.DataQuerier.ExecuteNonQuery(
					@"DROP TABLE [DependencyDirtyReason]");
			_webProject.DataQuerier.ExecuteNonQuery(
				@"CREATE TABLE [DependencyDirtyReason] 
				(
					[ID] COUNTER CONSTRAINT PrimaryKey PRIMARY KEY, 
					[PageID] INTEGER,
					[Reason] $(memo),
					[Date] DATETIME,
					[LoggedInUserName] $(text)(255),
					[WindowsUserName] $(text)(255),
					[WindowsMachineName] $(text)(255),
					[Type] INTEGER,
					[PageName] $(text)(255)
				)");
		}

		/// <summary>
		/// Adds User.Name if missing; steps 74, 100, 103 and 110 simply repeat this check.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion71()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[User]", "[Name]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [User] ADD [Name] $(text)(255)");
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion72()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[WorkflowHistoryItem]", "[UserDefinedInfo]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [WorkflowHistoryItem] 
					ADD [UserDefinedInfo] $(text)(255)");
			}

			if (!_webProject.DataQuerier.ContainsTableColumn("[WorkflowStackItem]", "[UserDefinedInfo]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [WorkflowStackItem] 
					ADD [UserDefinedInfo] $(text)(255)");
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion73()
		{
			// Exchange Database style "one-to-many" with "many-to-many"
			performUpdateToVersion48();
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion74()
		{
			performUpdateToVersion71();
		}

		/// <summary>
		/// Rewrites ArticleStyle field definitions that describe a form-asset list. Example:
		/// type="list" subtype="list-formasset" becomes type="form-asset-select" followed by a
		/// space. Replace acts on every occurrence in the whole value, not per field definition.
		/// Rows are written back only if one changed.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion75()
		{
			using (IAdoNetUpdater aup = _webProject.DataQuerier.CreateUpdater())
			{
				aup.Open(
					String.Format(
						@"SELECT  * 
				FROM [ArticleStyle]"));
				bool doSomethingWithControlFile = false;
				foreach (DataRow row in aup.Rows)
				{
					string value;
					DBHelper.ReadField(out value, row["FieldDefs"]);
					if (!String.IsNullOrEmpty(value))
					{
						if (value.Contains("type=\"list\"") && value.Contains("subtype=\"list-formasset\""))
						{
							value = value.Replace("type=\"list\"", "type=\"form-asset-select\"");
							value = value.Replace("subtype=\"list-formasset\"", String.Empty);
							row["FieldDefs"] = DBHelper.WriteField(value);
							doSomethingWithControlFile = true;
						}
					}
				}
				if (doSomethingWithControlFile)
				{
					aup.Update(IdentityControl.DontGetIdentity);
				}
			}
		}

		/// <summary>
		/// Drops the change-tracking columns from PageItem and Asset.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion76()
		{
            _webProject.DataQuerier.DropTableColumn("[PageItem]", "[DateChanged]");
            _webProject.DataQuerier.DropTableColumn("[PageItem]", "[LastEditor]");

			_webProject.DataQuerier.DropTableColumn(
				@"[Asset]", "[DateChanged]");
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion77()
		{
			PerformUpdateToVersion51B();
			performUpdateToVersion53A();
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion78()
		{
			performUpdateToVersion48();
		}

		/// <summary>
		/// Drops and re-adds the four comment columns without a check, so any text they held is
		/// lost. It then runs the 51B and 53A bundles.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion79()
		{
			_webProject.DataQuerier.DropTableColumn(
				@"[AssetVersion]", "[VersionModifiedComment]");
			_webProject.DataQuerier.DropTableColumn(
				@"[AssetVersion]", "[VersionReleasedComment]");
			_webProject.DataQuerier.DropTableColumn(
				@"[PageItemVersion]", "[VersionModifiedComment]");
			_webProject.DataQuerier.DropTableColumn(
				@"[PageItemVersion]", "[VersionReleasedComment]");

			_webProject.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [AssetVersion] 
				ADD [VersionModifiedComment] $(memo)");
			_webProject.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [AssetVersion] 
				ADD [VersionReleasedComment] $(memo)");
			_webProject.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [PageItemVersion] 
				ADD [VersionModifiedComment] $(memo)");
			_webProject.DataQuerier.ExecuteNonQuery(
				@"ALTER TABLE [PageItemVersion] 
				ADD [VersionReleasedComment] $(memo)");

			PerformUpdateToVersion51B();
			performUpdateToVersion53A();
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion80()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[RenderFileOperationJob]", "[VersioningVersion]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [RenderFileOperationJob] 
					ADD [VersioningVersion] INTEGER");
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion81()
		{
			performUpdateToVersion48();
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion82()
		{
			performUpdateToVersion48();
		}

		/// <summary>
		/// Drops legacy Page and PageItem columns with raw ALTER statements, each guarded by a
		/// column check.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion83()
		{
			if (_webProject.DataQuerier.ContainsTableColumn("[Page]", "[DynSettings]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Page] 
					DROP COLUMN [DynSettings]");
			}
			if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[AutoImport]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PageItem] 
					DROP COLUMN [AutoImport]");
			}
			if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[ImportExportValues]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PageItem] 
					DROP COLUMN [ImportExportValues]");
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion84()
		{
			PerformUpdateToVersion51B();
			performUpdateToVersion53A();
		}

		/// <summary>
		/// Adds workflow columns to Page and AssetCategory. It calls step 105 (DynamicSettings)
		/// between them, then adds ParentID and WorkflowDisabled.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion85()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[Page]", "[WorkflowInstanceUniqueID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Page] 
					ADD [WorkflowInstanceUniqueID] $(text)(100)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Page]", "[WorkflowDisabled]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Page] 
					ADD [WorkflowDisabled] BIT");
			}

			if (!_webProject.DataQuerier.ContainsTableColumn("[AssetCategory]", "[WorkflowInstanceUniqueID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [AssetCategory] 
					ADD [WorkflowInstanceUniqueID] $(text)(100)");
			}
		    performUpdateToVersion105();
            if (!_webProject.DataQuerier.ContainsTableColumn("[AssetCategory]", "[ParentID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [AssetCategory] 
					ADD [ParentID] INTEGER");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[AssetCategory]", "[WorkflowDisabled]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [AssetCategory] 
					ADD [WorkflowDisabled] BIT");
			}
		}

		/// <summary>
		/// Delegates to the V09 helper for the media files folder, passing null and true as its
		/// other arguments.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion86()
		{
            new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath).doPerformUpdateToVersion86(_webProject.SettingsGeneral.MediaFilesFolder, null, true);
		}

		/// <summary>
		/// Assigns each file asset a category from its legacy SourceFolderRelative value, then
		/// drops that column. Steps 86 and 77 run before it, and 77 runs again afterwards.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion87()
		{
			performUpdateToVersion86();
			performUpdateToVersion77();

			if (_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[SourceFolderRelative]"))
			{
                IEnumerable<WebFileAsset> files = _webProject.AssetManager.GetAllFileAssets();
                foreach (WebFileAsset file in files)
                {
                    string sourceFolderRelative = ConvertHelper.ToString(_webProject.DataQuerier.ExecuteValue(String.Format(
                        @"SELECT [SourceFolderRelative]
							FROM [Asset]
							WHERE [ID]={0}", file.ID), 
                            new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("Asset")));
                    WebAssetCategory category = null;
                    if (String.IsNullOrEmpty(sourceFolderRelative))
                    {
                        // An empty folder value maps to the first root file category. Otherwise
                        // the category is looked up by the folder value, and a file whose lookup
                        // returns null keeps its category.
                        category = _webProject.AssetManager.GetRootAssetCategories(AssetType.File)[0];
                    }
                    else
                    {
                        category = _webProject.AssetManager.GetFileAssetCategoryBySourceFolderRelative(sourceFolderRelative.ToString());
                    }
                    if (category != null)
                    {
                        file.Category = category;
                        file.Store();
                    }
                }
			    _webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
						DROP COLUMN [SourceFolderRelative]");
			}
		    performUpdateToVersion77();
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion88()
		{
			performUpdateToVersion77();
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion89()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[WorkflowHistoryItem]", "[WorkflowClassID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [WorkflowHistoryItem] 
					ADD [WorkflowClassID] $(text)(100)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[WorkflowHistoryItem]", "[WorkflowInstanceID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [WorkflowHistoryItem] 
					ADD [WorkflowInstanceID] $(text)(100)");
			}
		}

		/// <summary>
		/// Clears the custom page permissions workflow setting, flushes and persists it.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion90()
		{
			_webProject.SettingsDynamic["WorkflowDefinitionCustomPagePermissions"] = null;
			_webProject.SettingsDynamic.Flush();
			_webProject.SettingsDynamic.Persist();
		}

		/// <summary>
		/// After step 87, any file asset still without a category is moved to the first root file
		/// category through the import controller's file operation and stored.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion91()
		{
			performUpdateToVersion87();
            IEnumerable<WebFileAsset> files = _webProject.AssetManager.GetAllFileAssets();
            WebAssetCategoryCollection fileRootCategories = _webProject.AssetManager.GetRootAssetCategories(AssetType.File);
            foreach (WebFileAsset file in files)
            {
                if (file.Category == null)
                {
                    WebFileAssetImportController.PerformFileOperation_MoveFromCurrentFolderToOtherFolder(file, fileRootCategories[0]);
                    file.Store();
                }
            }
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion92()
		{
			if (_webProject.DataQuerier.ContainsTable("[WorkflowHistoryItem]"))
			{
				if (!_webProject.DataQuerier.ContainsTableColumn("[WorkflowHistoryItem]", "[UserGroupIDComesFrom]"))
				{
					_webProject.DataQuerier.ExecuteNonQuery(
						@"ALTER TABLE [WorkflowHistoryItem] 
						ADD [UserGroupIDComesFrom] INTEGER");
				}
				if (!_webProject.DataQuerier.ContainsTableColumn("[WorkflowHistoryItem]", "[UserGroupIDGoesTo]"))
				{
					_webProject.DataQuerier.ExecuteNonQuery(
						@"ALTER TABLE [WorkflowHistoryItem] 
						ADD [UserGroupIDGoesTo] INTEGER");
				}
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion93()
		{
			PerformUpdateToVersion66A();
            PerformUpdateToVersion51B();
			performUpdateToVersion53A();
		}

		/// <summary>
		/// Adds Description, ADID and CategoryName to User and UserGroup, each table only if it
		/// exists. Step 55 calls this step.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion94()
		{
			if (_webProject.DataQuerier.ContainsTable("[User]"))
			{
                if (!_webProject.DataQuerier.ContainsTableColumn("[User]", "[Description]"))
                {
                    _webProject.DataQuerier.ExecuteNonQuery(
                        @"ALTER TABLE [User] 
						ADD [Description] $(memo)");
                }
                if (!_webProject.DataQuerier.ContainsTableColumn("[User]", "[ADID]"))
                {
                    _webProject.DataQuerier.ExecuteNonQuery(
                        @"ALTER TABLE [User] 
						ADD [ADID] $(text)(255)");
                }
                if (!_webProject.DataQuerier.ContainsTableColumn("[User]", "[CategoryName]"))
                {
                    _webProject.DataQuerier.ExecuteNonQuery(
                        @"ALTER TABLE [User] 
						ADD [CategoryName] $(text)(255)");
                }
			}
			if (_webProject.DataQuerier.ContainsTable("[UserGroup]"))
			{
                if (!_webProject.DataQuerier.ContainsTableColumn("[UserGroup]", "[Description]"))
                {
                    _webProject.DataQuerier.ExecuteNonQuery(
                        @"ALTER TABLE [UserGroup] 
						ADD [Description] $(memo)");
                }
                if (!_webProject.DataQuerier.ContainsTableColumn("[UserGroup]", "[ADID]"))
                {
                    _webProject.DataQuerier.ExecuteNonQuery(
                        @"ALTER TABLE [UserGroup] 
						ADD [ADID] $(text)(255)");
                }
                if (!_webProject.DataQuerier.ContainsTableColumn("[UserGroup]", "[CategoryName]"))
                {
                    _webProject.DataQuerier.ExecuteNonQuery(
                        @"ALTER TABLE [UserGroup] 
						ADD [CategoryName] $(text)(255)");
                }
			}
		}

		/// <summary>
		/// For non-widget projects, adds the default folder assets and ensures the calendar
		/// attribute in the widgets category.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion95()
		{
		    if (!_webProject.IsWidgetWebProject)
		    {
		        FromV09.WebProjectUpgradeHelper.CheckAddDefaultFolderAssets(_webProject);
		        FromV09.WebProjectUpgradeHelper upgradeHelper = new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath);
		        upgradeHelper.checkCreateGlobalAttribute("so_calendar", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueSOCalendar, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
		    }
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion96()
		{ 
			performUpdateToVersion48();
		}

		/// <summary>
		/// Adds Page.ParentPageIDs. For non-widget projects, it then has every project folder
		/// recalculate with both flags true and all store information.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion97()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[Page]", "[ParentPageIDs]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Page] ADD [ParentPageIDs] $(text)(255)");
			}
		    if (!_webProject.IsWidgetWebProject)
		    {
		        WebProjectFolderCollection allFolders = _webProject.PageManager.GetAllProjectFolders(PageActiveMode.All, PageVisibleMode.All);
		        if (allFolders != null)
		        {
		            foreach (WebProjectFolder folder in allFolders)
		            {
		                folder.RecalculateFolders(true, true, StoreInformation.All);
		            }
		        }
		    }
		}

		/// <summary>
		/// Ensures a list of project-wide attributes, each with a default value and a category:
		/// widgets, image gallery, form, standard and search. Some defaults are empty strings or
		/// fixed texts; the others come from resources.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion98()
		{
		    FromV09.WebProjectUpgradeHelper upgradeHelper = new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath);
            upgradeHelper.checkCreateGlobalAttribute("so_calendar", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueImportantSchedulesAndEvents, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            upgradeHelper.checkCreateGlobalAttribute("so_calendar_language", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueEN, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            upgradeHelper.checkCreateGlobalAttribute("so_countdown_days", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueDays, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            upgradeHelper.checkCreateGlobalAttribute("so_countdown_hours", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueHours, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            upgradeHelper.checkCreateGlobalAttribute("so_countdown_minutes", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueMinutes, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            upgradeHelper.checkCreateGlobalAttribute("so_countdown_seconds", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueSeconds, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            upgradeHelper.checkCreateGlobalAttribute("so_counter_visits", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueVisitors, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            upgradeHelper.checkCreateGlobalAttribute("so_date_language", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueEN, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            upgradeHelper.checkCreateGlobalAttribute("so_date_time", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueOClock, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            upgradeHelper.checkCreateGlobalAttribute("so_login_alert", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValuePleaseEnterTheCorrectPassword, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            upgradeHelper.checkCreateGlobalAttribute("so_login_button", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueIn, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            upgradeHelper.checkCreateGlobalAttribute("so_login_password", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValuePassword, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            upgradeHelper.checkCreateGlobalAttribute("so_poll_results", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueResults, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            upgradeHelper.checkCreateGlobalAttribute("so_poll_submit", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueSendResults, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            upgradeHelper.checkCreateGlobalAttribute("so_poll_votes", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueVotes, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            upgradeHelper.checkCreateGlobalAttribute("so_uplink", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueGoToTop, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            upgradeHelper.checkCreateGlobalAttribute("so_webarticleoverview_more", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueMore, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            upgradeHelper.checkCreateGlobalAttribute("so_weblog", String.Empty, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);

            upgradeHelper.checkCreateGlobalAttribute("picgallery_language", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueEN, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameImageGallery);
            upgradeHelper.checkCreateGlobalAttribute("picgallery_back", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueImportantBack, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameImageGallery);
            upgradeHelper.checkCreateGlobalAttribute("picgallery_forward", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueImportantNext, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameImageGallery);
            upgradeHelper.checkCreateGlobalAttribute("picgallery_overview", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueImportantOverview, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameImageGallery);
            upgradeHelper.checkCreateGlobalAttribute("picgallery_start", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueImportantStart, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameImageGallery);
            upgradeHelper.checkCreateGlobalAttribute("picgallery_stop", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueImportantStop, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameImageGallery);

            upgradeHelper.checkCreateGlobalAttribute("form_script_button_send_title", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueImportantSend, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameForm);
            upgradeHelper.checkCreateGlobalAttribute("form_script_msg_required", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueImportantPleaseFillThisField, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameForm);

            upgradeHelper.checkCreateGlobalAttribute("additional_meta", String.Empty, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            upgradeHelper.checkCreateGlobalAttribute("copyright_notice", String.Empty, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            upgradeHelper.checkCreateGlobalAttribute("extern_edit_charset", "UTF-8", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            upgradeHelper.checkCreateGlobalAttribute("google_analytics", String.Empty, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            upgradeHelper.checkCreateGlobalAttribute("last_update", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueLastModifiedPagelastchange, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            upgradeHelper.checkCreateGlobalAttribute("meta_description", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueForSearchEngines, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            upgradeHelper.checkCreateGlobalAttribute("meta_keywords", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueKeywordsForSearchEngines, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            upgradeHelper.checkCreateGlobalAttribute("print_version", String.Empty, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            upgradeHelper.checkCreateGlobalAttribute("web_name", String.Empty, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);

            upgradeHelper.checkCreateGlobalAttribute("search_location_link", String.Empty, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameSearch);
            upgradeHelper.checkCreateGlobalAttribute("search_script_button_search_title", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueButtonSearchTitle, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameSearch);
            upgradeHelper.checkCreateGlobalAttribute("search_script_label_keyword", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueSearchTerm, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameSearch);
            upgradeHelper.checkCreateGlobalAttribute("search_script_msg_required", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValuePleaseEnterASearchTerm, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameSearch);
            upgradeHelper.checkCreateGlobalAttribute("search_script_result_label_hits", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueSearchResults, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameSearch);
            upgradeHelper.checkCreateGlobalAttribute("search_script_result_txt_for", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueSearchResultFor, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameSearch);
            upgradeHelper.checkCreateGlobalAttribute("search_script_result_txt_nohits", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueNoPagesWereFound, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameSearch);
		}

		/// <summary>
		/// Applies five resource-defined regex replacements, in order, to every
		/// PageItem.ItemTemplate. Changed rows are written back in one batch.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion99()
		{
			using (IAdoNetUpdater aup = _webProject.DataQuerier.CreateUpdater())
			{
				aup.Open("SELECT * FROM [PageItem]");
				bool doSomethingWithControlFile = false;
				foreach (DataRow rowPageItem in aup.Rows)
				{
					string scriptValue;
					DBHelper.ReadField(out scriptValue, rowPageItem["ItemTemplate"]);
					string value = scriptValue;
					value = FromV09.WebProjectUpgradeHelper.regexReplace(value, WebUpgradingResources.Str_Update99Old01, WebUpgradingResources.Str_Update99New01);
					value = FromV09.WebProjectUpgradeHelper.regexReplace(value, WebUpgradingResources.Str_Update99Old02, WebUpgradingResources.Str_Update99New02);
					value = FromV09.WebProjectUpgradeHelper.regexReplace(value, WebUpgradingResources.Str_Update99Old03, WebUpgradingResources.Str_Update99New03);
					value = FromV09.WebProjectUpgradeHelper.regexReplace(value, WebUpgradingResources.Str_Update99Old04, WebUpgradingResources.Str_Update99New04);
					value = FromV09.WebProjectUpgradeHelper.regexReplace(value, WebUpgradingResources.Str_Update99Old05, WebUpgradingResources.Str_Update99New05);
					if (value != scriptValue)
					{
						rowPageItem["ItemTemplate"] = DBHelper.WriteField(value);
						doSomethingWithControlFile = true;
					}
				}
				if (doSomethingWithControlFile)
				{
					aup.Update(IdentityControl.DontGetIdentity);
				}
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion100()
		{
			performUpdateToVersion71();
		}

		/// <summary>
		/// No schema change. doUpgradeDatabase still records version 101 after invoking it, and the
		/// null result switches on the after-pass.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion101()
		{
		}

		/// <summary>
		/// Widens PageItem.ObjectID to 255 characters when its reported MaxLength is smaller. The
		/// sequence is: add a temporary column, copy into it, drop the original, re-add it at the
		/// new size, copy back, and drop the temporary column.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion102()
		{
			DataColumnCollection dcc = _webProject.DataQuerier.GetTableSchema("PageItem");
			if (dcc != null)
			{
				if (dcc.Contains("ObjectID"))
				{
					DataColumn column = dcc["ObjectID"];
					if (column.MaxLength < 255)
					{
						_webProject.DataQuerier.ExecuteNonQuery(
							@"ALTER TABLE [PageItem] 
						ADD [ObjectID_Temp] $(text)(255)");
						_webProject.DataQuerier.ExecuteNonQuery(
							@"UPDATE [PageItem] 
						SET [ObjectID_Temp]=[ObjectID]");
						_webProject.DataQuerier.ExecuteNonQuery(
							@"ALTER TABLE [PageItem] 
						DROP COLUMN [ObjectID] ");
						_webProject.DataQuerier.ExecuteNonQuery(
							@"ALTER TABLE [PageItem] 
						ADD [ObjectID] $(text)(255)");
						_webProject.DataQuerier.ExecuteNonQuery(
							@"UPDATE [PageItem] 
						SET [ObjectID]=[ObjectID_Temp]");
						_webProject.DataQuerier.ExecuteNonQuery(
							@"ALTER TABLE [PageItem] 
						DROP COLUMN [ObjectID_Temp] ");
					}
				}
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion103()
		{
			performUpdateToVersion71();
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion104()
		{
			performUpdateToVersion85();
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion105()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[AssetCategory]", "[DynamicSettings]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [AssetCategory] 
						ADD [DynamicSettings] $(memo)");
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion106()
		{
			PerformUpdateToVersion51B();
		}

		/// <summary>
		/// Adds Asset.UICategoryName; steps 50 and 51B call it as well.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion107()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[UICategoryName]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] 
						ADD [UICategoryName] $(text)(255)");
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion108()
		{
            PerformUpdateToVersion51B();
		}

		/// <summary>
		/// Creates the workflow context-menu attribute with the lower-case text "false" as its
		/// default.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion109()
		{
			new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath).checkCreateGlobalAttribute("enable_workflow_context_menu_items", false.ToString().ToLowerInvariant(), WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryEnableWorkflowContextMenuItems);
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion110()
		{
			performUpdateToVersion71();
		}

		/// <summary>
		/// When Asset.UniqueID is missing, it adds the column, gives every asset row a new GUID,
		/// saves them, and runs 51B. Through 51A, 51B calls this method again, and that call finds
		/// the column and returns.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion111()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[UniqueID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Asset] ADD [UniqueID] $(text)(45)");
				using (IAdoNetUpdater aup = _webProject.DataQuerier.CreateUpdater())
				{
					aup.Open("SELECT *\r\nFROM [Asset]");
					foreach (DataRow rowAsset in aup.Rows)
					{
						rowAsset["UniqueID"] = DBHelper.WriteField(Guid.NewGuid());
					}
					aup.Update();
				}
                PerformUpdateToVersion51B();
			}
		}

		/// <summary>
		/// Adds Caching.Version; the V09 before-pass calls this step first.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion112()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[Caching]", "[Version]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Caching] ADD [Version] INTEGER");
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion113()
		{
			performUpdateToVersion97();
		}

		/// <summary>
		/// Repeats the attribute list of step 98, then ensures the noscript, breadcrumb, slogan,
		/// extra-menu and search-field attributes.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion114()
		{
			performUpdateToVersion98();

             FromV09.WebProjectUpgradeHelper upgradeHelper = new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath);
            upgradeHelper.checkCreateGlobalAttribute("noscript_text", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueNoScriptText, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            upgradeHelper.checkCreateGlobalAttribute("noscript_name", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueNoScriptName, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            upgradeHelper.checkCreateGlobalAttribute("show_web_name", "true", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            upgradeHelper.checkCreateGlobalAttribute("htmleditor_addexternalcssfile", "false", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            upgradeHelper.checkCreateGlobalAttribute("show_breadcrumb", "true", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            upgradeHelper.checkCreateGlobalAttribute("breadcrumb", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueBreadcrumb, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            upgradeHelper.checkCreateGlobalAttribute("show_web_name_slogan", "true", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            upgradeHelper.checkCreateGlobalAttribute("web_name_slogan", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueWebNameSlogan, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);

            upgradeHelper.checkCreateGlobalAttribute("extramenu_1", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueExtraMenu1, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryExtraMenu);
            upgradeHelper.checkCreateGlobalAttribute("extramenu_url_1", String.Empty, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryExtraMenu);
            upgradeHelper.checkCreateGlobalAttribute("extramenu_2", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueExtraMenu2, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryExtraMenu);
            upgradeHelper.checkCreateGlobalAttribute("extramenu_url_2", String.Empty, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryExtraMenu);
            upgradeHelper.checkCreateGlobalAttribute("extramenu_3", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueExtraMenu3, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryExtraMenu);
            upgradeHelper.checkCreateGlobalAttribute("extramenu_url_3", String.Empty, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryExtraMenu);

            upgradeHelper.checkCreateGlobalAttribute("search_field_visible", "true", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameSearch);
            upgradeHelper.checkCreateGlobalAttribute("search_field_value", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueSearchFieldValue, WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameSearch);
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion115()
		{
			performUpdateToVersion68();
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion116()
		{
			if (_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[EditPageItems]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Permission] 
					DROP COLUMN [EditPageItems]");
			}
		}

		/// <summary>
		/// Grants the add-subpages right to every permission row that already allows editing pages.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion117()
		{
			_webProject.DataQuerier.ExecuteNonQuery(
				@"UPDATE [Permission] 
				SET [P_AddSubPages] = $(true)
				WHERE [P_EditPage] = $(true)");
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion118()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[User]", "[ImportConfigurationUniqueID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [User] 
					ADD [ImportConfigurationUniqueID] $(text)(50)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[UserGroup]", "[ImportConfigurationUniqueID]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [UserGroup] 
					ADD [ImportConfigurationUniqueID] $(text)(50)");
			}
		}

		/// <summary>
		/// Adds PageItemVersion.RssFlag and only then calls 53A. 53A calls this step again, which
		/// now finds the column and stops the recursion.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion119()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[PageItemVersion]", "[RssFlag]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [PageItemVersion] 
					ADD [RssFlag] BIT");
                performUpdateToVersion53A();
			}
		}

		/// <summary>
		/// When PageItem still has RssFlag, it drops it and runs step 119. Step 143 adds the column
		/// back to PageItem later.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion120()
		{
			if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[RssFlag]"))
			{
                _webProject.DataQuerier.DropTableColumn("[PageItem]", "[RssFlag]");
                performUpdateToVersion119();
			}
		}

		/// <summary>
		/// Adds the RSS and inline-editing flags to ArticleStyle and DatabaseStyle. The V11
		/// after-pass and steps 159, 182 and 185 call it again.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion121()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[ArticleStyle]", "[IncludePageItemInRssFeed]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [ArticleStyle] 
					ADD [IncludePageItemInRssFeed] BIT");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[ArticleStyle]", "[IsExplicitInlineEditingStyle]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [ArticleStyle] 
					ADD [IsExplicitInlineEditingStyle] BIT");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[DatabaseStyle]", "[IncludePageItemInRssFeed]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [DatabaseStyle] 
					ADD [IncludePageItemInRssFeed] BIT");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[DatabaseStyle]", "[IsExplicitInlineEditingStyle]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [DatabaseStyle] 
					ADD [IsExplicitInlineEditingStyle] BIT");
			}
		}

		/// <summary>
		/// Creates this PageItem index only when it does not exist; step 143 later drops and
		/// recreates it with fewer columns.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion122()
		{
			if (!_webProject.DataQuerier.ContainsIndex("[PageItem]", "[_dta_index_PageItem_83_1797581442__K21_1_2]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"CREATE INDEX [_dta_index_PageItem_83_1797581442__K21_1_2] 
					ON [PageItem] 
					(
						[VersionCurrentID] ASC,
						[ID], 
						[PageID]
					) ");
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion123()
		{
			if (!_webProject.DataQuerier.ContainsIndex("[Asset]", "[_dta_index_Asset_3834583409584309673046783409]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"CREATE INDEX [_dta_index_Asset_3834583409584309673046783409] 
					ON [Asset] 
					(
						[Type]
					) ");
			}
			if (!_webProject.DataQuerier.ContainsIndex("[Asset]", "[_dta_index_Asset_0938423894732984732985732]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"CREATE INDEX [_dta_index_Asset_0938423894732984732985732] 
					ON [Asset] 
					(
						[ObjectID],
						[Type]
					) ");
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion124()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[ArticleStyle]", "[DefaultItemTemplateName]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [ArticleStyle] 
					ADD [DefaultItemTemplateName] $(text)(255)");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[DatabaseStyle]", "[DefaultItemTemplateName]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [DatabaseStyle] 
					ADD [DefaultItemTemplateName] $(text)(255)");
			}
		}

		/// <summary>
		/// Delegates adding the RSS template code to the V09 helper.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion125()
		{
		    new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath).CheckAddRssTemplateCode();
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion126()
		{
		}

		private void performOneTimeUpdateBeforeV10()
		{
            if (!_webProject.IsWidgetWebProject && initialDatabaseVersion <= LatestVersion9DBVersion)
            {
                performUpdateToVersion150();

                var u = new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath);
                u.CheckMoveGobalOwnLayoutToLocalLayoutsFolder();
            }
		}

		/// <summary>
		/// For non-widget projects, lets the V10 helper turn off user management.
		/// </summary>
		private void performOneTimeUpdateAfterV10()
		{
            if (!_webProject.IsWidgetWebProject)
		    {
                var u = new FromV10.WebProjectUpgradeHelper(_webProject);
                u.CheckReallyTurnOffUserManagement();
		    }
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion127()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[Caching]", "[OutputFlavor]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Caching] 
					ADD [OutputFlavor] INTEGER");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Caching]", "[RenderFileOperationJob]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Caching] 
					ADD [RenderFileOperationJob] INTEGER");
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion128()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[Page]", "[PreviewBuildState]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Page] 
					ADD [PreviewBuildState] INTEGER");
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion129()
		{
			performUpdateToVersion128();
		}

		/// <summary>
		/// Creates the calculated page view through the V11 helper.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion130()
		{
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).createViewCalculatedPageView();
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion131()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[RenderFileOperationJob]", "[OutputFlavor]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [RenderFileOperationJob] 
					ADD [OutputFlavor] INTEGER");
			}
			if (!_webProject.DataQuerier.ContainsTableColumn("[Caching]", "[OutputFlavor]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Caching] 
					ADD [OutputFlavor] INTEGER");
			}
		}

		/// <summary>
		/// Empty step; steps 133 and 134 call it, so versions 132 to 134 change nothing but still
		/// advance the version.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion132()
		{
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion133()
		{
			performUpdateToVersion132();
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion134()
		{
			performUpdateToVersion132();
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion135()
		{
			if (!_webProject.DataQuerier.ContainsIndex("[PageItem]", "[_index478593745894375897]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"CREATE INDEX [_index478593745894375897] 
					ON [PageItem] 
					(
						[PageID] ASC,
						[Area], 
						[DontCache],
						[Active],
						[WorkflowState]
					) ");
			}
		}

		/// <summary>
		/// Runs the large step 143, then rewrites the action URL of every form asset whose URL is
		/// empty or contains the marker substring tested here, and stores it.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion136()
		{
			performUpdateToVersion143();

			WebFormAssetCollection formAssets = _webProject.AssetManager.GetAllFormAssets();
			foreach (WebFormAsset formAsset in formAssets)
			{
				if (String.IsNullOrEmpty(formAsset.ActionUrl) || formAsset.ActionUrl.Contains("sendmail.example"))
				{
					formAsset.ActionUrl = "http://www.sendmail.example/modules/10.0/Backend/SendEMails/UTF-8/Index.aspx";
					formAsset.Store();
				}
			}
		}

		/// <summary>
		/// Reruns the V10 script-syntax replacement; steps 140 and 141 do the same.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion137()
		{
            new FromV10.WebProjectUpgradeHelper(_webProject).ReplaceScriptSyntax();
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion138()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[Attribute]", "[UIName]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Attribute] 
					ADD [UIName] $(text)(255)");
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion139()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[AssetCategory]", "[UIName]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [AssetCategory] 
					ADD [UIName] $(text)(255)");
			}
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion140()
		{
            new FromV10.WebProjectUpgradeHelper(_webProject).ReplaceScriptSyntax();
		}

		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion141()
		{
            new FromV10.WebProjectUpgradeHelper(_webProject).ReplaceScriptSyntax();
		}

		/// <summary>
		/// Runs step 143 and copies meta attributes, then sets the flag that lets step 167 adjust
		/// form script URLs later in the same run.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion142()
		{
			performUpdateToVersion143();
            new FromV10.WebProjectUpgradeHelper(_webProject).CopyMetaAttributes(_upgradeInfoSink);
            _mustAdjustFormMultilineHeight = true;
		}

        /// <summary>
        /// For non-widget projects, makes sure Page has HideInTree and SeoKeywords before the
        /// stepwise upgrades; both steps rebuild the views when they add a column.
        /// </summary>
        private void performOneTimeUpdateBeforeV11()
        {
            if (!_webProject.IsWidgetWebProject)
            {
                performUpdateToVersion153();
                performUpdateToVersion155();
            }
        }

        private void performOneTimeUpdateAfterV11()
        {
            // Must remove columns here, because they may already be missing by another version upgrade!!
	        performUpdateToVersion121();

		    if (!_webProject.IsWidgetWebProject)
		    {
                // Shares the once-only guard with steps 163 and 164, so the fields are adjusted at
                // most once among these three places.
                if(!_didAdjustFields)
                {
                    var articleFieldsAdjuster = new ArticleFieldsAdjuster(_webProject);
                    articleFieldsAdjuster.AdjustFields();
                    _didAdjustFields = true;
                }

                // If this is a major version upgrade, mark the scheduled backup as having been made.
                // This assures that no backup will be created in the near future upon the first release
                if (IsMajorVersionUpgrade)
                {
                    var bupctl = new ProjectBackupController(_webProject, null, _host);
                    bupctl.MarkScheduledBackupCreated();
                }

		        // Attach layout!
                if(_webProject.SettingsLayout.ExistsLayout)
                {
                    // When the layout exists, only its name is logged here; the apply calls below
                    // do the actual work.
                    var layout = _webProject.SettingsLayout.Layout;
                    LogCentral.Current.LogInfo(layout.Name);
                }
                else if (_webProject.SettingsLayout.IsLayoutDefined)
                {
                    // Error because the layout destination folder does not exist, or the global layout folder does not exist.
                    if (_upgradeInfoSink != null)
                    {
                        var errorMessage = string.Format(
                            WebUpgradingResources.LayoutNotFound
                            , _webProject.SettingsLayout.LayoutFolderName
                        );
                        _upgradeInfoSink.LogWarning(errorMessage);
                    }
                }
                // Both apply calls pass ForceAllow and run whether or not a layout was found
                // above.
                new LayoutController().HighLevelApplyTemplateModificationsToWebProject(_host, _webProject, OverrideAllowApplyLayout.ForceAllow);

		        // Apply modifications to template!
                var templateRefreshController = new TemplateRefreshController(_host, _webProject, _webProject.TemplateProjectsManager);
                templateRefreshController.ApplyTemplateModificationsToWebProject(true, OverrideAllowApplyLayout.ForceAllow);
		    }
            
            // Must rename "webroot" back to "web" because this might have been flagged in upgrade process before moving to v11.
            FromV11.WebProjectUpgradeHelper.CheckRenameWebPathFromVersion10(new ZlpFileOrDirectoryInfo(_webProject.ProjectFolderPath), false);

            // Must reset dependency manager: some dependencies only occur due to new program version!
            _webProject.DependencyManager.SetWebProjectRebuildAll(StoreInformation.All);
        }

	    /// <summary>
	    /// Moves from versioned assets and page items to single rows. It copies each current
	    /// version into the base row, drops the version views, workflow columns and tables,
	    /// recreates the affected indexes, upgrades template projects, and creates the views,
	    /// paragraph tables and URL rewrite table. Steps 136 and 142 call it.
	    /// </summary>
	    [Obfuscation(Exclude = true)]
	    private object performUpdateToVersion143()
		{
			// Step 155 (Page.SeoKeywords) runs first, so the views it rebuilds already include
			// that column.
			performUpdateToVersion155();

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
					ADD [Value] $(memo)");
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
			if (_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[VersionCurrentID]"))
			{
				DataTable dtAsset = _webProject.DataQuerier.ExecuteTable(
					@"SELECT ID, VersionCurrentID FROM [Asset]");
				if (dtAsset != null && dtAsset.Rows.Count > 0)
				{
					foreach (DataRow rowAsset in dtAsset.Rows)
					{
						// The version row must match both the asset ID and the asset's
						// VersionCurrentID. An asset without such a row keeps its values
						// unchanged.
						DataRow rowVersion = _webProject.DataQuerier.ExecuteRow(
							String.Format(
								@"SELECT * FROM [AssetVersion] WHERE [VersionAssociatedID]={0} AND [ID]={1}",
								rowAsset["ID"],
								ConvertHelper.ToInt32(rowAsset["VersionCurrentID"])));
						if (rowVersion != null)
						{
							using (IAdoNetUpdater aup = _webProject.DataQuerier.CreateUpdater())
							{
								// The ID is passed as an Int32 parameter. CheckGetOrAddNewRow
								// gives the row to fill, and each row is saved on its own.
								aup.Open(
									@"SELECT * FROM [Asset] WHERE [ID]=@ID",
									_webProject.DataQuerier.CreateParameterCollection(
										((IAdoNetParameterCreator)_webProject.DataQuerier).CreateParameter(
											"@ID", rowAsset["ID"], DbType.Int32)));
								DataRow rowAssetUpgrade = aup.CheckGetOrAddNewRow();
								rowAssetUpgrade["DateModified"] = rowVersion["VersionModifiedDate"];
								rowAssetUpgrade["Description"] = rowVersion["Description"];
								rowAssetUpgrade["Value"] = rowVersion["Value"];
								rowAssetUpgrade["Value2"] = rowVersion["Value2"];
								rowAssetUpgrade["SourceFolderAbsolute"] = rowVersion["SourceFolderAbsolute"];
								rowAssetUpgrade["DynamicSettings"] = rowVersion["DynamicSettings"];
								rowAssetUpgrade["Settings"] = rowVersion["Settings"];
								rowAssetUpgrade["IsDynamicallyLinked"] = rowVersion["IsDynamicallyLinked"];
								aup.Update();
							}
						}
					}
				}
			}
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView(
				"AssetVersionAllView");
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView(
				"AssetVersionCurrentView");
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView(
				"AssetVersionLatestView");
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView(
				"AssetVersionView");
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView(
				"PageItemVersionAllView");
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView(
				"PageItemVersionCurrentView");
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView(
				"PageItemVersionLatestView");
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView(
				"PageItemVersionView");
			// The workflow and version columns are dropped only after their data was copied above
			// and the dependent views were removed.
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
			if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[VersionCurrentID]"))
			{
				DataTable dtPageItem = _webProject.DataQuerier.ExecuteTable(
					@"SELECT ID, VersionCurrentID FROM [PageItem]");
				if (dtPageItem != null && dtPageItem.Rows.Count > 0)
				{
					foreach (DataRow rowPageItem in dtPageItem.Rows)
					{
						DataRow rowVersion = _webProject.DataQuerier.ExecuteRow(
							String.Format(
								@"SELECT * FROM [PageItemVersion] WHERE [VersionAssociatedID]={0} AND [ID]={1}",
								rowPageItem["ID"],
								ConvertHelper.ToInt32(rowPageItem["VersionCurrentID"])));
						if (rowVersion != null)
						{
							using (IAdoNetUpdater aup = _webProject.DataQuerier.CreateUpdater())
							{
								aup.Open(
									@"SELECT * FROM [PageItem] WHERE [ID]=@ID",
									_webProject.DataQuerier.CreateParameterCollection(
										((IAdoNetParameterCreator)_webProject.DataQuerier).CreateParameter(
											"@ID", rowPageItem["ID"], DbType.Int32)));
								DataRow rowPageItemUpgrade = aup.CheckGetOrAddNewRow();
								rowPageItemUpgrade["DateModified"] = rowVersion["VersionModifiedDate"];
								rowPageItemUpgrade["Name"] = rowVersion["Name"];
								rowPageItemUpgrade["FieldValues"] = rowVersion["FieldValues"];
								rowPageItemUpgrade["Excerpt"] = rowVersion["Excerpt"];
								rowPageItemUpgrade["Index"] = rowVersion["Index"];
								rowPageItemUpgrade["RssFlag"] = rowVersion["RssFlag"];
								rowPageItemUpgrade["UserNameModified"] = rowVersion["VersionModifiedUserName"];
								aup.Update();
							}
						}
					}
				}
			}
			// This index is recreated without WorkflowState, so no index still lists that column
			// when it is dropped below.
			if (_webProject.DataQuerier.ContainsIndex("[PageItem]", "[_index478593745894375897]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					"DROP INDEX [_index478593745894375897] ON [PageItem]");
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
					"DROP INDEX [_dta_index_PageItem_83_1797581442__K21_1_2] ON [PageItem]");
				_webProject.DataQuerier.ExecuteNonQuery(
					@"CREATE INDEX [_dta_index_PageItem_83_1797581442__K21_1_2] 
					ON [PageItem] 
					(
						[ID], 
                        [PageID]
					) ");
			}
			// The two named default constraints on PageItem are dropped through the helper before
			// the WorkflowState column goes.
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropConstraint(
				"[PageItem]", "[DF__PageItem__Workfl__42E1EEFE]");
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropConstraint(
				"[PageItem]", "[DF__PageItem__Workfl__1A14E395]");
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
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView(
				"AssetVersionAllView");
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView(
				"AssetVersionCurrentView");
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView(
				"AssetVersionLatestView");
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView(
				"AssetVersionView");
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView(
				"PageItemVersionAllView");
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView(
				"PageItemVersionCurrentView");
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView(
				"PageItemVersionLatestView");
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView(
				"PageItemVersionView");
			// The version and workflow tables are dropped last, once no view or column refers to
			// them.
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
			CoreUpgradeController.UpgradeAllTemplateProjects(_upgradeInfoSink, _host, _webProject, false, _progress);
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CreateViews();
			performUpdateToVersion138();
			performUpdateToVersion139();
			new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CreatePageUrlRewriteInfoTable();
			new FromV10.WebProjectUpgradeHelper(_webProject).CopyMetaAttributes(_upgradeInfoSink);

			// Returning false means this step does not itself switch on the after-pass.
			return false;
		}

		/// <summary>
		/// Adds Page.SitemapFlag; only when the column was missing does it rebuild the views and
		/// recalculate the project.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion144()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[Page]", "[SitemapFlag]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Page] 
					ADD [SitemapFlag] BIT");
				new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CreateViews();
				new ProjectRecalculator(_webProject).Recalculate();
			}
			return false;
		}

		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion145()
		{
			new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
			new ProjectRecalculator(_webProject).Recalculate();
			return false;
		}

		/// <summary>
		/// Turns every NULL SitemapFlag into false.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion146()
		{
			_webProject.DataQuerier.ExecuteNonQuery(
				@"UPDATE [Page] 
				SET [SitemapFlag]=$(false) 
				WHERE [SitemapFlag] IS NULL");
			return false;
		}

		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion147()
		{
			if (_webProject.DataQuerier.ContainsTable("[ChangeLog]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"DROP TABLE [ChangeLog]");
			}
			return false;
		}

		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion148()
		{
		    _webProject.SettingsPublishing.LegacyDeleteNonPrimaryPublishingServers();
			return false;
		}

		/// <summary>
		/// Moves the template link section out of the legacy WebSettingsXml value into its own key,
		/// but only when the old XML exists and the new key is still empty. The settings object is
		/// reloaded in either case.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion149()
		{
			string oldXml = _webProject.SettingsDynamic["WebSettingsXml"] as string;
			if (!String.IsNullOrEmpty(oldXml))
			{
				string newXml = _webProject.SettingsDynamic["templateLinkSettings"] as string;
				if (String.IsNullOrEmpty(newXml))
				{
					_webProject.SettingsDynamic["templateLinkSettings"] = 
                        FromV11.WebProjectUpgradeHelper.ConvertOldTemplateLinkSettingsXmlToNew(oldXml);
					_webProject.SettingsDynamic.Flush();
                }
            }
            _webProject.SettingsTemplateLink.Load();
			return false;
		}

		/// <summary>
		/// Builds the new layout settings from the old general node. Example:
		/// &lt;settings&gt;&lt;general DesktopLayoutFolderName="X"/&gt;&lt;/settings&gt; becomes
		/// &lt;settings layoutFolderName="X" /&gt;. Without a general node, an empty &lt;settings
		/// /&gt; is stored.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion150()
		{
			string oldXml = _webProject.SettingsDynamic["WebSettingsXml"] as string;
			if (!String.IsNullOrEmpty(oldXml))
			{
				string newXml = _webProject.SettingsDynamic["layoutSettings"] as string;
				if (String.IsNullOrEmpty(newXml))
				{
					XmlDocument oldDoc = new XmlDocument();
					oldDoc.LoadXml(oldXml);
					XmlDocument newDoc = new XmlDocument();
					XmlElement settingsNode = newDoc.CreateElement("settings");
					newDoc.AppendChild(settingsNode);
					XmlNode generalNode = oldDoc.SelectSingleNode("/settings/general");
					if (generalNode != null)
					{
						if (generalNode.Attributes != null)
						{
							string folderName;
							XmlHelper.ReadAttribute(out folderName, generalNode.Attributes["DesktopLayoutFolderName"]);
							XmlAttribute attribute = newDoc.CreateAttribute("layoutFolderName");
							settingsNode.Attributes.Append(attribute);
							attribute.InnerText = folderName;
						}
					}
					_webProject.SettingsDynamic["layoutSettings"] = newDoc.OuterXml;
					_webProject.SettingsDynamic.Flush();
				}
			}
			_webProject.SettingsLayout.Load();
			return false;
		}

		/// <summary>
		/// Copies every server node from the old publishservers section, with all children, under a
		/// new settings root. It then reloads, prunes non-primary servers and stores the publishing
		/// settings.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion151()
		{
			string oldXml = _webProject.SettingsDynamic["WebSettingsXml"] as string;
			if (!String.IsNullOrEmpty(oldXml))
			{
				string newXml = _webProject.SettingsDynamic["publishingSettings"] as string;
				if (String.IsNullOrEmpty(newXml))
				{
					XmlDocument oldDoc = new XmlDocument();
					oldDoc.LoadXml(oldXml);
					XmlDocument newDoc = new XmlDocument();
					XmlElement settingsNode = newDoc.CreateElement("settings");
					newDoc.AppendChild(settingsNode);
					XmlNodeList publishServerNodeList = oldDoc.SelectNodes("/settings/publishservers/server");
					if (publishServerNodeList != null)
					{
					    foreach (XmlNode publishServerNode in publishServerNodeList)
					    {
					        XmlNode node = newDoc.ImportNode(publishServerNode, true);
					        settingsNode.AppendChild(node);
					    }
					}
					_webProject.SettingsDynamic["publishingSettings"] = newDoc.OuterXml;
					_webProject.SettingsDynamic.Flush();
				}
			}
            _webProject.SettingsPublishing.Load();
		    _webProject.SettingsPublishing.LegacyDeleteNonPrimaryPublishingServers();
            _webProject.SettingsPublishing.Store();
			return false;
		}

		/// <summary>
		/// Same migration as step 150, for OutputBaseFolder into an outputBaseFolder attribute
		/// stored under the outputSettings key.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion152()
		{
			string oldXml = _webProject.SettingsDynamic["WebSettingsXml"] as string;
			if (!String.IsNullOrEmpty(oldXml))
			{
				string newXml = _webProject.SettingsDynamic["outputSettings"] as string;
				if (String.IsNullOrEmpty(newXml))
				{
					XmlDocument oldDoc = new XmlDocument();
					oldDoc.LoadXml(oldXml);
					XmlDocument newDoc = new XmlDocument();
					XmlElement settingsNode = newDoc.CreateElement("settings");
					newDoc.AppendChild(settingsNode);
					XmlNode generalNode = oldDoc.SelectSingleNode("/settings/general");
					if (generalNode != null)
					{
						if (generalNode.Attributes != null)
						{
							string folderName;
							XmlHelper.ReadAttribute(out folderName, generalNode.Attributes["OutputBaseFolder"]);
							XmlAttribute attribute = newDoc.CreateAttribute("outputBaseFolder");
							settingsNode.Attributes.Append(attribute);
							attribute.InnerText = folderName;
						}
					}
					_webProject.SettingsDynamic["outputSettings"] = newDoc.OuterXml;
					_webProject.SettingsDynamic.Flush();
				}
			}
			_webProject.SettingsLayout.Load();
			return false;
		}

		/// <summary>
		/// Adds Page.HideInTree and rebuilds the views when the column was missing, then runs step
		/// 155.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion153()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[Page]", "[HideInTree]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Page] 
					ADD [HideInTree] BIT");
				new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CreateViews();
			}
			performUpdateToVersion155();
			return false;
		}

		/// <summary>
		/// Ensures the project has a www address and renames the V10 web path through the V11
		/// helper.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion154()
		{
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CheckEnsureHasWwwAddress();
            FromV11.WebProjectUpgradeHelper.CheckRenameWebPathFromVersion10(new ZlpFileOrDirectoryInfo(_webProject.ProjectFolderPath), false);
			return false;
		}

		/// <summary>
		/// Adds Page.SeoKeywords and rebuilds the views only when the column was missing. Steps 143
		/// and 153 and the V11 before-pass call it.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion155()
		{
			if (!_webProject.DataQuerier.ContainsTableColumn("[Page]", "[SeoKeywords]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Page] 
					ADD [SeoKeywords] $(text)(255)");
				new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CreateViews();
			}
			return false;
		}

		/// <summary>
		/// Turns on inline editing and stores the general settings at once; step 189 repeats this.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion156()
		{
            _webProject.SettingsGeneral.UseInlineEditing = true;
            _webProject.SettingsGeneral.Store();
			return false;
		}

		/// <summary>
		/// The primary key is added without a check. A DbException here is logged as a warning and
		/// kept from the error counters, so it never triggers a retry.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion157()
		{
			try
			{
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Permission] ADD CONSTRAINT PrimaryKey PRIMARY KEY ([ID])");
			}
			catch (DbException dbx)
			{
				LogCentral.Current.LogWarn("Ignoring SQL exception when trying to add primary key to Permissions table.", dbx);
			}
			return false;
		}

		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion158()
		{
			if (_webProject.DataQuerier.ContainsTableColumn("[RenderFileOperationJob]", "[ConvertToPdf]"))
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					"ALTER TABLE [RenderFileOperationJob] DROP COLUMN [ConvertToPdf]");
			}
			return false;
		}

		/// <summary>
		/// For non-widget projects, it deletes article styles similar to those of the widgets
		/// project, upgrades all template projects, and removes every ArticleArea text node of type
		/// Text from each linked template's XML file before reloading it.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion159()
		{
		    if (!_webProject.IsWidgetWebProject)
		    {
		        performUpdateToVersion121();

		        SimilarArticleStylesDeleter widgetSimilarArticleStylesDeleter = new SimilarArticleStylesDeleter(_host, _webProject, _webProject.WidgetsWebProject);
		        int deletedStylesCount = widgetSimilarArticleStylesDeleter.DeleteSimilarStyles(true);
                LogCentral.Current.LogInfo(String.Format("Removed {0} similar styles from web project.", deletedStylesCount));
                CoreUpgradeController.UpgradeAllTemplateProjects(null, _host, _webProject, false, null);

                foreach (WebSettingsTemplateLink templateLink in _webProject.SettingsTemplateLink.TemplateLinks)
		        {
		            if (templateLink.TemplateFolder != null && templateLink.TemplateFolder.Exists)
		            {
		                TemplateProject theTemplateProject = templateLink.GetTemplateProject();
		                XmlDocument doc = new XmlDocument();
		                doc.Load(theTemplateProject.XmlFilePath);
		                XmlNodeList textNodeList = doc.SelectNodes(@"/template/texts/text[@name='ArticleArea' and @type='Text']");
		                if (textNodeList != null)
		                {
		                    foreach (XmlNode node in textNodeList)
		                    {
		                        if (node.ParentNode != null)
		                        {
		                            node.ParentNode.RemoveChild(node);
		                        }
		                    }
                            // The file is saved whenever the node query returns a list, even an
                            // empty one.
                            doc.Save(theTemplateProject.XmlFilePath);
		                }
		                theTemplateProject.Reload();
		            }
		        }
            }
			return false;
		}

		// 160
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion160()
		{
			// Repeats the layout settings conversion and the layout move of the V10 before-pass
			// for non-widget projects, then lets the V11 helper insert and modify the V10
			// templates.
			if (!_webProject.IsWidgetWebProject)
			{
				performUpdateToVersion150();

				var u = new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath);
				u.CheckMoveGobalOwnLayoutToLocalLayoutsFolder();

				new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CheckInsertAndModifyV10Templates();
			}
			return false;
		}

		// 161
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion161()
		{
			// Makes sure every local layout has a variant; step 169 calls this first.
			if (!_webProject.IsWidgetWebProject)
			{
                new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CheckEnsureEveryLocalLayoutHasAVariant();
			}
			return false;
		}

		// 162
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion162()
		{
			// Besides creating the paragraph and URL rewrite tables, it removes duplicate
			// attributes per page and project folder across all pages, active or not, dirty or
			// clean.
			if (!_webProject.IsWidgetWebProject)
			{
				new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
				new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CreatePageUrlRewriteInfoTable();

                // Remove duplicate attributes. 
                // Since none is even used, since this only applies to widget System pages, this should be safe to do.
			    List<WebPage> allPages = new List<WebPage>(
			        _webProject.PageManager.GetAllPagesDeep(
			            PageActiveMode.All
			            , PageRetrieveDirtyMode.DirtyAndClean
                        , StoreInformation.All));
			    allPages.AddRange(_webProject.PageManager.GetAllProjectFolders().ToArray());
			    foreach (WebPage page in allPages)
			    {
			        WebAttributeCollection attrs = _webProject.AttributeManager.GetAttributes(page);
			        // The comparator negates the ID comparison, so attributes are visited from
			        // highest to lowest ID. For each name the highest ID is kept. Example: IDs 7
			        // and 3 both named "meta" keep 7 and delete 3.
			        attrs.Sort((x, y) => { return - x.ID.CompareTo(y.ID); });
			        List<string> createdNames = new List<string>();
			        foreach (WebAttribute attribute in attrs)
			        {
			            if (createdNames.Contains(attribute.Name))
			            {
                            attribute.Delete();
			            }
			            else
			            {
			                createdNames.Add(attribute.Name);
			            }
			        }
			    }
			}
			return false;
		}

		// 163
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion163()
		{
            // Runs the Asset and job-table column bundle of step 179, then adjusts article fields
            // unless another place already did so in this run.
            performUpdateToVersion179();

            if (!_didAdjustFields)
            {
                var articleFieldsAdjuster = new ArticleFieldsAdjuster(_webProject);
                articleFieldsAdjuster.AdjustFields();
                _didAdjustFields = true;
            }

			return false;
		}

		// 164
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion164()
		{
            performUpdateToVersion179();

            if (!_didAdjustFields)
            {
                var articleFieldsAdjuster = new ArticleFieldsAdjuster(_webProject);
                articleFieldsAdjuster.AdjustFields();
                _didAdjustFields = true;
            }

			return false;
		}

		// 165
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion165()
		{
            // After ensuring the tables, it copies legacy article overview values into their
            // field-prefixed keys through checkSetFieldDef. An article is stored only if at least
            // one value was copied.
            new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CreatePageUrlRewriteInfoTable();
            IEnumerable<WebArticle> articles = _webProject.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.ActiveAndInactive);
			if (articles != null)
			{
				foreach (WebArticle article in articles)
				{
					if (article != null)
					{
						bool anythingChanged = false;
						WebStyleBase articleStyle = article.ElementStyle;
						if (articleStyle != null)
						{
							foreach (WebStyleFieldDefinitionBase fielddef in articleStyle.FieldDefinitions)
							{
								if (fielddef.FieldType == StyleFieldType.WebArticleOverview)
								{
									checkSetFieldDef(ref anythingChanged, article, fielddef, "DateBegin");
									checkSetFieldDef(ref anythingChanged, article, fielddef, "DateEnd");
									checkSetFieldDef(ref anythingChanged, article, fielddef, "Area");
									checkSetFieldDef(ref anythingChanged, article, fielddef, "Count");
									checkSetFieldDef(ref anythingChanged, article, fielddef, "SortField");
									checkSetFieldDef(ref anythingChanged, article, fielddef, "SortDescending");
									checkSetFieldDef(ref anythingChanged, article, fielddef, "SqlFilter");
									checkSetFieldDef(ref anythingChanged, article, fielddef, "SqlSort");
									checkSetFieldDef(ref anythingChanged, article, fielddef, "Pages");
									checkSetFieldDef(ref anythingChanged, article, fielddef, "EnhancedPages");
									checkSetFieldDef(ref anythingChanged, article, fielddef, "Filter");
									checkSetFieldDef(ref anythingChanged, article, fielddef, "Sort");
								}
							}
						}

						if (anythingChanged)
						{
							article.Store();
						}
					}
				}
			}
			return false;
		}

		// 166
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion166()
		{
            // Warns about non-UTF-8 content. When no layout is defined, layout changes are
            // disallowed unless the user once changed that setting manually and this is not a
            // major upgrade.
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CheckWarnNonUtf8();

            if (!_webProject.SettingsLayout.IsLayoutDefined)
            {
                if (!_webProject.SettingsGeneral.EverManuallyChangedAllowChangingOfLayout || IsMajorVersionUpgrade)
                {
                    _webProject.SettingsGeneral.AllowChangingOfLayout = false;
                }
            }

			return false;
		}

		// 167
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion167()
		{
			// Does its work only when step 142 ran earlier in this converter. Clearing the flag
			// first keeps the adjustment to one run.
			if (_mustAdjustFormMultilineHeight)
			{
				_mustAdjustFormMultilineHeight = false;
                new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).AdjustFormScriptUrls();
			}
			return false;
		}

		// 168
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion168()
		{
            // The helper's return value becomes the step result, so doUpgradeDatabase turns the
            // after-pass on only when that value is null or converts to true.
            return FromV09.WebProjectUpgradeHelper.CheckAddDefaultFolderAssets(_webProject);
		}

		// 169
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion169()
		{
			// After step 161, it gives a defined, existing layout without a variant file the
			// standard snapshot name and stores the layout settings.
			performUpdateToVersion161();

            if (!_webProject.IsWidgetWebProject && _webProject.SettingsLayout.IsLayoutDefined &&
                _webProject.SettingsLayout.ExistsLayout && string.IsNullOrEmpty(_webProject.SettingsLayout.VariantFileName))
            {
                _webProject.SettingsLayout.VariantFileName = LayoutSnapshot.StandardName;
                _webProject.SettingsLayout.Store();
            }

			return false;
		}

		// 170
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion170()
		{
			// Makes ID the primary key of both file-operation job tables when it is not already,
			// then ensures the paragraph and URL rewrite tables.
			if (!_webProject.DataQuerier.IsPrimaryKeyColumn(_webProject.DataQuerier.ConnectionString, "[PublishFileOperationJob]", "[ID]"))
			{
				_webProject.DataQuerier.MakePrimaryKeyColumn(_webProject.DataQuerier.ConnectionString, "[PublishFileOperationJob]", "[ID]");
			}
			if (!_webProject.DataQuerier.IsPrimaryKeyColumn(_webProject.DataQuerier.ConnectionString, "[RenderFileOperationJob]", "[ID]"))
			{
				_webProject.DataQuerier.MakePrimaryKeyColumn(_webProject.DataQuerier.ConnectionString, "[RenderFileOperationJob]", "[ID]");
			}
            new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CreatePageUrlRewriteInfoTable();
			return false;
		}

		// 171
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion171()
		{
			// Runs steps 170 and 179, then makes every image asset prepared once more.
			performUpdateToVersion170();
			performUpdateToVersion179();

            IEnumerable<WebImageAsset> imageAssets = _webProject.AssetManager.GetAllImageAssets();
			foreach (WebImageAsset imageAsset in imageAssets)
			{
				new ImageUpgradeHelper(imageAsset, _progress).EnsureImagePrepared();
			}

			return false;
		}

		// 172
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion172()
		{
			new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
			return false;
		}

		// 173
		[Obfuscation(Exclude = true)]
		private object performUpdateToVersion173()
		{
			// Converts page items into the paragraph structure; steps 183 and 193 run the same
			// conversion again.
			new ParagraphUpgradeHelper(_webProject, _progress).ConvertPageItems();
			return false;
		}

        // 174
	    [Obfuscation(Exclude = true)]
	    private object performUpdateToVersion174()
	    {
			new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
			return false;
	    }

        // 175
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion175()
        {
            // Runs the V12 conversions in sequence: configuration files, local layout default
            // HTML, paragraph tables, hierarchy paths, headlines, headline levels, the discrete
            // article converters, headers and attribute flags. Step 192 runs the whole chain
            // again.
            new FromV12.ConfigurationFileVersionUpdater(_host, _webProject).Update();
            new LocalLayoutDefaultHtmlAdjuster(_host, _webProject, _progress, _converterScopeStorage).Adjust();
            new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
            new FromV12.WebProjectUpgradeHelper(_webProject, _progress).RecalculateAllPageHierachyPaths();
            new FromV12.PageHeadlineConverter.PageHeadlineCreator(_host, _webProject, _progress).CreateHeadlineArticles();
            new FromV12.ArticleHeadlineConverter.ArticleHeadlineLevelChanger(_host, _webProject, _progress).ProcessArticles();
            new FromV12.DiscreteArticleConverters.UeberschriftArticleConverter(_host, _webProject, _progress).ConvertUeberschriftArticles();
            new FromV12.HeaderConverter.MainHeaderArticleConverter(_host, _webProject, _progress).ConvertHeaders();
            new FromV12.DiscreteArticleConverters.StandardArticleConverter(_host, _webProject, _progress).ConvertStandardArticles();
            new FromV12.DiscreteArticleConverters.NewsArticleConverter(_host, _webProject, _progress).ConvertNewsArticles();
            new FromV12.WebProjectAttributFlagsChanger(_host, _webProject).Adjust();
            return false;
        }

        // 176
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion176()
        {
            new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
            return false;
        }

        // 177
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion177()
        {
            new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
            return false;
        }

        // 178
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion178()
        {
            // Only when IsSelectable was just added, it ensures one selectable image category.
            // None exist: a new "Images" category is created. None selectable: the first category
            // other than the auto-imported one becomes selectable. If only the auto-imported one
            // exists, a new category is created.
            if (!_webProject.DataQuerier.ContainsTableColumn("[AssetCategory]", "[IsSelectable]"))
            {
                _webProject.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [AssetCategory] 
					ADD [IsSelectable] BIT");

                WebAssetCategoryCollection imageCategories = _webProject.AssetManager.GetAssetCategoriesByType(AssetType.Image);
                if (imageCategories.Count <= 0)
                {
                    var newCategory = new WebAssetCategory(_webProject)
                    {
                        Type = AssetType.Image,
                        Name = Resources.SR_Images,
                        IsSelectable = true
                    };
                    newCategory.Store();
                }
                else if (!imageCategories.Any(cat => cat.IsSelectable))
                {
                    WebAssetCategory autoImportedCategory = _webProject.AssetManager.GetImageAssetAutoImportedCategory(StoreInformation.All);
                    bool madeSelectable = false;
                    foreach (WebAssetCategory imageCategory in imageCategories)
                    {
                        if (imageCategory.ID != autoImportedCategory.ID)
                        {
                            imageCategory.IsSelectable = true;
                            imageCategory.Store();
                            madeSelectable = true;
                            break;
                        }
                    }

                    if (!madeSelectable)
                    {
                        var newCategory = new WebAssetCategory(_webProject)
                        {
                            Type = AssetType.Image,
                            Name = Resources.SR_Images,
                            IsSelectable = true
                        };
                        newCategory.Store();
                    }
                }
            }
            return false;
        }

        // 179
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion179()
        {
            // Runs steps 178 and 180, adds the file-name and content-copy size columns to Asset,
            // then prepares every image asset. Steps 163, 164, 171 and 181 call it.
            performUpdateToVersion178();
            performUpdateToVersion180();

            if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[FoundationFilePath]"))
            {
                _webProject.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [Asset] ADD [FoundationFilePath] $(text)(255)");
            }
            if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[OriginalFileName]"))
            {
                _webProject.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [Asset] ADD [OriginalFileName] $(text)(255)");
            }
            if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[WorkingCopyFileName]"))
            {
                _webProject.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [Asset] ADD [WorkingCopyFileName] $(text)(255)");
            }
            if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[VisualWorkingCopyOutputFileName]"))
            {
                _webProject.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [Asset] ADD [VisualWorkingCopyOutputFileName] $(text)(255)");
            }
            if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[VisualOutputFileNamePrefix]"))
            {
                _webProject.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [Asset] ADD [VisualOutputFileNamePrefix] $(text)(255)");
            }
            if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[VisualContentCopyOutputFileName]"))
            {
                _webProject.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [Asset] ADD [VisualContentCopyOutputFileName] $(text)(255)");
            }
            if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[ContentCopyWidth]"))
            {
                _webProject.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [Asset] ADD [ContentCopyWidth] int");
            }
            if (!_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[ContentCopyHeight]"))
            {
                _webProject.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [Asset] ADD [ContentCopyHeight] int");
            }

            IEnumerable<WebImageAsset> imageAssets = _webProject.AssetManager.GetAllImageAssets();
            foreach (WebImageAsset imageAsset in imageAssets)
            {
                new ImageUpgradeHelper(imageAsset, _progress).EnsureImagePrepared();
            }

            return false;
        }

        // 180
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion180()
        {
            // Adds the template and subtype columns to both file-operation job tables, each only
            // if missing.
            if (!_webProject.DataQuerier.ContainsTableColumn("[RenderFileOperationJob]", "[TemplateID]"))
            {
                _webProject.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [RenderFileOperationJob] ADD [TemplateID] int");
            }
            if (!_webProject.DataQuerier.ContainsTableColumn("[RenderFileOperationJob]", "[TemplateString]"))
            {
                _webProject.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [RenderFileOperationJob] ADD [TemplateString] $(text)(255)");
            }
            if (!_webProject.DataQuerier.ContainsTableColumn("[RenderFileOperationJob]", "[OriginalSubType]"))
            {
                _webProject.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [RenderFileOperationJob] ADD [OriginalSubType] int");
            }
            if (!_webProject.DataQuerier.ContainsTableColumn("[PublishFileOperationJob]", "[TemplateID]"))
            {
                _webProject.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [PublishFileOperationJob] ADD [TemplateID] int");
            }
            if (!_webProject.DataQuerier.ContainsTableColumn("[PublishFileOperationJob]", "[TemplateString]"))
            {
                _webProject.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [PublishFileOperationJob] ADD [TemplateString] $(text)(255)");
            }
            if (!_webProject.DataQuerier.ContainsTableColumn("[PublishFileOperationJob]", "[OriginalSubType]"))
            {
                _webProject.DataQuerier.ExecuteNonQuery(
                    @"ALTER TABLE [PublishFileOperationJob] ADD [OriginalSubType] int");
            }
            return false;
        }

        // 181
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion181()
        {
            performUpdateToVersion179();
            return false;
        }

        // 182
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion182()
        {
            performUpdateToVersion121();
            return false;
        }

        // 183
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion183()
        {
            // Ensures the paragraph tables, converts page items and teasers, renames areas and
            // converts attribute value casing. Returning true switches on the after-pass.
            new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
            new ParagraphUpgradeHelper(_webProject, _progress).ConvertPageItems();
            new FromV12.TeaserConverter(_host, _webProject, _progress).ConvertTeaser();
            new FromV12.AreaNameChanger(_webProject, _progress).ChangeAll();
            new FromV12.AttributeValueCasingConverter(_host, _webProject).Convert();
            return true;
        }

        // 184
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion184()
        {
            // The after-pass is requested only when the inserter reports that it inserted
            // something.
            bool inserted = new FromV12.IntelligentIncludeInserter().Insert(_webProject);
            return inserted;
        }

        // 185
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion185()
        {
            performUpdateToVersion121();
            return false;
        }

        // 186
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion186()
        {
            // Removes every empty paragraph and column from the project.
            ParagraphDeletionController.DeleteAllEmptyParagraphsAndColumns(_webProject);
            return false;
        }

        // 187
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion187()
        {
            IEnumerable<WebImageAsset> imageAssets = _webProject.AssetManager.GetAllImageAssets();
            foreach (WebImageAsset imageAsset in imageAssets)
            {
                new ImageUpgradeHelper(imageAsset, _progress).EnsureImagePrepared();
            }
            return false;
        }

        // 188
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion188()
        {
            // Repeats the area renaming and the casing conversion of step 183 and asks for the
            // after-pass.
            new FromV12.AreaNameChanger(_webProject, _progress).ChangeAll();
            new FromV12.AttributeValueCasingConverter(_host, _webProject).Convert();
            return true;
        }

        // 189
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion189()
        {
            performUpdateToVersion156();
            return true;
        }

        // 190
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion190()
        {
            // Checks for a layout download only when a downloader was given, the project is not
            // the widget project, and a defined, existing, non-local layout is set. The header
            // information is read from the layout folder first. Returns true regardless.
            if (_layoutDownloader != null && !_webProject.IsWidgetWebProject &&
                _webProject.SettingsLayout.IsLayoutDefined && _webProject.SettingsLayout.ExistsLayout &&
                !LocalLayoutHelper.IsLocalLayout(_webProject))
            {
                var headerInformation = new LayoutHeaderInformation();
                headerInformation.LoadFromFolder(_webProject.SettingsLayout.LayoutFolderPath);
                _layoutDownloader.CheckDownloadLayout(_webProject, headerInformation, _progress);
            }
            return true;
        }

        // 191
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion191()
        {
            // Adjusts article fields without the _didAdjustFields guard, so it runs even if
            // another place already adjusted them.
            new ArticleFieldsAdjuster(_webProject).AdjustFields();
            return true;
        }

        // 192
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion192()
        {
            // Reruns the whole step 175 chain, then both CSS grid conversions, and asks for the
            // after-pass.
            performUpdateToVersion175();
            new FromV12.TemplateOrLayoutCssGridConverter(_host, _webProject, _progress).CheckConvert();
            new FromV12.TemplateOrLayoutCssGridConverter2(_host, _webProject, _progress).CheckConvert();
            return true;
        }

        // 193
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion193()
        {
            // Ensures the paragraph tables, converts page items, checks for local layout area and
            // template script renames, and converts attribute value casing. Returning false leaves
            // the after-pass decision to earlier steps.
            new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
            new ParagraphUpgradeHelper(_webProject, _progress).ConvertPageItems();
            new FromV12.LocalLayoutAreaRenamer(_host, _webProject, _progress).CheckRename();
            new FromV12.TemplateScriptRenamer(_host, _webProject, _progress).CheckRename();
            new FromV12.AttributeValueCasingConverter(_host, _webProject).Convert();
            return false;
        }

        // 194
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion194()
        {
            // Runs only the second CSS grid conversion and asks for the after-pass.
            new FromV12.TemplateOrLayoutCssGridConverter2(_host, _webProject, _progress).CheckConvert();
            return true;
        }

	    /// <summary>
	    /// Copies a legacy value stored under the bare suffix into the key prefixed with the field
	    /// name, unless that key already has a value. Example: field "Overview" with suffix "Count"
	    /// and values Count="5", OverviewCount empty gives OverviewCount the raw Count value and
	    /// sets anythingChanged. If OverviewCount is already "3", nothing changes.
	    /// </summary>
	    private static void checkSetFieldDef(ref bool anythingChanged, WebArticle article, WebStyleFieldDefinitionBase fieldDefinition, string suffix)
		{
			string name = fieldDefinition.Name;
			string oldValue = ConvertHelper.ToString(article.ElementValues[suffix]);
			string newValue = ConvertHelper.ToString(article.ElementValues[name + suffix]);
			if (String.IsNullOrEmpty(newValue) && !String.IsNullOrEmpty(oldValue))
			{
				article.ElementValues[name + suffix] = article.ElementValues[suffix];
				anythingChanged = true;
			}
		}
	}

	#endregion
}
