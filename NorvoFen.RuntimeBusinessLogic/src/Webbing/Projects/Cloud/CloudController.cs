using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Cloud
{
    /// <summary>
    /// Cloud mode: a project folder that several computers share through a cloud storage. Each user
    /// keeps a lock file ("user @ computer.cloudlock") in the project folder while working; a lock that
    /// is not renewed for five minutes has expired.
    /// </summary>
    internal sealed class CloudController
    {
        /// <summary>
        /// The extension of the lock files; backups and the server sync leave such files out.
        /// </summary>
        public const string LockFileExtension = ".cloudlock";

        private static readonly TimeSpan ExpireSpan = TimeSpan.FromMinutes(5.0);

        private readonly WebProject _project;

        public CloudController(WebProject project)
        {
            _project = project;
        }

        public bool IsCloudMode
        {
            get { return ConvertHelper.ToBoolean(_project.SettingsDynamic["IsCloudMode"]); }
            set { _project.SettingsDynamic["IsCloudMode"] = value.ToString(); }
        }

        private static string myKey =>
            $"{Environment.UserDomainName.ToLowerInvariant()}-{Environment.UserName.ToLowerInvariant()} @ {Environment.MachineName.ToLowerInvariant()}";

        private string myLockFolderPath => _project.SettingsGeneral.BaseFolder.FullName;

        private static string myLockFileName => myKey + LockFileExtension;

        private string myLockFilePath => Path.Combine(myLockFolderPath, myLockFileName);

        public void CheckLockedByOther()
        {
            if (doIsLockedByOther(out var userInfo))
            {
                throw new CloudException(CloudException.ExceptionType.LockedByOther,
                    string.Format(Resources.SR_ProjectLockedByCloudUser, userInfo.ToUpperInvariant()));
            }
        }

        /// <summary>
        /// Checks before and after writing the own lock, so that a lock that another user writes at
        /// the same moment is still seen.
        /// </summary>
        public void CheckWriteLock()
        {
            if (IsCloudMode)
            {
                CheckLockedByOther();
                doWriteLock();
                CheckLockedByOther();
            }
        }

        public void Reinitialize()
        {
            doReleaseOwnLock();
            CheckWriteLock();
        }

        public void ReleaseOwnLock()
        {
            if (IsCloudMode)
            {
                doReleaseOwnLock();
            }
        }

        private bool doIsLockedByOther(out string userInfo)
        {
            var other = Directory.Exists(myLockFolderPath)
                ? new DirectoryInfo(myLockFolderPath).GetFiles("*" + LockFileExtension)
                    .FirstOrDefault(file => !string.Equals(file.Name, myLockFileName, StringComparison.OrdinalIgnoreCase) &&
                                            file.LastWriteTime + ExpireSpan >= DateTime.Now)
                : null;
            userInfo = other == null ? string.Empty : Path.GetFileNameWithoutExtension(other.Name);
            return other != null;
        }

        /// <summary>
        /// The old file is deleted first, so the new one has a fresh date.
        /// </summary>
        private void doWriteLock()
        {
            doReleaseOwnLock();
            var content = new StringBuilder();
            content.AppendLine(myKey);
            content.AppendLine(DateTime.Now.ToString(CultureInfo.InvariantCulture));
            content.AppendLine(Guid.NewGuid().ToString("N"));
            File.WriteAllText(myLockFilePath, content.ToString());
        }

        private void doReleaseOwnLock()
        {
            if (File.Exists(myLockFilePath))
            {
                File.Delete(myLockFilePath);
            }
        }
    }
}
