/*
 * Forwards the cloud mode flag and the lock operations of a WebProject to its own CloudController,
 * and adds ProcessCloudLock, which repeats CheckWriteLock at most once per 60-second interval, and
 * only while cloud mode is on.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Cloud
{
    public sealed class CloudManager
    {
        #region Construction
        public CloudManager(WebProject project)
        {
            _cloudController = new CloudController(project);
            _keepAliveInterval = TimeSpan.FromSeconds(60);
            _lastKeepAlive = DateTime.MinValue;
        }
        #endregion

        #region properties
        public bool IsCloudMode
        {
            get => _cloudController.IsCloudMode;
            set => _cloudController.IsCloudMode = value;
        }
        #endregion

        #region Public methods
        public void CheckWriteLock()
        {
            _cloudController.CheckWriteLock();
        }
        #endregion

        #region Public methods
        public void Reinitialize()
        {
            _cloudController.Reinitialize();
        }
        #endregion

        #region Public methods
        public void ReleaseOwnLock()
        {
            _cloudController.ReleaseOwnLock();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Starting from DateTime.MinValue makes the first call in cloud mode check at once.
        /// Example: a check runs at 10:00:00; calls at 10:00:30 and at exactly 10:01:00 are skipped
        /// because the gap must exceed 60 s; a call at 10:01:01 checks again. The timestamp is
        /// updated before the check, so a throwing CheckWriteLock still waits a full interval.
        /// </summary>
        public void ProcessCloudLock()
        {
            if (_cloudController.IsCloudMode)
            {
                DateTime current = DateTime.Now;

                if (current - _lastKeepAlive > _keepAliveInterval)
                {
                    _lastKeepAlive = current;

                    _cloudController.CheckWriteLock();
                }
            }
        }
        #endregion

        #region Variables
        private readonly CloudController _cloudController;
        private readonly TimeSpan _keepAliveInterval;
        private DateTime _lastKeepAlive;
        #endregion
    }
}
