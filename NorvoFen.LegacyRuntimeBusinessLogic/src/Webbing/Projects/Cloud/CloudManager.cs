using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Cloud
{
    /// <summary>
    /// Manages collaboration
    /// </summary>
    public sealed class CloudManager
    {
        private readonly CloudController _cloudController;

        /// <summary>
        /// Used to decide, whether information about the cloud title should be refreshed in order to be displayed again.
        /// </summary>
        private readonly TimeSpan _keepAliveInterval = TimeSpan.FromSeconds(60);

        private readonly WebProject _project;

        /// <summary>
        /// Last time of a refresh for the Cloud collaboration feature.
        /// </summary>
        private DateTime _lastKeepAlive = DateTime.MinValue;

        /// <summary>
        /// C'tor
        /// </summary>
        public CloudManager(WebProject project)
        {
            _project = project;
            _cloudController = new CloudController(project);
        }

        /// <summary>
        /// Lock-/Unlock publish if cloud mode is active
        /// </summary>
        public bool IsCloudMode
        {
            get { return _cloudController.IsCloudMode; }
            set { _cloudController.IsCloudMode = value; }
        }

        /// <summary>
        /// Set write lock to avoid parallel changes
        /// </summary>
        public void CheckWriteLock()
        {
            _cloudController.CheckWriteLock();
        }

        /// <summary>
        /// Release own write lock and create a new one again
        /// </summary>
        public void Reinitialize()
        {
            _cloudController.Reinitialize();
        }

         /// <summary>
        /// Release own write lock
        /// </summary>
        public void ReleaseOwnLock()
        {
            _cloudController.ReleaseOwnLock();
        }

        /// <summary>
        /// Must be called after each control action to process the lock timler easily
        /// </summary>
        public void ProcessCloudLock()
        {
            if (_cloudController.IsCloudMode)
            {
                DateTime now = DateTime.Now;
                TimeSpan diff = now - _lastKeepAlive;
                if (diff > _keepAliveInterval)
                {
                    _lastKeepAlive = now;
                    _cloudController.CheckWriteLock();
                }
            }
        }
    }
}
