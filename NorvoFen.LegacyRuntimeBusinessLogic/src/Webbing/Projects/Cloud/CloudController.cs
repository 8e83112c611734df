using System;
using System.Linq;
using System.Text;
using System.Globalization;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Cloud
{
    /// <summary>
    /// Controls the collaboration
    /// </summary>
    internal sealed class CloudController
    {
        /// <summary>
        /// After this period, a time lock file is treated as expired
        /// </summary>
        private static readonly TimeSpan ExpireSpan = TimeSpan.FromMinutes(5.0);

        private readonly WebProject _project;

        /// <summary>
        /// C'tor
        /// </summary>
        public CloudController(WebProject project)
        {
            _project = project;
        }

        /// <summary>
        /// Cloud mode is active or not
        /// </summary>
        public bool IsCloudMode
        {
            get { return ConvertHelper.ToBoolean(_project.SettingsDynamic["IsCloudMode"]); }
            set { _project.SettingsDynamic["IsCloudMode"] = value.ToString(); }
        }

        /// <summary>
        /// The page is locked by another user
        /// </summary>
        public bool IsLockedByOther
        {
            get
            {
                String userInfo;
                return IsCloudMode && doIsLockedByOther(out userInfo);
            }
        }

        #region my
        /// <summary>
        /// Lowercased so the same user on the same machine always maps to the same file name
        /// regardless of casing.
        /// </summary>
        private static String myKey
        {
            get
            {
                return
                    String.Format("{0}-{1} @ {2}",
                                  Environment.UserDomainName.ToLowerInvariant(),
                                  Environment.UserName.ToLowerInvariant(),
                                  Environment.MachineName.ToLowerInvariant());
            }
        }

        private String myLockFolderPath
        {
            get
            {
                return _project.SettingsGeneral.BaseFolder.FullName;
            }
        }

        private static String myLockFileName
        {
            get
            {
                return myKey + ".cloudlock";
            }
        }

        private String myLockFilePath
        {
            get
            {
                return ZlpPathHelper.Combine(myLockFolderPath, myLockFileName);
            }
        }
        #endregion

        /// <summary>
        /// Check, if the website is locked by another user
        /// </summary>
        public void CheckLockedByOther()
        {
            String userInfo;
            if (doIsLockedByOther(out userInfo))
            {
                throw new CloudException(CloudException.ExceptionType.LockedByOther,
                   String.Format(Resources.SR_ProjectLockedByCloudUser, userInfo.ToUpperInvariant()));
            }
        }

        /// <summary>
        /// Lock website own locks
        /// </summary>
        public void CheckWriteLock()
        {
           // The check runs before and after writing, so a lock another user writes at the same
           // moment is still detected; the own lock file is left in place when the second check
           // throws.
           if (IsCloudMode)
            {
                CheckLockedByOther();
                doWriteLock();
                CheckLockedByOther();
            }
        }

        /// <summary>
        /// Release own lock and re-lock it
        /// </summary>
        public void Reinitialize()
        {
            doReleaseOwnLock();
            CheckWriteLock();
        }

        /// <summary>
        /// Clear own lock
        /// </summary>
        /// <remarks>
        /// Should be done after an export, i.e.
        /// </remarks>
        public void ReleaseOwnLock()
        {
           if (IsCloudMode)
            {
                doReleaseOwnLock();
            }
        }

        /// <summary>
        /// Is locked by another user
        /// </summary>
        private bool doIsLockedByOther(out String userInfo)
        {
            // Any non-expired lock other than the own one counts; the first one found is reported
            // as the locking user.
            ZlpFileInfo[] lockFiles = ZlpIOHelper.GetFiles(myLockFolderPath, "*.cloudlock");
            if (lockFiles.Length <= 0)
            {
                userInfo = String.Empty;
                return false;                
            }
            
            String myLockFileName1 = myLockFileName;
            foreach (ZlpFileInfo file in lockFiles.Where(file => !String.Equals(file.Name, myLockFileName1, StringComparison.CurrentCultureIgnoreCase) && !isExpired(file)))
            {
                userInfo = ZlpPathHelper.GetFileNameWithoutExtension(file.Name);
                return true;
            }
            userInfo = String.Empty;
            return false;
        }

        /// <summary>
        /// True, if file is considered as expired
        /// </summary>
        private static bool isExpired(ZlpFileInfo file)
        {
            DateTime due = file.LastWriteTime + ExpireSpan;
            DateTime now = DateTime.Now;
            return due < now;
        }

        /// <summary>
        /// Create file lock
        /// </summary>
        private void doWriteLock()
        {
            // The old file is deleted first so the new write sets a fresh last write time; the
            // GUID line makes every lock file's content differ.
            doReleaseOwnLock();
            ZlpIOHelper.WriteAllText(myLockFilePath, getContent(), null);
        }

        private static String getContent()
        {
            StringBuilder content = new StringBuilder();
            content.AppendLine(myKey);
            content.AppendLine(DateTime.Now.ToString(CultureInfo.InvariantCulture));
            content.AppendLine(Guid.NewGuid().ToString("N"));
            return content.ToString();
        }

        /// <summary>
        /// Clear lock
        /// </summary>
        private void doReleaseOwnLock()
        {
            ZlpSafeFileOperations.SafeDeleteFile(myLockFilePath);
        }
    }
}
