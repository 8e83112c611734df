using System;
using System.IO;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Storage;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.ProjectLocking
{
    /// <summary>
    /// This class is the central manager for all project locking operations. Please do not use individual components of 'project locking'!
    /// </summary>
    public class ProjectLockManager
    {
        /// <summary>
        /// Private class variables.
        /// </summary>

        private readonly ProjectLockController _projectLockController;
        /// <summary>
        /// Indicates the duration of the project lock. After this timespan the lock is prolonged or reinitalized.
        /// </summary>
        private readonly TimeSpan _keepAliveInterval;
        /// <summary>
        /// Indicated the last time the project lock was updated.
        /// </summary>
        private DateTime _lastKeepAlive;

        #region c´tors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectLockManager"/> class.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="projectBaseFolderPath">The project base folder path.</param>
        public ProjectLockManager(WebProject project, DirectoryInfo projectBaseFolderPath)
        {
            // All lock operations go through this controller, so the manager adds only the
            // keep-alive throttling on top of it.
            _projectLockController = new ProjectLockController(project, projectBaseFolderPath);
            // ProcessProjectLock refreshes the lock at most once per this interval; calls in
            // between only log and return.
            _keepAliveInterval = TimeSpan.FromSeconds(60);
            // Starting at MinValue makes the first ProcessProjectLock call always exceed the
            // interval, so the lock is checked at once.
            _lastKeepAlive = DateTime.MinValue;
        }
        #endregion

        /// <summary>
        /// Gets the IsLockMode of the current project.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the project is in lock mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsLockMode
        {
            // Reads and writes pass straight to the controller; IsProjectLockMode also requires
            // the stored lockProjectUponLoading setting, which defaults to true when missing or
            // unreadable.
            get => _projectLockController.IsLockMode;
            set => _projectLockController.IsLockMode = value;
        }

        /// <summary>
        /// Gets whether project lock mode is active, i.e. defined.
        /// </summary>
        public bool IsProjectLockMode => IsLockMode && DefaultAllowLockMode;

        /// <summary>
        /// Gets whether the default is to allow lock mode.
        /// </summary>
        /// <value>
        /// <c>true</c> if [default allow lock mode]; otherwise, <c>false</c>.
        /// </value>
        public static bool DefaultAllowLockMode => ConvertHelper.ToBoolean(
            PersistanceHelper.RestoreValue("lockProjectUponLoading"), true);

        /// <summary>
        /// Checks whether the project is locked by someone else.
        /// </summary>
        /// <returns></returns>
        public bool IsLockedByOther() => _projectLockController.IsLockedByOther();

        /// <summary>
        /// Checks the write lock.
        /// </summary>
        public void CheckWriteLock() => _projectLockController.CheckWriteLock();

        /// <summary>
        /// Reinitialize the lock
        /// </summary>
        public void Reinitialize() => _projectLockController.Reinitialize();

        /// <summary>
        /// Releases own lock.
        /// </summary>
        public void ReleaseOwnLock() => _projectLockController.ReleaseOwnLock();

        /// <summary>
        /// Processes the lock.
        /// </summary>
        public void ProcessProjectLock()
        {
            // Local time is used for both stamps; a clock change can make the gap negative or
            // large, which skips or forces one refresh.
            DateTime now = DateTime.Now;
            // The difference must be strictly greater than the interval: with the last refresh at
            // 10:00:00, a call at 10:01:00 is skipped and one at 10:01:01 runs.
            if (now - _lastKeepAlive > _keepAliveInterval)
            {
                LogAndTraceHelper.LogInfo(
                    $"{nameof(ProjectLockManager)}.{nameof(ProcessProjectLock)}(): Processing project lock, because keep-alive interval " +
                    $"'{_keepAliveInterval}' reached (last one was '{_lastKeepAlive}').");
                // The timestamp is taken before the check, so a CheckWriteLock that throws still
                // counts as a refresh and the next attempt waits a full interval.
                _lastKeepAlive = now;

                _projectLockController.CheckWriteLock();
            }
            else
            {
                LogAndTraceHelper.LogInfo(
                    $"{nameof(ProjectLockManager)}.{nameof(ProcessProjectLock)}(): Skipping, because keep-alive interval " +
                    $"'{_keepAliveInterval}' not yet reached (last one was '{_lastKeepAlive}').");
            }
        }
    }
}
