/*
 * Brings a template project's stored database version up to 27 by running numbered upgrade steps
 * against its template XML document, text templates and template files, and then stores the
 * project. UpgradeDatabase drives everything. In each pass it runs the one-time "before" hooks,
 * then repeatedly asks doUpgradeDatabase to run the single next step, which it finds by reflection
 * from the method name, and after each clean step it writes the new version into the project
 * settings. It then runs the "after" hooks. DbExceptions are absorbed and counted per stored
 * version and per pass; a pass that absorbed any is repeated, up to four passes, and an exception
 * is let through once a limit is exceeded. A static counter of live instances makes
 * UpgradeDatabase skip every step while more than one converter exists, so instances must be
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core;
using UnicodeString = NorvoFen.LegacyRuntimeBase.Sys.UnicodeString;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core {
    public sealed class TemplateProjectUpgradeConverter : IDisposable {
        #region Constants

        /// <summary>
        /// Highest version a performUpdateToVersion method exists for; doUpgradeDatabase looks up
        /// one method per number from 1 to this value, so raising it needs a matching method.
        /// </summary>
        private const int LatestDatabaseVersion = 27;
        /// <summary>
        /// Number of full passes UpgradeDatabase makes at most; a pass is repeated only when it
        /// absorbed at least one DbException.
        /// </summary>
        private const int MaxLoopRetryCount = 4;
        /// <summary>
        /// Per stored version, the fifth DbException (count 5 &gt; 4) is rethrown instead of
        /// ignored.
        /// </summary>
        private const int MaxErrorCountPerVersion = 4;
        /// <summary>
        /// Absorbed DbExceptions allowed in one pass; the 21st is rethrown. The count is reset at
        /// the start of each pass.
        /// </summary>
        private const int MaxTotalErrorCount = 20;

        #endregion

        #region Fields

        /// <summary>
        /// Shared by all instances: raised in the constructor and lowered once in Dispose or the
        /// finalizer, so a converter that is never disposed keeps it raised until it is collected.
        /// </summary>
        private static int _instanceCount;
        /// <summary>
        /// When set, the before/after hooks run even if the stored version is already current.
        /// </summary>
        private readonly bool _force;
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly IUpgradeInfoSink _infoSink;
        private readonly Ralvenor.VoyagerLibrary.Common.IO.Cancelable _progress;
        private readonly TemplateProject _templateProject;
        private bool _disposed;

        /// <summary>
        /// Failure counts keyed by the stored version (not version plus offset); kept across
        /// passes, unlike _totalErrorCount.
        /// </summary>
        private readonly Dictionary<int, int> _errorCounts = new Dictionary<int, int>();

        /// <summary>
        /// Guards the decrement so Dispose and the finalizer together lower _instanceCount only
        /// once.
        /// </summary>
        private bool _needDecInstanceCount;
        private int _totalErrorCount;

        #endregion

        #region Constructors

        public TemplateProjectUpgradeConverter(
            IUpgradeInfoSink infoSink,
            IRuntimeBusinessLogicHost host,
            TemplateProject templateProject,
            bool force,
            Ralvenor.VoyagerLibrary.Common.IO.Cancelable progress) {
            _instanceCount++;
            _needDecInstanceCount = true;

            _infoSink = infoSink;
            _host = host;
            _force = force;
            _progress = progress;
            _templateProject = templateProject;
        }

        #endregion

        #region Properties

        /// <summary>
        /// False both when the project is current (27) and when it is newer than 27; the newer case
        /// is only caught by checkNeedUpgradeDatabase.
        /// </summary>
        public bool NeedUpgradeDatabase {
            get {
                int currentVersion = currentDatabaseVersion;
                bool retValue = currentVersion < LatestDatabaseVersion;
                return retValue;
            }
        }

        /// <summary>
        /// Set before a step is invoked, so it is true even when that step then throws.
        /// </summary>
        public bool ReallyAnythingDone { get; private set; }

        /// <summary>
        /// With 0 here, doUpgradeDatabase starts at version 1 and performOneTimeUpdateBefore
        /// rejects only negative stored versions.
        /// </summary>
        private static int minimumAllowedDatabaseVersion {
            get { return 0; }
        }

        private int currentDatabaseVersion {
            get {
                // Parses the settings string, with 0 passed as the fallback argument for a value
                // that doesn't convert.
                int retValue = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToInt32(
                    _templateProject.Settings.DatabaseVersion, 0);
                return retValue;
            }
            set {
                // Written with the invariant culture so the stored text stays plain digits, such
                // as "21", whatever the current culture.
                _templateProject.Settings.DatabaseVersion =
                    value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Explicit implementation, so callers need a using block or a cast to IDisposable to
        /// release the instance count.
        /// </summary>
        void IDisposable.Dispose() {
            if (!_disposed) {
                _disposed = true;

                if (_needDecInstanceCount) {
                    _needDecInstanceCount = false;
                    _instanceCount--;
                }
            }
        }

        /// <summary>
        /// Runs Dispose from the finalizer so a leaked instance still lowers _instanceCount, though
        /// only after garbage collection.
        /// </summary>
        ~TemplateProjectUpgradeConverter() {
            ((IDisposable)this).Dispose();
        }

        #endregion

        /// <summary>
        /// Tells whether the step at stored version plus versionOffset still lies below 27. For
        /// example, stored 20 with offset 0 gives target 20 &lt; 27, so true; stored 26 with offset
        /// 1 gives 27, so false and the loop ends. A project stored at 30 gives target 30 &gt; 27
        /// and throws, since this program knows no steps for it.
        /// </summary>
        private bool checkNeedUpgradeDatabase(int versionOffset) {
            int targetDatabaseVersion = currentDatabaseVersion + versionOffset;

            bool mustUpgradeProgram = targetDatabaseVersion > LatestDatabaseVersion;

            if (mustUpgradeProgram) {
                MustUpdateProgramException tooNewEx = new MustUpdateProgramException(
                    string.Format(
                        TemplateUpgradingResources.
                            WebDatabaseTooNewByDatabaseVersion,
                        targetDatabaseVersion,
                        LatestDatabaseVersion));
                // Context for logs and message boxes: the project folder and the offset that
                // produced the target.
                tooNewEx.Data["File path"] = _templateProject.ProjectFolderPath.FullName;
                tooNewEx.Data["Version offset"] = versionOffset;

                // Marks the exception so callers can show it as an OK message box with an
                // exclamation icon.
                MessageExceptionBoxHelper.MarkAsMessageBoxPossible(tooNewEx, MessageBoxIcon.Exclamation,
                                                                   MessageBoxButtons.OK);
                throw (tooNewEx);
            }

            return targetDatabaseVersion < LatestDatabaseVersion;
        }

        #region Public methods

        /// <summary>
        /// Upgrades one version per loop turn and saves the version after each step that ran
        /// without an absorbed error. If a DbException is absorbed, versionOffset moves past the
        /// failing step, and later steps in that pass still run but no longer save the version, so
        /// the stored value stays at the last clean step and the next pass retries from there.
        /// Store is called even when the upgrade is skipped.
        /// </summary>
        public void UpgradeDatabase() {
            // Skips all upgrading while another converter instance is alive (count above 1); only
            // Store below runs.
            if (_instanceCount <= 1) {
                for (int totalLoopRetryIndex = 0;
                     totalLoopRetryIndex < MaxLoopRetryCount;
                     totalLoopRetryIndex++) {
                    // Resets the per-pass limit; the per-version counts in _errorCounts carry
                    // over.
                    _totalErrorCount = 0;

                    bool needUpgradeDatabase = NeedUpgradeDatabase;
                    if (_force || needUpgradeDatabase) {
                        performOneTimeUpdateBefore();
                    }

                    int versionOffset = 0;

                    // Taken after the before-hooks, so DbExceptions they absorbed don't stop
                    // version saving in this pass.
                    int initialTotalErrorCount = _totalErrorCount;

                    while (checkNeedUpgradeDatabase(versionOffset)) {
                        // Lets the caller abort between steps via the shared progress object.
                        CancelHelper.CheckThrowCancel(_progress, null);

                        try
                        {
                            // Trace: stored 20 and offset 0 make doUpgradeDatabase run step 21 and
                            // return 21; with no new errors the stored version becomes 21 and the
                            // next turn runs 22, until 27 ends the loop.
                            int retVersion = doUpgradeDatabase(currentDatabaseVersion + versionOffset,
                                LatestDatabaseVersion);

                            // No DbException was absorbed in this pass, so the returned version
                            // can be saved and the offset cleared.
                            if (_totalErrorCount <= initialTotalErrorCount) {
                                versionOffset = 0;

                                // Guards against 0, which doUpgradeDatabase returns when it ran no
                                // step, and against moving the version backwards.
                                if (retVersion != 0 && retVersion > currentDatabaseVersion) {
                                    currentDatabaseVersion = retVersion;
                                }
                            } else {
                                // An earlier absorbed error in this pass blocks saving; moving the
                                // offset still advances the loop so it ends.
                                versionOffset++;
                            }
                        }
                        catch (TargetInvocationException x)
                        {
                            // InvokeMember wraps exceptions thrown inside a step, so the
                            // DbException has to be taken from InnerException.
                            if (x.InnerException is DbException)
                            {
                                // handleLocalDBException returns true when a limit is exceeded;
                                // only a false result lets the loop skip this step.
                                bool retry = !handleLocalDBException(x.InnerException as DbException);

                                if (retry) versionOffset++;
                                else
                                {
                                    // Rethrows the wrapper exception as it was caught, not the
                                    // inner DbException.
                                    throw;
                                }
                            }
                            else
                            {
                                throw;
                            }
                        }
                        catch (DbException dbx)
                        {
                            // Catches DbExceptions raised outside the reflected step call, and
                            // applies the same limits as above.
                            bool retry = !handleLocalDBException(dbx);

                            if (retry) versionOffset++;
                            else
                            {
                                throw;
                            }
                        }
                    }

                    // Uses the needUpgradeDatabase value read before the steps ran, so the
                    // after-hooks run in the same pass as the before-hooks.
                    if (_force || needUpgradeDatabase) {
                        performOneTimeUpdateAfter();
                    }

                    // A pass that absorbed no DbException is final; otherwise another pass starts,
                    // up to MaxLoopRetryCount.
                    if (_totalErrorCount <= 0) {
                        break;
                    }
                }
            }

            // Persists the project, including any DatabaseVersion values written through the
            // setter.
            _templateProject.Store();
        }

        /// <summary>
        /// Returns true when the caller should rethrow. First the count for the current stored
        /// version is raised; above 4 it gives up. Otherwise the exception also counts against the
        /// per-pass total through handleGlobalDBException, which may give up too. A false result
        /// means the exception is ignored.
        /// </summary>
        private bool handleLocalDBException(Exception dbx) {
            LogCentral.Current.LogError("Caught DbException while upgrading web project.", dbx);

            int errorCount;
            // TryGetValue leaves errorCount at 0 for a version seen for the first time, so its
            // first failure becomes 1.
            _errorCounts.TryGetValue(currentDatabaseVersion, out errorCount);
            errorCount++;
            _errorCounts[currentDatabaseVersion] = errorCount;

            if (errorCount > MaxErrorCountPerVersion) {
                LogCentral.Current.LogError(
                    string.Format(
                        "Too ({0} of {1} allowed) often caught DbException for upgrading version {2} to {3}. Letting exception pass through now.",
                                  errorCount, MaxErrorCountPerVersion,
                        currentDatabaseVersion, currentDatabaseVersion + 1), dbx);
                return true;
            } else {
                if (handleGlobalDBException(dbx)) return true;

                LogCentral.Current.LogError(
                    string.Format(
                        "Ignoring  DbException ({0} of {1} allowed times) for upgrading version {2} to {3}. ",
                                  errorCount, MaxErrorCountPerVersion, currentDatabaseVersion,
                        currentDatabaseVersion + 1), dbx);

                return false;
            }
        }

        /// <summary>
        /// Raises the per-pass total and returns true once it exceeds 20, telling the caller to
        /// rethrow.
        /// </summary>
        private bool handleGlobalDBException(Exception dbx) {
            LogCentral.Current.LogError("Caught DbException while upgrading web project.", dbx);

            _totalErrorCount++;
            if (_totalErrorCount > MaxTotalErrorCount) {
                LogCentral.Current.LogError(
                    string.Format(
                        "Maximum total error count reached ({0} of {1} allowed) often caught while upgrading version {2} to {3}. Letting exception pass through now.",
                                  _totalErrorCount, MaxTotalErrorCount, currentDatabaseVersion,
                        currentDatabaseVersion + 1), dbx);
                return true;
            }

            return false;
        }

        #endregion

        #region Internal upgrade procedures

        /// <summary>
        /// Rejects stored versions below the minimum, then runs the before-hooks, where a
        /// DbException is absorbed unless the per-pass total is exceeded. Because every hook runs
        /// inside one try, an absorbed exception skips the hooks after the one that threw.
        /// </summary>
        private void performOneTimeUpdateBefore() {
            if (currentDatabaseVersion < minimumAllowedDatabaseVersion) {
                ApplicationException tooOldEx = new ApplicationException(
                    string.Format(TemplateUpgradingResources.OpenInPreviousVersion, currentDatabaseVersion,
                        minimumAllowedDatabaseVersion));
                // Each link is checked so that building the exception's path data cannot itself
                // fail.
                if (_templateProject != null && _templateProject.Settings != null &&
                    _templateProject.Settings.BaseFolder != null) {
                    tooOldEx.Data["Path"] = _templateProject.Settings.BaseFolder.FullName;
                }

                throw (tooOldEx);
            }

            try {
                performOneTimeUpdateBeforeV09();
                performOneTimeUpdateBeforeV10();
                performOneTimeUpdateBeforeV11();
                performOneTimeUpdateBeforeV12();
            } catch (DbException dbx) {
                if (handleGlobalDBException(dbx)) {
                    throw;
                }
            }
        }

        /// <summary>
        /// Same absorb-or-rethrow handling as the before-hooks, applied to the after-hooks.
        /// </summary>
        private void performOneTimeUpdateAfter() {
            try {
                performOneTimeUpdateAfterV09();
                performOneTimeUpdateAfterV10();
                performOneTimeUpdateAfterV11();
                performOneTimeUpdateAfterV12();
            } catch (DbException dbx) {
                if (handleGlobalDBException(dbx)) {
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs only the first step whose number is above currentVersion and returns that number;
        /// retryUpdates blocks every later match in the same call. With currentVersion 27 or higher
        /// no step runs and 0 is returned. Steps are found by name, so a version number without a
        /// matching method makes InvokeMember throw.
        /// </summary>
        private int doUpgradeDatabase(int currentVersion, int latestVersion) {
            LogCentral.Current.LogInfo(string.Format(
                "About to upgrade template project '{0}'. Current version is {1}, latest version is {2}...",
                _templateProject.Settings.BaseFolder.FullName,
                currentVersion, latestVersion));

            bool retryUpdates = false;
            int actualVersion = 0;
            for (int version = minimumAllowedDatabaseVersion + 1;
                 version <= LatestDatabaseVersion;
                 version++) {
                if (!retryUpdates && currentVersion < version) {
                    // Builds names such as "performUpdateToVersion21"; renaming a step method
                    // breaks this lookup.
                    string versionMethodName = string.Format("performUpdateToVersion{0}", version);
                    ReallyAnythingDone = true;
                    // Searches public and non-public instance methods on this object and calls the
                    // step with no arguments.
                    GetType().InvokeMember(versionMethodName,
                        BindingFlags.InvokeMethod | BindingFlags.Instance |
                        BindingFlags.NonPublic | BindingFlags.Public,
                        null,
                        this,
                        null);
                    retryUpdates = true;
                    actualVersion = version;
                }
            }

            LogCentral.Current.LogInfo(string.Format(
                "Finished upgrading template project '{0}' to version {1}.",
                _templateProject.Settings.BaseFolder.FullName,
                actualVersion));

            return actualVersion;
        }

        #region Before Version 12

        private void performOneTimeUpdateBeforeV12() {
        }

        private void performOneTimeUpdateAfterV12() {
        }

        #endregion

        #region Before Version 11

        private void performOneTimeUpdateBeforeV11() {
        }

        private void performOneTimeUpdateAfterV11() {
        }

        #endregion

        #region After Version 15

        /// <summary>
        /// Still needed although empty, so that the reflective lookup for version 16 finds a
        /// method.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion16() {
            // Nothing to do
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion17() {
            
            // Each edit builds its own helper over the same host and project; the order of the
            // calls is the order of the edits.
            new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ReplaceScriptSyntax();
            new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ReplaceTitleTag();
            new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeMetaContentLanguage();

            new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeMetaDescription();
            new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeMetaKeywords();
            new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeMetaRobots();
           
            new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeGoogleAnalytics();

            new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeFooterScript();
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion18() {
            
            // Runs all of step 17's edits again before the Header and News marker edits.
            performUpdateToVersion17();

            if (!_templateProject.IsWidgetsTemplateProject) {
                XmlDocument templateXmlDocument = _templateProject.TemplateXmlDocument;

                XmlNodeList standardHeaderTextList =
                    templateXmlDocument.SelectNodes(
                        "/template/items/item[@type='Article' and @articlestyle='Header']/text");
                if (standardHeaderTextList != null) {
                    foreach (XmlNode node in standardHeaderTextList) {
                        // If the text sits in a CDATA section, that section is edited directly so
                        // the markup stays in CDATA rather than the element's children being
                        // replaced by one text node.
                        XmlNode finalNode = node.FirstChild is XmlCDataSection ? node.FirstChild : node;

                        string innerText = finalNode.InnerText;
                        // Skips items that already have an ArticleArea tag or a start marker, so
                        // running this step twice adds no second pair.
                        if (innerText.IndexOf("<zp:tag name=\"ArticleArea\">", StringComparison.InvariantCultureIgnoreCase) <
                            0 &&
                            innerText.IndexOf("#text(inline-editing-article-start)", StringComparison.InvariantCultureIgnoreCase) < 0) {
                            // The markers wrap everything between the first slide div's opening
                            // tag and the last closing div. For "<div class=\"slide\">X</div>",
                            // begin is 0 and end is 20; the end marker goes in at 20 and the start
                            // marker at 19 (begin plus the tag length), leaving X between the two
                            // markers.
                            int begin = innerText.IndexOf("<div class=\"slide\">",
                                                          StringComparison.InvariantCultureIgnoreCase);
                            int end = innerText.LastIndexOf("</div>", StringComparison.InvariantCultureIgnoreCase);

                            // Inserts at the end position first, so the begin index, which lies
                            // before it, stays valid for the second insert.
                            if (begin >= 0 && end > 0 && end > begin) {
                                innerText = innerText.Insert(end, "#text(inline-editing-article-end)");
                                innerText = innerText.Insert(
                                    begin + "<div class=\"slide\">".Length, "#text(inline-editing-article-start)");
                                finalNode.InnerText = innerText;
                            }
                        }
                    }
                }


                standardHeaderTextList =
                    templateXmlDocument.SelectNodes(
                        "/template/items/item[@type='Article' and @articlestyle='News']/text");
                if (standardHeaderTextList != null) {
                    foreach (XmlNode node in standardHeaderTextList) {
                        XmlNode finalNode = node.FirstChild is XmlCDataSection ? node.FirstChild : node;

                        string innerText = finalNode.InnerText;
                        int existingStartTagIndex = innerText.IndexOf("#text(inline-editing-article-start)",
                                                                      StringComparison.InvariantCultureIgnoreCase);
                        if (
                            innerText.IndexOf("<zp:tag name=\"ArticleArea\">", StringComparison.InvariantCultureIgnoreCase) <
                            0 &&
                            existingStartTagIndex < 0) {
                            // Finds the first opening div whose tag text mentions newsbox; the
                            // lazy parts stop at the first ">" not preceded by "$", and Singleline
                            // lets the match cross line breaks.
                            System.Text.RegularExpressions.Match beginMatch =
                                System.Text.RegularExpressions.Regex.Match(innerText,
                                                                           "<div.*?newsbox.*?(?<!\\$)>",
                                                                           System.Text.RegularExpressions.RegexOptions.
                                                                               IgnoreCase |
                                                                           System.Text.RegularExpressions.RegexOptions.
                                                                               Singleline);

                            int end = innerText.LastIndexOf("</div>", StringComparison.InvariantCultureIgnoreCase);

                            // Requires a newsbox opening tag followed later by a closing div; then
                            // the end marker is inserted first so that the match position stays
                            // valid.
                            if (beginMatch.Success && end > 0 && end > beginMatch.Index) {
                                if (existingStartTagIndex < beginMatch.Index || existingStartTagIndex > end) {
                                    innerText = innerText.Insert(end, "#text(inline-editing-article-end)");
                                    innerText =
                                        innerText.Insert(
                                            beginMatch.Index + beginMatch.Length,
                                            "#text(inline-editing-article-start)");
                                    finalNode.InnerText = innerText;
                                }
                            }
                        }
                    }

                    // One save writes both the Header and the News edits, since both loops change
                    // the same in-memory document.
                    templateXmlDocument.Save(_templateProject.XmlFilePath);
                }
            }
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion19() {
            
            if (!_templateProject.IsWidgetsTemplateProject) {
                XmlDocument templateXmlDocument = _templateProject.TemplateXmlDocument;

                // Selects FontStyle tags named ArticleArea under template/tags.
                XmlNodeList styleTagList =
                    templateXmlDocument.SelectNodes(
                        "/template/tags/tag[@type='FontStyle' and @name='ArticleArea']");
                if (styleTagList != null) {
                    // Copies the matches into a list first so that removing nodes does not disturb
                    // the enumeration.
                    var tagsToRemove = styleTagList.Cast<XmlNode>().ToList();
                    foreach (XmlNode nodeToRemove in tagsToRemove) {
                        XmlNode parentNode = nodeToRemove.ParentNode;
                        if (parentNode != null) {
                            parentNode.RemoveChild(nodeToRemove);
                        }
                    }

                    templateXmlDocument.Save(_templateProject.XmlFilePath);
                }
            }
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion20() {
            
            if (!_templateProject.IsWidgetsTemplateProject) {
                // Rewrites each file directly in the templates folder, writing back only when the
                // helper changed the text and using the host's encoding and BOM settings.
                ZlpDirectoryInfo templateFolder = _templateProject.Settings.TemplatesFolder;
                foreach (ZlpFileInfo templateFile in templateFolder.GetFiles()) {
                    Encoding readEnc;
                    string fileText = UnicodeString.ReadTextFile(
                        templateFile, out readEnc);
                    string modified = FromV11.TemplateProjectUpgradeHelper.RemoveNoScript(fileText);
                    if (modified != fileText) {
                        UnicodeString.WriteTextFile(templateFile, modified, _host.WrittenTextFileEncoding,
                                                    _host.WriteTextFilesWithBomIfApplicable,
                                                    UnicodeString.HtmlCharSetChange.Change);
                    }
                }
            }
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion21() {
            
            if (!_templateProject.IsWidgetsTemplateProject) {
                ZlpDirectoryInfo templateFolder = _templateProject.Settings.TemplatesFolder;
                foreach (ZlpFileInfo templateFile in templateFolder.GetFiles()) {
                    Encoding readEnc;
                    string fileText = UnicodeString.ReadTextFile(
                        templateFile, out readEnc);
                    // Same read-transform-write pattern as step 20, with the news area change as
                    // the transform.
                    string modified = FromV11.TemplateProjectUpgradeHelper.ChangeNewsArea(fileText);
                    if (modified != fileText) {
                        UnicodeString.WriteTextFile(templateFile, modified, _host.WrittenTextFileEncoding,
                                                    _host.WriteTextFilesWithBomIfApplicable,
                                                    UnicodeString.HtmlCharSetChange.Change);
                    }
                }
            }
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion22() {
            
            if (!_templateProject.IsWidgetsTemplateProject) {
                FromV11.TemplateProjectUpgradeHelper upgrHelper = new FromV11.TemplateProjectUpgradeHelper();
                // Passes the info sink so the helper can report templates that are not UTF-8;
                // nothing is rewritten here.
                upgrHelper.CheckWarnNonUtf8(_infoSink, _host, _templateProject);
            }
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion23() {
            
            if (!_templateProject.IsWidgetsTemplateProject) {
                // Runs the V10 file check on every file the template file manager lists, before
                // the project-wide edits.
                ZlpFileInfo[] files = _templateProject.TemplateFileManager.GetFilePaths("*.*");
                foreach (ZlpFileInfo file in files) {
                    new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).CheckInsertAndModifyV10TemplateFile(file);
                }

                new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ReplaceScriptSyntax();
                new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ReplaceTitleTag();
                new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeMetaContentLanguage();

                new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeMetaDescription();
                new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeMetaKeywords();
                new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeMetaRobots();

                new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeGoogleAnalytics();
                new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeFooterScript();
                // Beyond the edits of step 17, this step also renames the news area.
                new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).RenameNewsArea();
            }
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion24() {
            // Repeats every edit of step 23 unchanged.
            performUpdateToVersion23();
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion25() {
            
            if (FromV11.TemplateXmlRenamerHelper.IsLegacyTemplateXmlFile(_templateProject.ProjectFolderPath)) {
                // Upgrade only if it's a legacy naming.
                new FromV11.TemplateXmlRenamer(_templateProject.ProjectFolderPath).Convert(null);
            }
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion26() {
            
            // Renames areas before the Standard and News grids are deleted and the news area is
            // renamed.
            FromV11.TemplateProjectUpgradeHelper.RenameAreas(_templateProject);

            FromV11.TemplateProjectUpgradeHelper.DeleteAreaGrids(_templateProject, new[] {
                "Standard", "News"
            });

            new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).RenameNewsArea();
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion27() {
            
            // Only the font tag templates are replaced in this step.
            FromV11.TemplateProjectUpgradeHelper.ReplaceLegacyFontTagTemplates(_templateProject);
        }

        #endregion

        #region Before Version 10

        private void performOneTimeUpdateBeforeV10() {
        }

        private void performOneTimeUpdateAfterV10() {
        }

        #endregion

        #region After Version 08

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion9() {
            // Adds a ThickBox stylesheet link to each template file that doesn't mention
            // thickbox.css, with the check ignoring case.
            ZlpDirectoryInfo templateFolder = _templateProject.Settings.TemplatesFolder;
            if (templateFolder.Exists) {
                ZlpFileInfo[] templateFiles = templateFolder.GetFiles();
                foreach (ZlpFileInfo templateFile in templateFiles) {
                    Encoding readEnc;
                    string fileText = UnicodeString.ReadTextFile(
                        templateFile, out readEnc);

                    if (fileText.IndexOf("thickbox.css", StringComparison.InvariantCultureIgnoreCase) < 0) {
                        // Inserts the link and a line break before every exact "</head>"; that
                        // search is case-sensitive, so a file with "</HEAD>" stays unchanged and
                        // is not written.
                        string modified = fileText.Replace("</head>", string.Format(
                            "{0}{1}</head>",
                            "<link rel=\"stylesheet\" type=\"text/css\" href=\"#page(path_to_root)media/Scripting/ThickBox/thickbox.css\" media=\"screen\">",
                            Environment.NewLine));
                        if (modified != fileText) {
                            // Unlike steps 20 and 21, this write uses UTF-8 with a BOM instead of
                            // the host's settings.
                            UnicodeString.WriteTextFile(templateFile, modified, Encoding.UTF8, true,
                                                        UnicodeString.HtmlCharSetChange.Change);
                        }
                    }
                }
            }
        }

        #endregion

        #region After Version 09

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion10() {
            // Counts grids of type Area whose name matches the localized News resource text.
            int templateCount = 0;
            XmlNodeList gridNodeList = _templateProject.TemplateXmlDocument.SelectNodes("template/grids/grid");
            if (gridNodeList != null) {
                foreach (XmlNode currentNode in gridNodeList) {
                    if (FromV09.TemplateProjectUpgradeHelper.IsTemplateWithNameAndType(
                        currentNode, TemplateUpgradingResources.Str_TemplateProjectUpgradeConverter_PerformUpdateToVersion10_News, "Area")) {
                        templateCount++;
                    }
                }
            }

            // Adds a News Area grid only when none exists, so running the step again adds no
            // duplicate.
            if (templateCount <= 0) {
                XmlNode gridsNode = _templateProject.TemplateXmlDocument.SelectSingleNode("template/grids");
                if (gridsNode == null) {
                    // A template XML without a template/grids element cannot take the new grid and
                    // stops the step.
                    throw new Exception(TemplateUpgradingResources.NoGridsXmlNode);
                }

                XmlElement newAreaGridElement = _templateProject.TemplateXmlDocument.CreateElement("grid");
                gridsNode.AppendChild(newAreaGridElement);

                XmlAttribute nameAttribute = _templateProject.TemplateXmlDocument.CreateAttribute("name");
                nameAttribute.InnerText = TemplateUpgradingResources.Str_TemplateProjectUpgradeConverter_PerformUpdateToVersion10_News;
                newAreaGridElement.Attributes.Append(nameAttribute);

                XmlAttribute typeAttribute = _templateProject.TemplateXmlDocument.CreateAttribute("type");
                typeAttribute.InnerText = "Area";
                newAreaGridElement.Attributes.Append(typeAttribute);
                
                // Saved immediately, since this step changes the document directly.
                _templateProject.TemplateXmlDocument.Save(_templateProject.XmlFilePath);
            }
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion11() {
            // Adds the file-upload form template only when the project lacks one.
            TextTemplate templ = _templateProject.TextTemplateManager.GetTextTemplate("Form_FileUpload");
            if (templ == null) {
                new FromV09.TemplateProjectUpgradeHelper(_templateProject).AddTextTemplate(
                    "Form_FileUpload", "form",
                    "<td valign=\"top\">%LABEL</td><td valign=\"top\"><input type=\"file\" name=\"F%FIELD\"></td>");
            }
            IEnumerable<TextTemplate> allTextTemplates = _templateProject.TextTemplateManager.GetAll();
            if (allTextTemplates != null) {
                foreach (TextTemplate tt in allTextTemplates) {
                    // Text.Contains is case-sensitive here. Every "<form" in a matching template
                    // gains the enctype, for example "<form action=\"x\">" becomes "<form
                    // enctype=\"multipart/form-data\" action=\"x\">"; templates that already
                    // contain multipart/form-data are skipped.
                    if (tt.Type == TextTemplate.TextTemplateType.Form && tt.Value.Contains("<form") &&
                        !tt.Value.Contains("multipart/form-data")) {
                        new FromV09.TemplateProjectUpgradeHelper(_templateProject).ChangeTextTemplate(
                            tt, tt.Value.Replace("<form", "<form enctype=\"multipart/form-data\""));
                    }
                }
            }
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion12() {
            // Adds the hidden-field form template only if it is missing.
            TextTemplate templ = _templateProject.TextTemplateManager.GetTextTemplate("Form_AdditionalText");
            if (templ == null) {
                new FromV09.TemplateProjectUpgradeHelper(_templateProject).AddTextTemplate(
                    "Form_AdditionalText", "form",
                    "<input type = \"hidden\" name=\"F%FIELD\" value = \"%LABEL\">");
            }
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion13() {
            // Renames the type value Formular to Form on grids, items, tags and texts; the
            // before-hooks also run this in every pass.
            FromV09.TemplateProjectUpgradeHelper upgrHelper = new FromV09.TemplateProjectUpgradeHelper(_templateProject);
            upgrHelper.ChangeType("template/grids/grid", "Formular", "Form");
            upgrHelper.ChangeType("template/items/item", "Formular", "Form");
            upgrHelper.ChangeType("template/tags/tag", "Formular", "Form");
            upgrHelper.ChangeType("template/texts/text", "Formular", "Form");
        }

        /// <summary>
        /// Still needed although empty, so that the reflective lookup for version 14 finds a
        /// method.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion14() {
            // Nothing to do...
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion15() {
            // Adds the password-field form template only if it is missing.
            TextTemplate templ = _templateProject.TextTemplateManager.GetTextTemplate("Form_Text_Password");
            if (templ == null) {
                new FromV09.TemplateProjectUpgradeHelper(_templateProject).AddTextTemplate(
                    "Form_Text_Password", "form",
                    "<input type=\"password\" name=\"F%FIELD\" value=\"%DEFAULT\" size=\"%WIDTH\">");
            }
        }

        #endregion

        #region Before Version 09

        private void performOneTimeUpdateBeforeV09() {
            // A missing template XML file ends the upgrade; this exception is not a DbException,
            // so it is not absorbed.
            if (!ZlpIOHelper.FileExists(_templateProject.XmlFilePath)) {
                throw (new System.IO.FileNotFoundException());
            }

            // Runs the Formular-to-Form renames and the script syntax replacement in every pass,
            // whatever the stored version.
            performUpdateToVersion13();
            performUpdateToVersion1();
        }

        private void performOneTimeUpdateAfterV09() {
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion1() {
            new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ReplaceScriptSyntax();
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion2() {
            // Versions 2 to 7 repeat version 1's script syntax replacement.
            performUpdateToVersion1();
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion3() {
            performUpdateToVersion1();
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion4() {
            performUpdateToVersion1();
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion5() {
            performUpdateToVersion1();
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion6() {
            performUpdateToVersion1();
        }

        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion7() {
            performUpdateToVersion1();
        }

        /// <summary>
        /// Still needed although empty, so that the reflective lookup for version 8 finds a method.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private void performUpdateToVersion8() {
            // Nothing to do.
        }

        #endregion

        #endregion
    }
}
