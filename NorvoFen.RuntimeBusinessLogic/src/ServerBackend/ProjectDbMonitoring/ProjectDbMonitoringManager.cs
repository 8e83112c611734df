/*
 * Tracks changes to a web project's database and turns them into rewrites of the project's status
 * file. When the project is loaded, in server backend mode and allowed by the global kill switch,
 * the manager subscribes to the data querier's modification event and records one timestamped
 * entry per SQL statement that names a listed table. A flush clears the entries and has
 * ProjectDbMonitoringController rewrite the status file. It runs on demand, or once the oldest
 * entry is five minutes old when the next change arrives. A static bag of weak references lets a
 * flush on one instance also clear the pending entries of other live instances.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaLongPaths;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.ProjectDbMonitoring
{
    [DebuggerDisplay("Item count = {" + nameof(itemCount) + "}")]
    public class ProjectDbMonitoringManager
    {
        /// <summary>
        /// Shared by all instances. Each constructor adds its own list by weak reference, together
        /// with its ID, so the bag does not keep a collected manager's list alive while Flush can
        /// still reach the lists of other instances.
        /// </summary>
        private static readonly ConcurrentBag<FlushInfo> _additionalReferences = new ConcurrentBag<FlushInfo>();

        /// <summary>
        /// Age in minutes that the oldest pending entry must reach before checkFlush writes the
        /// status file.
        /// </summary>
        private const int oldestMinutes = 5;

        /// <summary>
        /// Matched as case-insensitive substrings of the raw SQL, brackets included, so [Page] does
        /// not match inside [PageItem].
        /// </summary>
        private static readonly string[] _tableNameWhiteList =
        {
            "[Settings]",
            "[PageItem]", "[ParagraphColumn]", "[Paragraph]", "[Container]",
            "[Page]", "[Attribute]", "[Asset]", "[PublishFileOperationJob]", "[RenderFileOperationJob]",
            "[ArticleStyle]", "[AssetCategory]",
            "[Permission]", "[User]", "[UserGroup]", "[UserMembership]",
        };

        private readonly WebProject _project;
        private readonly List<ModifiedItem> _modifiedItems = new List<ModifiedItem>();
        private readonly Guid _uniqueID = Guid.NewGuid();

        private int itemCount
        {
            get { return _modifiedItems?.Count ?? 0; }
        }

        public ProjectDbMonitoringManager(WebProject project)
        {
            LogCentral.Current.Info($"[{nameof(ProjectDbMonitoringManager)}] Constructing ID „{_uniqueID:D}“ for web project „{project}“.");

            this._project = project;

            // Active state is decided once here and changes again only through CheckReBind;
            // didBind records whether the handler was attached, so it is removed only after having
            // been added.
            isActive = getIsActive();
            if (isActive)
            {
                project.DataQuerier.DatabaseDataModified += project_DatabaseDataModified;
                didBind = true;
            }

            // Registered even when inactive, so this instance's list still takes part in other
            // instances' flushes.
            _additionalReferences.Add(new FlushInfo
            {
                ModifyItems = new WeakReference<List<ModifiedItem>>(_modifiedItems),
                UniqueID = _uniqueID,
            });
        }

        ~ProjectDbMonitoringManager()
        {
            LogCentral.Current.Info($"[{nameof(ProjectDbMonitoringManager)}] Finalizing ID „{_uniqueID:D}“ for web project „{this._project}“.");
        }

        /// <summary>
        /// Active only for a loaded project that is in server backend mode, and
        /// is allowed to sync by the global kill switch.
        /// </summary>
        private bool getIsActive()
        {
            if (this._project != null && this._project.IsLoaded)
            {
                // WebDatabaseType knows no older SQL CE 3.5 format that would be left out here.
                {
                    var backendSettings1 = new ServerBackendSettingsController(this._project, this._project.Context.GlobalFolderEnvironment);
                    if (backendSettings1.SafeIsServerBackendMode)
                    {
                        if (GlobalServerBackendKillSwitch.IsAllowedToUseServerBackend)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Call this if project settings have changed - active state may then have changed
        /// </summary>
        public void CheckReBind()
        {
            LogCentral.Current.Info($"[{nameof(ProjectDbMonitoringManager)}] About to check and rebind ID „{_uniqueID:D}“.");

            // Flushing first writes out entries gathered under the old state before the
            // subscription may be dropped.
            this.Flush();

            var isActiveNow = getIsActive();
            if (this.isActive != isActiveNow)
            {
                this.isActive = isActiveNow;
                if (isActiveNow)
                {
                    this._project.DataQuerier.DatabaseDataModified += this.project_DatabaseDataModified;
                    this.didBind = true;
                }
                else
                {
                    if (this.didBind)
                    {
                        this._project.DataQuerier.DatabaseDataModified -= this.project_DatabaseDataModified;
                        this.didBind = false;
                    }
                }
            }
        }

        private bool didBind;
        private bool isActive;

        private void project_DatabaseDataModified(object sender, Data.Base.DataModifiedEventArgs args)
        {
            if (this.isActive)
            {
                // Only statements naming a listed table count, e.g. UPDATE [Page] SET ... adds one
                // entry while a statement on an unlisted table adds none; null or empty SQL is
                // ignored.
                if (!string.IsNullOrEmpty(args.Sql))
                {
                    if (_tableNameWhiteList.Any(tn => args.Sql.ContainsNoCase(tn)))
                    {
                        this._modifiedItems.Add(new ModifiedItem { CreatedAt = DateTime.Now });
                        LogCentral.Current.Info($"[{nameof(ProjectDbMonitoringManager)}] Added one item to ID „{this._uniqueID:D}“. Count is now {this._modifiedItems.Count} items. SQL is „{args.Sql}“.");
                        this.checkFlush();
                    }
                }

            }
        }

        private void checkFlush()
        {
            // Runs only after a new entry is added, so old entries stay pending until the next
            // change or an explicit Flush. Example: with entries at 10:00 and 10:03, a change at
            // 10:05 gives a cutoff of 10:00; the oldest entry is not newer than that, so the
            // status file is written.
            if (this._modifiedItems.Any() && this._modifiedItems.Select(m => m.CreatedAt).Min() <= DateTime.Now.AddMinutes(-oldestMinutes))
            {
                this.Flush();
            }
        }

        public void Flush()
        {
            // Start as this instance's ID and count; they are replaced in the log when another
            // instance's pending list triggers the write.
            var locUnId = this._uniqueID;
            var locCount = this._modifiedItems.Count;

            // With entries of its own, the instance clears them and rewrites the status file under
            // its own ID.
            if (locCount > 0)
            {
                this._modifiedItems.Clear();

                var controller1 = new ProjectDbMonitoringController(this._project, locUnId);
                controller1.UpdateStatusFile();
            }
            else
            {
                var doFlushMainItems = false;
                // Without entries of its own, the first other live list that has entries is enough
                // to rewrite this project's status file; that list's count and ID go into the log.
                foreach (var fi in _additionalReferences)
                {
                    if (fi.ModifyItems.TryGetTarget(out var list))
                    {
                        if (list.Any())
                        {
                            locCount = list.Count;
                            locUnId = fi.UniqueID;
                            doFlushMainItems = true;
                            break;
                        }
                    }
                }

                if (doFlushMainItems)
                {
                    var controller1 = new ProjectDbMonitoringController(this._project, this._uniqueID);
                    controller1.UpdateStatusFile();
                }
            }

            // Every live list in the shared bag is cleared, this one included, so those entries
            // are not written again by their own managers.
            foreach (var fi in _additionalReferences)
            {
                if (fi.ModifyItems.TryGetTarget(out var list))
                    list.Clear();
            }

            LogCentral.Current.Info($"[{nameof(ProjectDbMonitoringManager)}] Finished flushing {locCount} items in ID „{locUnId:D}“.");
        }

        /// <summary>
        /// One entry per qualifying change; only its creation time is kept, for the five-minute
        /// check.
        /// </summary>
        private sealed class ModifiedItem
        {
            public DateTime CreatedAt { get; set; }
        }

        /// <summary>
        /// Pairs a manager's entry list, held weakly, with that manager's ID for cross-instance
        /// flushing.
        /// </summary>
        private sealed class FlushInfo
        {
            public WeakReference<List<ModifiedItem>> ModifyItems { get; set; }
            public Guid UniqueID { get; set; }
        }
    }
}
